/*
 * Reports edits of a numeric option, bound to an OptionNumericModel, by passing its Id to
 * Content.OptionNewValue whenever the control loses keyboard focus or Return is pressed.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.Dialogs.OptionsDlg
{
    /// <summary>
    /// Interaction logic for OptionNumeric.xaml
    /// </summary>
    public partial class OptionNumeric : UserControl
    {
        public OptionNumeric()
        {
            InitializeComponent();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // Unlike OptionCombo there is no IsKeyboardFocusWithin check, so every focus loss
            // reports, including focus moving between inner elements.
            GuiElements.Dialogs.OptionsDlg.Content.OptionNewValue(((OptionNumericModel)DataContext).Id);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if(e.Key == Key.Return)
            {
                // Focus is kept here, so a later focus loss reports the same Id again.
                GuiElements.Dialogs.OptionsDlg.Content.OptionNewValue(((OptionNumericModel)DataContext).Id);
                e.Handled = true;
            }
        }
    }
}
