using System.Windows;
using System.Windows.Controls;
using GuiElements.Dialogs.BaseDialogControls;
using GuiUtils;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Interaction logic for ModelImportDlg.xaml
    /// </summary>
    public partial class ModelImportDlg: IBaseDialogControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ModelImportDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Check for WPF managed events
        /// </summary>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            // Loaded and Unloaded can fire more than once, for example when the control is moved
            // in the visual tree, so the selection handler is tied to them instead of being added
            // here once.
            Loaded += ModelImportDlg_Loaded;
            Unloaded += ModelImportDlg_Unloaded;
        }

        /// <summary>
        /// Cleanup when model import dlg is unloaded
        /// </summary>
        private void ModelImportDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // This pairs with the add in Loaded, so a second load does not attach the handler
            // twice.
            _configurationsList.SelectionChanged -= ConfigurationsList_SelectionChanged;
        }

        /// <summary>
        /// Update controls if dialog is visible
        /// </summary>
        protected void ModelImportDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = GuiUtils.VisualTreeHelper.GetParent<Window>(this);
            // A missing resource key, or a value that is not a Brush, gives null through the 'as'
            // cast rather than an exception.
            Property.SetAccentBrush(window, Application.Current.Resources["MessageCentreInfoIconBrush"] as System.Windows.Media.Brush);

            // Pick the first configuration only when one exists and nothing is selected yet. A
            // selection made before loading is kept, and an empty list stays without one.
            if (_configurationsList.Items.Count > 0 && _configurationsList.SelectedIndex < 0)
            {
                _configurationsList.SelectedIndex = 0;
            }
            _configurationsList.ScrollIntoView(_configurationsList.SelectedItem);

            // Subscribed after the default pick, so setting index 0 above does not pass through
            // the handler.
            _configurationsList.SelectionChanged += ConfigurationsList_SelectionChanged;
        }

        private void ConfigurationsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When a change leaves nothing selected, reselect the first item that was deselected,
            // so the list always keeps a selection. The change this assignment raises sees a
            // non-null selection, so it stops there.
            if (_configurationsList.SelectedItem == null && e.RemovedItems.Count > 0)
                _configurationsList.SelectedItem = e.RemovedItems[0];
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
            // Every button handler returns true, so any button closes the dialog.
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
            return null; // meaning default actions will occur
        }

        /// <summary>
        /// Virtual function filled out by individual visualizations if json needs to be
        /// specific to that visualization. Called by DialogSystem when dialog is made visible.
        /// Specify null to just focus the dialog client area.
        /// </summary>
        public virtual UIElement GetElementToFocus()
        {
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
