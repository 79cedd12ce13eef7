/*
 * Turns a style selection in the combo box into a routed command event that carries the model's id
 * and current style id to the work view; the model it reads is taken from DataContext once the
 * control has loaded.
 */
using GuiElements.Commands;
using System;
using System.Windows.Controls;
using System.Windows;

namespace GuiElements.ToolBarElements
{
    public partial class ToolBarComboBoxStyleControl : UserControl
    {
        public ToolBarComboBoxStyleControl()
        {
            InitializeComponent();
        }
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The model is fetched on Loaded, so sending a value depends on that handler having
            // run.
            this.Loaded += OnLoaded;
        }

        private void ComboBoxStyleControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SendValueChangedEvent();
        }
        private void SendValueChangedEvent()
        {
            var command = new MessageCommandParams(ProcessMessages.TOOLBAR_CONTROL_NEW_VALUE, _model.Id, _model.ComboBoxModel.CurrentStyleId, MessageTargetEnum.workView);
            // Routed, so any ancestor handling CommandExecutedEvent receives the command.
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, command));
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The as cast gives null when DataContext is another type.
            _model = this.DataContext as ToolBarComboStyleModel;
        }
        private ToolBarComboStyleModel _model;
    }
}
