/*
 * The toolbar's code-behind turns user input into routed command events. Releasing the middle
 * mouse button over the control raises CommandExecutedEvent carrying CREATE_BUTTON. Changing an
 * image combo box selection raises the same event with the combo model's selected command. The
 * mouse handler is attached on Loaded and detached on Unloaded, so it is only live while the
 * control is in the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.ContextPanel;

namespace GuiElements.AuxiliaryToolBar {
    /// <summary>
    /// Interaction logic for AuxiliaryToolBar.xaml
    /// </summary>
    internal partial class AuxiliaryToolBar : UserControl {
        public AuxiliaryToolBar() {
            InitializeComponent();
            Loaded += AuxiliaryToolBar_Loaded;
            Unloaded += AuxiliaryToolBar_Unloaded;
        }
        private void AuxiliaryToolBar_MouseUp(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Middle) {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new WmCommandParams(MainWindowCommands.CREATE_BUTTON)));
                // Marking the event handled stops the middle-click from bubbling on to parent
                // elements.
                e.Handled = true;
            }
        }
        private void AuxiliaryToolBar_Loaded(object sender, RoutedEventArgs e) {
            MouseUp += AuxiliaryToolBar_MouseUp;
        }
        private void AuxiliaryToolBar_Unloaded(object sender, RoutedEventArgs e) {
            MouseUp -= AuxiliaryToolBar_MouseUp;
        }
        private void ImageComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // If the sender's DataContext is not a ContextPanelImageComboModel, the cast yields
            // null and no event is raised.
            var model = ((FrameworkElement)sender).DataContext as ContextPanelImageComboModel;
            if (model != null && model.SelectedCommand != null) {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, model.SelectedCommand));
            }
        }
    }

}
