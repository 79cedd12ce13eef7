/*
 * Image combo box property editor that reports selection changes and, when the model asks, mouse
 * enter and leave as window messages, all through Property.CommandExecutedEvent. Unlike the other
 * editors it keeps no model field and reads DataContext on every event, so it follows any later
 * DataContext change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.PropertyControls
{
  /// <summary>
  /// Interaction logic for PropertyImageComboBox.xaml
  /// </summary>
  internal partial class PropertyImageComboBox : UserControl
  {
    public PropertyImageComboBox()
    {
      InitializeComponent();
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      // A DataContext of another type makes this cast throw, while a null DataContext is allowed
      // and sends nothing.
      var model = (PropertyControlModel)DataContext;
      if (model != null && model.NeedMouseEnterLeaveMessage)
      {
        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSEENTER, 0, model.PropId, MessageTargetEnum.window)));
      }
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      var model = (PropertyControlModel)DataContext;
      if (model != null && model.NeedMouseEnterLeaveMessage)
      {
        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSELEAVE, 0, model.PropId, MessageTargetEnum.window)));
      }
    }

    private void ComboBoxImage_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (IsLoaded)
      {
        // The IsLoaded check keeps a selection made while the control is still being built from
        // being reported.
        var model = (PropertyImageComboBoxModel)DataContext;
        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(model.Id)));
      }
    }
  }
}
