/*
 * Code-behind for a text property editor that raises the property command event with the model's
 * Id. It does so on Enter, on stepping a read-only values list by key or wheel, on focus loss, on
 * list selection and on external-edit requests. The event is raised inline in each handler, and no
 * mouse enter/leave messages are sent. When the model asks for external editing on a field click,
 * a left press is consumed before it reaches the text box. Handlers added on Loaded are removed on
 * Unloaded.
 */
using System.Windows;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiElements.Utils.Events;

namespace GuiElements.Panels.PropertyControls
{
	internal partial class PropertyText
	{
		private PropertyTextModel _model;
		private KeyEventHandler _keyDownHandler;
		private MouseButtonEventHandler _previewMouseLeftButtonDownHandler;
		private RoutedEventHandler _validatorReplacedEvent;

		public PropertyText()
		{
			InitializeComponent();
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (_regExTextBox.IsKeyboardFocusWithin)
			{
				if (e.Key == Key.Return)
				{
					if (_model.IsAllowedSendNewValue)
					{
						RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
					}
					// Only validity is checked before focus moves to the host.
					if (_model.IsValidValue)
					{
						RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
					}
					e.Handled = true;
				}
				else if (e.Key == Key.Up || e.Key == Key.Down)
				{
					// Stepping and sending happen only for a read-only box, but the key is marked
					// handled either way.
					if (_regExTextBox.IsReadOnly)
					{
						SpinValuesList(e.Key == Key.Up ? -1 : 1);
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
			if (_regExTextBox.IsKeyboardFocusWithin)
			{
				// For an editable box the wheel event is left unhandled, so it keeps routing.
				if (_regExTextBox.IsReadOnly)
				{
					SpinValuesList(e.Delta > 0 ? -1 : 1);
					if (_model.IsAllowedSendNewValue)
					{
						RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
					}
					e.Handled = true;
				}
			}
		}

		private void RegExTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Acts only once focus has left the text box entirely, not when it moves between its
			// inner parts.
			if (!_regExTextBox.IsKeyboardFocusWithin)
			{
				if (_model.IsAllowedSendNewValue)
				{
					RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
				}
				else if (_model.IsNeedReestablishPropertyValue)
				{
					_model.Value = _model.PropertyValue;
				}
			}
		}

		private void SpinValuesList(int step)
		{
			// Needs at least two entries and a closed popup; an index stepped past either end is
			// discarded.
			if (_model.ValuesListSize > 1 && !_inputFieldWrapper.IsPopupOpened())
			{
				int newSelectedIndex = _model.ValuesListSelectedIndex + step;
				if (newSelectedIndex >= 0 && newSelectedIndex < _model.ValuesListSize)
				{
					_model.ValuesListSelectedIndex = newSelectedIndex;
				}
			}
		}

		private void ValuesListSelectionChanged(int selectedIndex)
		{
			// Sends without checking IsAllowedSendNewValue, unlike the other send paths here.
			RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// With as, a DataContext of another type gives null instead of throwing.
			_model = DataContext as PropertyTextModel;
			_keyDownHandler = OnKeyDown;
			// The true argument lets the handler see keys that inner controls have already
			// handled.
			AddHandler(KeyDownEvent, _keyDownHandler, true);
			_previewMouseLeftButtonDownHandler = OnPreviewMouseLeftButtonDown;
			AddHandler(PreviewMouseLeftButtonDownEvent, _previewMouseLeftButtonDownHandler);
			_validatorReplacedEvent = OnValidatorReplaced;
			AddHandler(TextBoxControl.ValidatorReplacedEvent, _validatorReplacedEvent);
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			if (_keyDownHandler != null)
			{
				RemoveHandler(KeyDownEvent, _keyDownHandler);
			}
			if (_previewMouseLeftButtonDownHandler != null)
			{
				RemoveHandler(PreviewMouseLeftButtonDownEvent, _previewMouseLeftButtonDownHandler);
			}
			if (_validatorReplacedEvent != null)
			{
				RemoveHandler(TextBoxControl.ValidatorReplacedEvent, _validatorReplacedEvent);
			}
		}

		private void PopupClosed()
		{
			Keyboard.Focus(_regExTextBox);
		}

		private void ExternalEditButton_OnClick(object sender, RoutedEventArgs e)
		{
			RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
		}

		private void OnPreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
		{
			// In this mode a press on the field becomes an external-edit request, and marking the
			// preview handled keeps the press from reaching the text box.
			if (_model.ExternalEditAtFieldClick)
			{
				RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
				e.Handled = true;
			}
		}

		private void OnValidatorReplaced(object sender, RoutedEventArgs e)
		{
			Validator validator = _regExTextBox.Validator;
			if (validator != null)
			{
				// Binds the replaced validator to the wrapper, and the event stops bubbling here.
				validator.UIElement = _inputFieldWrapper;
			}
			e.Handled = true;
		}
	}
}
