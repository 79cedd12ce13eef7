/*
 * Toggle button whose ButtonType picks check or radio behaviour, with an optional mode colour for
 * the checked look. OnToggle records the state before each click and lets a radio button only go
 * from unchecked to checked; a newly checked radio raises the bubbling CheckChanged event. A
 * handler attached on Loaded marks Property.CommandExecutedEvent handled when the button is
 * disabled or was an already checked radio. Changing ModeColor precomputes brushes that
 * ResolveModeButtonBackground applies whenever IsChecked or IsMouseOver changes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GuiElements.Common;
using GuiUtils.Test;

namespace GuiElements.UIControls
{
    public class ToggleButtonBase : System.Windows.Controls.Primitives.ToggleButton, ITestHintable
    {
        /// <summary>
        /// Raised only for a radio button that becomes checked; it bubbles, so a parent can react
        /// to any radio within it.
        /// </summary>
        public static readonly RoutedEvent RadioButtonCheckEvent = EventManager.RegisterRoutedEvent("CheckChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToggleButtonBase));

        static ToggleButtonBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleButtonBase),
                new FrameworkPropertyMetadata(typeof(ToggleButtonBase)));

            ManualToggleProperty = DependencyProperty.Register("ManualToggle",
                typeof(bool), typeof(ToggleButtonBase), new FrameworkPropertyMetadata(true));

            IsAccessibleProperty = DependencyProperty.Register("IsAccessible",
                typeof(bool), typeof(ToggleButtonBase), new FrameworkPropertyMetadata(true));

            // No metadata is given, so the default is the enum's zero value.
            ButtonTypeProperty = DependencyProperty.Register("ButtonType", typeof(ButtonTypeEnum), typeof(ToggleButtonBase));

            // Transparent, the default, leaves the button's own colours untouched.
            ModeColorProperty = DependencyProperty.Register("ModeColor",
                typeof(Color), typeof(ToggleButtonBase), new FrameworkPropertyMetadata(Colors.Transparent, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        public static readonly DependencyProperty ButtonTypeProperty;

        public bool ManualToggle
        {
            get { return (bool)GetValue(ManualToggleProperty); }
            set { SetValue(ManualToggleProperty, value); }
        }

        public bool IsAccessible
        {
            get { return Convert.ToBoolean(GetValue(IsAccessibleProperty)); }
            set { SetValue(IsAccessibleProperty, value); }
        }

        public ButtonTypeEnum ButtonType
        {
            get { return (ButtonTypeEnum)GetValue(ButtonTypeProperty); }
            set { SetValue(ButtonTypeProperty,value); }
        }

        public static readonly DependencyProperty ManualToggleProperty;
        private static readonly DependencyProperty IsAccessibleProperty;

        public static readonly DependencyProperty ModeColorProperty;

        public Color ModeColor
        {
            get { return (Color)GetValue(ModeColorProperty); }
            set { SetValue(ModeColorProperty, value); }
        }

        /// <summary>
        /// Kept so that Unloaded removes the same delegate that Loaded added.
        /// </summary>
        RoutedEventHandler _commandExecuted;

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Loaded += ToggleButtonBase_Loaded;
            Unloaded += ToggleButtonBase_Unloaded;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == IsCheckedProperty)
            {
                // IsChecked is nullable; an indeterminate null never raises the event.
                if (ButtonType == ButtonTypeEnum.Radio && IsChecked == true)
                {
                    RaiseEvent(new RoutedEventArgs(RadioButtonCheckEvent));
                }
                ResolveModeButtonBackground();
            }
            else if (e.Property == IsMouseOverProperty)
            {
                ResolveModeButtonBackground();
            }
            else if (e.Property == ModeColorProperty)
            {
                // The hover-checked background is opaque and 90% of each channel, truncated: R 200
                // gives 180, and 255 gives 229.
                _modeCheckedForeground = new SolidColorBrush(ModeColor);
                _modeHoverCheckedForeground = Application.Current.FindResource("TextBrush") as SolidColorBrush;
                _modeHoverCheckedBackground = new SolidColorBrush(new Color
                {
                    A = 255,
                    R = (byte)(ModeColor.R * 0.9),
                    G = (byte)(ModeColor.G * 0.9),
                    B = (byte)(ModeColor.B * 0.9)
                });
                ResolveModeButtonBackground();
            }
        }

        protected override void OnToggle()
        {
            if (ManualToggle)
            {
                // Saved for Command_Executed, which runs after the toggle has already changed
                // IsChecked.
                _checkedStateBeforeClick = IsChecked;
                // && binds before ||: a check button always toggles, a radio only from false (not
                // from null or true), and any other type never toggles.
                if (ButtonType == ButtonTypeEnum.Check || ButtonType == ButtonTypeEnum.Radio && _checkedStateBeforeClick == false)
                    base.OnToggle();
            }
        }

        bool? _checkedStateBeforeClick;
        Brush _modeHoverCheckedBackground;
        Brush _modeCheckedForeground;
        Brush _modeHoverCheckedForeground;

        protected virtual void Command_Executed(object sender, RoutedEventArgs e)
        {
            // A click on a radio that was already checked, or on a disabled button, has its
            // command-executed event marked handled.
            if (!IsEnabled || ButtonType == ButtonTypeEnum.Radio && _checkedStateBeforeClick == true)
            {
                e.Handled = true;
            }
        }

        void ToggleButtonBase_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_commandExecuted != null)
            {
                RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
            }
        }

        void ToggleButtonBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Brings the colours in line with the checked state the button has when loaded.
            _commandExecuted = Command_Executed;
            AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            ResolveModeButtonBackground();
        }

        void ResolveModeButtonBackground()
        {
            if (ModeColor != Colors.Transparent)
            {
                if (IsChecked == true)
                {
                    // Checked and hovered: darker background and the TextBrush foreground; checked
                    // only: the style's background with ModeColor as text.
                    if (IsMouseOver)
                        Background = _modeHoverCheckedBackground;
                    else
                        ClearValue(BackgroundProperty);
                    Foreground = IsMouseOver ? _modeHoverCheckedForeground : _modeCheckedForeground;
                }
                else
                {
                    // ClearValue drops the local values so styles and triggers supply the colours
                    // again.
                    ClearValue(ForegroundProperty);
                    ClearValue(BackgroundProperty);
                }
            }
        }

        public virtual string GetHint()
        {
            // Prefers the tooltip text from Property.GetToolTipBehavior and falls back to
            // ToolTip's string form, which is null when no tooltip is set.
            var toolTipDefinition = Property.GetToolTipBehavior(this);
            return string.IsNullOrEmpty(toolTipDefinition.ToolTip) ? ToolTip?.ToString() : toolTipDefinition.ToolTip;
        }
    }
}
