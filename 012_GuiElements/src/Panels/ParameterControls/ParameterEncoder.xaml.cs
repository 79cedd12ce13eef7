/*
 * Encoder parameter control that turns encoder changes into process commands for its model. An
 * offset change sends NEW_VALUE, a visual value change sends SPIN_NEW_VALUE, and Enter with valid
 * input raises a request to focus the MDI host.
 */
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.Utils.Events;
using System.Windows;
using System.Windows.Input;
using GuiElements.UIControls;

namespace GuiElements.Panels.ParameterControls
{
    internal partial class ParameterEncoder
    {
        public ParameterEncoder()
        {
            InitializeComponent();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            var model = DataContext as ParameterEncoderModel;

            // Enter moves focus away only when the model's validator accepts the current input.
            if (e.Key == Key.Return && model != null && model.Validator.IsValid)
            {
                RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
            }
        }

        private void Encoder_OffsetChanged(double obj)
        {
            var model = DataContext as ParameterEncoderModel;
            // Unlike the visual value handler, this one does not require the validator to pass;
            // both require the control to be loaded and the model to allow events.
            if (model != null && IsLoaded && model.IsEnableEvent())
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, 
                    new ProcessCommandParams(ProcessMessages.NEW_VALUE, model.Id, 0)));
            }
        }

        private void Encoder_VisualValueChanged(double obj)
        {
            var model = DataContext as ParameterEncoderModel;
            if (IsLoaded && model != null && model.Validator.IsValid && model.IsEnableEvent())
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new ProcessCommandParams(ProcessMessages.SPIN_NEW_VALUE, model.Id, 0)));
            }
        }
    }
}
