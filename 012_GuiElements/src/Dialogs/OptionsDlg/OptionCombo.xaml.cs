/*
 * Reports edits of a choice option, bound to an OptionComboModel, to Content.OptionNewValue by its
 * Id. A new selection is first mapped from its index to a value and stored in the model. Leaving
 * the control also reports, and Return leaves it by clearing keyboard focus.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.Dialogs.OptionsDlg
{
    /// <summary>
    /// Interaction logic for OptionCombo.xaml
    /// </summary>
    public partial class OptionCombo : UserControl
    {
        public OptionCombo()
        {
            InitializeComponent();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // Focus may move between elements inside this control; only report once focus has left
            // the whole control.
            if(!IsKeyboardFocusWithin)
            {
                // The hard cast throws if the DataContext is not an OptionComboModel.
                GuiElements.Dialogs.OptionsDlg.Content.OptionNewValue(((OptionComboModel)DataContext).Id);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if(e.Key == Key.Return)
            {
                // Clearing focus makes the lost-focus override above do the reporting, so Return
                // needs no separate call.
                Keyboard.ClearFocus();
                e.Handled = true;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(IsLoaded)
            {
                OptionComboModel model = (DataContext as OptionComboModel);
                // While SuspendControlEvents is set, selection changes are neither copied into
                // Value nor reported.
                if(model != null && !model.SuspendControlEvents)
                {
                    object value = model.GetValueByIndex(model.SelectedIndex);
                    // A null value from GetValueByIndex leaves Value unchanged and reports
                    // nothing.
                    if(value != null)
                    {
                        model.Value = value;
                        GuiElements.Dialogs.OptionsDlg.Content.OptionNewValue(model.Id);
                    }
                }
            }
        }
    }
}
