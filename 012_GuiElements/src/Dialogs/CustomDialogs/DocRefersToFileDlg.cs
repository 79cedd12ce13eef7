/*
 * Supplies the content of a question dialog shown inside a ContentDialog: a message text and two
 * buttons whose captions come from dependency properties. Loaded tints the hosting window with the
 * application's MessageCentreInfoIconBrush resource and attaches the button click handlers, which
 * Unloaded detaches again. Each button records its answer as the host's ResultButton (Positive for
 * changing references, Negative for saving them) and closes the host window, so the caller reads
 * the choice after the dialog ends. The IBaseDialogControl buttons all allow closing, and
 * ChangeRefsButton is offered as the element to focus.
 */
using GuiElements.Dialogs.BaseDialogControls;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Окружение для окна с вопросом в случае, когда пользователь пытается сохранить ужедокумент, который "сослан" на другой файл.
    /// </summary>
	public partial class DocRefersToFileDlg : UserControl, IBaseDialogControl
	{
        #region PROPERTIES

        public static readonly DependencyProperty ErrorTextProperty =
            DependencyProperty.Register("ErrorText", typeof(String), typeof(DocRefersToFileDlg), new FrameworkPropertyMetadata(String.Empty));

        public static readonly DependencyProperty ChangeRefsButtonTextProperty =
            DependencyProperty.Register("ChangeRefsButtonText", typeof(String), typeof(DocRefersToFileDlg), new FrameworkPropertyMetadata(String.Empty));

        public static readonly DependencyProperty SaveRefsButtonTextProperty =
            DependencyProperty.Register("SaveRefsButtonText", typeof(String), typeof(DocRefersToFileDlg), new FrameworkPropertyMetadata(String.Empty));

        public String ErrorText
        {
            get { return (String)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        public String ChangeRefButtonText
        {
            get { return (String)GetValue(ChangeRefsButtonTextProperty); }
            set { SetValue(ChangeRefsButtonTextProperty, value); }
        }

        public String SaveRefButtonText
        {
            get { return (String)GetValue(SaveRefsButtonTextProperty); }
            set { SetValue(SaveRefsButtonTextProperty, value); }
        }

        #endregion

        #region COMMON

        public DocRefersToFileDlg()
		{
			this.InitializeComponent();

            // Click handlers are attached in Loaded and removed in Unloaded, so repeated load
            // cycles do not stack subscriptions.
            Loaded += DocRefersToFileDlg_Loaded;
            Unloaded += DocRefersToFileDlg_Unloaded;
        }

        #region EVENT HANDLERS

        private void DocRefersToFileDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            ChangeRefsButton.Click -= ChangeRefsButton_Click;
            SaveRefsButton.Click -= SaveRefsButton_Click;
        }

        protected void DocRefersToFileDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // The accent brush is set on the nearest Window ancestor found by the GuiUtils tree
            // walk, not on this control. The as cast yields null if the resource is not a Brush.
            Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this, null), Application.Current.Resources["MessageCentreInfoIconBrush"] as System.Windows.Media.Brush);

            ChangeRefsButton.Click += ChangeRefsButton_Click;
            SaveRefsButton.Click += SaveRefsButton_Click;
        }

        private void ChangeRefsButton_Click(object sender, RoutedEventArgs e)
        {
            ContentDialog parentWindow = Window.GetWindow(this) as ContentDialog;
            // ResultButton is set before Close, so the answer is already in place when the
            // dialog's caller resumes.
            parentWindow.ResultButton = Buttons.Positive;
            parentWindow.Close();
        }

        private void SaveRefsButton_Click(object sender, RoutedEventArgs e)
        {
            ContentDialog parentWindow = Window.GetWindow(this) as ContentDialog;
            // Uses the same close path as ChangeRefsButton_Click but reports Negative.
            parentWindow.ResultButton = Buttons.Negative;
            parentWindow.Close();
        }

        #endregion

        #endregion

        #region IBaseDialogControl INTERFACE IMPLEMENTATION

        /// <summary>
        /// Returning true lets the host close for any of its own buttons; the actual answer comes
        /// from the two buttons above.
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
        {

        }

        public virtual Object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            // Offers ChangeRefsButton, the positive choice, as the element to focus first.
            return ChangeRefsButton;
        }

        #region NOT IMPLEMENTED

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {

        }

        #endregion

        #endregion
    }
}
