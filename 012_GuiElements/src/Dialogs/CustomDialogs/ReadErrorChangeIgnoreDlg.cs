/*
 * Shows a read error for a file and offers two choices: change the file path or ignore the error.
 * The choice is reported by raising the dialog-command routed event rather than through returned
 * data. The error and the path are held in two string dependency properties that start empty. When
 * loaded, the control passes its parent Window and a warning brush from application resources to
 * Property.SetAccentBrush. The interface methods accept every standard button and supply no data
 * or focus target.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class ReadErrorChangeIgnoreDlg
    {
        /// <summary>
        /// This handler is subscribed in the constructor, so it runs each time the control is
        /// loaded. If the resource is missing or is not a Brush, the 'as' cast passes null on to
        /// SetAccentBrush.
        /// </summary>
        protected void ReadErrorChangeIgnoreDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this), Application.Current.Resources["MessageCentreWarningIconBrush"] as Brush);
        }
    }

    public partial class ReadErrorChangeIgnoreDlg : Dialogs.BaseDialogControls.IBaseDialogControl
    {
        public static readonly DependencyProperty ErrorTextProperty = 
            DependencyProperty.Register(
                nameof(ErrorText), 
                typeof(string), 
                typeof(ReadErrorChangeIgnoreDlg), 
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty FilePathProperty = 
            DependencyProperty.Register(
                nameof(FilePath), 
                typeof(string), 
                typeof(ReadErrorChangeIgnoreDlg), 
                new PropertyMetadata(string.Empty));

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        public string FilePath
        {
            get => (string)GetValue(FilePathProperty);
            set => SetValue(FilePathProperty, value);
        }

        public ReadErrorChangeIgnoreDlg()
        {
            InitializeComponent();

            Loaded += ReadErrorChangeIgnoreDlg_Loaded;
        }

        /// <summary>
        /// Returns true for every standard button without checking any state. The two custom
        /// buttons below don't call these methods.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            return true;
        }

        public virtual bool NegativeButtonClick()
        {
            return true;
        }

        public virtual bool CancelButtonClick()
        {
            return true;
        }

        public virtual bool AdditionalButtonClick()
        {
            return true;
        }

        public virtual void HelpButtonClick()
        { }

        /// <summary>
        /// Returns null because the outcome travels as the command inside the routed event, not as
        /// data.
        /// </summary>
        public object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        { }

        /// <summary>
        /// The change-path choice maps to Affirmative, so a handler of DialogCommandTriggeredEvent
        /// further up the tree sees it as the positive command.
        /// </summary>
        private void ChangeFilePathButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(
                new DialogCommandRoutedEventArgs(
                    DialogWindow.DialogCommandTriggeredEvent, 
                    DialogCommandEnum.Affirmative));
        }

        /// <summary>
        /// Ignoring maps to Cancel, the same command a plain cancel sends, so handlers cannot tell
        /// the two apart by the command alone.
        /// </summary>
        private void IgnoreButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(
                new DialogCommandRoutedEventArgs(
                    DialogWindow.DialogCommandTriggeredEvent, 
                    DialogCommandEnum.Cancel));
        }
    }
}
