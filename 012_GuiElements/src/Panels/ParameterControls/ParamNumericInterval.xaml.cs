using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// View of a numeric interval (ParamNumericIntervalModel): Enter or leaving both fields sends
    /// the two bounds as NEW_VALUE with the parameter's Id when the model allows it; an invalid
    /// entry is replaced by the host's values.
    /// </summary>
    internal partial class ParamNumericInterval : UserControl
    {
        public ParamNumericInterval()
        {
            InitializeComponent();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Commit();
                e.Handled = true;
            }
        }

        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!IsKeyboardFocusWithin)
                Commit();
        }

        private void Commit()
        {
            var model = DataContext as ParamNumericIntervalModel;
            if (model == null || model.LowerValueValidator == null || model.UpperValueValidator == null)
                return;
            if (model.IsAllowedSendNewValue)
            {
                if (model.IsEnableEvent())
                {
                    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, model.Id, 0)));
                }
                model.OnSendNewValueValue();
            }
            else if (model.IsNeedReestablishParamValue)
            {
                model.ReestablishParamValue();
            }
        }
    }
}
