/*
 * Splits the data context's button models between an inline strip and an overflow list so the
 * strip fits the control's width. InitItems puts every model item into VisibleItems.
 * AccomodateButtons then compares the right edge of the items presenter with the room left after
 * the overflow toggle, the additional-buttons presenter and margins. It moves whole buttons, each
 * assumed as wide as the first container, between the end of the visible list and the head of the
 * overflow list. A checked button left in overflow is swapped with the last visible button, and
 * the next pass swaps it back. Loaded attaches the size and model handlers, and Unloaded detaches
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiUtils.Test;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.Panels {
    /// <summary>
    /// Interaction logic for PanelToolBar.xaml
    /// </summary>
    internal partial class PanelToolBar : ItemsControl {
        /// <summary>
        /// Holds the buttons shown inline; the constructor assigns a fresh collection, and the code
        /// below uses it without null checks.
        /// </summary>
        public static readonly DependencyProperty VisibleItemsProperty = DependencyProperty.Register("VisibleItems", typeof(ObservableCollection<BaseButtonModel>), typeof(PanelToolBar), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty OverflowItemsProperty = DependencyProperty.Register("OverflowItems", typeof(ObservableCollection<BaseButtonModel>), typeof(PanelToolBar), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Mirrors OverflowItems.Count and is refreshed by the overflow list's CollectionChanged
        /// handler.
        /// </summary>
        public static readonly DependencyProperty OverflowItemsCountProperty = DependencyProperty.Register("OverflowItemsCount", typeof(int), typeof(PanelToolBar), new FrameworkPropertyMetadata((int) 0));

        /// <summary>
        /// Sum of the left and right default item margins, read from application resources on load
        /// and used as gap allowance in the width arithmetic.
        /// </summary>
        double _itemsMargin;

        PopupEmbedded _popup;
        ItemsPresenter _itemsPresenter;
        ToggleButton _overflowButton;
        ContentPresenter _additionalButtons;
        /// <summary>
        /// Width of one button container, taken from the first generated container; it stays zero
        /// until measured, and AccomodateButtons retries measuring while it is zero or less.
        /// </summary>
        double         _commandWidth;

        PanelToolBarModel _model;

        /// <summary>
        /// Record of the temporary swap that keeps a checked overflow button visible:
        /// _tempHiddenItem is the visible button pushed into overflow, _tempVisibleItem the checked
        /// one pulled in.
        /// </summary>
        bool              _isTempSwapped;
        BaseButtonModel   _tempHiddenItem;
        BaseButtonModel   _tempVisibleItem;

        public PanelToolBar() {
            InitializeComponent();

            this.Loaded   += PanelToolBar_Loaded;
            this.Unloaded += PanelToolBar_Unloaded;

            VisibleItems  = new ObservableItemsCollection<BaseButtonModel>();
            OverflowItems = new ObservableItemsCollection<BaseButtonModel>();
            OverflowItems.CollectionChanged += OverflowItems_CollectionChanged;
        }

        /// <summary>
        /// Parts are looked up by name and later dereferenced without checks, so the template must
        /// supply all four of them.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            _popup              = this.GetTemplateChild("PART_OverflowPopup") as PopupEmbedded;
            _itemsPresenter     = this.GetTemplateChild("PART_ItemsPresenter") as ItemsPresenter;
            _overflowButton     = this.GetTemplateChild("PART_OverflowButton") as ToggleButton;
            _additionalButtons  = this.GetTemplateChild("PART_AdditionalButtons") as ContentPresenter;
        }

        public ObservableItemsCollection<BaseButtonModel> VisibleItems {
            get { return this.GetValue(VisibleItemsProperty) as ObservableItemsCollection<BaseButtonModel>; }
            set { this.SetValue(VisibleItemsProperty, value); }
        }
        
        public ObservableItemsCollection<BaseButtonModel> OverflowItems {
            get { return this.GetValue(OverflowItemsProperty) as ObservableItemsCollection<BaseButtonModel>; }
            set { this.SetValue(OverflowItemsProperty, value); }
        }
        
        public int OverflowItemsCount {
            get { return (int) this.GetValue(OverflowItemsCountProperty); }
            set { this.SetValue(OverflowItemsCountProperty, value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);
            
            // DataContext changes are handled here only after load, because before load
            // PanelToolBar_Loaded reads the model itself. The handler moves the subscription from
            // the old model to the new one, rebuilds the lists and drops any pending swap.
            if(this.IsLoaded && e.Property == DataContextProperty) {
                
                if(_model != null) {
                    _model.PropertyChanged -= Model_PropertyChanged;
                }
                _model = this.DataContext as PanelToolBarModel;
                if(_model != null) {
                    _model.PropertyChanged += Model_PropertyChanged;
                }

                InitItems();
                _isTempSwapped = false;
                _tempHiddenItem = null;
                _tempVisibleItem = null;

                // Closes the overflow toggle if it is open; IsChecked is nullable, and a null
                // value is left alone.
                if (_overflowButton.IsChecked != null)
                    if ((bool) _overflowButton.IsChecked)
                        _overflowButton.IsChecked = false;
            }       
        }


        /// <summary>
        /// checkedOverflowButton, when given, is the button to keep visible; with null the first
        /// checked overflow button is used instead.
        /// </summary>
        void AccomodateButtons(BaseButtonModel checkedOverflowButton = null) {
            // A previous swap is undone first so the width test sees model order. The swapped-in
            // item returns to overflow at its model index minus the visible count, e.g. model
            // index 7 with 5 visible gives overflow index 2; a negative result only clears the
            // flag.
            if(_isTempSwapped) {
                _isTempSwapped = false;
                if(_tempVisibleItem != null) {
                    int index = _model.Items.IndexOf(_tempVisibleItem);
                    index -= VisibleItems.Count;
                    if(index >= 0) {
                        VisibleItems.SuspendNotifications();
                        OverflowItems.SuspendNotifications();
                        OverflowItems.Remove(_tempHiddenItem);
                        VisibleItems.Add(_tempHiddenItem);
                        VisibleItems.Remove(_tempVisibleItem);
                        OverflowItems.Insert(index, _tempVisibleItem);
                        VisibleItems.ResumeNotifications();
                        OverflowItems.ResumeNotifications();
                        VisibleItems.NotifyCollectionChanged();
                        OverflowItems.NotifyCollectionChanged();
                    }
                }
            }

            // Right edge of the items presenter in this control's coordinates, minus the room left
            // after the toggle, the additional buttons and one margin (two when additional buttons
            // have width). A positive widthRemaining is the number of pixels the items spill over.
            Point itemsPosition  = _itemsPresenter.TransformToAncestor(this).Transform(new Point(_itemsPresenter.ActualWidth, 0));
            double widthRemaining = itemsPosition.X - (this.ActualWidth - _overflowButton.ActualWidth - _additionalButtons.ActualWidth - (_additionalButtons.ActualWidth > 0 ? 2 * _itemsMargin : _itemsMargin));
            if(widthRemaining > 0) {
                bool  toUpdate = false;
                if(_commandWidth <= 0)
                    GetCommandWidth();
                if(_commandWidth > 0) { 
                    VisibleItems.SuspendNotifications();
                    OverflowItems.SuspendNotifications();

                    // Example: widthRemaining 50 and _commandWidth 40 give toRemove = ceil(1.25) =
                    // 2; with 6 visible, start = 3, so i runs 5 and 4 and two buttons move.
                    int toRemove = (int)Math.Ceiling(widthRemaining / _commandWidth);
                    int start = VisibleItems.Count - 1 - toRemove;
                    for (int i = VisibleItems.Count - 1; i >= 0 && i > start; i--) {
                        toUpdate = true;
                        // Each button leaves from the end of the visible list and goes to the head
                        // of overflow, so overflow keeps model order.
                        OverflowItems.Insert(0, VisibleItems[i]);
                        VisibleItems.RemoveAt(i);
                    }

                    VisibleItems.ResumeNotifications();
                    OverflowItems.ResumeNotifications();
                    if(toUpdate) {
                        VisibleItems.NotifyCollectionChanged();
                        OverflowItems.NotifyCollectionChanged();
                    }
                }
            }
            else if (widthRemaining < 0)
            {
                VisibleItems.SuspendNotifications();
                OverflowItems.SuspendNotifications();

                bool toUpdate = false;
                if (_commandWidth <= 0)
                    GetCommandWidth();

                if (_commandWidth > 0)
                {
                    if(OverflowItems.Count <= 1) //has <= so that added size of overflow buttons is taken into account
                    {
                        // widthRemaining is negative here, so subtracting the toggle width
                        // increases its magnitude and counts that width as free room.
                        widthRemaining -= _overflowButton.ActualWidth;
                    }

                    // Example: widthRemaining -90 with _commandWidth 40 gives floor(2.25) = 2, so
                    // up to two buttons return from the head of overflow, fewer if overflow runs
                    // out.
                    int boundary = (int)Math.Floor(Math.Abs(widthRemaining) / _commandWidth);
                    for (int i = 1; OverflowItems.Count > 0 && i <= boundary; i++)
                    {
                        toUpdate = true;
                        VisibleItems.Add(OverflowItems[0]);
                        OverflowItems.RemoveAt(0);
                    }
                }

                VisibleItems.ResumeNotifications();
                OverflowItems.ResumeNotifications();

                if (toUpdate)
                {
                    VisibleItems.NotifyCollectionChanged();
                    OverflowItems.NotifyCollectionChanged();
                }
            }

            // With no button passed in, the first checked overflow button is chosen, if any.
            if(checkedOverflowButton == null) {
                checkedOverflowButton = OverflowItems.FirstOrDefault(n => n.IsChecked);
            }

            // The checked overflow button trades places with the last visible one and the swap is
            // recorded so the next call reverses it. With no visible buttons nothing moves, but
            // both lists still raise their notifications.
            if(checkedOverflowButton != null && OverflowItems.Contains(checkedOverflowButton)) {
                VisibleItems.SuspendNotifications();
                OverflowItems.SuspendNotifications();
                var lastVisible = VisibleItems.LastOrDefault();
                if(lastVisible != null) {
                    _isTempSwapped = true;
                    _tempHiddenItem = lastVisible;
                    _tempVisibleItem = checkedOverflowButton;
                    OverflowItems.Remove(_tempVisibleItem);
                    VisibleItems.Add(_tempVisibleItem);
                    VisibleItems.Remove(_tempHiddenItem);
                    OverflowItems.Insert(0, _tempHiddenItem);
                }
                VisibleItems.ResumeNotifications();
                OverflowItems.ResumeNotifications();
                VisibleItems.NotifyCollectionChanged();
                OverflowItems.NotifyCollectionChanged();
            }
        }

        void OverflowItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            OverflowItemsCount = OverflowItems.Count;
        }

        /// <summary>
        /// Every button is assumed to be as wide as the container at index 0. If that container is
        /// not generated yet, _commandWidth keeps its old value, so callers test it again.
        /// </summary>
        void GetCommandWidth() {
            var contentPresenter = ItemContainerGenerator.ContainerFromIndex(0) as ContentPresenter;
            if(contentPresenter != null) {
                _commandWidth = contentPresenter.ActualWidth;
            }
        }


        void PanelToolBar_Unloaded(object sender, RoutedEventArgs e) {
            if(_model != null) {
                _model.PropertyChanged -= Model_PropertyChanged;
            }
            if(_itemsPresenter != null) {
                _itemsPresenter.SizeChanged -= ItemsPresenter_SizeChanged;    
            }
            if(_additionalButtons != null) {
                _additionalButtons.SizeChanged -= AdditionalButtons_SizeChanged;
            }
            this.SizeChanged -= PanelToolBar_SizeChanged;
        }

        void PanelToolBar_Loaded(object sender, RoutedEventArgs e) {
            // The unboxing cast throws if the resource is missing or is not a Thickness.
            Thickness margin = (Thickness)Application.Current.Resources["PanelToolBarItemDefaultMargin"];
            _itemsMargin = margin.Left + margin.Right;
            _model = DataContext as PanelToolBarModel;
            // Forces the template so the parts exist before the code below uses them.
            if (_itemsPresenter == null) {
                this.ApplyTemplate();
            }
            InitItems();
            // Runs a layout pass so the containers and presenter have actual widths before
            // GetCommandWidth and AccomodateButtons read them.
            UpdateLayout();
            GetCommandWidth();
            AccomodateButtons();
            // Handlers are attached after the first pass, and Unloaded detaches the same set, so
            // load and unload stay balanced.
            if (_model != null)
                _model.PropertyChanged += Model_PropertyChanged;
            _itemsPresenter.SizeChanged += ItemsPresenter_SizeChanged;
            _additionalButtons.SizeChanged += AdditionalButtons_SizeChanged;
            this.SizeChanged += PanelToolBar_SizeChanged;
            if (ProductInfo.IsTestMode)
                foreach (UIElement popup in TestUtil.EnumeratePopups(true))
                    if (popup is FrameworkElement f)
                        if (f.Parent is LayoutManager.FloatingParamsPopup)
                        {
                            // In test mode inside a floating parameters popup, element Uids get a
                            // separator prefix once; a later load leaves it as it is.
                            this.Uid = "PanelToolBar|";
                            foreach (var button in VisualTreeHelper.GetChildren<ToolButton>(this))
                                if (!(button.Uid ?? string.Empty).StartsWith("|"))
                                    button.Uid = "|" + button.Uid;
                            // The result is used without a null check, so this branch expects a
                            // StopButton inside the toolbar.
                            var stopbtn = VisualTreeHelper.GetChild<StopButton>(this);
                            if (!(stopbtn.Uid ?? string.Empty).StartsWith("|"))
                                stopbtn.Uid = "|" + stopbtn.Uid;
                        }
        }

        void Model_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // SignalIsChecked defers the rearrangement at Background priority, after pending
            // higher-priority work, and runs it only when a checked button sits in overflow or a
            // swap needs undoing. The overflow toggle is closed at once, outside the deferred
            // action.
            if(String.CompareOrdinal(e.PropertyName, "SignalIsChecked") == 0) {
                if(this.IsLoaded) {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => {
                        var checkedBtn = OverflowItems.FirstOrDefault(n => n.IsChecked);
                        if(checkedBtn != null || _isTempSwapped) {
                            AccomodateButtons(checkedBtn);
                        }
                    }));
                    if (_overflowButton.IsChecked != null)
                        if ((bool) _overflowButton.IsChecked)
                            _overflowButton.IsChecked = false;
                }
            }
            else if(String.CompareOrdinal(e.PropertyName, "Items") == 0 || String.CompareOrdinal(e.PropertyName, "SignalForceUpdateButtons") == 0) {
                // Puts every button back in the visible list without calling AccomodateButtons and
                // without clearing the swap record.
                InitItems();
            }
        }

        /// <summary>
        /// All three size handlers react only to width changes and run a full pass with no forced
        /// button.
        /// </summary>
        void ItemsPresenter_SizeChanged(object sender, SizeChangedEventArgs e) {
            if(e.WidthChanged) {
                AccomodateButtons(null);
            }
        }

        void AdditionalButtons_SizeChanged(object sender, SizeChangedEventArgs e) {
            if(e.WidthChanged) {
                AccomodateButtons(null);
            }
        }

        void PanelToolBar_SizeChanged(object sender, SizeChangedEventArgs e) {
            if(e.WidthChanged) {
                AccomodateButtons(null);
            }
        }

        /// <summary>
        /// Does nothing without a model. Per-item notifications are suspended during the clear and
        /// refill, and the explicit NotifyCollectionChanged calls announce the rebuild afterwards.
        /// </summary>
        void InitItems()
        {
            if(_model != null) {
                VisibleItems.SuspendNotifications();
                OverflowItems.SuspendNotifications();
                VisibleItems.Clear();
                OverflowItems.Clear();
                foreach(BaseButtonModel item in _model.Items) {
                    VisibleItems.Add(item);
                }
                VisibleItems.ResumeNotifications();
                OverflowItems.ResumeNotifications();
                VisibleItems.NotifyCollectionChanged();
                OverflowItems.NotifyCollectionChanged();
            }
        }
    }
}
