/*
 * Commits toolbar text box edits by raising CommandExecutedEvent with the model's own Command,
 * after setting its LParam to the current values-list index. The model is cast from DataContext on
 * each call and is never cached. Return and loss of focus send the current value if the model
 * allows it, and loss of focus can revert to AppliedValue instead. When IsReadOnly is set, Up,
 * Down and the mouse wheel step through the values list by index and send each step at once.
 * Loaded adds the key and validator handlers, and Unloaded removes them.
 */
using GuiElements.Commands;
using GuiElements.UIControls;
using System;
using System.Windows;
using System.Windows.Input;
using GuiElements.Utils;
using GuiElements.Utils.Events;

namespace GuiElements.ToolBarElements
{
    /// <summary>
    /// Interaction logic for ToolBarTextBox.xaml
    /// </summary>
    internal partial class ToolBarTextBox
    {
        /// <summary>
        /// When true, the arrow keys and the mouse wheel step through the values list instead of
        /// leaving the text alone.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ToolBarTextBox),
                new UIPropertyMetadata(false));

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        private KeyEventHandler _keyDownHandler;
        private RoutedEventHandler _validatorReplacedEvent;

        public ToolBarTextBox()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void KeyDownHandler(object sender, KeyEventArgs e)
        {
            ToolBarTextBoxModel model = (ToolBarTextBoxModel)DataContext;
            // Return commits only when the inner text box itself has keyboard focus, while Up and
            // Down skip that focus check.
            if (_textBoxControl.IsKeyboardFocused && e.Key == Key.Return)
            {
                if (model.IsAllowedSendNewValue)
                {
                    SendValueChangedEvent();                    
                    RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
                }
                e.Handled = true;
            }
            // Up and Down are marked handled even when the control is not read-only, so ordinary
            // handlers never receive them.
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                if (IsReadOnly)
                {
                    // Up selects the previous entry (index - 1) and Down selects the next one.
                    StepValue(e.Key == Key.Up ? -1 : 1);
                }
                e.Handled = true;
            }
        }

        private void TextBlock_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (IsKeyboardFocusWithin && IsReadOnly)
            {
                // Wheel stepping requires keyboard focus inside the control, which
                // TextBlock_PreviewMouseDown supplies on click; a positive Delta (wheel up)
                // selects the previous entry.
                StepValue(e.Delta > 0 ? -1 : 1);
                e.Handled = true;
            }
        }

        private void TextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Keyboard.Focus(sender as IInputElement);
        }

        private void TextBoxControl_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ToolBarTextBoxModel model = (ToolBarTextBoxModel)DataContext;
            if (model.IsAllowedSendNewValue)
            {
                SendValueChangedEvent();
            }
            else if (model.IsNeedReestablishValue)
            {
                model.Value = model.AppliedValue;
            }
        }

        private void OnValuesListSelectionChanged(int selectionIndex)
        {
            if (((ToolBarTextBoxModel)DataContext).IsAllowedSendNewValue)
            {
                SendValueChangedEvent();
            }
        }

        private void SendValueChangedEvent()
        {
            ToolBarTextBoxModel model = (ToolBarTextBoxModel)DataContext;

            model.AppliedValue = model.Value;
            // LParam carries the selected list index, so the receiver gets the list position along
            // with the command.
            model.Command.LParam = model.ValuesListSelectedIndex;

            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, model.Command));
        }

        private void StepValue(int step)
        {
            ToolBarTextBoxModel model = (ToolBarTextBoxModel)DataContext;
            // Stepping needs at least two entries and is skipped while the wrapper's popup is
            // open.
            if (model.ValuesListSize > 1 && !_inputFieldWrapper.IsPopupOpened())
            {
                var newValue = model.ValuesListSelectedIndex + step;
                // Out-of-range steps are dropped rather than wrapped: with 3 entries at index 2,
                // Down gives 3, which fails the bound, so nothing is sent.
                if (newValue >= 0 && newValue < model.ValuesListSize)
                {
                    model.ValuesListSelectedIndex = newValue;
                    SendValueChangedEvent();
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _keyDownHandler = KeyDownHandler;
            // handledEventsToo is true, so keys already handled by the inner text box still reach
            // this handler.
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

        private void OnValidatorReplaced(object sender, RoutedEventArgs e)
        {
            // Points the new validator at the wrapper element instead of the text box, and stops
            // the event from bubbling further.
            Validator validator = _textBoxControl.Validator;
            if (validator != null)
            {
                validator.UIElement = _inputFieldWrapper;
            }
            e.Handled = true;
        }
    }
}
