using System.Windows;
using System.Windows.Controls;
using GuiElements.Commands;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// View of a style combo parameter: a style the user picks is sent to the host as NEW_VALUE
    /// (SPIN_NEW_VALUE while stepping) with the parameter's Id and the chosen style id.
    /// </summary>
    internal partial class ParameterStyleComboBox : UserControl
    {
        public ParameterStyleComboBox()
        {
            InitializeComponent();
            PART_StyleCombo.UserSelectionChanged += OnUserSelectionChanged;
        }

        private void OnUserSelectionChanged(SpinMessageType type)
        {
            var model = DataContext as ParameterStyleComboBoxModel;
            if (model == null || !IsLoaded || type == SpinMessageType.No || !model.IsEnableEvent())
                return;
            uint msg = type == SpinMessageType.SpinNewValue ? ProcessMessages.SPIN_NEW_VALUE : ProcessMessages.NEW_VALUE;
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(msg, model.Id, model.CurrentStyleId)));
        }
    }
}
