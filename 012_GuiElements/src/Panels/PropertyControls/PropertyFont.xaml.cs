/*
 * Font property editor that raises Property.CommandExecutedEvent with the model Id when the combo
 * box selection changes, but only after Loaded has stored the model and when the model allows
 * events.
 */
using System.Windows;
using System.Windows.Controls;
using GuiElements.Commands;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.PropertyControls
{
  /// <summary>
  /// Interaction logic for PropertyFont.xaml
  /// </summary>
  internal partial class PropertyFont : UserControl
  {
    private PropertyFontModel _model;

    public PropertyFont()
    {
      InitializeComponent();
    }

    private void FontComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Selection changes raised before the control is loaded are ignored.
      if (IsLoaded)
      {
        if (_model != null && _model.IsEnableEvent())
        {
          RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
        }
      }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      _model = (PropertyFontModel)DataContext;
    }
  }
}
