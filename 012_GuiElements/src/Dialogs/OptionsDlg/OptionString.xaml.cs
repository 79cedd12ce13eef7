/*
 * Reports edits of a text option, bound to an OptionStringModel, by passing its Id to
 * Content.OptionNewValue on every keyboard focus loss and on each Return key press.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.Dialogs.OptionsDlg
{
    /// <summary>
    /// Interaction logic for OptionString.xaml
    /// </summary>
    public partial class OptionString : UserControl
    {
        public OptionString()
        {
            InitializeComponent();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // The hard cast throws if the DataContext is not an OptionStringModel.
            GuiElements.Dialogs.OptionsDlg.Content.OptionNewValue(((OptionStringModel)DataContext).Id);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if(e.Key == Key.Return)
            {
                // Return reports without moving focus, so leaving the field afterwards reports
                // once more.
                GuiElements.Dialogs.OptionsDlg.Content.OptionNewValue(((OptionStringModel)DataContext).Id);
                e.Handled = true;
            }
        }
    }
}
