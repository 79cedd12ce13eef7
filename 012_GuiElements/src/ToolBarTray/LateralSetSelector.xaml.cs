/*
 * Hosts the toolbar-set buttons taken from a SetSelectorModel in DataContext and works out which
 * of them have spilled into the overflow area. When the template's panel changes height, every
 * model item not hosted by the panel gets IsHeaderVisible set, and those items are published
 * through OverflowItems. While loaded, the control owns a shared context menu, binds its
 * monochrome flag to the window's ShrinkableTray, and listens for the routed command-executed
 * event; unloading detaches the menu and event handlers. Running an item's command switches the
 * window's toolbar set and closes the overflow toggle.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.GuiSettings;
using GuiElements.ToolBarTray.Model;
using GuiElements.UICustomization;
using GuiElements.UIControls;
using MenuItem = GuiElements.Common.Models.MenuItem;

namespace GuiElements.ToolBarTray
{
    public partial class LateralSetSelector : ToolBar
    {
        #region Reglamentary

        public static readonly DependencyProperty OverflowItemsProperty = DependencyProperty.Register("OverflowItems",
            typeof(ToolBarItemModel[]), typeof(LateralSetSelector));

        /// <summary>
        /// Holds the items whose IsHeaderVisible was set by the last panel height change, in model
        /// order.
        /// </summary>
        public ToolBarItemModel[] OverflowItems
        {
            get => GetValue(OverflowItemsProperty) as ToolBarItemModel[];
            set => SetValue(OverflowItemsProperty, value);
        }

        #endregion

        private ToolBarPanel _toolBarPanel;
        private ToggleButton _overflowButton;
        /// <summary>
        /// One menu instance is kept for the control's lifetime; only its ItemsSource is rebuilt
        /// each time the menu opens.
        /// </summary>
        private ContextMenuControl _contextMenuControl = new ContextMenuControl();

        /// <summary>
        /// Kept in a field so OnLoaded and OnUnloaded pass the same delegate to AddHandler and
        /// RemoveHandler.
        /// </summary>
        private RoutedEventHandler _commandExecuted;

        public LateralSetSelector()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            _commandExecuted = CommandExecuted;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must supply PART_ToolBarPanel, since its SizeChanged event drives the
            // overflow computation below.
            _toolBarPanel = GetTemplateChild("PART_ToolBarPanel") as ToolBarPanel;
            _toolBarPanel.SizeChanged += ToolBarPanel_SizeChanged;
            _overflowButton = GetTemplateChild("PART_OverflowButton") as ToggleButton;
        }

        private void ToolBarPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged)
            {
                SetSelectorModel model = DataContext as SetSelectorModel;
                if (_toolBarPanel != null && model != null)
                {
                    // Items at or beyond the panel's child count are treated as overflowing. For
                    // example, with five items and three panel children, indices 3 and 4 get
                    // IsHeaderVisible true and 0 to 2 get false.
                    for (int i = 0; i < model.Items.Count; i++)
                    {
                        model.Items[i].IsHeaderVisible = i > _toolBarPanel.Children.Count - 1;
                    }
                    OverflowItems = model.Items.Where(n => n.IsHeaderVisible).ToArray();
                }
            }
        }

        #region Context Menu
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            // The list is rebuilt on every opening, so the menu reflects the model's state at that
            // moment.
            System.Collections.Generic.List<MenuItem> cm = new System.Collections.Generic.List<MenuItem>();
            ((SetSelectorModel)DataContext).InflateContextMenu(cm);
            if (ProductInfo.IsTestMode)
            {
                foreach (MenuItem mi in cm)
                {
                    // In test mode each entry gets a predictable uid made from its command, so UI
                    // tests can locate it.
                    mi.ItemUid = "MenuItem_" + mi.Command;
                }
            }
            _contextMenuControl.ItemsSource = cm;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The subscription is made on Loaded and undone on Unloaded, so repeated load and
            // unload cycles do not stack handlers.
            _contextMenuControl.CommandExecuted += ContextMenu_CommandExecuted;
            ContextMenu = _contextMenuControl;
            // The window is looked up here rather than in the constructor because the control has
            // to be inside a window first.
            SetMonochromeBinding();
            AddHandler(Property.CommandExecutedEvent, _commandExecuted);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _contextMenuControl.CommandExecuted -= ContextMenu_CommandExecuted;
            RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
        }

        protected void CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Only sources whose DataContext is a StateAwareModel switch sets; the command's
            // SParam is taken as the target set id, and an empty id skips the switch.
            StateAwareModel cmItemModel = (e?.OriginalSource as FrameworkElement)?.DataContext as StateAwareModel;
            if (cmItemModel != null)
            {
                string setId = cmItemModel?.Command.SParam;
                if (!string.IsNullOrEmpty(setId))
                {
                    (Window.GetWindow(this) as IWindow)?.WindowLayoutManager.SwitchToolBarSet(setId, false, true);
                }
            }
            // Unchecking the overflow toggle closes the overflow area after any command, whether
            // or not a set was switched.
            if (_overflowButton != null)
                _overflowButton.IsChecked = false;
            // Marking the event handled stops it from bubbling to ancestors that also listen for
            // command execution.
            e.Handled = true;
        }

        private void ContextMenu_CommandExecuted(CommandParams cmd)
        {
            // The hosting window is cast directly, so this handler requires a window that
            // implements IWindow.
            IWindow window = (IWindow)Window.GetWindow(this);
            UICustomization.UICustomization.CommandExecuted(cmd, window.WindowLayoutManager);
        }

        private void SetMonochromeBinding()
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                ShrinkableTray shrinkableTray = GuiUtils.VisualTreeHelper.GetChild<ShrinkableTray>(window);
                if (shrinkableTray != null)
                {
                    System.Windows.Data.Binding binding = new System.Windows.Data.Binding
                    {
                        Source = shrinkableTray,
                        Path = new System.Windows.PropertyPath(ShrinkableTray.IsMonochromeProperty)
                    };
                    // The binding makes this control's IsMonochrome follow the tray's value
                    // instead of copying it once.
                    SetBinding(ShrinkableTray.IsMonochromeProperty, binding);
                }
            }
        } 
        #endregion
    }
}
