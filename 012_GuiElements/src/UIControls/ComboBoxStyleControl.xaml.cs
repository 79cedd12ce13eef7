/*
 * Implements a combo box of style items whose selection is driven by an integer style id in Value,
 * not by the selected index. Wheel steps, arrow keys, Return, popup item clicks and the style
 * dialog each resolve a chosen item to its StyleId and go through SetValue, which writes Value and
 * raises UserSelectionChanged with the kind of change. After load, changes to Value, ItemsSource
 * or CreateStyleItemProvider call DrawCurrentValue, which selects the item with that id or asks
 * CreateStyleItemProvider for a new one and inserts it before the last item. A
 * StyleOtherButtonModel entry is never stepped onto; choosing it opens the style dialog instead.
 * ItemsSource is cast to an ObservableCollection of ParameterStyleComboItemModel throughout, and
 * PopupWidth follows the widest item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.Windows.Interop;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.ContextPanel;
using GuiElements.GuiSettings;
using GuiElements.Panels;
using GuiUtils.Test;
using GuiElements.Panels.Model;
using GuiThemes;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Логика взаимодействия для ComboBoxStyleControl.xaml
    /// </summary>
    public partial class ComboBoxStyleControl : ComboBox, ICommandSource
    {
        /// <summary>
        /// Raised by SetValue after each user-driven change. SpinNewValue comes from wheel and
        /// arrow steps, NewValue from Return, popup item clicks and dialog picks, and No from a
        /// cancelled dialog, which leaves Value unchanged.
        /// </summary>
        public event Action<SpinMessageType> UserSelectionChanged;

        /// <summary>
        /// CommandChanged moves the CanExecuteChanged subscription from the old command to the new
        /// one whenever this property is reassigned.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
                    DependencyProperty.Register("Command", typeof(ICommand), typeof(ComboBoxStyleControl),
                    new PropertyMetadata((ICommand)null, CommandChanged));

        /// <summary>
        /// The selected style id. The default of -1 means no style, and DrawCurrentValue does
        /// nothing for negative values.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(ComboBoxStyleControl),
            new FrameworkPropertyMetadata(-1));

        /// <summary>
        /// Width of the widest item, kept up to date by OnItemsChanged. It stays 0 until items
        /// arrive.
        /// </summary>
        public static readonly DependencyProperty PopupWidthProperty =
            DependencyProperty.Register("PopupWidth", typeof(double), typeof(ComboBoxStyleControl),
            new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty SelectedItemModifiedProperty =
            DependencyProperty.Register("SelectedItemModified", typeof(bool), typeof(ComboBoxStyleControl));

        /// <summary>
        /// ShowStyleDialog calls this delegate with the owner window handle. A negative return
        /// value is treated as cancel, and any other value as the chosen style id.
        /// </summary>
        public static readonly DependencyProperty StyleDialogProviderProperty =
            DependencyProperty.Register("ShowStyleDialogProvider", typeof(ShowStyleDialogDelegate), typeof(ComboBoxStyleControl));

        /// <summary>
        /// Builds an item for a style id that is not yet in ItemsSource. The code accepts a null
        /// result: the item is not inserted, and DrawCurrentValue then clears the selection.
        /// </summary>
        public static readonly DependencyProperty CreateStyleItemProviderProperty =
            DependencyProperty.Register("CreateStyleItemProvider", typeof(CreateStyleItemDelegate), typeof(ComboBoxStyleControl));

        /// <summary>
        /// Called on a theme change before DrawCurrentValue, so that the items are refilled before
        /// the current value is selected again.
        /// </summary>
        public static readonly DependencyProperty FillStylesProviderProperty =
            DependencyProperty.Register("FillStylesProvider", typeof(Action), typeof(ComboBoxStyleControl));

        protected bool _otherStyleSelected;

        /// <summary>
        /// Kept so that Unloaded removes the same delegate instance that Loaded added.
        /// </summary>
        private RoutedEventHandler _popupMenuExecutedHandler;

        /// <summary>
        /// Read once, when the type is first used. The application resources must hold a double
        /// under this key; if the key is missing, the cast throws and type initialization fails.
        /// </summary>
        private static readonly double _textWidthAdd = (double)Application.Current.Resources["TextWidthAddition"];

        /// <summary>
        /// Возможность изменять значение ComboBox прокруткой мыши, стрелками.
        /// </summary>
        public bool ScrollingValue { get; set; } = true;

        public ComboBoxStyleControl()
        {
            InitializeComponent();
        }


        public Visibility CurrentItemTextVisibility { get; set; }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double PopupWidth
        {
            get { return (double)GetValue(PopupWidthProperty); }
            set { SetValue(PopupWidthProperty, value); }
        }

        public ShowStyleDialogDelegate ShowStyleDialogProvider
        {
            get { return (ShowStyleDialogDelegate)GetValue(StyleDialogProviderProperty); }
            set { SetValue(StyleDialogProviderProperty, value); }
        }

        public CreateStyleItemDelegate CreateStyleItemProvider
        {
            get { return (CreateStyleItemDelegate)GetValue(CreateStyleItemProviderProperty); }
            set { SetValue(CreateStyleItemProviderProperty, value); }
        }

        public Action FillStylesProvider
        {
            get { return (Action)GetValue(FillStylesProviderProperty); }
            set { SetValue(FillStylesProviderProperty, value); }
        }

        public bool SelectedItemModified
        {
            get { return (bool)GetValue(SelectedItemModifiedProperty); }
            set { SetValue(SelectedItemModifiedProperty, value); }
        }

        public object CommandParameter { get; set; }

        public IInputElement CommandTarget { get; set; }

        /// <summary>
        /// Static callback for CommandProperty. Unhooking the old command keeps a replaced command
        /// from calling into this control.
        /// </summary>
        private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var controller = (ComboBoxStyleControl)d;
            ICommand oldCommand = (ICommand)e.OldValue;
            ICommand newCommand = (ICommand)e.NewValue;
            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= controller.CanExecuteChanged;
            }
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += controller.CanExecuteChanged;
            }
        }

        /// <summary>
        /// A RoutedCommand needs a target element to route the query, so this control is passed as
        /// the target. A plain ICommand is queried with a null parameter.
        /// </summary>
        private void CanExecuteChanged(object sender, EventArgs e)
        {
            if (Command != null)
            {
                if (Command is RoutedCommand rc)
                {
                    rc.CanExecute(null, this);
                }
                else
                {
                    Command.CanExecute(null);
                }
            }
        }

        /// <summary>
        /// Loaded and Unloaded are hooked here, once per instance. The handlers themselves then add
        /// and remove the theme and command subscriptions on each load and unload.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Loaded += ComboBoxStyleControl_Loaded;
            Unloaded += ComboBoxStyleControl_Unloaded;
        }

        /// <summary>
        /// Работает прокрутка со стилями если курсор не над строкой с именем
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // While scrolling is disabled (ScrollingValue is off or the host is floating) and the
            // list is closed, the wheel event is swallowed so that neither the ComboBox nor its
            // parents react. While the list is open, the base class scrolls the list.
            if (!IsScrollingValueEnable() && !IsDropDownOpen)
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewMouseWheel(e);
            if (!IsDropDownOpen)
            {
                // Steps happen only when keyboard focus is inside the control, so a wheel over an
                // unfocused box does nothing here.
                if (IsKeyboardFocusWithin)
                {
                    // A negative delta (wheel down) moves to the next index but stops before the
                    // other-style entry. Example: styles at 0–2 and the other entry at 3,
                    // SelectedIndex 2, delta -120: IsOtherStyleItem(3) is true, so nothing
                    // changes.
                    if (e.Delta < 0 && IsOtherStyleItem(SelectedIndex + 1))
                    {
                        e.Handled = true;
                        return;
                    }
                    if (e.Delta > 0 && SelectedIndex == 0)
                    {
                        e.Handled = true;
                        return;
                    }
                    // Example: delta 120 at index 2 gives SetValueByIndex(1). The selection then
                    // follows through Value and DrawCurrentValue.
                    SetValueByIndex(e.Delta > 0 ? SelectedIndex - 1 : SelectedIndex + 1, SpinMessageType.SpinNewValue);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Работают стрелки, если выпадающий список с параметрами закрыт.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Arrow keys are swallowed while scrolling is disabled and the list is closed. Every
            // other key passes through.
            if (!IsScrollingValueEnable() && !IsDropDownOpen)
            {
                if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
                {
                    e.Handled = true;
                    return;
                }
            }
            base.OnPreviewKeyDown(e);
            if (!IsDropDownOpen)
            {
                // Up is always marked handled, so the default ComboBox navigation does not move
                // the selection as well. At index 0 it simply does nothing.
                if (e.Key == Key.Up)
                {
                    if(SelectedIndex > 0)
                        SetValueByIndex(SelectedIndex - 1, SpinMessageType.SpinNewValue);
                    e.Handled = true;
                    return;
                }
                if(e.Key == Key.Down)
                {
                    // Down never lands on the other-style entry, which stays reachable only
                    // through the open list or a click.
                    if(!IsOtherStyleItem(SelectedIndex + 1))
                        SetValueByIndex(SelectedIndex + 1, SpinMessageType.SpinNewValue);
                    e.Handled = true;
                    return;
                }
                // Left and Right would also change the selection in a closed ComboBox, so they are
                // swallowed here.
                if(e.Key == Key.Left || e.Key == Key.Right)
                {
                    e.Handled = true;
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The index is captured before the base handler runs. If Return lands on the
            // other-style entry, the earlier selection can then be restored after the dialog.
            int prevIndex = SelectedIndex;
            base.OnKeyDown(e);

            if (e.Key == Key.Return)
            {
                if (!IsOtherStyleItem(SelectedIndex))
                {
                    SetValueByIndex(SelectedIndex, SpinMessageType.NewValue);
                }
                else
                {
                    // The enclosing ContextPanel, if there is one, is locked while the modal style
                    // dialog is open and unlocked afterwards.
                    ContextPanel.ContextPanel parent = GuiUtils.VisualTreeHelper.GetParent<ContextPanel.ContextPanel>(this);
                    if (parent != null)
                        parent.Lock = true;
                    ShowStyleDialog();
                    // If the dialog was cancelled or added nothing, the other-style entry would
                    // stay selected. The previous index is therefore put back.
                    if (ItemsSource != null && IsOtherStyleItem(SelectedIndex))
                        SelectedIndex = prevIndex;
                    parent = GuiUtils.VisualTreeHelper.GetParent<ContextPanel.ContextPanel>(this);
                    if (parent != null)
                        parent.Lock = false;
                }
            }
            else if (e.Key == Key.Space && !e.IsRepeat)
            {
                PopupOpenClose();
                e.Handled = true;
            }

            // While the list is open, every key is consumed here so that it does not reach the
            // parents.
            if (IsDropDownOpen)
                e.Handled = true;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Before load, nothing is drawn here; ComboBoxStyleControl_Loaded draws the value
            // then. After load, a Value change is drawn only when ItemsSource exists, because
            // DrawCurrentValue reads it.
            if (IsLoaded)
            {
                if (e.Property == ValueProperty)
                {
                    if (ItemsSource != null)
                        DrawCurrentValue();
                    return;
                }
                if (e.Property == ItemsSourceProperty)
                {
                    if (e.NewValue != null)
                    {
                        DrawCurrentValue();                        
                        return;
                    }
                }
                // A new provider matters only when nothing is selected, for example when Value
                // named an id that had no item yet.
                if (e.Property == CreateStyleItemProviderProperty)
                {
                    if (SelectedItem == null)
                    {
                        DrawCurrentValue();                        
                    }
                    return;
                }
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // After a reset or a removal the widest item may be gone, so the width is recomputed
            // from all items. Example: widths 80 and 120 give 120; after the 120 item is removed,
            // the width becomes 80.
            if (e.Action == NotifyCollectionChangedAction.Reset || e.Action == NotifyCollectionChangedAction.Remove)
            {
                double maxItem = 0.0;

                foreach (var item in Items)
                {
                    double currentItemWidth = CalculatedElementWidth(item as ParameterStyleComboItemModel);

                    if (currentItemWidth > maxItem)
                        maxItem = currentItemWidth;
                }

                PopupWidth = maxItem;
            }

            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // An add compares only the new items, so here the width can only grow. Example:
                // with PopupWidth at 120, adding a 100-wide item leaves it at 120.
                double maxItem = 0.0;

                foreach (var item in e.NewItems)
                {
                    double currentItemWidth = CalculatedElementWidth(item as ParameterStyleComboItemModel);

                    if (currentItemWidth > maxItem)
                        maxItem = currentItemWidth;
                }

                if (maxItem > PopupWidth)
                    PopupWidth = maxItem;
            }
        }

        private double CalculatedElementWidth(ParameterStyleComboItemModel el)
        {
            // The width is the text width plus the item's canvas plus the fixed resource padding.
            // Example: a header of 57.3 rounds to 58, and with a canvas of 20 and an addition of
            // 10 the result is 88.
            return MeasureString(el.Header) + el.CanvasWidth + _textWidthAdd;
        }

        private double MeasureString(string candidate)
        {
            // The text is measured in the control's own font settings, so the result follows font
            // changes. The brush has no effect on the width.
            var formattedText = new FormattedText(
                candidate,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                FontSize,
                Brushes.Black);

            // The width is rounded up to a whole unit so that the text is never clipped by a
            // fraction.
            return Math.Ceiling(formattedText.Width);
        }

        /// <summary>
        /// Возвращает для данного ComboBox его выпадающий список.
        /// </summary>
        private Popup GetInnerPopup()
        {
            // The template holds a PopupEmbedded named PART_Popup whose content holds the real
            // Popup under the same name. Null is returned if either one is missing.
            PopupEmbedded embPopup = Template.FindName("PART_Popup", this) as PopupEmbedded;
            if (embPopup != null)
            {
                var embPopupContent = embPopup.Content as FrameworkElement;
                if (embPopupContent != null)
                {
                    return embPopupContent.FindName("PART_Popup") as Popup;
                }
            }
            return null;
        }

        private void ComboBoxStyleControl_Loaded(object sender, RoutedEventArgs e)
        {
            DrawCurrentValue();

            // Loaded can fire more than once. Unsubscribing first keeps the theme handler from
            // being added twice.
            ThemesHelper.UnsubscribeOnThemeChanged(OnAfterThemeChanged);
            ThemesHelper.SubscribeOnThemeChanged(OnAfterThemeChanged);

            if (ProductInfo.IsTestMode)
            {
                Popup innerPopup = GetInnerPopup();
                if (innerPopup != null)
                {
                    innerPopup.Opened += Popup_Opened;
                }
            }

            _popupMenuExecutedHandler = Popup_Executed;
            // Command events raised by popup items bubble up to this control and are handled by
            // Popup_Executed.
            this.AddHandler(Property.CommandExecutedEvent, _popupMenuExecutedHandler);
        }

        private void ComboBoxStyleControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ThemesHelper.UnsubscribeOnThemeChanged(OnAfterThemeChanged);
            if (_popupMenuExecutedHandler != null)
                this.RemoveHandler(Property.CommandExecutedEvent, _popupMenuExecutedHandler);
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            //For TestMode.
            if (ProductInfo.IsTestMode)
            {
                UIElement innerPopup = null;
                var popup = GetInnerPopup();
                // The open popup root whose logical parent is this control's inner popup is the
                // one that is tagged.
                foreach (var r in TestUtil.EnumeratePopups(true))
                {
                    if ((r as FrameworkElement).Parent == popup)
                    {
                        innerPopup = r;
                    }
                }
                // The uid comes from the nearest ancestor that has a Uid. A leading "|" is
                // removed. If the uid ends in "|" it is used as is; otherwise every "|" is removed
                // and a single one is appended. Example: "|Panel|Style" becomes "Panel|Style" and
                // then "PanelStyle|".
                UIElement parentHost = GuiUtils.VisualTreeHelper.FindParentWithUid(this);
                Border child = GuiUtils.VisualTreeHelper.GetChild<Border>(innerPopup);
                string uid = parentHost.Uid;
                if (uid.StartsWith("|"))
                    uid = uid.Remove(0, 1);
                if (child != null)
                {
                    child.Uid = uid.EndsWith("|") ? uid : uid.Replace("|", "") + "|";
                }
            }
        }

        private void Popup_Executed(object sender, RoutedEventArgs e)
        {
            Border border = e.OriginalSource as Border;
            // Only events whose source is a Border named PopupItemBorder are taken. Such an event
            // is marked handled even if it carries no parameters.
            if (border != null && border.Name == "PopupItemBorder")
            {
                var commandParams = e as CommandParamsRoutedEventArgs;
                if (commandParams != null)
                {
                    // LParam carries the style id of the clicked item. NewValue marks it as a
                    // committed choice.
                    var styleId = (int)commandParams.CommandParams.LParam;
                    SetValue(styleId, SpinMessageType.NewValue);
                }
                e.Handled = true;
            }
        }

        private void SetValueByIndex(int index, SpinMessageType type)
        {
            // Indexes outside the collection are ignored silently, so steps at either end do
            // nothing.
            var itemsSource = (ObservableCollection<ParameterStyleComboItemModel>)ItemsSource;
            if (itemsSource != null)
            {
                if (index >= 0 && index < itemsSource.Count)
                {
                    int styleId = (itemsSource.ElementAt(index)).StyleId;
                    SetValue(styleId, type);
                }
            }
        }

        private void SetValue(int styleId, SpinMessageType type)
        {
            // A negative id leaves Value unchanged, but the event is still raised, so listeners
            // learn of a cancelled choice.
            if (styleId >= 0)
                Value = styleId;

            if (UserSelectionChanged != null)
                UserSelectionChanged(type);
        }

        private void DrawCurrentValue()
        {
            if (Value >= 0)
            {
                var items = (ObservableCollection<ParameterStyleComboItemModel>)ItemsSource;
                // Example: with items [A(1), B(2), Other] and Value 5, the provider returns C(5),
                // the list becomes [A, B, C, Other], and C is selected.
                var currentItem = items.FirstOrDefault(n => n.StyleId == Value);
                if (currentItem != null)
                {
                    SelectedItem = currentItem;
                }
                else
                {
                    var styleItem = CreateStyleItemProvider?.Invoke(Value);
                    if (styleItem != null)
                    {
                        items.Insert(items.Count - 1, styleItem);
                    }
                    // If there is no provider or it returns null, SelectedItem becomes null and
                    // the box shows no selection.
                    SelectedItem = styleItem;
                }
            }
        }

        private void OtherStyleButtonClick(object sender, RoutedEventArgs e)
        {
            _otherStyleSelected = true;
            ShowStyleDialog();
        }

        private void ShowStyleDialog()
        {
            if (ShowStyleDialogProvider != null)
            {
                //сразу закрываются плавающие панели параметров , т.к открывается диалог с выбором  стилей
                foreach (var window in Application.Current.Windows.OfType<IWindow>())
                {
                    window.WindowLayoutManager.HideFloatingParams();
                }

                // The owner handle stays IntPtr.Zero when the control is not in a Window.
                var parent = IntPtr.Zero;
                var windowp = Window.GetWindow(this);
                if (windowp != null)
                {
                    var windowInteropHelper = new WindowInteropHelper(windowp);
                    parent = windowInteropHelper.Handle;
                }

                int styleId = ShowStyleDialogProvider(parent);
                if (styleId < 0)
                {
                    SetValue(-1, SpinMessageType.No);
                    return;
                }

                var itemsSource = (ObservableCollection<ParameterStyleComboItemModel>)ItemsSource;
                var currentItem = itemsSource.FirstOrDefault(n => n.StyleId == styleId);
                // A style picked in the dialog that is not yet in the list is added before the
                // last item and then selected by setting Value.
                if (currentItem == null)
                {
                    var styleItem = CreateStyleItemProvider(styleId);
                    if (styleItem != null)
                    {
                        itemsSource.Insert(itemsSource.Count - 1, styleItem);
                        SetValue(styleItem.StyleId, SpinMessageType.NewValue);
                    }
                }
                else
                {
                    SetValue(currentItem.StyleId, SpinMessageType.NewValue);
                }
            }
        }

        private void ComboBox_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click is marked handled so that the default ComboBox toggle does not also run;
            // PopupOpenClose does the toggle instead.
            e.Handled = true;
            PopupOpenClose();
        }

        private bool IsOtherStyleItem(int index)
        {
            bool result = false;
            var itemsSource = (ObservableCollection<ParameterStyleComboItemModel>)ItemsSource;
            // An index past the end returns false. A negative index also returns false, because
            // ElementAtOrDefault gives null there.
            if (index < itemsSource.Count)
            {
                if ((itemsSource).ElementAtOrDefault(index) is StyleOtherButtonModel)
                    result = true;
            }
            return result;
        }

        private void OnAfterThemeChanged(object whocares, EventArgs whateva)
        {
            // The items are refilled first and the current value is selected again, since the
            // refill may replace the items.
            FillStylesProvider?.Invoke();
            DrawCurrentValue();
        }

        private void Item_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var clickedItem = sender as FrameworkElement;
            if (null != clickedItem)
            {
                // The CommandParams attached to the clicked item are wrapped in a
                // CommandParamsRoutedEventArgs and raised from that item. Popup_Executed reads
                // LParam from such arguments as the style id.
                var command = (CommandParams)clickedItem.GetValue(Property.CommandProperty);

                clickedItem.RaiseEvent(new CommandParamsRoutedEventArgs(command));
            }
        }

        private void PopupOpenClose()
        {
            //Для устранения проблем с дублированием уведомлений
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() => { this.IsDropDownOpen = !this.IsDropDownOpen; }));
        }

        private bool IsScrollingValueEnable()
        {
            bool result = true;
            if (!ScrollingValue)
            {
                result = false;
            }
            else
            {
                // Inside a floating GroupHost, stepping is disabled even when ScrollingValue is
                // on.
                GroupHostBase host = GuiUtils.VisualTreeHelper.GetParent<GroupHostBase>(this);
                if (host != null && host.IsFloating)
                    result = false;
            }
            return result;
        }
    }
}
