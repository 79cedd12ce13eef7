/*
 * Top-level menu bar that moves items which no longer fit into an overflow popup. On every size
 * change, FillOverflowMenu finds top-level item containers whose bottom-right corner lies outside
 * the bar. It clones their models into a new collection for the ListOfMenuItems in the popup, and
 * shows the overflow button only when that collection is non-empty. Opening and closing the popup
 * toggle IsPopupMenuVisible, and a command executed inside the menu clears the overflow toggle.
 * Template parts are fetched in OnApplyTemplate and handlers attached on Loaded, so both must have
 * happened before resizing or popup events arrive.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Common.Models;
using GuiUtils;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Interaction logic for MainMenuControl.xaml
    /// </summary>
    public partial class MainMenuControl : Menu
    {
        private RoutedEventHandler _commandExecuted;
        private ToolButton _overflowButton;
        /// <summary>
        /// Tolerance for layout rounding, so an item ending a tiny fraction past the edge is not
        /// treated as overflowing.
        /// </summary>
        private const double DifferentEpsilon = 0.001;
        private PopupEmbedded _popup;
        private ListOfMenuItems _menu;

        public MainMenuControl()
        {
            InitializeComponent();

            Loaded += MainMenuControl_Loaded;
            Unloaded += MainMenuControl_Unloaded;
        }

        private void MainMenuControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _popup.Opened -= Popup_Opened;
            _popup.Closed -= Popup_Closed;
            SizeChanged -= MainMenuControl_SizeChanged;

            if (_commandExecuted != null)
            {
                RemoveHandler(GuiElements.Property.CommandExecutedEvent, _commandExecuted);
            }
        }

        private void MainMenuControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each handler is removed before it is added, so a Loaded that fires again after
            // reparenting does not subscribe twice.
            _popup.Opened -= Popup_Opened;
            _popup.Opened += Popup_Opened;
            _popup.Closed -= Popup_Closed;
            _popup.Closed += Popup_Closed;
            SizeChanged -= MainMenuControl_SizeChanged;
            SizeChanged += MainMenuControl_SizeChanged;

            _commandExecuted = Menu_CommandExecuted;
            AddHandler(GuiElements.Property.CommandExecutedEvent, _commandExecuted);
        }

        /// <summary>
        /// The setter is private, so only FillOverflowMenu switches this value.
        /// </summary>
        public static DependencyProperty OverflowButtonVisibilityProperty =
                    DependencyProperty.Register("OverflowButtonVisibility", 
                    typeof(Visibility),
                    typeof(MainMenuControl),
                    new PropertyMetadata(Visibility.Collapsed));

        public Visibility OverflowButtonVisibility
        {
            get => (Visibility)GetValue(OverflowButtonVisibilityProperty);


            private set => SetValue(OverflowButtonVisibilityProperty, value);
        }

        /// <summary>
        /// Registered as inheritable, so elements inside the menu read the popup state through the
        /// attached value without their own binding.
        /// </summary>
        public static readonly DependencyProperty IsPopupMenuVisibleProperty =
            DependencyProperty.RegisterAttached("IsPopupMenuVisible",
                typeof (bool),
                typeof (MainMenuControl),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        public bool IsPopupMenuVisible
        {
            get => (bool)GetValue(IsPopupMenuVisibleProperty);
            private set => SetValue(IsPopupMenuVisibleProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _overflowButton = GetTemplateChild("PART_OverflowButton") as ToolButton;
            _popup = GetTemplateChild("PART_Popup") as TogglePopup;
            _menu = GetTemplateChild("PART_ListOfMenuItems") as ListOfMenuItems;
        }

        private void Menu_CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Any executed command unchecks the overflow toggle and releases mouse capture,
            // including a command run from the overflow list.
            if (_overflowButton != null)
            {
                _overflowButton.IsChecked = false;
                Mouse.Capture(null);
            }
        }

        private void MainMenuControl_SizeChanged(object sender, SizeChangedEventArgs e)
        { 
            FillOverflowMenu();
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            IsPopupMenuVisible = true;

            // Opening the overflow popup closes every submenu of the top-level items, so only one
            // menu is open at a time.
            var childControls = VisualTreeHelper.GetChildren<MainMenuItemControl>(this);
            foreach (var child in childControls)
            {
                child.IsSubmenuOpen = false;
            }
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            Mouse.Capture(null);
            IsPopupMenuVisible = false;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Down)
            {
                // Down on an open top-level header moves focus straight to its first enabled
                // non-separator child. The event is marked handled only when that child's
                // container exists, and the default handling applies otherwise.
                if (e.OriginalSource is MainMenuItemControl originalMenuItem && originalMenuItem.Role == MenuItemRole.TopLevelHeader && originalMenuItem.HasItems && originalMenuItem.IsSubmenuOpen)
                {
                    MainMenuItemControl nextFocusedItem = null;
                    for (int i = 0; i < originalMenuItem.Items.Count; i++)
                    {
                        var nextItem = originalMenuItem.Items[i] as Common.Models.MenuItem;
                        if (nextItem != null && !(nextItem is Common.Models.Separator) && nextItem.IsEnabled)
                        {
                            nextFocusedItem = originalMenuItem.ItemContainerGenerator.ContainerFromIndex(i) as MainMenuItemControl;
                            break;
                        }
                    }

                    if (nextFocusedItem != null)
                    {
                        nextFocusedItem.Focus();
                        e.Handled = true;
                    }
                }
            }         
        }

        private void FillOverflowMenu()
        {
            // Clearing DataContext first detaches the previous collection before a new one is
            // built.
            _menu.DataContext = null;

            var menuItems = VisualTreeHelper.GetChildren<MainMenuItemControl>(this);
            var additionalItems = new ObservableCollection<Common.Models.MenuItem>();
            foreach (var menuItem in menuItems)
            {
                // Example: with a bar ActualWidth of 300, an item whose right edge translates to X
                // 312 gives 12 > 0.001, so it overflows. An edge at 300.0005 stays in the bar.
                Point edgePoint = menuItem.TranslatePoint(new Point(menuItem.ActualWidth, menuItem.ActualHeight), this);
                if (edgePoint.X - ActualWidth > DifferentEpsilon || edgePoint.Y - ActualHeight > DifferentEpsilon)
                {
                    var originalItem = menuItem.DataContext as Common.Models.MenuItem;
                    if (originalItem != null)
                    {
                        // Clones flagged IsDisplaced go into the popup, so the bar's own item
                        // models are left unchanged.
                        var clone = Common.Models.MenuItem.Clone(originalItem);
                        clone.IsDisplaced = true;
                        additionalItems.Add(clone);
                    }
                }
            }

            _menu.DataContext = additionalItems;


            OverflowButtonVisibility = additionalItems.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

    }
}
