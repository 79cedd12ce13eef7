using System;
using System.Windows;
using System.Windows.Controls;
using GuiUtils.Test;

namespace GuiElements.UIControls
{
    /// <summary>
    /// The product's flat icon button: a Button with a Header, an IsChecked state (raising Checked
    /// and Unchecked) and IsAccessible. ButtonType Check toggles IsChecked on click, Radio checks it.
    /// Commands set with Property.Command reach Command_Executed.
    /// </summary>
    public class ToolButton : Button, ITestHintable
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(ToolButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToolButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsCheckedChanged));

        public static readonly DependencyProperty IsAccessibleProperty =
            DependencyProperty.Register("IsAccessible", typeof(bool), typeof(ToolButton), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty ButtonTypeProperty =
            DependencyProperty.Register("ButtonType", typeof(ButtonTypeEnum), typeof(ToolButton), new FrameworkPropertyMetadata(ButtonTypeEnum.Push));

        public static readonly RoutedEvent CheckedEvent =
            EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToolButton));

        public static readonly RoutedEvent UncheckedEvent =
            EventManager.RegisterRoutedEvent("Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToolButton));

        private RoutedEventHandler _commandExecuted;

        static ToolButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolButton), new FrameworkPropertyMetadata(typeof(ToolButton)));
        }

        public ToolButton()
        {
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Three-state like ToggleButton.IsChecked: null is the undetermined state.
        /// </summary>
        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public bool IsAccessible
        {
            get { return (bool)GetValue(IsAccessibleProperty); }
            set { SetValue(IsAccessibleProperty, value); }
        }

        public ButtonTypeEnum ButtonType
        {
            get { return (ButtonTypeEnum)GetValue(ButtonTypeProperty); }
            set { SetValue(ButtonTypeProperty, value); }
        }

        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        public event RoutedEventHandler Unchecked
        {
            add { AddHandler(UncheckedEvent, value); }
            remove { RemoveHandler(UncheckedEvent, value); }
        }

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (ToolButton)d;
            button.RaiseEvent(new RoutedEventArgs((bool?)e.NewValue == true ? CheckedEvent : UncheckedEvent, button));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Loaded += ToolButton_Loaded;
            Unloaded += ToolButton_Unloaded;
        }

        /// <summary>
        /// An inaccessible button shows as enabled but does nothing on click.
        /// </summary>
        protected override void OnClick()
        {
            if (!IsAccessible)
            {
                return;
            }
            if (ButtonType == ButtonTypeEnum.Check)
            {
                IsChecked = IsChecked != true;
            }
            else if (ButtonType == ButtonTypeEnum.Radio)
            {
                IsChecked = true;
            }
            base.OnClick();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            OnMeasureOverride(constraint);
            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// Hook run before each measure; derived buttons override it.
        /// </summary>
        protected virtual void OnMeasureOverride(Size sz)
        {
        }

        /// <summary>
        /// Called when a command of this button (or of an element inside it) has been executed.
        /// </summary>
        protected virtual void Command_Executed(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The hint the test recorder shows: the tool tip, else the header.
        /// </summary>
        public virtual string GetHint()
        {
            return ToolTip?.ToString() ?? Header?.ToString();
        }

        private void ToolButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (_commandExecuted == null)
            {
                _commandExecuted = Command_Executed;
                AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            }
        }

        private void ToolButton_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_commandExecuted != null)
            {
                RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                _commandExecuted = null;
            }
        }
    }
}
