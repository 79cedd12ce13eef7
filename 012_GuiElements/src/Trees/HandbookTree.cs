/*
 * Extends TreeView so it builds HandbookTreeItem containers, keeps the template's scroll viewer
 * and can scroll to any nested model node. BringIntoView walks from the node up through its
 * ParentNode chain, expanding each parent and stacking child indexes. It then pops them from the
 * top level down, scrolling each virtualizing panel to the index so its container exists before
 * descending into it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Common.Models;
using GuiUtils.Attributes;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.Trees
{
    internal class HandbookTree : TreeView
    {
        #region Methods

        /// <summary>
        /// Making the type its own default style key makes WPF look up a style keyed to
        /// HandbookTree, not the TreeView one.
        /// </summary>
        static HandbookTree()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata
                (typeof(HandbookTree), new FrameworkPropertyMetadata(typeof(HandbookTree)));
        }

        public HandbookTree()
        {

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The cast gives null when the template has no ScrollViewer named PART_ScrollViewer.
            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new HandbookTreeItem();
        }

        internal void BringIntoView(BaseTreeItem nodeModel)
        {
            // A node with no parent sits at the top, so the tree just scrolls to its start.
            if (nodeModel.ParentNode == null)
            {
                _scrollViewer.ScrollToHome();
                return;
            }

            // For a node at index 2 under a parent at index 1, the stack gets 2, 1, then 0 for the
            // top node, and pops 0, 1, 2.
            var containerStack = new Stack<int>();
            int index = -1;
            do
            {
                if (nodeModel.ParentNode == null)
                {
                    containerStack.Push(0);
                }
                else
                {
                    index = nodeModel.ParentNode.Items.IndexOf(nodeModel);
                    if (index >= 0)
                    {
                        // Expanding each ancestor lets its children get containers during the walk
                        // down.
                        nodeModel.ParentNode.IsExpanded = true;
                        containerStack.Push(index);
                    }
                    else
                    {
                        // A node missing from its parent's Items drops the indexes gathered so
                        // far, so the path restarts from that parent.
                        containerStack = new Stack<int>();
                    }
                }

                nodeModel = nodeModel.ParentNode;
            } while (nodeModel != null);

            VirtualizingStackPanel vsp = VisualTreeHelper.GetChild<VirtualizingStackPanel>(this);
            if (vsp != null)
            {
                var itemsControl = this as ItemsControl;

                int i = -1;
                try
                {
                    ItemsControl container = null;
                    while (containerStack.Count > 0)
                    {
                        i = containerStack.Pop();
                        // The container may not exist until the panel has realized that index, so
                        // the index is scrolled to first; if it still has none, the walk stops.
                        vsp.BringIndexIntoViewPublic(i);
                        container = itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as ItemsControl;
                        if (container == null)
                            break;

                        // The last index only needs scrolling, not its child panel.
                        if (containerStack.Count <= 0)
                            break;
                        vsp = VisualTreeHelper.GetChild<VirtualizingStackPanel>(container);
                        if (vsp == null)
                            break;

                        itemsControl = container;
                    }
                }
                catch (InvalidOperationException)
                {
                    // Leave the element as it was brought into view.
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each read returns the count and then increments it, so successive reads give 0, 1, 2.
        /// </summary>
        public int ItemIndex { get { return _itemIndex++; } }

        #endregion

        #region fields

        private int _itemIndex;
        [CanBeNull]
        private ScrollViewer _scrollViewer;

        #endregion
    }
}
