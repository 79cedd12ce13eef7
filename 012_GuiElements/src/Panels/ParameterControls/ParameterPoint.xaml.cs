/*
 * Code-behind for an editor of a two-coordinate point parameter that reports edits upward by
 * raising CommandExecutedEvent with messages such as NEW_VALUE, SPIN_NEW_VALUE, FIXED and mouse
 * enter/leave, each tagged with the model Id. Before a value is sent, SetParamExpression has the
 * model initialise parameter expressions, for both coordinates or only for the field that raised
 * the event. Flags on the model decide whether a value is sent on Enter, on a spin (Up/Down or
 * wheel), or on losing focus. When focus leaves without sending, NaN or invalid coordinates go
 * back to their stored ParamValue and ParamExpression. Load and unload attach and detach the key
 * handler and the bring-into-view suppression.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Panels.Model;
using GuiElements.Commands;
using GuiElements.UIControls;
using GuiElements.Utils.Events;
using GuiElements.ApplicationModels;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Interaction logic for ParameterPoint.xaml
    /// </summary>
    internal partial class ParameterPoint
    {
        /// <summary>
        /// Set by a cast in OnLoaded; null before loading, which is why the mouse and
        /// property-change overrides check it.
        /// </summary>
        private ParameterPointModel _model;
        private KeyEventHandler _keyDownHandler;

        public ParameterPoint()
        {
            InitializeComponent();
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

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Before loading, visibility changes are ignored here; OnLoaded copies the initial
            // IsVisible itself.
            if (IsLoaded && e.Property == IsVisibleProperty && _model != null)
            {
                _model.IsVisible = IsVisible;
            }
        }

        private void OnFixButtonClick()
        {
            // In state ps_fix the button sends FIXED; in any other state it sends NEW_VALUE.
            if (_model.State == ProcessControlState.ps_fix)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.FIXED, _model.Id, 0)));
            }
            else
            {
                SendNewValue();
            }
        }

        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

            // Focus has left the whole control, not just moved from one coordinate field to the
            // other.
            if (!IsKeyboardFocusWithin)
            {
                if (_model.IsAllowedSendNewValueOnLostFocus)
                {
                    // Passing the point model itself makes SetParamExpression initialise both
                    // coordinates.
                    SetParamExpression(_model);
                    SendNewValue();
                }
                else if (_model.IsNanValue && _model.State != ProcessControlState.ps_cur || !_model.IsValidValue)
                {
                    // Since && binds tighter than ||, an invalid value is reverted in any state,
                    // while a NaN value is reverted only outside ps_cur; both values and both
                    // expressions are restored.
                    _model.Coordinate0.Value = _model.Coordinate0.ParamValue;
                    _model.Coordinate1.Value = _model.Coordinate1.ParamValue;

                    _model.Coordinate0.Expression = _model.Coordinate0.ParamExpression;
                    _model.Coordinate1.Expression = _model.Coordinate1.ParamExpression;
                }
            }
            else
            {

                // Focus is still inside, so it moved between fields; OriginalSource is the element
                // that lost focus and its DataContext selects the coordinate.
                if (_model.IsAllowedSendNewValueOnCoordinateLostFocus)
                {
                    SetParamExpression(((FrameworkElement)e.OriginalSource).DataContext);
                    SendNewValue();
                }
                else
                {
                    // Same revert rule as above, applied to each coordinate on its own.
                    if (double.IsNaN(_model.Coordinate0.Value) && _model.State != ProcessControlState.ps_cur || !_model.IsValidValue)
                    {
                        _model.Coordinate0.Value = _model.Coordinate0.ParamValue;
                        _model.Coordinate0.Expression = _model.Coordinate0.ParamExpression;
                    }

                    if (double.IsNaN(_model.Coordinate1.Value) && _model.State != ProcessControlState.ps_cur || !_model.IsValidValue)
                    {
                        _model.Coordinate1.Value = _model.Coordinate1.ParamValue;
                        _model.Coordinate1.Expression = _model.Coordinate1.ParamExpression;
                    }
                }
            }

        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (_model.IsAllowedSendNewValueOnEnter)
                {
                    var navigator = PredefinedInputNavigator.GetPredefinedInputNavigator(this);
                    if (navigator != null)
                    {
                        // If the navigator is on one of this point's coordinates, it moves to the
                        // next item before the value is sent.
                        if (navigator.IsCurrentPredefinedInputItem(_model.Coordinate0) || navigator.IsCurrentPredefinedInputItem(_model.Coordinate1))
                        {
                            navigator.GoToNextItem();
                        }
                    }
                    SetParamExpression(((FrameworkElement)e.OriginalSource).DataContext);
                    SendNewValue();
                    // After sending, focus is handed back to the MDI host.
                    RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
                }
                // Enter is marked handled even when sending on Enter is not allowed.
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Down)
            {
                // Coordinate values are not changed here; the field's expression is initialised
                // and a spin message is reported through ApplySpinValue.
                SetParamExpression(((FrameworkElement) e.OriginalSource).DataContext);
                ApplySpinValue();
                e.Handled = true;
            }
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel works only while a coordinate field has focus and, unlike the key handler,
            // uses the sender's DataContext rather than OriginalSource.
            if (Coordinate_1.IsKeyboardFocusWithin || Coordinate_2.IsKeyboardFocusWithin)
            {
                SetParamExpression(((FrameworkElement)sender).DataContext);
                ApplySpinValue();
                e.Handled = true;
            }
        }

        private void ApplySpinValue()
        {
            if (_model.IsAllowedSendNewValueOnSpin)
            {
                // SpinMessageType chooses the message; any other value sends nothing.
                if (_model.SpinMessageType == SpinMessageType.NewValue)
                {
                    SendNewValue();
                }
                else if (_model.SpinMessageType == SpinMessageType.SpinNewValue)
                {
                    SendSpinNewValue();
                }
            }
        }

        private void SendNewValue()
        {
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, 0)));
            //такой хак, чтобы контролы правильно отображались в руководстве
            if (_model.NeedMouseEnterLeaveMessage && IsMouseOver)
            {
                // Leave is sent before enter, and only while the pointer is over the control.
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.PRM_WPAR_CONTROL_MOUSELEAVE, _model.Id, 0)));
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.PRM_WPAR_CONTROL_MOUSEENTER, _model.Id, 0)));
            }
        }

        private void SendSpinNewValue()
        {
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.SPIN_NEW_VALUE, _model.Id, 0)));
            //такой хак, чтобы контролы правильно отображались в руководстве
            if (_model.NeedMouseEnterLeaveMessage && IsMouseOver)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.PRM_WPAR_CONTROL_MOUSELEAVE, _model.Id, 0)));
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.PRM_WPAR_CONTROL_MOUSEENTER, _model.Id, 0)));
            }
        }

        private void SetParamExpression(object model)
        {
            // The point model selects both coordinates; a ParamNumericFieldModel selects one,
            // through its FieldNumber cast to Point2DCoordinateEnum; any other object does
            // nothing.
            if (Object.Equals(model, _model))
            {
                _model.InitParamExpression(Point2DCoordinateEnum.Coordinate0);
                _model.InitParamExpression(Point2DCoordinateEnum.Coordinate1);
            }
            else
            {
                var paramNumeric = model as ParamNumericFieldModel;
                if (paramNumeric != null)
                {
                    _model.InitParamExpression((Point2DCoordinateEnum)paramNumeric.FieldNumber);
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A direct cast: a DataContext of another type throws here, while null passes and is
            // checked below.
            _model = (ParameterPointModel)DataContext;

            if (_model != null)
            {
                _model.IsVisible = IsVisible;
            }

            _keyDownHandler = OnKeyDown;
            // handledEventsToo is true so Enter and Up/Down reach OnKeyDown after a child field
            // has handled them.
            AddHandler(KeyDownEvent, _keyDownHandler, true);
            RequestBringIntoView += ParameterPoint_RequestBringIntoView;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_keyDownHandler != null)
            {
                RemoveHandler(KeyDownEvent, _keyDownHandler);
            }
            RequestBringIntoView -= ParameterPoint_RequestBringIntoView;
        }

        private void ParameterPoint_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Handling the request keeps enclosing scroll viewers from scrolling to this control.
            e.Handled = true;
        }

        private void ToleranceClick()
        {
            RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
            // Focus goes to the MDI host first; ToleranceClickCommand is then passed as the
            // event's source.
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, _model.ToleranceClickCommand));
        }
    }
}
