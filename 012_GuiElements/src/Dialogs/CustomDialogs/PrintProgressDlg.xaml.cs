using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Interaction logic for PrintProgressDlg.xaml
    /// </summary>
    public partial class PrintProgressDlg: IBaseDialogControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrintProgressDlg()
        {
            // The markup declares no child controls, so the content area is empty and only the
            // host's buttons act on this dialog.
            InitializeComponent();
        }

        /// <summary>
        /// Virtual function filled out by individual visualizations if json needs to be
        /// specific to that visualization. Called when data is accepted.
        /// Basic message dialogs should just copy parameters into this dialog's fields.
        /// More complicated ones may access UIModel to perform actions like
        /// modifying the database or launching another dialog.
        /// </summary>
        /// <returns>True if the dialog system is to close the dialog</returns>
        public virtual bool PositiveButtonClick()
        {
            // Every handler here returns true, so whichever button is pressed, the dialog closes.
            return true; // meaning to close the dialog
        }

        /// <summary>
        /// Virtual function filled out by individual visualizations if json needs to be
        /// specific to that visualization. Called when No or similar negative (yet important)
        /// button is clicked.
        /// </summary>
        /// <returns>True if the dialog system is to close the dialog</returns>
        public virtual bool NegativeButtonClick()
        {
            // No and Cancel are handled alike, and neither keeps the dialog open.
            return true;
        }

        /// <summary>
        /// Virtual function filled out by individual visualizations if json needs to be
        /// specific to that visualization. Called when Cancel or similar negative button
        /// is clicked.
        /// </summary>
        public virtual bool CancelButtonClick()
        {
            return true;
        }

        /// <summary>
        /// Virtual function filled out by individual visualizations if json needs to be
        /// specific to that visualization. Called when additional or similar negative button
        /// is clicked.
        /// </summary>
        public virtual bool AdditionalButtonClick()
        {
            return true;
        }

        /// <summary>
        /// Virtual function filled out by individual visualizations if json needs to be
        /// specific to that visualization. Called when the help button is clicked.
        /// </summary>
        public virtual void HelpButtonClick()
        {
        }

        /// <summary>
        /// Virtual function filled out by individual visualizations if json needs to be
        /// specific to that visualization. Called by DialogSystem when validating or
        /// finishing the dialog.
        /// </summary>
        public virtual object GetData()
        {
            // With no controls there is nothing to collect, so the dialog system's defaults decide
            // the result.
            return null; // meaning default actions will occur
        }

        /// <summary>
        /// Virtual function filled out by individual visualizations if json needs to be
        /// specific to that visualization. Called by DialogSystem when dialog is made visible.
        /// Specify null to just focus the dialog client area.
        /// </summary>
        public virtual UIElement GetElementToFocus()
        {
            // There is no control to focus, so null leaves focus to the dialog client area.
            return null; // meaning default actions will occur
        }

        /// <summary>
        /// The only value actually used is lParam which will be Additional, Left, or Right button
        /// constants, dependent upon which button was most recently pressed.
        /// If wParam is 1, the dialog system will use AsyncDialogResult instead of DialogResult.
        /// </summary>
        /// <param name="wParam">-1=DISABLE;0=DONT CLOSE;1=CLOSE AsyncDialogResult;2=CLOSE DialogResult;</param>
        /// <param name="lParam">iDialogAdditionalButton, iDialogNegativeRightButton, iDialogPositiveLeftButton</param>
        public void OnParentNotify(nint wParam, nint lParam)
        {

        }

    }

}
