/*
 * Forwards a user's change of a yes/no option to the dialog: once the control is loaded and bound
 * to an OptionBoolModel, each selection change passes that model's Id to Content.OptionNewValue.
 */
using System.Windows.Controls;

namespace GuiElements.Dialogs.OptionsDlg
{
    /// <summary>
    /// Interaction logic for OptionBool.xaml
    /// </summary>
    public partial class OptionBool : UserControl
    {
        public OptionBool()
        {
            InitializeComponent();
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised before the control has loaded, such as those from initial
            // binding, are ignored.
            if(IsLoaded)
            {
                // If the DataContext is not an OptionBoolModel, `as` yields null and nothing is
                // reported.
                OptionBoolModel model = (DataContext as OptionBoolModel);
                if(model != null)
                {
                    GuiElements.Dialogs.OptionsDlg.Content.OptionNewValue(model.Id);
                }
            }
        }
    }
}
