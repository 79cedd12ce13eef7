/*
 * Color property editor that raises Property.CommandExecutedEvent with the model Id when the color
 * box changes, once the control has loaded and the model allows events.
 */
using System.Windows;
using System.Windows.Controls;
using GuiElements.Commands;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.PropertyControls
{
  /// <summary>
  /// Interaction logic for PropertyColorBox.xaml
  /// </summary>
  internal partial class PropertyColor : UserControl
  {
    private PropertyColorModel _model;

    public PropertyColor()
    {
      InitializeComponent();
    }

    private void ColorBox_ColorChanged(object sender, RoutedEventArgs e)
    {
      // The IsLoaded check guards _model, which stays null until OnLoaded runs.
      if (IsLoaded && _model.IsEnableEvent())
      {
        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
      }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      _model = (PropertyColorModel)DataContext;
    }
  }
}
