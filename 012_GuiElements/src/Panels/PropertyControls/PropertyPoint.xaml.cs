/*
 * Forwards edits of a point property to ancestors as routed Property.CommandExecutedEvent
 * commands. OnLoaded takes the PropertyPointModel from DataContext and registers a key handler
 * that also sees handled events. The key, focus-loss and mouse-wheel handlers all read that cached
 * model. Enter, Up/Down, the wheel while an editor has focus, and focus loss commit through
 * SendNewValue when the model allows it. Enter and focus loss otherwise restore the flagged
 * coordinates from the property's values. Mouse enter/leave window messages are sent only when the
 * model asks for them.
 */
#region using

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.Utils.Events;

#endregion

namespace GuiElements.Panels.PropertyControls
{
    /// <summary>
    ///     Interaction logic for PropertyPoint.xaml
    /// </summary>
    internal partial class PropertyPoint : UserControl
    {
        /// <summary>
        /// Set by OnLoaded and null before then. The mouse enter/leave overrides check it for null,
        /// but the other handlers assume it is set.
        /// </summary>
        private PropertyPointModel _model;
        /// <summary>
        /// Kept so OnUnloaded removes the same delegate instance that OnLoaded added.
        /// </summary>
        private KeyEventHandler _keyDownHandler;

        public PropertyPoint()
        {
            InitializeComponent();
        }

        #region Событие наведения мыши на свойство

        /// <summary>
        /// The message carries 0 and the property's PropId and targets the window.
        /// </summary>
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (_model != null && _model.NeedMouseEnterLeaveMessage)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSEENTER, 0, _model.PropId, MessageTargetEnum.window)));
            }
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (_model != null && _model.NeedMouseEnterLeaveMessage)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSELEAVE, 0, _model.PropId, MessageTargetEnum.window)));
            }
        }

        #endregion

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // This is a direct cast, so a DataContext of another type throws here instead of
            // leaving _model null.
            _model = (PropertyPointModel)DataContext;
            _keyDownHandler = OnKeyDown;
            // Passing true for handledEventsToo lets Enter and the arrow keys reach OnKeyDown even
            // after a child control has marked them handled.
            AddHandler(KeyDownEvent, _keyDownHandler, true);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Guards against Unloaded arriving without a prior Loaded.
            if (_keyDownHandler != null)
            {
                RemoveHandler(KeyDownEvent, _keyDownHandler);
            }
        }

        /// <summary>
        /// Обрабатывает событие нажатия КЛАВИШИ на визуальном представлении
        /// свойства типа "Точка"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter commits when allowed; otherwise X and Y are each reset to the stored
                // property value if the model flags them.
                if (_model.IsAllowedSendNewValue)
                {
                    SendNewValue();
                }
                else
                {
                    if (_model.IsNeedRestoreValueX)
                    {
                        _model.XValue = _model.XPropValue;
                    }
                    if (_model.IsNeedRestoreValueY)
                    {
                        _model.YValue = _model.YPropValue;
                    }
                }
                // Focus moves to the MDI host only for a valid value; an invalid entry leaves
                // focus where it is.
                if (_model.IsValidValue)
                {
                    RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
                }
                e.Handled = true;
            }
            else if ((e.Key == Key.Up) || (e.Key == Key.Down))
            {
                // Up and Down only commit, with no restore branch, and are always marked handled.
                if (_model.IsAllowedSendNewValue)
                {
                    SendNewValue();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Обрабатывает потерю фокустровки в визуальном представлении свойства
        /// тита "Точка"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpinControl_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Uses the same commit-or-restore rule as Enter, but does not move focus.
            if (_model.IsAllowedSendNewValue)
            {
                SendNewValue();
            }
            else
            {
                if (_model.IsNeedRestoreValueX)
                {
                    _model.XValue = _model.XPropValue;
                }
                if (_model.IsNeedRestoreValueY)
                {
                    _model.YValue = _model.YPropValue;
                }
            }
        }

        private void SpinControl_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel is consumed only while the XCoordinate or YCoordinate editor holds
            // keyboard focus; otherwise it is left unhandled.
            if (XCoordinate.IsKeyboardFocusWithin || YCoordinate.IsKeyboardFocusWithin)
            {
                if (_model.IsAllowedSendNewValue)
                {
                    SendNewValue();
                }
                e.Handled = true;
            }
        }

        private void SendNewValue()
        {
            // Raises the property command carrying the model's Id.
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
            // If the pointer is still over the control, a leave message is sent and then an enter
            // message, so the receiver handles the hover again after the value has been sent.
            if (_model.NeedMouseEnterLeaveMessage && IsMouseOver)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSELEAVE, 0, _model.PropId, MessageTargetEnum.window)));
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSEENTER, 0, _model.PropId, MessageTargetEnum.window)));
            }
        }
    }
}
