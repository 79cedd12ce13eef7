using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GuiElements.ApplicationModels;
using GuiElements.DocumentTree;

namespace GuiElements.Trees
{
    /// <summary>
    /// Tree of check-box nodes over a CheckBoxTreeModel (extended selection dialog). Items report
    /// their selection here; the tree keeps the model's accented nodes according to its selection
    /// mode and raises SelectionChanged with the new and the previous node.
    /// </summary>
    public class CheckBoxTree : TreeView
    {
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CheckBoxTree));

        private int _nextUid;
        private CheckBoxTreeItemModel _previousNode;
        private bool _processingSelection;

        static CheckBoxTree()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckBoxTree), new FrameworkPropertyMetadata(typeof(CheckBoxTree)));
        }

        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        /// <summary>
        /// Set when keyboard focus is about to move; the next bring-into-view request of an item
        /// is then swallowed once.
        /// </summary>
        public bool LockBringIntoView { get; set; }

        internal int NextUid()
        {
            return _nextUid++;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CheckBoxTreeItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CheckBoxTreeItem;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Arrow navigation moves focus, which must not scroll by itself.
            if (e.Key == Key.Up || e.Key == Key.Down)
                LockBringIntoView = true;

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// An item's model turned selected. With Ctrl in a multiple selection the node is toggled
        /// in the accented set; otherwise it becomes the only accented node.
        /// </summary>
        internal void NodeSelected(CheckBoxTreeItemModel nodeModel)
        {
            CheckBoxTreeModel model = DataContext as CheckBoxTreeModel;
            if (_processingSelection || nodeModel == null || model == null)
                return;

            _processingSelection = true;
            try
            {
                bool ctrlOn = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
                if (model.SelectionMode != SelectionMode.Single && ctrlOn)
                {
                    nodeModel.IsAccented = !nodeModel.IsAccented;
                    if (nodeModel.IsAccented)
                        model.AccentedNodes.Add(nodeModel);
                    else
                        model.AccentedNodes.Remove(nodeModel);
                }
                else
                {
                    foreach (CheckBoxTreeItemModel node in model.AccentedNodes)
                        if (node != nodeModel)
                            node.IsAccented = false;

                    model.AccentedNodes.Clear();
                    nodeModel.IsAccented = true;
                    model.AccentedNodes.Add(nodeModel);
                }

                RaiseEvent(new TreeSelectionEventArgs(SelectionChangedEvent, nodeModel, _previousNode, Keyboard.Modifiers, 0));
                _previousNode = nodeModel;
            }
            finally
            {
                _processingSelection = false;
            }
        }
    }
}
