/*
 * Shows a three-coordinate parameter. Clicking its header asks the host to make it the current
 * parameter when the model allows this. While loaded, the control marks RequestBringIntoView as
 * handled, so focus moving among its fields does not make ancestor scroll viewers scroll.
 */
using GuiElements.Commands;
using GuiElements.Panels.Model;
using System.Windows;
using System.Windows.Input;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Interaction logic for ParameterPoint3D.xaml
    /// </summary>
    internal partial class ParameterPoint3D
    {
        public ParameterPoint3D()
        {
            InitializeComponent();
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var parameter = DataContext as ParameterControlModel;
            // Without AllowedChangeCurrent the click is ignored and nothing is raised.
            if (parameter.AllowedChangeCurrent)
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.CURRENT_CHANGE, parameter.Id, 0)));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            RequestBringIntoView += ParameterPoint3D_RequestBringIntoView;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            RequestBringIntoView -= ParameterPoint3D_RequestBringIntoView;
        }

        private void ParameterPoint3D_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
