/*
 * Reports pointer enter and leave as process messages when the model asks for them, and raises the
 * selected item's command when the selection changes. A selection change is forwarded only after
 * the control has loaded and only while the model allows events, so selections made while the
 * control is being set up raise nothing. The mouse handlers cast DataContext to the base
 * ParameterControlModel. The selection handler needs the more specific ParameterImageComboModel
 * and quietly does nothing for any other DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Interaction logic for ParameterImageComboBox.xaml
    /// </summary>
    internal partial class ParameterImageComboBox : UserControl
    {
        public ParameterImageComboBox()
        {
            InitializeComponent();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            ParameterControlModel model = (ParameterControlModel)DataContext;
            if (model != null && model.NeedMouseEnterLeaveMessage)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.PRM_WPAR_CONTROL_MOUSEENTER, model.Id, 0)));
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            ParameterControlModel model = (ParameterControlModel)DataContext;
            if (model != null && model.NeedMouseEnterLeaveMessage)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.PRM_WPAR_CONTROL_MOUSELEAVE, model.Id, 0)));
            }
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ParameterImageComboModel model = DataContext as ParameterImageComboModel;
            if (model != null && model.IsEnableEvent() && IsLoaded)
            {
                BaseButtonModel currentItem = model.CurrentItem;
                if (currentItem != null)
                {
                    // The routed event carries the current item's own command, not a message built
                    // here, so each item decides what is sent.
                    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, currentItem.Command));                    
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            RequestBringIntoView += ParameterImageComboBox_RequestBringIntoView;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            RequestBringIntoView -= ParameterImageComboBox_RequestBringIntoView;
        }

        private void ParameterImageComboBox_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Stops an enclosing ScrollViewer from scrolling this control into view when it gets
            // focus.
            e.Handled = true;
        }

    }
}
