/*
 * Implements a toggle button whose popup lists checkable items with a text filter, keeping checked
 * items above a single Separator held in the same ItemsSource and unchecked items below it.
 * Opening the popup pins the currently checked items with DoNotSort, so while it is open only
 * newly checked items move up to the separator and the view is refreshed; closing it lifts the
 * pins and SortItems reorders the whole collection. Loaded wires the template parts and events,
 * ensures exactly one separator exists, sorts, and builds the grouped default CollectionView that
 * the items list shows. Collection and item IsChecked changes arrive through
 * ItemsSource_CollectionChanged and Item_PropertyChanged, which queue further separator and sort
 * passes on the dispatcher. ItemsFilter narrows that shared view with a culture-aware match on
 * each item's header.
 */
namespace GuiElements.UIControls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using GuiElements.Common.Models;
    using GuiElements.UIControls.UltraCombo;
    using GuiElements.GuiSettings;
    using GuiUtils;
    using MenuItem = System.Windows.Controls.MenuItem;
    using Separator = GuiElements.Common.Models.Separator;

    public class UltraComboButton : ToggleButtonBase
    {
        #region Events

        /// <summary>
        /// Sends information about the item at which the status (checked) has changed
        /// </summary>
        public event Action<int, UltraComboItemModel> ItemStateChanged;
        /// <summary>
        /// Notifies that the additional button has been pressed
        /// </summary>
        public event Action AdditionalButtonClick;

        #endregion
        #region Properties & Dependency Properties

        public static readonly DependencyProperty HeaderProperty =
                DependencyProperty.Register(
                "Header",
                typeof(string),
                typeof(UltraComboButton),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Heading that describes the content of the control
        /// </summary>
        public string Header
        {
            get
            {
                return (string)this.GetValue(HeaderProperty);
            }

            set
            {
                this.SetValue(HeaderProperty, value);
            }
        }

        public static readonly DependencyProperty IconSymbolProperty =
            DependencyProperty.Register(
            "IconSymbol",
            typeof(string),
            typeof(UltraComboButton),
            new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Control icon
        /// </summary>
        public string IconSymbol
        {
            get
            {
                return (string)this.GetValue(IconSymbolProperty);
            }

            set
            {
                this.SetValue(IconSymbolProperty, value);
            }
        }

        public static readonly DependencyProperty AdditionalButtonIsVisibleProperty =
            DependencyProperty.Register(
            "AdditionalButtonIsVisible",
            typeof(bool),
            typeof(UltraComboButton),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Indicates the visibility of the additional button
        /// </summary>
        public bool AdditionalButtonIsVisible
        {
            get
            {
                return (bool)this.GetValue(AdditionalButtonIsVisibleProperty);
            }

            set
            {
                this.SetValue(AdditionalButtonIsVisibleProperty, value);
            }
        }

        public static readonly DependencyProperty AdditionalButtonHeaderProperty =
            DependencyProperty.Register(
                "AdditionalButtonHeader",
                typeof(string),
                typeof(UltraComboButton),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// The title of the additional button
        /// </summary>
        public string AdditionalButtonHeader
        {
            get
            {
                return (string)this.GetValue(AdditionalButtonHeaderProperty);
            }

            set
            {
                this.SetValue(AdditionalButtonHeaderProperty, value);
            }
        }

        public static readonly DependencyProperty AdditionalButtonIconSymbolProperty =
            DependencyProperty.Register(
            "AdditionalButtonIconSymbol",
            typeof(string),
            typeof(UltraComboButton),
            new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Additional Button Icon
        /// </summary>
        public string AdditionalButtonIconSymbol
        {
            get
            {
                return (string)this.GetValue(AdditionalButtonIconSymbolProperty);
            }

            set
            {
                this.SetValue(AdditionalButtonIconSymbolProperty, value);
            }
        }

        /// <summary>
        /// Changes are routed through OnPropertyChanged to FilterChanged.
        /// </summary>
        public static readonly DependencyProperty ItemsFilterProperty =
                    DependencyProperty.Register(
                        "ItemsFilter",
                        typeof(string),
                        typeof(UltraComboButton),
                        new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// List filter by item header
        /// </summary>
        public string ItemsFilter
        {
            get
            {
                return (string)this.GetValue(ItemsFilterProperty);
            }

            set
            {
                this.SetValue(ItemsFilterProperty, value);
            }
        }

        /// <summary>
        /// Registered without a change callback; OnPropertyChanged moves the subscriptions from the
        /// old collection to the new one. The collection holds both the UltraComboItemModel entries
        /// and the Separator this control adds or trims, so the control inserts into and reorders
        /// the caller's own collection.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
                    DependencyProperty.Register(
                        "ItemsSource",
                        typeof(ObservableCollection<StateAwareModel>),
                        typeof(UltraComboButton),
                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Collection of elements of the list
        /// </summary>
        public ObservableCollection<StateAwareModel> ItemsSource
        {
            get
            {
                return (ObservableCollection<StateAwareModel>)this.GetValue(ItemsSourceProperty);
            }

            set
            {
                this.SetValue(ItemsSourceProperty, value);
            }
        }
        #endregion
        #region Fields

        /// <summary>
        /// Template parts cached in OnApplyTemplate; each is null when the template has no part of
        /// that name and type, and the wiring in Loaded and Unloaded skips null parts.
        /// </summary>
        private PopupEmbedded _popup;
        private TextBox _filterTextBox;
        private Button _clearFilterButton;
        private ToolButton _additionalButton;

        private ItemsControl _itemsList;
        /// <summary>
        /// Kept as one delegate instance so that RemoveHandler in Unloaded removes exactly what
        /// AddHandler in Loaded attached.
        /// </summary>
        private RoutedEventHandler _ultraComboItemClickHandler;

        /// <summary>
        /// Default view of ItemsSource with the filter and grouping applied; it stays null until
        /// UpdateItemsView runs on a loaded control.
        /// </summary>
        private CollectionView _itemsView;
        /// <summary>
        /// The tracked Separator in ItemsSource: checked items sit at lower indices than it and
        /// unchecked items at higher ones.
        /// </summary>
        private Separator _separator;
        /// <summary>
        /// Set only around the removal of surplus separators, so ItemsSource_CollectionChanged
        /// queues no extra separator and sort pass for those removals.
        /// </summary>
        private bool _removingSeparator;
        #endregion

        #region Constructors, Destructors

        static UltraComboButton()
        {
            // The default style lookup uses this type, so the template comes from the style keyed
            // by UltraComboButton rather than the base class's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UltraComboButton), new FrameworkPropertyMetadata(typeof(UltraComboButton)));
        }

        /// <summary>
        /// Constructor UltraComboButton Object
        /// </summary>
        public UltraComboButton() : base()
        {
            this.Loaded += this.UltraComboButton_Loaded;
            this.Unloaded += this.UltraComboButton_Unloaded;

            this._ultraComboItemClickHandler = new RoutedEventHandler(this.UltraComboItem_Click);
        }
        #endregion
        #region Methods

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Handlers are detached from every item of the old collection and attached to every
            // item of the new one, so old items stop reaching Item_PropertyChanged.
            if (e.Property == ItemsSourceProperty)
            {
                var oldValue = e.OldValue as ObservableCollection<StateAwareModel>;

                if (oldValue != null)
                {
                    oldValue.CollectionChanged -= this.ItemsSource_CollectionChanged;

                    foreach (var item in oldValue)
                    {
                        item.PropertyChanged -= this.Item_PropertyChanged;
                    }
                }

                // A null ItemsSource leaves nothing to subscribe to or sort.
                if (this.ItemsSource == null)
                {
                    return;
                }

                this.ItemsSource.CollectionChanged += this.ItemsSource_CollectionChanged;

                foreach (var item in this.ItemsSource)
                {
                    item.PropertyChanged += this.Item_PropertyChanged;
                }

                // Before load, the Loaded handler does this setup. Here _separator is cleared
                // first so UpdateSeparatorData picks the new collection's last separator, or
                // appends one, instead of keeping the old collection's instance.
                if (this.IsLoaded)
                {
                    this._separator = null;
                    this.UpdateSeparatorData();
                    this.UpdateItemsView();
                }
            }
            else if (e.Property == ItemsFilterProperty)
            {
                this.FilterChanged();
            }
            else if (e.Property == IsCheckedProperty && !Convert.ToBoolean(e.NewValue))
            {
                // On popup close the pins set in OnToggle are lifted, then SortItems moves every
                // item to its side of the separator (an item unchecked while the popup was open
                // now drops below it), and the view is refreshed.
                var items = this.ItemsSource.OfType<UltraComboItemModel>();

                foreach (var item in items)
                {
                    item.DoNotSort = false;
                }

                this.SortItems();
                this._itemsView.Refresh();
            }
        }

        protected override void OnToggle()
        {
            base.OnToggle();

            // IsChecked is nullable; only the transition to true is handled here, and closing is
            // handled in OnPropertyChanged.
            if (this.IsChecked != null)
            {
                if ((bool)this.IsChecked)
                {
                    // The filter box receives focus with its text selected, so typing replaces the
                    // previous filter.
                    Keyboard.Focus(this._filterTextBox);
                    this._filterTextBox.SelectAll();

                    // Checked items are pinned and unchecked ones unpinned, which keeps SortItems
                    // from moving checked items while the popup is open.
                    var items = this.ItemsSource.OfType<UltraComboItemModel>();

                    foreach (var item in items)
                    {
                        item.DoNotSort = item.IsChecked;
                    }

                    this.UpdateItemsView();
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Escape closes the popup by unchecking the toggle and returns before the base
            // override, so the base handling never sees that key.
            if (e.Key == Key.Escape)
            {
                this.IsChecked = false;
                return;
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // When the press lands inside PART_PopupBorder but the GetParent lookups find no item,
            // scroll bar, TextBoxElementary, Button or ToolButton around it, the press is marked
            // handled so later handlers do not act on a click in empty popup space.
            if (e.OriginalSource is FrameworkElement source
                && VisualTreeHelper.GetParent<Border>(source, "PART_PopupBorder") is Border
                && VisualTreeHelper.GetParent<UltraComboItem>(source) == null
                && VisualTreeHelper.GetParent<ScrollBar>(source) == null
                && VisualTreeHelper.GetParent<TextBoxElementary>(source) == null
                && VisualTreeHelper.GetParent<Button>(source) == null
                && VisualTreeHelper.GetParent<ToolButton>(source) == null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when a System.Windows.Controls.Control template is finished being applied
        /// to the System.Windows.Controls.Control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this._filterTextBox = this.GetTemplateChild("PART_FilterTextBox") as TextBox;
            this._clearFilterButton = this.GetTemplateChild("PART_ClearFilterButton") as Button;
            this._additionalButton = this.GetTemplateChild("PART_AdditionalButton") as ToolButton;
            this._itemsList = this.GetTemplateChild("PART_ItemsControl") as ItemsControl;
            this._popup = this.GetTemplateChild("PART_Popup") as PopupEmbedded;

            if (this._popup != null)
            {
                // Placement is measured from the button itself, and DeterminePopupLocation
                // supplies the candidate positions.
                this._popup.PlacementTarget = this;
                this._popup.CustomPopupPlacementCallback = this.DeterminePopupLocation;
            }
        }

        private void UltraComboButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Item clicks are caught here as the bubbled MenuItem.ClickEvent rather than through a
            // subscription on each item.
            this.AddHandler(MenuItem.ClickEvent, this._ultraComboItemClickHandler);

            if (this._clearFilterButton != null)
            {
                this._clearFilterButton.Click += this.ClearFilterButton_Click;
            }

            if (this._additionalButton != null)
            {
                this._additionalButton.Click += this.AdditionalButton_Click;
            }

            if (this._popup != null)
            {
                this._popup.Opened += this.Popup_Opened;
            }

            if (this.ItemsSource != null)
            {
                // The handler is removed before it is added because OnPropertyChanged may already
                // have attached it; this keeps a single subscription across repeated load and
                // unload cycles.
                this.ItemsSource.CollectionChanged -= this.ItemsSource_CollectionChanged;
                this.ItemsSource.CollectionChanged += this.ItemsSource_CollectionChanged;
            }

            // Order matters: the separator must exist and be held in _separator before SortItems
            // looks up its index, and the view is built last over the sorted collection.
            this.UpdateSeparatorData();
            this.SortItems();
            this.UpdateItemsView();
        }

        private void UltraComboButton_Unloaded(object sender, RoutedEventArgs e)
        {
            // Undoes what Loaded attached; the per-item PropertyChanged handlers attached
            // elsewhere stay in place.
            this.RemoveHandler(MenuItem.ClickEvent, this._ultraComboItemClickHandler);

            if (this._clearFilterButton != null)
            {
                this._clearFilterButton.Click -= this.ClearFilterButton_Click;
            }

            if (this._additionalButton != null)
            {
                this._additionalButton.Click -= this.AdditionalButton_Click;
            }

            if (this._popup != null)
            {
                this._popup.Opened -= this.Popup_Opened;
            }

            if (this.ItemsSource != null)
            {
                this.ItemsSource.CollectionChanged -= this.ItemsSource_CollectionChanged;
            }
        }

        private void UltraComboItem_Click(object sender, RoutedEventArgs e)
        {
            // Only a click whose original source is an UltraComboItem bound to an
            // UltraComboItemModel flips that item. The index is read after IsChecked is set, so if
            // Item_PropertyChanged has already moved the item, the event reports its new position.
            if ((e.OriginalSource as UltraComboItem)?.DataContext is UltraComboItemModel item)
            {
                item.IsChecked = !item.IsChecked;
                this.ItemStateChanged?.Invoke(this.ItemsSource.IndexOf(item), item);
            }
        }

        private void ClearFilterButton_Click(object sender, RoutedEventArgs e)
        {
            this.ItemsFilter = string.Empty;
        }

        private void AdditionalButton_Click(object sender, RoutedEventArgs e)
        {
            // The popup is closed before the AdditionalButtonClick listeners run.
            this.IsChecked = false;
            this.AdditionalButtonClick?.Invoke();
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            // In test mode each entry gets a Uid from its position when the popup opens; for
            // example, the entry at index 2, which may be the separator, becomes
            // "|UltraComboItem2".
            if (ProductInfo.IsTestMode)
            {
                for (int i = 0; i < this.ItemsSource.Count; i++)
                {
                    this.ItemsSource[i].Uid = "|UltraComboItem" + i;
                }
            }
        }

        /// <summary>
        /// Adding events or unsubscribing when updating the data source
        /// </summary>
        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // For a Move, NewItems and OldItems both hold the moved item, so the add and the
            // remove here cancel out and the item keeps its single subscription.
            if (e.NewItems?.Count > 0)
            {
                foreach (var item in e.NewItems)
                {
                    ((StateAwareModel)item).PropertyChanged += this.Item_PropertyChanged;
                }
            }

            if (e.OldItems?.Count > 0)
            {
                foreach (var item in e.OldItems)
                {
                    ((StateAwareModel)item).PropertyChanged -= this.Item_PropertyChanged;
                }
            }

            // The pass is queued on the dispatcher instead of running here, because
            // ObservableCollection can reject changes made while it is still raising
            // CollectionChanged. Moves made by a queued pass raise this handler again and queue
            // another pass, while a pass that changes nothing queues none.
            if (this.IsLoaded && !this._removingSeparator)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    this.UpdateSeparatorData();
                    this.SortItems();
                    this._itemsView.Refresh();
                }));
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                var item = sender as UltraComboItemModel;

                if (item != null)
                {
                    // A newly checked item below the separator is moved to the separator's index,
                    // which pushes the separator down one place. For example, with [A, S, B, C],
                    // checking C moves it from index 3 to 1, giving [A, C, S, B]. An item above
                    // the separator stays put, so unchecking does not move it here.
                    int current = this.ItemsSource.IndexOf(item);
                    int separator = this.ItemsSource.IndexOf(this._separator);

                    if (current > separator)
                    {
                        this.ItemsSource.Move(current, separator);
                    }

                    // Pinning the item after its refresh means this handler refreshes for each
                    // item at most once until OnToggle or the popup close resets the pins.
                    if (!item.DoNotSort)
                    {
                        item.DoNotSort = true;
                        this._itemsView.Refresh();
                    }
                }
            }
        }

        private CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            // Two candidates in order of preference: directly below the button (y is the button
            // height) and directly above it (y is minus the popup height). For a 30-high button
            // and a 200-high popup these are (0, 30) and (0, -200).
            var belowLocation = new CustomPopupPlacement(new Point(0, targetSize.Height), PopupPrimaryAxis.Vertical);
            var aboveLocation = new CustomPopupPlacement(new Point(0, -popupSize.Height), PopupPrimaryAxis.Vertical);

            return new[] { belowLocation, aboveLocation };
        }

        private void UpdateItemsView()
        {
            if (this.IsLoaded)
            {
                // GetDefaultView returns the same view for the same collection, so this filter and
                // grouping are shared with any other binding to this ItemsSource.
                this._itemsView = System.Windows.Data.CollectionViewSource.GetDefaultView(this.ItemsSource) as CollectionView;
                // The group description is added only once, so repeated calls do not stack
                // identical descriptions.
                if (!this._itemsView.GroupDescriptions.OfType<System.Windows.Data.PropertyGroupDescription>().Any(g => g.CustomSort is UltraComboComparer))
                {
                    // With no PropertyName, each item is its own group name, so CustomSort orders
                    // the displayed entries through UltraComboComparer without reordering
                    // ItemsSource.
                    this._itemsView.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription
                    {
                        CustomSort = new UltraComboComparer()
                    });
                }

                if (this._itemsList != null)
                {
                    // The list is bound to the view rather than to the raw collection, so the
                    // filter and grouping apply to what it shows.
                    this._itemsList.ItemsSource = this._itemsView;
                }
            }
        }

        /// <summary>
        /// Updating information about the separator element (delimiter) placed in the list
        /// </summary>
        private void UpdateSeparatorData()
        {
            // Keeps exactly one Separator in ItemsSource. With none, a new one is appended at the
            // end; with several, the last is kept and the others are removed, so separators at
            // indices 1 and 4 leave only the one that started at 4.
            var separators = this.ItemsSource.OfType<Separator>().ToList();

            // If the separator is missing, create a new one and put it in the data source
            if (separators.Count == 0)
            {
                this._separator = new Separator();
                this.ItemsSource.Add(this._separator);
                return;
            }

            // If the link in the fields equal to null or if there are several dividers, then we set the link to the last element in the data source
            if (this._separator == null || separators.Count > 1)
            {
                this._separator = separators[separators.Count - 1];
            }

            // If there are more than one, remove the unnecessary ones
            if (separators.Count > 1)
            {
                for (int i = 0; i < separators.Count; i++)
                {
                    if (!ReferenceEquals(separators[i], this._separator))
                    {
                        this._removingSeparator = true;
                        this.ItemsSource.Remove(separators[i]);
                        this._removingSeparator = false;
                    }
                }
            }
        }

        private void SortItems()
        {
            if (this.ItemsSource == null)
            {
                return;
            }

            // One pass puts unpinned items on their side of the separator while tracking its
            // changing index. A checked item below the separator moves into the separator's slot
            // and pushes it down. An unchecked item above it moves to the separator's index, which
            // lands it just after the separator, so the index drops by one and i steps back to
            // re-read the entry that shifted into slot i. For example, [A unchecked, B checked, S]
            // becomes [B, S, A] with the separator at 1.
            int separator = this.ItemsSource.IndexOf(this._separator);

            for (int i = 0; i < this.ItemsSource.Count; i++)
            {
                // Pinned items and the separator itself are skipped, so items pinned while the
                // popup is open keep their places.
                if (this.ItemsSource[i] is UltraComboItemModel item && item.DoNotSort == false)
                {
                    if (item.IsChecked)
                    {
                        if (i > separator)
                        {
                            this.ItemsSource.Move(i, separator);
                            separator++;
                        }
                    }
                    else
                    {
                        if (i < separator)
                        {
                            this.ItemsSource.Move(i, separator);
                            separator--;
                            i--;
                        }
                    }
                }
            }
        }

        private void FilterChanged()
        {
            // No view exists before load, so this method applies nothing to a filter set at that
            // point.
            if (this._itemsView == null)
            {
                return;
            }

            // An empty filter removes the predicate and clears Selection on every item, since with
            // no filter the view lists every entry.
            if (string.IsNullOrEmpty(this.ItemsFilter))
            {
                this._itemsView.Filter = null;

                //배열 됐던 사용자 컨트롤을 reset 해서 최초 사용화면과 같도록 함.
                foreach (var tempItem in this._itemsView)
                {
                    if (tempItem is UltraComboItemModel info)
                    {
                        info.Selection = string.Empty;
                    }
                }
            }
            else
            {
                // Setting Filter refreshes the view, and the predicate runs for each entry. The
                // separator always passes. An item passes when its Header contains the filter text
                // under DictionaryProvider's current culture, ignoring case and non-spacing marks,
                // so "cafe" matches "Café". The predicate also writes the filter text into each
                // tested item's Selection.
                this._itemsView.Filter = delegate (object obj)
                {
                    // 일정한 규칙성을 갖지 않은 채 역순으로 출력될 때 구분선 사라지는 경우 방지
                    // 현재 Filter되는 Item이 Separator 타입인 경우 무조건 보여지도록 함
                    if (obj is Separator)
                    {
                        return true;
                    }

                    (obj as UltraComboItemModel).Selection = this.ItemsFilter;
                    return GuiElements.Localization.Provider.DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf((obj as UltraComboItemModel).Header, this.ItemsFilter, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;
                };

                // Evaluated after Filter is set, so IsEmpty reflects the new filter.
                this._separator.Visibility = this._itemsView.IsEmpty ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        #endregion
    }
}
