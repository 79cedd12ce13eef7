/*
 * Code-behind for a numeric property editor built around a spin control, turning Enter, Up/Down,
 * the wheel, focus loss and list selection into routed command events with the model's Id. The
 * model comes from DataContext on Loaded, so the mouse enter/leave messages are skipped until
 * then. Every send path is gated on IsAllowedSendNewValue and goes through SendNewValue.
 * SendNewValue also re-emits a leave/enter pair while the pointer is over the control. Key and
 * validator handlers are added on Loaded and removed on Unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiElements.Utils.Events;

namespace GuiElements.Panels.PropertyControls
{
	internal partial class PropertyNumeric
	{
		/// <summary>
		/// Null before OnLoaded; the mouse overrides test for this.
		/// </summary>
		private PropertyNumericModel _model;
		/// <summary>
		/// Stored so OnUnloaded removes exactly the delegate OnLoaded registered.
		/// </summary>
		private KeyEventHandler _keyDownHandler;
		private RoutedEventHandler _validatorReplacedEvent;

		public PropertyNumeric()
		{
			InitializeComponent();
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			if (_model != null)
			{
				if (_model.NeedMouseEnterLeaveMessage)
				{
					RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSEENTER, 0, _model.PropId, MessageTargetEnum.window)));
				}
			}
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			if (_model != null && _model.NeedMouseEnterLeaveMessage)
			{
				RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSELEAVE, 0, _model.PropId, MessageTargetEnum.window)));
			}
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			// Attached to the whole control, so keys are acted on only while focus is within the
			// spin control.
			if (_spinControl.IsKeyboardFocusWithin)
			{
				if (e.Key == Key.Return)
				{
					if (_model.IsAllowedSendNewValue)
					{
						SendNewValue();
					}
					// Focus goes to the host only when the value is valid and not NaN; otherwise
					// it stays in the field.
					if (_model.IsValidValue && !_model.IsNanValue)
					{
						RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
					}
					e.Handled = true;
				}
				else if (e.Key == Key.Up || e.Key == Key.Down)
				{
					// List stepping happens only for a read-only spin control, but the send check
					// below runs in both cases.
					if (_spinControl.IsReadOnly)
					{
						SpinValuesList(e.Key == Key.Up ? -1 : 1);
					}
					if (_model.IsAllowedSendNewValue)
					{
						SendNewValue();
					}
					e.Handled = true;
				}
			}
		}

		private void SpinControl_OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (_spinControl.IsKeyboardFocusWithin)
			{
				if (_spinControl.IsReadOnly)
				{
					// Wheel forward (positive delta) gives step -1, matching the Up key.
					SpinValuesList(e.Delta > 0 ? -1 : 1);
				}
				if (_model.IsAllowedSendNewValue)
				{
					SendNewValue();
				}
				e.Handled = true;
			}
		}

		private void SpinControl_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// The bubbling event also fires when focus moves between inner parts, so nothing
			// happens unless focus has left the spin control.
			if (!_spinControl.IsKeyboardFocusWithin)
			{
				if (_model.IsAllowedSendNewValue)
				{
					SendNewValue();
				}
				else if (_model.IsNeedReestablishPropertyValue)
				{
					// If the value may not be sent, the display is reset to the current property
					// value.
					_model.Value = _model.PropertyValue;
				}
			}
		}

		private void ValuesListSelectionChanged(int selectionIndex)
		{
			if (_model.IsAllowedSendNewValue)
			{
				SendNewValue();
			}
		}

		private void SpinValuesList(int step)
		{
			// Requires two or more entries and a closed popup. Example: size 4, index 3, step +1
			// gives 4, which is not below 4, so index 3 is kept.
			if (_model.ValuesListSize > 1 && !_inputFieldWrapper.IsPopupOpened())
			{
				int newSelectedIndex = _model.ValuesListSelectedIndex + step;

				if (newSelectedIndex >= 0 && newSelectedIndex < _model.ValuesListSize)
				{
					_model.ValuesListSelectedIndex = newSelectedIndex;
				}
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			_model = (PropertyNumericModel)DataContext;
			_keyDownHandler = OnKeyDown;
			// Passing true makes the handler run even for keys that inner controls have already
			// handled.
			AddHandler(KeyDownEvent, _keyDownHandler, true);
			_validatorReplacedEvent = OnValidatorReplaced;
			AddHandler(TextBoxControl.ValidatorReplacedEvent, _validatorReplacedEvent);
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			if (_keyDownHandler != null)
			{
				RemoveHandler(KeyDownEvent, _keyDownHandler);
			}
			if (_validatorReplacedEvent != null)
			{
				RemoveHandler(TextBoxControl.ValidatorReplacedEvent, _validatorReplacedEvent);
			}
		}

		private void PopupClosed()
		{
			Keyboard.Focus(_spinControl);
		}

		private void OnValidatorReplaced(object sender, RoutedEventArgs e)
		{
			Validator validator = _spinControl.Validator;
			if (validator != null)
			{
				// The new validator is bound to the wrapper element, and the event is marked
				// handled so it stops bubbling here.
				validator.UIElement = _inputFieldWrapper;
			}
			e.Handled = true;
		}

		private void SendNewValue()
		{
			RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
			// While hovered, leave then enter messages follow the value command for the same
			// property.
			if (_model.NeedMouseEnterLeaveMessage && IsMouseOver)
			{
				RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSELEAVE, 0, _model.PropId, MessageTargetEnum.window)));
				RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSEENTER, 0, _model.PropId, MessageTargetEnum.window)));
			}
		}
	}
}
