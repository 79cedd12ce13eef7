using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Dialogs.BaseDialogControls
{
    /// <summary>
    /// Definiert die Dialogkopfzeile
    /// </summary>
    public class DialogTitle : ContentControl
    {
        private string _captionStr;
        private Visibility _closeButtonVisibility;
        private TextBlock _caption;
        private Button _closeButton;

        /// <summary>
        /// Konstruktor zum Überschreiben der Eigenschaften für die Anzeige der Dialogkopfzeile
        /// </summary>
        static DialogTitle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogTitle),
                new FrameworkPropertyMetadata(typeof(DialogTitle)));
        }

        /// <summary>
        /// Konstruktor einer Dialogkopfzeile
        /// </summary>
        public DialogTitle()
        {
            // Every instance loads its own copy of the default style dictionary from the assembly.
            ResourceDictionary controlResource = new ResourceDictionary
            {
                Source = new Uri("/GuiElements;component/Dialogs/BaseDialogControls/DialogTitleDefaultStyle.xaml", UriKind.RelativeOrAbsolute)
            };
            Resources = controlResource;
        }

        /// <summary>
        /// Legt die die Sichtbarkeit des zusätzlichen Schließen-Button fest.
        /// </summary>
        public Visibility CloseButtonVisibility
        {
            get => _closeButtonVisibility;
            set
            {
                // The value is kept even before the template exists, so OnApplyTemplate can apply
                // it to the button later; the default is Visible.
                if (_closeButtonVisibility != value)
                {
                    _closeButtonVisibility = value;
                    if (_closeButton != null)
                    {
                        _closeButton.Visibility = _closeButtonVisibility;
                    }
                }
            }
        }

        /// <summary>
        /// Fügt der Dialogkopfzeile eine Überschrift hinzu
        /// </summary>
        /// <param name="caption">Die gewünscht Überschrifgt</param>
        /// <param name="toUpper">true = alle Buchstaben werden in Großbuchstaben umgewandelt</param>
        public void SetCaption(string caption, bool toUpper = true)
        {
            // With toUpper true a null caption throws; ToUpper uses the current culture.
            _captionStr = toUpper ? caption.ToUpper() : caption;
            // A null or empty caption is stored but does not clear text already shown; before the
            // template is applied, OnApplyTemplate shows the stored value.
            if (_caption != null && !string.IsNullOrEmpty(caption))
            {
                _caption.Text = _captionStr;
            }
        }

        /// <summary>
        /// Liefert die Überschrift der Dialogkopfzeile
        /// </summary>
        /// <returns>Die Überschrift</returns>
        public string GetCaption()
        {
            return _captionStr;
        }

        /// <summary>
        /// Ereignisbehandlung bei Betätigung der zusätzlichen Schließen-Schaltfläche
        /// </summary>
        /// <param name="sender">Die Sender-Komponente</param>
        /// <param name="e">Die Ereignisdaten</param>
        protected void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetWindow returns null outside a window; that and any failure while closing are
                // caught and ignored.
                Window.GetWindow(this).Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Legt das für den Dialog zu verwendende Vorlagen-Resoure fest und aktiviert damit das Aussehen des Dialogs
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _closeButton = GetTemplateChild("CloseButton") as Button;
            if (_closeButton != null)
            {
                // Removing first keeps a single handler when the template is applied again to the
                // same button.
                _closeButton.Click -= CloseButton_Click;
                _closeButton.Click += CloseButton_Click;
                _closeButton.Visibility = CloseButtonVisibility;
            }
            _caption = GetTemplateChild("TitleCaption") as TextBlock;
            if (_caption is TextBlock caption)
            {
                caption.Text = _captionStr;
            }
        }
    }
}
