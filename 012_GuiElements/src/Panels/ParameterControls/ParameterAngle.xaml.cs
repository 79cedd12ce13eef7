/*
 * Turns user actions on an angle input field into process messages sent up the tree as
 * CommandExecutedEvent, each tagged with the model's Id. Enter, arrow keys, the mouse wheel,
 * losing focus, the fix button and selecting from the values list each decide whether to send
 * NEW_VALUE or SPIN_NEW_VALUE, based on flags in the model. The values sent carry the values
 * list's selected index. Committed values are also added to the shared ViewModelListsCache, keyed
 * by the same Id, and the selected index is re-synced from it. OnLoaded fetches the model and
 * attaches the key, validator and bring-into-view handlers, and OnUnloaded removes them again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiElements.Utils.Events;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Interaction logic for ParameterAngle.xaml
    /// </summary>
    internal partial class ParameterAngle : UserControl
    {
        /// <summary>
        /// Set from DataContext in OnLoaded. The handlers that run before that, or when DataContext
        /// is null, rely on the null checks in OnPropertyChanged and the mouse-enter/leave
        /// overrides.
        /// </summary>
        private ParameterAngleModel _model;
        private PredefinedInputNavigator _preInputNavigator;
        private KeyEventHandler _keyDownHandler;
        private RoutedEventHandler _validatorReplacedEvent;

        public ParameterAngle()
        {

            InitializeComponent();
        }


        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Copies visibility into the model only after loading; OnLoaded copies the initial
            // value itself.
            if (IsLoaded && 
                e.Property == IsVisibleProperty &&
                _model != null)
            {
                _model.IsVisible = IsVisible;
            }
        }


        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (_model != null && _model.NeedMouseEnterLeaveMessage)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.PRM_WPAR_CONTROL_MOUSEENTER, _model.Id, 0)));
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (_model != null && _model.NeedMouseEnterLeaveMessage)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.PRM_WPAR_CONTROL_MOUSELEAVE, _model.Id, 0)));
            }
        }

        /// <summary>
        /// Registered with handledEventsToo, so it also sees keys that the inner text box has
        /// already handled.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Keys pressed while focus is elsewhere in this control, such as on the fix button,
            // are ignored.
            if (!PART_AngleControl.IsKeyboardFocusWithin)
            {
                return;
            }

            if (e.Key == Key.Return)
            {
                // Enter commits the value, caches it, moves the predefined-input sequence on if
                // this field is its current item, and then sends focus to the MDI host. If the
                // model does not allow sending, focus moves only when the value is valid and not
                // NaN.
                if (_model.IsAllowedSendNewValueOnEnter)
                {
                    SendNewValue(SpinMessageType.NewValue);
                    AddValueToListsCache();
                    if (_preInputNavigator != null && _preInputNavigator.IsCurrentPredefinedInputItem(_model))
                    {
                        _preInputNavigator.GoToNextItem();
                    }
                    RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
                }
                else if (_model.IsValidValue && !_model.IsNanValue)
                {
                    RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Down)
            {
                // In read-only mode the value is chosen from the list. Up moves to the previous
                // entry (-1) and Down to the next (+1).
                if (PART_AngleControl.IsReadOnly)
                {
                    SpinValuesList(e.Key == Key.Up ? -1 : 1);
                }

                if (_model.IsAllowedSendNewValueOnEnter)
                {
                    // The model's SpinMessageType may be No, in which case SendNewValue sends
                    // nothing.
                    SendNewValue(_model.SpinMessageType);
                }

                e.Handled = true;
            }
        }

        private void AngleControl_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (PART_AngleControl.IsKeyboardFocusWithin)
            {
                if (PART_AngleControl.IsReadOnly)
                {
                    // A positive Delta (wheel turned away from the user) steps back, the same as
                    // the Up key.
                    SpinValuesList(e.Delta > 0 ? -1 : 1);
                }

                if (_model.IsAllowedSendNewValueOnEnter)
                {
                    SendNewValue(_model.SpinMessageType);
                }

                e.Handled = true;
            }
        }

        private void AngleControl_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Skips committing when focus only moved within the angle control or onto the fix
            // button, or while the context menu is open. Choosing a menu entry therefore does not
            // commit the value too early.
            if (!PART_AngleControl.IsKeyboardFocusWithin &&
                !PART_InputFieldWrapper.FixButton.IsKeyboardFocused)
            {
                if (PART_AngleControl.ContextMenu == null || !PART_AngleControl.ContextMenu.IsOpen)
                {
                    // Exactly one of three outcomes happens: send the value and cache it, restore
                    // the parameter value, or only cache the value.
                    if (_model.IsAllowedSendNewValueOnLostFocus)
                    {
                        SendNewValue(SpinMessageType.NewValue);
                        AddValueToListsCache();
                    }
                    else if (_model.IsNeedReestablishParamValue)
                    {
                        _model.ReestablishParamValue();
                    }
                    else
                    {
                        AddValueToListsCache();
                    }
                }
            }

        }

        private void ValuesListSelectionChanged(int selectionIndex)
        {
            // The new index has already reached the model; SendNewValue reads it from
            // ValuesListSelectedIndex rather than from the argument.
            if (_model.IsAllowedSendNewValueOnEnter)
            {
                SendNewValue(SpinMessageType.NewValue);
            }
        }

        private void FixButtonClick()
        {
            // When the control is already in the fix state, the button sends FIXED with value 0;
            // otherwise it commits and caches the current value.
            if (_model.State == ProcessControlState.ps_fix)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.FIXED, _model.Id, 0)));
            }
            else
            {
                SendNewValue(SpinMessageType.NewValue);
                AddValueToListsCache();
            }
        }

        private void SendNewValue(SpinMessageType type)
        {
            // SpinMessageType.No sends nothing and leaves the model untouched.
            if (type != SpinMessageType.No)
            {
                _model.InitParamExpression();
                // Records which kind of message went out last. NewValue maps to NEW_VALUE and
                // every other non-No type maps to SPIN_NEW_VALUE.
                _model.LastNewValueMessage = type;
                uint msg = type == SpinMessageType.NewValue ? ProcessMessages.NEW_VALUE : ProcessMessages.SPIN_NEW_VALUE;
                // The third argument is the values list's selected index, not the angle itself.
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(msg, _model.Id, _model.ValuesListSelectedIndex)));
                if (_model.NeedMouseEnterLeaveMessage && IsMouseOver)
                {
                    //Дважды отправить сообщения о mouse enter/leave, т.к. erti ждем именно такой последовательности событий 
                    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.PRM_WPAR_CONTROL_MOUSELEAVE, _model.Id, 0)));
                    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.PRM_WPAR_CONTROL_MOUSEENTER, _model.Id, 0)));
                }
            }
        }

        private void AddValueToListsCache()
        {
            // Requires a list registered for this Id and a value that is not NaN. Afterwards the
            // selected index is re-read, so the list selection points at the value just added.
            if (ViewModelListsCache.IsExistList(_model.Id) && !double.IsNaN(_model.Value))
            {
                ViewModelListsCache.AddValue(_model.Id, _model.Value, true);
                _model.ValuesListSelectedIndex = ViewModelListsCache.GetIndexByValue(_model.Id, _model.Value);
            }
        }

        private void SpinValuesList(int step)
        {
            // Needs at least two entries and a closed popup. The index does not wrap: with size 3
            // and index 2, a step of +1 gives 3, which fails the bounds check, so the index stays
            // 2.
            if (_model.ValuesListSize > 1 && !PART_InputFieldWrapper.IsPopupOpened())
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
            // A hard cast: a DataContext of another type throws here, while null simply leaves
            // _model null.
            _model = (ParameterAngleModel)DataContext;
            if (_model != null)
            {
                _model.IsVisible = IsVisible;
                _model.SetFixButtonEnable();
            }

            // The delegates are kept in fields so that OnUnloaded removes the same handlers it
            // added.
            _keyDownHandler = OnKeyDown;
            AddHandler(KeyDownEvent, _keyDownHandler, true);
            _validatorReplacedEvent = OnValidatorReplaced;
            AddHandler(TextBoxControl.ValidatorReplacedEvent, _validatorReplacedEvent);
            RequestBringIntoView += ParameterAngle_RequestBringIntoView;
            // Looked up for this element on every load; it can be null, which the Enter handling
            // checks for.
            _preInputNavigator = PredefinedInputNavigator.GetPredefinedInputNavigator(this);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The null checks cover an Unloaded event that arrives without a preceding Loaded.
            if (_keyDownHandler != null)
            {
                RemoveHandler(KeyDownEvent, _keyDownHandler);
            }
            if (_validatorReplacedEvent != null)
            {
                RemoveHandler(TextBoxControl.ValidatorReplacedEvent, _validatorReplacedEvent);
            }
            RequestBringIntoView -= ParameterAngle_RequestBringIntoView;
        }

        private void ParameterAngle_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        private void PopupClosed()
        {
            // Puts keyboard focus back in the angle control so OnKeyDown's focus check passes
            // again after the popup closes.
            Keyboard.Focus(PART_AngleControl);
        }

        private void ToleranceClick()
        {
            // Focus is sent away first, so any lost-focus commit can happen before the tolerance
            // command is raised.
            RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, _model.ToleranceClickCommand));
        }

        private void OnValidatorReplaced(object sender, RoutedEventArgs e)
        {
            Validator validator = PART_AngleControl.Validator;
            if (validator != null)
            {
                // Points the newly set validator at the wrapper element. Marking the event handled
                // keeps it from reaching outer controls.
                validator.UIElement = PART_InputFieldWrapper;
            }
            e.Handled = true;
        }


    }
}
