/*
 * Hosts a tree of SimpleTreeItemModel nodes whose containers are SimpleTreeItem, and keeps the
 * tree model's AccentedNodes list as the multi-selection. Items call NodeSelected when their model
 * becomes selected; it reads the Shift and Ctrl state at that moment to replace, toggle or extend
 * the accented set from the last anchor, and raises SelectionChanged only when the set changed.
 * LockBringIntoView is shared with the items: focus entering the tree sets it, an item's
 * bring-into-view handler consumes it, and BringIntoView(model) clears it before scrolling.
 * ItemIndex hands out sequential numbers for test-mode Uids.
 */
using GuiElements.ApplicationModels;
using GuiUtils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.Trees
{
    public class SimpleTree : TreeView
    {
        #region ctors and events
        public static readonly RoutedEvent SelectionChangedEvent;
        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }
        
        static SimpleTree()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SimpleTree), new FrameworkPropertyMetadata(typeof(SimpleTree)));

            SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SimpleTree));
      }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleTree"/> class.
        /// </summary>
        public SimpleTree()
            : base()
        {
        }
        #endregion

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == FrameworkElement.DataContextProperty)
            {
                // The cached model is used by NodeSelected without a null check, so the tree's
                // DataContext must be a SimpleTreeModel whenever items forward selection; items
                // only check that it is not null.
                _model = DataContext as SimpleTreeModel;
            }
        }
        protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewGotKeyboardFocus(e);
            // Set whenever keyboard focus moves to any element in the tree; the next
            // RequestBringIntoView reaching a SimpleTreeItem is swallowed and the flag is cleared,
            // so one scroll is suppressed.
            LockBringIntoView = true;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            switch (e.Key)
            {
                case Key.Home:
                    {
                        // Home goes to the model's top visible node instead of the TreeView
                        // default; the key is handled only when the DataContext is a
                        // BaseTreeModel, and otherwise default handling proceeds.
                        BaseTreeModel bmodel = this.DataContext as BaseTreeModel;
                        if (bmodel != null)
                        {
                            e.Handled = true;

                            Common.Models.BaseTreeItem node = bmodel.GetTopVisibleNode();
                            if (node != null)
                            {
                                node.SetIsSelected(true, true);
                            }
                        }
                    }
                    break;

                // Page Up and Page Down are swallowed, so the TreeView's own paging never runs.
                case Key.Prior:
                case Key.Next:
                    e.Handled = true;
                    break;
            }                       
        }

        public bool BringIntoView(SimpleTreeItemModel nodeModel)
        {
            if (nodeModel == null)
            {
                return false;
            }

            // ContainerFromItem only knows this level's containers, so a deeper node is searched
            // for through each realized root container. Nodes whose containers have not been
            // generated, such as those under collapsed parents, are not found, and false is
            // returned.
            SimpleTreeItem myNode = this.ItemContainerGenerator.ContainerFromItem(nodeModel) as SimpleTreeItem;
            if (myNode == null)
            {
                foreach (SimpleTreeItemModel model in this.Items)
                {
                    SimpleTreeItem container = this.ItemContainerGenerator.ContainerFromItem(model) as SimpleTreeItem;
                    if (container != null)
                    {
                        myNode = GetContainerFromItem(container, nodeModel);
                        if (myNode != null)
                        {
                            break;
                        }
                    }
                }
            }

            if (myNode != null)
            {
                // Cleared first so the item's RequestBringIntoView handler does not swallow this
                // explicit request.
                LockBringIntoView = false;
                myNode?.BringIntoView();
            }
            return myNode != null;
        }

        private SimpleTreeItem GetContainerFromItem(SimpleTreeItem root, SimpleTreeItemModel nodeModel)
        {
            // Same depth-first search one level down; returns the first container found, or null.
            SimpleTreeItem myNode = root.ItemContainerGenerator.ContainerFromItem(nodeModel) as SimpleTreeItem;
            if (myNode == null)
            {
                foreach (SimpleTreeItemModel item in root.Items)
                {
                    SimpleTreeItem container = root.ItemContainerGenerator.ContainerFromItem(item) as SimpleTreeItem;
                    if (container != null)
                    {
                        myNode = GetContainerFromItem(container, nodeModel);
                        if (myNode != null)
                        {
                            break;
                        }
                    }
                }
            }
            return myNode;
        }

        internal void NodeSelected(SimpleTreeItemModel nodeModel)
        {
            // A nested call made while one is running, for example from a handler of the property
            // changes raised below, skips the body.
            if (!_processingSelection)
            {
                _processingSelection = true;
                bool selectionChanged = false;

                // Modifiers are read at call time, so the outcome depends on the keys held when
                // the model's IsSelected changes, whether by mouse or keyboard.
                bool shiftOn = ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);
                bool ctrlOn = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);

                nodeModel.IsSelected = true;

                // Ctrl takes precedence over Shift when both are held. In SingleSelection mode, or
                // with neither key held, the else branch makes this node the only accented one.
                if (_model.SelectionMode != ESelectionMode.SingleSelection && (shiftOn || ctrlOn))
                {
                    if (ctrlOn == true)
                    {
                        // Toggles membership; a Ctrl selection always counts as a change.
                        nodeModel.IsAccented = !nodeModel.IsAccented;
                        if (nodeModel.IsAccented)
                        {
                            _model.AccentedNodes.Add(nodeModel);
                        }
                        else
                        {
                            _model.AccentedNodes.Remove(nodeModel);
                        }
                        selectionChanged = true;

                    }
                    else
                    {
                        // With nothing accented yet, Shift behaves like a plain selection of this
                        // node.
                        if (_model.AccentedNodes.Count == 0)
                        {
                            nodeModel.IsAccented = true;
                            _model.AccentedNodes.Add(nodeModel);
                            selectionChanged = true;

                        }
                        else
                        {
                            int preItemNumber = _model.AccentedNodes.Count;

                            // Accents the range between this node and the anchor as returned by
                            // GetItemsRange, adding only nodes not already listed; nodes outside
                            // the range keep their accents. Example: accented {A,B} and range A..C
                            // adds C, so the count goes from 2 to 3 and a change is reported; if
                            // the range adds nothing, no event is raised.
                            var itemRange = _model.GetItemsRange(nodeModel, _anchorNodeModel, false);
                            foreach (SimpleTreeItemModel item in itemRange)
                            {
                                item.IsAccented = true;
                                if (!_model.AccentedNodes.Contains(item))
                                {
                                    _model.AccentedNodes.Add(item);
                                }
                            }

                            selectionChanged = preItemNumber != _model.AccentedNodes.Count;
                        }
                    }
                }
                else
                {
                    // The set is unchanged only when the list already holds exactly this node.
                    // Example: accented [A] and A selected again gives a count of 1 with [0] equal
                    // to A, so nothing is cleared and no event is raised.
                    selectionChanged = _model.AccentedNodes.Count == 0 || _model.AccentedNodes.Count > 1 || _model.AccentedNodes[0] != nodeModel;
                    if (selectionChanged)
                    {
                        // Walks backward so RemoveAt does not shift the entries still to be
                        // visited.
                        for (int i = _model.AccentedNodes.Count - 1; i >= 0; i--)
                        {
                            _model.AccentedNodes[i].IsAccented = false;
                            _model.AccentedNodes.RemoveAt(i);
                        }
                        nodeModel.IsAccented = true;
                        _model.AccentedNodes.Add(nodeModel);
                    }
                }

                // Every call moves the anchor, including Ctrl toggles, so the next Shift range
                // starts from the last node passed here.
                _anchorNodeModel = nodeModel;

                if (selectionChanged)
                {
                    this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, this));
                }
			}

            _processingSelection = false;
        }

        #region protected methods
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SimpleTreeItem();
        }
        #endregion

        #region properties
        public bool LockBringIntoView { get; set; }

        public int ItemIndex
        {
            // Post-increment: the first read returns 0, the next 1, and so on, so every read uses
            // up a number.
            get { return _itemIndex++; }
        }
        #endregion

        #region members
        private bool _processingSelection = false;
        private Common.Models.BaseTreeItem _anchorNodeModel;
        private int _itemIndex = 0;
        private SimpleTreeModel _model;
        #endregion
    }
}
