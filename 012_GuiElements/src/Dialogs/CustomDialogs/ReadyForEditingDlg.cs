/*
 * Asks what to do before a file is opened for editing: save changes and then open, open without
 * saving, or cancel. Each of the two custom buttons records its choice in DialogResult and closes
 * the host ContentDialog with the Positive result button. Because both close the same way, the
 * caller must read DialogResult to tell them apart; any other way of closing leaves the Cancel
 * default set in the constructor. Button handlers are attached on Loaded and detached on Unloaded,
 * and loading also sets an info accent brush on the parent window.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class ReadyForEditingDlg : IBaseDialogControl
    {
        public enum ReadyForEditingDialogResult
        {
            SaveChangesAndOpenFile,
            OpenWithoutSaving,
            Cancel
        }

        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register(
                nameof(FileName),
                typeof(string),
                typeof(ReadyForEditingDlg),
                new FrameworkPropertyMetadata(string.Empty));

        public ReadyForEditingDialogResult DialogResult { get; private set; }

        public string FileName
        {
            get => (string)GetValue(FileNameProperty);
            set => SetValue(FileNameProperty, value);
        }

        public ReadyForEditingDlg()
        {
            InitializeComponent();

            Loaded += ReadyForEditingDlg_Loaded;
            Unloaded += ReadyForEditingDlg_Unloaded;

            // This is the result for every close path that doesn't go through the two custom
            // buttons, such as the standard cancel.
            DialogResult = ReadyForEditingDialogResult.Cancel;
        }

        /// <summary>
        /// These removals pair with the subscriptions in the Loaded handler, so a later reload
        /// doesn't attach each handler twice.
        /// </summary>
        private void ReadyForEditingDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            SaveChangesAndOpenFileButton.Click -= SaveChangesAndOpenFileButton_Click;
            OpenWithoutSavingButton.Click -= OpenWithoutSavingButton_Click;
        }

        protected void ReadyForEditingDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this), Application.Current.Resources["MessageCentreInfoIconBrush"] as Brush);

            SaveChangesAndOpenFileButton.Click += SaveChangesAndOpenFileButton_Click;
            OpenWithoutSavingButton.Click += OpenWithoutSavingButton_Click;
        }

        private void SaveChangesAndOpenFileButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = ReadyForEditingDialogResult.SaveChangesAndOpenFile;
            CloseDialogPositive();
        }

        private void OpenWithoutSavingButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = ReadyForEditingDialogResult.OpenWithoutSaving;
            CloseDialogPositive();
        }

        /// <summary>
        /// Precondition: the control must be hosted in a ContentDialog; otherwise the cast yields
        /// null and setting ResultButton throws. ResultButton is set before Close so that it is
        /// already in place when the window closes.
        /// </summary>
        private void CloseDialogPositive()
        {
            ContentDialog window = Window.GetWindow(this) as ContentDialog;
            window.ResultButton = Buttons.Positive;
            window.Close();
        }

        #region IBaseDialogControl methods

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

        public virtual object GetData()
        {
            return null;
        }

        /// <summary>
        /// Initial focus goes to the choice that opens the file without saving.
        /// </summary>
        public virtual UIElement GetElementToFocus()
        {
            return OpenWithoutSavingButton;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        { }

        #endregion
    }
}
