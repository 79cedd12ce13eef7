/*
 * A combo box that implements ICommandSource, opens and closes its drop-down on clicks on the
 * template border and on Space, and raises ItemClick when the popup closes after a press or Return
 * inside it. OnApplyTemplate connects the popup and border handlers. The press and Return handlers
 * set _wasItemClick, and Popup_Closed reads and clears it. While the drop-down is closed, arrow
 * keys and the mouse wheel are swallowed whenever IsScrollingValueEnable returns false. In test
 * mode, each popup opening gives Uids to the popup border and its items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using GuiElements.GuiSettings;
using GuiElements.Panels;
using GuiUtils;
using GuiUtils.Test;

namespace GuiElements.UIControls
{
    internal partial class ComboBoxFontImage : ComboBox, ICommandSource
    {
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static readonly DependencyProperty IsHeaderVisibleProperty = DependencyProperty.Register(
            "IsHeaderVisible", typeof (bool), typeof (ComboBoxFontImage),
            new FrameworkPropertyMetadata(true)
            );

        /// <summary>
        /// CommandChanged moves this control's CanExecuteChanged subscription from the old command
        /// to the new one.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command",
            typeof (ICommand), typeof (ComboBoxFontImage),
            new PropertyMetadata(null, CommandChanged));

        /// <summary>
        /// Counter for test-mode item Uids; it is never reset, so each opening continues the
        /// numbering from the last one.
        /// </summary>
        private int _itemUid;
        /// <summary>
        /// Set by a left press or Return inside the popup; cleared once Popup_Closed has raised
        /// ItemClick.
        /// </summary>
        private bool _wasItemClick;
        /// <summary>
        /// When false, arrow keys and the wheel cannot change the value while the drop-down is
        /// closed.
        /// </summary>
        public bool ScrollingValue { get; set; } = true;
        public event Action ItemClick;

        public bool IsHeaderVisible
        {
            get { return (bool) GetValue(IsHeaderVisibleProperty); }
            set { SetValue(IsHeaderVisibleProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter { get; set; }

        public IInputElement CommandTarget { get; set; }

        public ComboBoxFontImage()
        {
            InitializeComponent();
        }

        private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ComboBoxFontImage) d;
            var oldCommand = (ICommand) e.OldValue;
            var newCommand = (ICommand) e.NewValue;

            // Unsubscribing the old command stops it from calling back into this control after it
            // is replaced.
            if (oldCommand != null)
                oldCommand.CanExecuteChanged -= control.CanExecuteChanged;

            if (newCommand != null)
                newCommand.CanExecuteChanged += control.CanExecuteChanged;
        }

        private void CanExecuteChanged(object sender, EventArgs e)
        {
            // A RoutedCommand is queried with this control as its target; any other command is
            // queried with a null parameter.
            if (Command != null)
            {
                var command = Command as RoutedCommand;

                if (command != null)
                    command.CanExecute((object) null, this);
                else
                    Command.CanExecute(null);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var innerPopup = GetInnerPopup();
            // Removing the handler before adding it keeps one Opened subscription if the template
            // is applied again.
            innerPopup.Opened -= Popup_Opened;
            innerPopup.Opened += Popup_Opened;
            innerPopup.Closed += Popup_Closed;
            innerPopup.PreviewMouseLeftButtonDown += Popup_PreviewMouseLeftButtonDown;
            innerPopup.PreviewKeyDown += Popup_PreviewKeyDown;
            var comboBoxBorder = GetTemplateChild("PART_ComboBoxBorder") as Border;
            comboBoxBorder.MouseLeftButtonDown -= Content_OnMouseLeftButtonDown;
            comboBoxBorder.MouseLeftButtonDown += Content_OnMouseLeftButtonDown;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // With scrolling disabled and the list closed, arrows are marked handled before the
            // base ComboBox can step the selection.
            if (!IsScrollingValueEnable() && !IsDropDownOpen)
                if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
                {
                    e.Handled = true;
                    return;
                }

            base.OnPreviewKeyDown(e);

            // Left and Right are marked handled after the base runs, so later KeyDown handlers do
            // not act on them.
            if (e.Key == Key.Left || e.Key == Key.Right)
                e.Handled = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Space toggles the drop-down after the base handling has run.
            if (e.Key == Key.Space)
                IsDropDownOpen = !IsDropDownOpen;
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // The wheel follows the same rule as the arrow keys: blocked only while closed and
            // scrolling is disabled.
            if (!IsScrollingValueEnable() && !IsDropDownOpen)
            {
                e.Handled = true;
                return;
            }

            base.OnPreviewMouseWheel(e);
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            // A close that had no press or Return inside the popup raises nothing.
            if (_wasItemClick)
            {
                ItemClick?.Invoke();
                _wasItemClick = false;
            }
        }

        /// <summary>
        /// Any left press inside the popup counts, not only a press on an item.
        /// </summary>
        private void Popup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _wasItemClick = true;
        }

        private void Popup_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                _wasItemClick = true;
        }

        private PopupWithShadow GetInnerPopup()
        {
            return GetTemplateChild("PART_Popup") as PopupWithShadow;
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                UIElement popupContent = null;
                PopupWithShadow innerPopup = GetInnerPopup();

                // Keeps the last enumerated element whose Parent is this control's inner popup.
                foreach (UIElement element in TestUtil.EnumeratePopups(true))
                    if ((element as FrameworkElement).Parent == innerPopup)
                        popupContent = element;

                var popupBorder = VisualTreeHelper.GetChild<Border>(popupContent);

                // Takes the Uid of the element that FindParentWithUid returns, dropping one
                // leading "|": for example "|Fonts" becomes "Fonts".
                string popupUid = VisualTreeHelper.FindParentWithUid(this).Uid;
                if (popupUid.StartsWith("|"))
                    popupUid = popupUid.Remove(0, 1);
                if (popupBorder != null)
                    popupBorder.Uid = popupUid;

                var comboBoxItems = VisualTreeHelper.GetChildren<ComboBoxItem>(popupContent);
                foreach (var item in comboBoxItems)
                {
                    var itemUid = "|ComboBoxItem";
                    // Example: a first opening with 3 items gives |ComboBoxItem0 to
                    // |ComboBoxItem2, and the next opening gives 3 to 5.
                    item.Uid = itemUid + _itemUid++;
                }
            }
        }

        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsDropDownOpen = !IsDropDownOpen;
        }

        /// <summary>
        /// Returns false when ScrollingValue is off or the nearest GroupHostBase parent is
        /// floating, and true otherwise.
        /// </summary>
        private bool IsScrollingValueEnable()
        {
            bool isScrollingValue = true;
            if (!ScrollingValue)
            {
                isScrollingValue = false;
            }
            else
            {
                var parentGroupHost = VisualTreeHelper.GetParent<GroupHostBase>(this);
                if (parentGroupHost != null && parentGroupHost.IsFloating)
                {
                    isScrollingValue = false;
                }
            }

            return isScrollingValue;
        }
    }
}
