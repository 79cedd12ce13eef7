/*
 * Turns edits in a toolbar combo spin control into a command. Return, Up, Down, the mouse wheel,
 * loss of focus and a list selection each check the model's IsAllowedSendNewValue, and if it is
 * set they copy Value into AppliedValue and raise CommandExecutedEvent with a
 * TOOLBAR_CONTROL_NEW_VALUE message for the work view. The model is taken from DataContext only on
 * Loaded, so every handler depends on Loaded having run first. Loaded also subscribes the model's
 * value list and registers the key and validator handlers, and Unloaded removes them and
 * unsubscribes.
 */
using GuiElements.Commands;
using GuiElements.UIControls;
using System;
using System.Windows;
using System.Windows.Input;
using GuiElements.Utils;
using GuiElements.Utils.Events;
using System.Windows.Controls;

namespace GuiElements.ToolBarElements
{
    /// <summary>
    /// Interaction logic for ToolBarComboControl.xaml
    /// </summary>
    public partial class ToolBarComboControl
    {
        /// <summary>
        /// Assigned from DataContext on each Loaded and used without a null check by every input
        /// handler, so by then DataContext must be a ToolBarComboModel or the cast throws.
        /// </summary>
        private ToolBarComboModel _model;
        /// <summary>
        /// The delegates are kept in fields so that Unloaded removes the same instances that Loaded
        /// added.
        /// </summary>
        private KeyEventHandler _keyDownHandler;
        private RoutedEventHandler _validatorReplacedEvent;
        public ToolBarComboControl()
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
            if (e.Key == Key.Return)
            {
                if (_model.IsAllowedSendNewValue)
                {
                    SendValueChangedEvent();
                    AddValueToListsCache();
                    // After a Return commit, FocusMDIHostEvent is raised so that a handler up the
                    // tree can return focus to the MDI host.
                    RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
                }
                // Return is marked handled even when nothing was sent, so ordinary parent handlers
                // never see it.
                e.Handled = true;
                return;
            }

            // Up and Down commit without adding to the list cache, unlike Return and focus loss.
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                if (_model.IsAllowedSendNewValue)
                {
                    SendValueChangedEvent();
                }

                e.Handled = true;
            }
        }

        private void SpinControl_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_model.IsAllowedSendNewValue)
            {
                SendValueChangedEvent();
            }

            e.Handled = true;
        }

        private void SpinControl_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (_model.IsAllowedSendNewValue)
            {
                SendValueChangedEvent();
                AddValueToListsCache();
            }
            else if (_model.IsNeedReestablishValue)
            {
                // When sending is not allowed but the model asks for it, the field goes back to
                // the last applied value.
                _model.Value = _model.AppliedValue;
            }
        }

        private void AddValueToListsCache()
        {
            // AddValue returns -1 when nothing should be selected; any other result, such as 2,
            // moves the list selection to that entry.
            int selectedIndex = _model.AddValue(_model.Value);
            if (selectedIndex != -1)
            {
                _model.ValuesListSelectedIndex = selectedIndex;
            }
        }

        private void OnValuesListSelectionChanged(int selectionIndex)
        {
            if (_model.IsAllowedSendNewValue)
            {
                SendValueChangedEvent();
            }
        }

        private void SendValueChangedEvent()
        {
            // AppliedValue is set before the event is raised, so it becomes the value restored on
            // a later focus loss.
            _model.AppliedValue = _model.Value;

            // The message carries only the model Id and a zero parameter, not the value itself.
            MessageCommandParams commandParams = new MessageCommandParams(
                ProcessMessages.TOOLBAR_CONTROL_NEW_VALUE, _model.Id, 0,
                MessageTargetEnum.workView);

            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, commandParams));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _model = (ToolBarComboModel)DataContext;
            _model?.SubsribeValuesList();

            _keyDownHandler = KeyDownHandler;
            // handledEventsToo is true, so Return, Up and Down still arrive here after the inner
            // spin control has marked them handled.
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

            _model?.UnsubsribeValuesList();
        }

        private void OnValidatorReplaced(object sender, RoutedEventArgs e)
        {
            // Points the newly installed validator at the wrapper element instead of the spin
            // control, and stops the event from bubbling further.
            Validator validator = _spinControl.Validator;

            if (validator != null)
            {
                validator.UIElement = _inputFieldWrapper;
            }

            e.Handled = true;
        }
    }
}
