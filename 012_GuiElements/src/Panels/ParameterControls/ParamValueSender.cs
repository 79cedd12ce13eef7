using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Holder of the parameter views that edit their model through two-way bindings (colour box,
    /// advanced colour, visibility check): whenever a binding inside writes the model, the change
    /// goes to the host as NEW_VALUE with the parameter's Id. Enter commits the text box being
    /// edited.
    /// </summary>
    internal class ParamValueSender : ContentControl
    {
        public ParamValueSender()
        {
            Focusable = false;
            AddHandler(Binding.SourceUpdatedEvent, new System.EventHandler<DataTransferEventArgs>(OnSourceUpdated));
        }

        private void OnSourceUpdated(object sender, DataTransferEventArgs e)
        {
            var model = DataContext as ParameterControlModel;
            if (!IsLoaded || model == null || !model.IsEnableEvent())
                return;
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, model.Id, 0)));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter && e.OriginalSource is TextBox textBox)
            {
                textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
