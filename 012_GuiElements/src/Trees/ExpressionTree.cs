/*
 * A TreeView that builds ExpressionTreeItem containers for its items, tracks which of them are
 * currently loaded, and scrolls a given node model into view. Items add and remove themselves
 * through AddLoadedNode and RemoveLoadedNode as they load and unload. BringIntoView first tries a
 * loaded container; failing that, it walks up the model's parent chain collecting indexes and
 * expanding ancestors, then walks back down through the virtualizing panels so containers get
 * generated level by level. While it runs it clears the model's LockBringIntoView flag, which the
 * items check before letting scroll requests through, and sets it again afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GuiUtils;
using GuiElements.ApplicationModels;
using System.Windows.Threading;
using GuiElements.GuiSettings;

namespace GuiElements.Trees
{
    public class ExpressionTree : TreeView
    {
        /// <summary>
        /// Sets the default style key so the theme style for ExpressionTree applies instead of the
        /// TreeView style.
        /// </summary>
        static ExpressionTree()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpressionTree), new FrameworkPropertyMetadata(typeof(ExpressionTree)));
        }

        #region Construction
        public ExpressionTree()
        {
            _loadedNodes = new List<ExpressionTreeItem>();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Caches the model each time DataContext changes, because BringIntoView reads the model's
        /// flag and collection view.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                _model = DataContext as ExpressionTreeModel;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Stays null if the template has no such part; it is only used to scroll to the top.
            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
        }

        /// <summary>
        /// Root-level containers are ExpressionTreeItem, so they register with this tree when
        /// loaded.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ExpressionTreeItem();
        }
        #endregion

        /// <summary>
        /// Returns false and does nothing if the tree is not loaded or has no items; otherwise it
        /// returns true even when the target container could not be reached.
        /// </summary>
        internal bool BringIntoView(ExpressionTreeItemModel nodeModel)
        {
            if (!IsLoaded || Items.Count <= 0)
                return false;

            // Lowered so the items' RequestBringIntoView handler lets the scroll requests raised
            // below through.
            _model.LockBringIntoView = false;

            var loadedNode = _loadedNodes.FirstOrDefault(n => n.DataContext == nodeModel);

            if (loadedNode != null)
            {
                // The rectangle has zero width and spans the container's full height.
                loadedNode.BringIntoView(new Rect(0, 0, 0, loadedNode.ActualHeight));
            }
            else if (nodeModel.ParentNode == null)
            {
                // A top-level node with no loaded container is handled by scrolling to the top.
                _scrollViewer.ScrollToHome();
            }
            else
            {
                // Indexes are pushed leaf first: a node at index 2 under a top-level node at index
                // 5 pushes 2, then 5, so popping gives 5, then 2, in root-to-leaf order.
                Stack<int> indexStack = new Stack<int>();
                int index = -1;
                do
                {
                    if (nodeModel.ParentNode == null)
                    {
                        index = _model.TreeCollectionView.IndexOf(nodeModel);
                        // If a node is missing from its collection view, the stack is cleared and
                        // the walk keeps climbing, so only the indexes above that node remain.
                        if (index >= 0)
                            indexStack.Push(index);
                        else
                            indexStack = new Stack<int>();
                    }
                    else
                    {
                        index = (nodeModel.ParentNode as ExpressionTreeItemModel).CollectionView.IndexOf(nodeModel);
                        if (index >= 0)
                        {
                            // The parent is expanded so that its children get containers.
                            nodeModel.ParentNode.IsExpanded = true;
                            indexStack.Push(index);
                        }
                        else
                        {
                            indexStack = new Stack<int>();
                        }
                    }

                    nodeModel = nodeModel.ParentNode as ExpressionTreeItemModel;

                } while (nodeModel != null);

                ItemsControl container = null;

                VirtualizingStackPanel vsp = GuiUtils.VisualTreeHelper.GetChild<VirtualizingStackPanel>(this);

                if (vsp != null)
                {
                    ItemsControl item = this;

                    int pos = -1;

                    while (indexStack.Count > 0)
                    {
                        pos = indexStack.Pop();

                        // The virtualizing panel creates a container only once its index has been
                        // scrolled into view; if it still has none, the walk stops.
                        vsp.BringIndexIntoViewPublic(pos);
                        container = item.ItemContainerGenerator.ContainerFromIndex(pos) as ItemsControl;
                        if (container == null)
                            break;

                        // The last index has been reached, so this container is the target and
                        // there is no need to look for a nested panel.
                        if(indexStack.Count<=0)
                            break;

                        // Each level's virtualizing panel lives inside the container produced at
                        // the level above.
                        vsp = GuiUtils.VisualTreeHelper.GetChild<VirtualizingStackPanel>(container);

                        if (vsp == null)
                            break;

                        item = container;

                    }
                }
            }

            // Restored so that later scroll requests from the items are suppressed again.
            _model.LockBringIntoView = true;

            return true;
        }

        /// <summary>
        /// Called from the items' Loaded and Unloaded handlers, so the list holds only realized
        /// containers.
        /// </summary>
        internal void AddLoadedNode(ExpressionTreeItem node)
        {
            _loadedNodes.Add(node);
        }

        internal void RemoveLoadedNode(ExpressionTreeItem node)
        {
            _loadedNodes.Remove(node);
        }

        public bool LockBringIntoView
        {
            get;
            set;
        }

        private int _nextUid;

        public int NextUid
        {
            get
            {
                // Post-increment: the first call returns 0, the next 1, and so on. Items use these
                // numbers to build test-mode Uids.
                return _nextUid++;
            }
        }

        private List<ExpressionTreeItem> _loadedNodes;
        private ExpressionTreeModel _model;
        private ScrollViewer _scrollViewer;
    }
}
