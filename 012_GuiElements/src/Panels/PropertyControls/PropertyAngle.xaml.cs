/*
 * Code-behind for an angle property editor that turns keyboard, wheel, focus and list-selection
 * activity into routed command events carrying the model's Id. The model is read from DataContext
 * on Loaded, and until then the mouse enter and leave overrides raise nothing. Enter, Up/Down, the
 * wheel, focus loss and list selection all lead to SendNewValue. SendNewValue raises the property
 * command and, while the pointer is over the control, also emits a leave/enter message pair.
 * Handlers attached on Loaded are removed on Unloaded through the stored delegates.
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
	internal partial class PropertyAngle
	{
		/// <summary>
		/// Stays null until OnLoaded runs, which is why the mouse overrides check it first.
		/// </summary>
		private PropertyAngleModel _model;
		/// <summary>
		/// Kept so OnUnloaded can remove the same delegate instance that OnLoaded added.
		/// </summary>
		private KeyEventHandler _keyDownHandler;
		private RoutedEventHandler _validatorReplacedEvent;

		public PropertyAngle()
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
			// The handler is attached to the whole control, so keys count only while focus is
			// inside the angle editor.
			if (_angleControl.IsKeyboardFocusWithin)
			{
				if (e.Key == Key.Return)
				{
					if (_model.IsAllowedSendNewValue)
					{
						SendNewValue();
					}
					// Focus moves to the host only for a valid, non-NaN value, so an invalid entry
					// keeps focus in the field.
					if (_model.IsValidValue && !_model.IsNanValue)
					{
						RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
					}
					e.Handled = true;
				}
				else if (e.Key == Key.Up || e.Key == Key.Down)
				{
					// The values list is stepped only when the field is read-only; after that, any
					// non-NaN value is sent whether or not the list moved.
					if (_angleControl.IsReadOnly)
					{
						SpinValuesList(e.Key == Key.Up ? -1 : 1);
					}
					if (!_model.IsNanValue)
					{
						SendNewValue();
					}
					e.Handled = true;
				}
			}
		}

		private void AngleControl_OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (_angleControl.IsKeyboardFocusWithin)
			{
				if (_angleControl.IsReadOnly)
				{
					// A positive delta (wheel rolled forward) gives step -1, the same direction as
					// the Up key.
					SpinValuesList(e.Delta > 0 ? -1 : 1);
				}
				if (!_model.IsNanValue)
				{
					SendNewValue();
				}
				e.Handled = true;
			}
		}

		private void AngleControl_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// LostKeyboardFocus bubbles up from inner elements, so this check ignores focus moving
			// between parts of the editor and acts only once focus has left it.
			if (!_angleControl.IsKeyboardFocusWithin)
			{
				if (_model.IsAllowedSendNewValue)
				{
					SendNewValue();
				}
				else if (_model.IsNeedReestablishPropertyValue)
				{
					// When the value may not be sent, the shown value is reset to the property's
					// current value.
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
			// Needs at least two entries and a closed popup. Example: size 3, index 0, step -1
			// gives -1, which is out of range, so the selection stays; step +1 gives index 1.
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
			_model = (PropertyAngleModel)DataContext;
			_keyDownHandler = OnKeyDown;
			// The true argument also delivers key presses that inner controls have already marked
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
			Keyboard.Focus(_angleControl);
		}

		private void OnValidatorReplaced(object sender, RoutedEventArgs e)
		{
			Validator validator = _angleControl.Validator;
			if (validator != null)
			{
				// Points the new validator's UIElement at the wrapper, and marking the event
				// handled stops it bubbling further.
				validator.UIElement = _inputFieldWrapper;
			}
			e.Handled = true;
		}

		private void SendNewValue()
		{
			RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
			// Emits leave and then enter for the same property while the pointer is still over the
			// control.
			if (_model.NeedMouseEnterLeaveMessage && IsMouseOver)
			{
				RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSELEAVE, 0, _model.PropId, MessageTargetEnum.window)));
				RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSEENTER, 0, _model.PropId, MessageTargetEnum.window)));
			}
		}
	}
}
