using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// View of a numeric parameter (ParamNumericFieldModel): Enter, the arrow keys and leaving the
    /// field send the value to the host as NEW_VALUE (SPIN_NEW_VALUE for spin steps) with the
    /// parameter's Id; an invalid entry is replaced by the host's value.
    /// </summary>
    internal partial class ParameterNumeric : UserControl
    {
        public ParameterNumeric()
        {
            InitializeComponent();
        }

        private ParamNumericFieldModel Model => DataContext as ParamNumericFieldModel;

        private void SpinControl_OnKeyDown(object sender, KeyEventArgs e)
        {
            var model = Model;
            if (model == null)
                return;
            if (e.Key == Key.Enter)
            {
                if (model.IsAllowedSendNewValueOnEnter)
                    SendNewValue(model, SpinMessageType.NewValue);
                else if (model.IsNeedReestablishParamValue)
                    model.ReestablishParamValue();
                e.Handled = true;
            }
            else if ((e.Key == Key.Up || e.Key == Key.Down) && model.IsAllowedSendNewValueOnEnter)
            {
                SendNewValue(model, model.SpinMessageType);
            }
        }

        private void SpinControl_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var model = Model;
            if (model == null || PART_SpinControl.IsKeyboardFocusWithin)
                return;
            if (model.IsAllowedSendNewValueOnLostFocus)
                SendNewValue(model, SpinMessageType.NewValue);
            else if (model.IsNeedReestablishParamValue)
                model.ReestablishParamValue();
        }

        private void SendNewValue(ParamNumericFieldModel model, SpinMessageType type)
        {
            if (type == SpinMessageType.No || !model.IsEnableEvent())
                return;
            model.InitParamExpression();
            model.LastNewValueMessage = type;
            uint msg = type == SpinMessageType.NewValue ? ProcessMessages.NEW_VALUE : ProcessMessages.SPIN_NEW_VALUE;
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(msg, model.Id, model.ValuesListSelectedIndex)));
        }
    }
}
