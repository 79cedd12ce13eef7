/*
 * Boolean property editor whose value is shown in a read-only text box and changed by spinning
 * through the model's values list or by double-clicking to invert it. The model is read from
 * DataContext at Loaded, and every handler except OnMouseEnter uses it without a null check, so
 * they rely on Loaded having run. Each change raises Property.CommandExecutedEvent with the model
 * Id, and mouse enter and leave raise window messages when the model asks for them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiUtils;

namespace GuiElements.Panels.PropertyControls
{
  internal partial class PropertyBoolean : UserControl
  {
    public PropertyBoolean()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Set only in OnLoaded and null before the control is loaded.
    /// </summary>
    private PropertyBooleanModel _model;
    /// <summary>
    /// Kept so that OnUnloaded removes the same delegate that OnLoaded added.
    /// </summary>
    private KeyEventHandler _keyDownHandler;

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      if (_model != null && _model.NeedMouseEnterLeaveMessage)
      {
        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSEENTER, 0, _model.PropId, MessageTargetEnum.window)));
      }
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      if (_model.NeedMouseEnterLeaveMessage)
      {
        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSELEAVE, 0, _model.PropId, MessageTargetEnum.window)));
      }
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
      // Arrow keys are acted on only while focus is inside the text box; otherwise the event
      // passes on untouched.
      if (_regExTextBox.IsKeyboardFocusWithin)
      {
        var isUpPressed = e.Key == Key.Up;
        var isDownPressed = e.Key == Key.Down;
        if (isUpPressed || isDownPressed)
        {
          // Up and Down are marked handled even when the box is editable, so they go no further
          // than this control.
          if (_regExTextBox.IsReadOnly)
          {
            // Up steps toward index 0 and Down toward the end, the same as the wheel below.
            SpinValuesList(isUpPressed ? -1 : 1);
            if (_model.IsAllowedSendNewValue)
            {
              RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
            }
          }

          e.Handled = true;
        }
      }
    }

    private void RegExTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
    {
      if (_regExTextBox.IsKeyboardFocusWithin && _regExTextBox.IsReadOnly)
      {
        // A positive Delta is treated like the Up key.
        var isUp = e.Delta > 0;
        SpinValuesList(isUp ? -1 : 1);
        if (_model.IsAllowedSendNewValue)
        {
          RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
        }
        e.Handled = true;
      }
    }

    private void SpinValuesList(int step)
    {
      // A list with one entry or none has nothing to spin to, and while the popup is open the step
      // is skipped.
      if (_model.ValuesListSize > 1 && !_inputFieldWrapper.IsPopupOpened())
      {
        var newIndex = _model.ValuesListSelectedIndex + step;
        // Moves out of range are dropped, not wrapped: with 3 entries at index 0, step -1 gives -1
        // and the index stays 0.
        if (newIndex >= 0 && newIndex < _model.ValuesListSize)
          _model.ValuesListSelectedIndex = newIndex;
      }
    }

    private void ValuesListSelectionChanged(int selectedIndex)
    {
      if (_model.IsAllowedSendNewValue)
      {
        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
      }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      _model = (PropertyBooleanModel)DataContext;
      _keyDownHandler = OnKeyDown;
      // handledEventsToo is true, so arrow keys still reach OnKeyDown after a child such as the
      // text box has handled them.
      AddHandler(KeyDownEvent, _keyDownHandler, true);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      if (_keyDownHandler != null)
      {
        RemoveHandler(KeyDownEvent, _keyDownHandler);
      }
    }

    private void PopupClosed()
    {
      // Returns focus to the text box because the arrow-key and wheel handlers act only while it
      // has keyboard focus.
      Keyboard.Focus(_regExTextBox);
    }

    /// <summary>
    /// True when the latest left press carried timestamp 1, the time PropertyControl gives its
    /// replayed press.
    /// </summary>
    private bool _lockDoubleClick;

    private void RegExTextBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (!_lockDoubleClick && e.ChangedButton == MouseButton.Left)
      {
        _model.InvertValue();
        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
      }
    }

    private void RegExTextBox_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // A double click whose press carries that timestamp does not invert the value.
      _lockDoubleClick = e.Timestamp == 1;
    }
  }
}
