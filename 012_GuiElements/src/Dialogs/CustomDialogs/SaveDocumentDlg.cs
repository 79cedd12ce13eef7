/*
 * Shows a save prompt built from two string dependency properties, a message and a document, both
 * empty by default. On load it passes the parent Window and the info brush from application
 * resources to Property.SetAccentBrush. The control adds no buttons of its own. Its interface
 * methods accept every standard button, return no data and name no element to focus, so the
 * outcome is whatever button result the host dialog records.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class SaveDocumentDlg : IBaseDialogControl
    {
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(
                nameof(Message),
                typeof(string),
                typeof(SaveDocumentDlg),
                new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register(
                nameof(Document),
                typeof(string),
                typeof(SaveDocumentDlg),
                new FrameworkPropertyMetadata(string.Empty));

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public string Document
        {
            get => (string)GetValue(DocumentProperty);
            set => SetValue(DocumentProperty, value);
        }

        public SaveDocumentDlg()
        {
            InitializeComponent();

            Loaded += SaveDocumentDlg_Loaded;
        }

        /// <summary>
        /// This handler is attached in the constructor, so it reruns on every load. A missing or
        /// non-Brush resource is passed on as null.
        /// </summary>
        private void SaveDocumentDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this), Application.Current.Resources["MessageCentreInfoIconBrush"] as Brush);
        }

        #region IBaseDialogControl methods

        /// <summary>
        /// Returns true unconditionally, so no button is refused based on Message or Document.
        /// </summary>
        public bool PositiveButtonClick()
        {
            return true;
        }

        public bool NegativeButtonClick()
        {
            return true;
        }

        public bool CancelButtonClick()
        {
            return true;
        }

        public bool AdditionalButtonClick()
        {
            return true;
        }

        public void HelpButtonClick()
        { }

        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        { }

        #endregion
    }
}
