/*
 * Tree containers for the panels dialog, arranged in two levels: PanelsDlgTree creates
 * ToolBarSetTreeItem containers, and those create ToolBarTreeItem containers for their children.
 * Both item types start drags through the shared FeedbackDrag state. A left-button press records
 * the item as captured, release resets that state, and a move with the button still held starts a
 * drag once DetermineStartDrag agrees and the model's DragVisibility is Visible. A toolbar drag
 * carries a ToolBarSegmentModel built from resources; a set drag carries a new
 * CustomizingSetSelectorButtonModel. In both cases the model is handed to DragDropDecoupler with
 * the window's layout manager, and PrepareTestDragDropData repeats the same setup without mouse
 * input.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.Commands;
using GuiElements.ToolBarTray.Model;
using GuiResources;
using GuiUtils.Test;
using MenuItem = GuiElements.Common.Models.MenuItem;

namespace GuiElements.ToolBarTray
{
    internal partial class ToolBarTreeItem : TreeViewItem, ITestDragDropProvider
    {
        public ToolBarTreeItem()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Recording this item lets OnMouseMove start a drag only from the item the press was
            // made on.
            FeedbackDrag.Captured = this;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            FeedbackDrag.Reset();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // A drag begins only while the left button is held and this item is still the one
            // recorded at press time.
            if (e.LeftButton == MouseButtonState.Pressed && FeedbackDrag.Captured == this)
            {
                // The element under the mouse must carry a ToolBarTreeItemModel whose
                // DragVisibility is Visible; toolbars marked Hidden cannot be dragged.
                if (e.OriginalSource is FrameworkElement element && element.DataContext is ToolBarTreeItemModel md &&
                    md.DragVisibility == Visibility.Visible && FeedbackDrag.DetermineStartDrag(e, element))
                {
                    ToolBarDescription toolbar = ResourcesManager.ResourcesData.GetToolBar(md.Id);
                    ToolBarSegmentModel dragModel = ResourcesManager.CreateToolBarModel(toolbar, -1);
                    // A null model from the resources means no drag data is set and no drag
                    // starts.
                    if (dragModel != null)
                    {
                        IWindow window = Window.GetWindow(this) as IWindow;
                        // When the window is not an IWindow, a null layout manager is passed to
                        // both the drag data and the decoupler.
                        FeedbackDrag.DragDropData = new ToolBarDragData(toolbar.Id, window?.WindowLayoutManager, true);
                        DragDropDecoupler.Decouple(window?.WindowLayoutManager, dragModel);
                    }
                }
            }
        }

        #region ITestDragDropProvider
        public void PrepareTestDragDropData()
        {
            // This mirrors the mouse-move path but skips the button, capture and DragVisibility
            // checks, so a test can prepare drag data directly.
            ToolBarTreeItemModel md = this.DataContext as ToolBarTreeItemModel;
            if (md != null)
            {
                ToolBarDescription toolbar = ResourcesManager.ResourcesData.GetToolBar(md.Id);
                ToolBarSegmentModel dragModel = ResourcesManager.CreateToolBarModel(toolbar, -1);
                if (dragModel != null)
                {
                    IWindow window = Window.GetWindow(this) as IWindow;
                    FeedbackDrag.DragDropData = new ToolBarDragData(toolbar.Id, window?.WindowLayoutManager, true);
                    DragDropDecoupler.Decouple(window?.WindowLayoutManager, dragModel);
                }
            }
        }
        public void DragMoving(Point movingPoint) { }
        public void PreDrop(Point dropPoint) { }
        #endregion
    }

    internal partial class ToolBarSetTreeItem : TreeViewItem, ITestDragDropProvider
    {
        public ToolBarSetTreeItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Children of a set node are created as ToolBarTreeItem, which gives them the toolbar drag
        /// behaviour.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ToolBarTreeItem();
        }

        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDoubleClick(e);
            // Handling the double-click in the preview phase suppresses the item's normal
            // double-click handling.
            e.Handled = true;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Left and Right are swallowed, so the keyboard cannot expand or collapse set nodes.
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            FeedbackDrag.Captured = this;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            FeedbackDrag.Reset();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton == MouseButtonState.Pressed && FeedbackDrag.Captured == this)
            {
                // Only set models with Visible DragVisibility can be dragged; the model sets this
                // for custom sets only.
                if (e.OriginalSource is FrameworkElement element && element.DataContext is ToolBarSetTreeItemModel md &&
                    md.DragVisibility == Visibility.Visible && FeedbackDrag.DetermineStartDrag(e, element))
                {
                    // The dragged button carries the set id as its command argument.
                    // LateralSetSelector.CommandExecuted reads that argument back as the set to
                    // switch to.
                    CustomizingSetSelectorButtonModel dragModel = new CustomizingSetSelectorButtonModel(md.RibbonId, md.Id)
                    {
                        Command = new WpfCommandParams(0u, 0, md.Id),
                        Header = md.Title,
                        IsSystem = md.IsSystem,
                        IconSymbol = md.Icon,
                        IconFont = md.IconFont,
                        ForceMonochrome = true
                    };
                    FeedbackDrag.DragDropData = new SetSelectorButtonDragData(dragModel);
                    DragDropDecoupler.Decouple((Window.GetWindow(this) as IWindow)?.WindowLayoutManager, dragModel);
                }
            }
        }

        #region ITestDragDropProvider
        public void PrepareTestDragDropData()
        {
            ToolBarSetTreeItemModel md = this.DataContext as ToolBarSetTreeItemModel;
            if (md != null)
            {
                // Builds the same button model as OnMouseMove, without any checks on mouse state
                // or DragVisibility.
                CustomizingSetSelectorButtonModel dragModel = new CustomizingSetSelectorButtonModel(md.RibbonId, md.Id)
                {
                    Command = new WpfCommandParams(0u, 0, md.Id),
                    Header = md.Title,
                    IsSystem = md.IsSystem,
                    IconSymbol = md.Icon,
                    IconFont = md.IconFont,
                    ForceMonochrome = true
                };
                FeedbackDrag.DragDropData = new SetSelectorButtonDragData(dragModel);
                DragDropDecoupler.Decouple((Window.GetWindow(this) as IWindow)?.WindowLayoutManager, dragModel);
            }
        }
        public void DragMoving(Point movingPoint) { }
        public void PreDrop(Point dropPoint) { }
        #endregion
    }

    internal partial class PanelsDlgTree : TreeView
    {
        public PanelsDlgTree()
        {
            InitializeComponent();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Top-level containers are set items, which completes the two-level set and toolbar
            // tree.
            return new ToolBarSetTreeItem();
        }
    }
}
