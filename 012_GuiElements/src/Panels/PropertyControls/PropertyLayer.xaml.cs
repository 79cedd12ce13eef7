/*
 * Turns a selection change in the layer control into a routed Property.CommandExecutedEvent that
 * carries the Id of the bound PropertyLayerModel, so an ancestor can handle it as a property
 * command.
 */
#region using

using System.Windows;
using System.Windows.Controls;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.Utils.Events;

#endregion

namespace GuiElements.Panels.PropertyControls
{
    /// <summary>
    ///     Interaction logic for PropertyLayer.xaml
    /// </summary>
    internal partial class PropertyLayer : UserControl
    {
        public PropertyLayer()
        {
            InitializeComponent();
        }

        private void PropertyLayer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var model = DataContext as PropertyLayerModel;
            // Does nothing before the control is loaded, when DataContext is not a
            // PropertyLayerModel, or when the model has events disabled.
            if (IsLoaded && model != null && model.IsEnableEvent())
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(model.Id)));
            }
        }
    }
}
