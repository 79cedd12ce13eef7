/*
 * Mirrors a two-state switch into a ParamTwinRadioBtnModel. When the switch's checked state
 * differs from the model's Value, it writes the new value back and raises CommandExecutedEvent
 * with a NEW_VALUE message carrying the model's Id. Loading also lightens the second text part and
 * starts swallowing bring-into-view requests; unloading stops that.
 */
using System.Windows;
using System.Windows.Controls;
using GuiElements.Panels.Model;
using GuiElements.Commands;
using GuiElements.UIControls;
using GuiUtils;

namespace GuiElements.Panels.ParameterControls
{
    [System.Obsolete("Use ParamLeverSwitch instead")]
    internal partial class ParamTwinRadioBtn : UserControl
    {
        public ParamTwinRadioBtn()
        {
            InitializeComponent();
            Loaded += ParamTwinRadioBtn_Loaded;
            Unloaded += ParamTwinRadioBtn_Unloaded;
        }

        private void ParamTwinRadioBtn_Unloaded(object sender, RoutedEventArgs e)
        {
            RequestBringIntoView -= ParamTwinRadioBtn_RequestBringIntoView;
        }

        private void ParamTwinRadioBtn_Loaded(object sender, RoutedEventArgs e)
        {
            // The weight changes only when the named part is found, so a template without it keeps
            // its default text.
            var text2 = VisualTreeHelper.GetChild<TextBlock>(_switcherCtrl, "PART_Text2"); ;
            if (text2 != null)
            {
                text2.FontWeight = FontWeights.Light;
            }

            RequestBringIntoView += ParamTwinRadioBtn_RequestBringIntoView;
        }

        private void ParamTwinRadioBtn_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops it from bubbling to an enclosing ScrollViewer, so
            // focusing inside this control does not scroll the panel.
            e.Handled = true;
        }

        private void Checked(object sender, RoutedEventArgs e)
        {
            var model = DataContext as ParamTwinRadioBtnModel;

            // The value is pushed only after load, only when the model allows events, and only
            // when the switch holds a definite state that differs from the model. Comparing with
            // model.Value keeps a change that came from the model from coming back as a new
            // command.
            if (IsLoaded && ((model != null) && model.IsEnableEvent()) &&
                (_switcherCtrl.IsChecked != null && _switcherCtrl.IsChecked.Value != model.Value))
            {
                model.Value = _switcherCtrl.IsChecked.Value;
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, model.Id, 0)));
            }
        }
    }
}
