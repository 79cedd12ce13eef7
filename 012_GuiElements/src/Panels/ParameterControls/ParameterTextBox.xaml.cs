/*
 * Edits a ParameterTextBoxModel value and reports it as NEW_VALUE on Return, or on losing focus
 * when the value is valid and changed. A read-only field instead steps through the model's values
 * list with the arrow keys or the mouse wheel, reporting according to SpinMessageType. OnLoaded
 * binds the model, points the validator at the input wrapper and attaches key,
 * validator-replacement and bring-into-view handlers, which OnUnloaded removes. Gaining and losing
 * keyboard focus are reported as DEPRECATED_API_KEYBOARD_FOCUS with 1 and 0.
 */
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiElements.Utils.Events;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.Panels.ParameterControls {
    /// <summary>
    /// Interaction logic for ParameterTextBox.xaml
    /// </summary>
    internal partial class ParameterTextBox
    {
        private ParameterTextBoxModel _model;

        /// <summary>
        /// The delegates are stored so that OnUnloaded can remove the same instances it added.
        /// </summary>
        private KeyEventHandler _keyDownHandler;
        private PredefinedInputNavigator _preInputNavigator;
        private RoutedEventHandler _validatorReplacedEvent;

        public ParameterTextBox()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);
            // Keeps the model's IsVisible matching the control, but only after loading, since
            // OnLoaded sets the initial value.
            if (IsLoaded && e.Property == IsVisibleProperty)
            {
                if (_model != null)
                    _model.IsVisible = IsVisible;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Wheel up moves to the previous entry (step -1) and wheel down to the next; this
            // applies only to a focused read-only field.
            if (TextField.IsKeyboardFocused && TextField.IsReadOnly)
            {
                StepValue(e.Delta > 0 ? -1 : 1);
                e.Handled = true;
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (TextField.IsKeyboardFocused)
            {
                if (e.Key == Key.Return)
                {
                    // An invalid value swallows Return without sending anything. A valid one sends
                    // NEW_VALUE only if changed, advances the predefined-input navigator when this
                    // model is its current item, and then asks for focus to go to the MDI host.
                    if (_model.IsValidValue)
                    {
                        if (_model.IsValueChanged)
                        {
                            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, 0)));

                            if (_preInputNavigator != null && _preInputNavigator.IsCurrentPredefinedInputItem(_model))
                                _preInputNavigator.GoToNextItem();
                        }

                        RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
                    }
                    e.Handled = true;
                }
                else if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    // Up and Down are consumed even in an editable field, but they step the value
                    // only when it is read-only.
                    if (TextField.IsReadOnly)
                    {
                        StepValue(e.Key == Key.Up ? -1 : 1);
                    }
                    e.Handled = true;
                }
            }
        }

        private void TextField_OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.DEPRECATED_API_KEYBOARD_FOCUS, _model.Id, 1)));
        }

        private void TextBox_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // An unchanged or invalid value is not sent. If the validator requests it, the model
            // Value is reset to ParamValue, which drops the typed text.
            if (_model.IsValidValue && _model.IsValueChanged) {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, 0)));
            } else if (_model.Validator != null && _model.Validator.InsertValidValueOnLostFocus) {
                _model.Value = _model.ParamValue;
            }

            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.DEPRECATED_API_KEYBOARD_FOCUS, _model.Id, 0)));
        }

        private void OnValueChangedBySpin()
        {
            // The third parameter carries the selected list index, so the host receives the new
            // position and not the text.
            if (_model.SpinMessageType != SpinMessageType.No)
            {
                if (_model.SpinMessageType == SpinMessageType.NewValue)
                {
                    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, _model.ValuesListSelectedIndex)));
                }
                else if (_model.SpinMessageType == SpinMessageType.SpinNewValue)
                {
                    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.SPIN_NEW_VALUE, _model.Id, _model.ValuesListSelectedIndex)));
                }
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The cast requires DataContext to be a ParameterTextBoxModel or null; with null, the
            // model-related setup is skipped.
            _model = (ParameterTextBoxModel)DataContext;
            if (_model != null)
            {
                _model.IsVisible = IsVisible;
                // Mirrors the caret selection into the model on every change.
                TextField.SelectionChanged += delegate(object o, RoutedEventArgs args) { _model.SelectionStart = TextField.SelectionStart; _model.SelectionLength = TextField.SelectionLength; };
            }
            Validator validator = TextField.Validator;
            if(validator != null)
            {
                validator.UIElement = PART_InputFieldWrapper;
            }
            _keyDownHandler = new KeyEventHandler(OnKeyDown);
            // Registered with handledEventsToo set to true, so OnKeyDown still runs when an inner
            // control has already handled the key.
            AddHandler(KeyDownEvent, _keyDownHandler, true);

            _validatorReplacedEvent = new RoutedEventHandler(OnValidatorReplaced);
            AddHandler(TextBoxControl.ValidatorReplacedEvent, _validatorReplacedEvent);

            RequestBringIntoView += ParameterTextBox_RequestBringIntoView;
            _preInputNavigator = PredefinedInputNavigator.GetPredefinedInputNavigator(this);
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_keyDownHandler != null)
                RemoveHandler(KeyDownEvent, _keyDownHandler);
            if (_validatorReplacedEvent != null)
                RemoveHandler(TextBoxControl.ValidatorReplacedEvent, _validatorReplacedEvent);
            RequestBringIntoView -= ParameterTextBox_RequestBringIntoView;
        }

        private void ParameterTextBox_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        private void ValuesListSelectionChanged(int selectedIndex)
        {
            // A selection from the values list is sent only when it actually changed the value.
            if (_model.IsValueChanged)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, _model.ValuesListSelectedIndex)));
            }
        }

        private void StepValue(int step) {

            // Stepping needs at least two entries and a closed popup, and it stops at the ends
            // instead of wrapping. Example: size 3 at index 2 with step +1 gives 3, which is out
            // of range, so nothing happens.
            if (_model.ValuesListSize > 1 && !PART_InputFieldWrapper.IsPopupOpened()) {
                var selectedIndex = _model.ValuesListSelectedIndex + step;
                if (selectedIndex >= 0 && selectedIndex < _model.ValuesListSize) {
                    _model.ValuesListSelectedIndex = selectedIndex;
                    OnValueChangedBySpin();
                }
            }
        }

        private void PopupClosed()
        {
            // Returns keyboard focus to the text field once the popup closes.
            Keyboard.Focus(TextField);
        }

        private void OnValidatorReplaced(object sender, RoutedEventArgs e)
        {
            // A replacement validator must be pointed at the wrapper again, as in OnLoaded; the
            // event is marked handled so it stops here.
            Validator validator = TextField.Validator;
            if (validator != null)
            {
                validator.UIElement = PART_InputFieldWrapper;
            }
            e.Handled = true;
        }
    }
}
