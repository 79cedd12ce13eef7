using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using GuiElements.DocumentTree.PropertiesTree.Models;

namespace GuiElements.DocumentTree.PropertiesTree.Cells
{
    /// <summary>
    /// Node part of the properties tree: a TreeView of PropertiesTreeNodeMain containers over the
    /// node models. It keeps the realized nodes and brings a model's node into view on request.
    /// </summary>
    public class PropertiesTreeMain : TreeView
    {
        private readonly List<PropertiesTreeNodeMain> _loadedNodes = new List<PropertiesTreeNodeMain>();

        static PropertiesTreeMain()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertiesTreeMain), new FrameworkPropertyMetadata(typeof(PropertiesTreeMain)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PropertiesTreeNodeMain();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is PropertiesTreeNodeMain;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            (element as PropertiesTreeNodeMain).Subscribe();
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            (element as PropertiesTreeNodeMain).Unsubscribe();
        }

        internal void AddLoadedNode(PropertiesTreeNodeMain node)
        {
            if (!_loadedNodes.Contains(node))
                _loadedNodes.Add(node);
        }

        internal void RemoveLoadedNode(PropertiesTreeNodeMain node)
        {
            _loadedNodes.Remove(node);
        }

        /// <summary>
        /// Expands the node's ancestors and scrolls its container into view; false when the
        /// model has no container in this tree.
        /// </summary>
        internal bool BringIntoView(PropertiesTreeNodeModel model)
        {
            PropertiesTreeNodeMain node = PropertiesTreeContainers.Realize(this, model) as PropertiesTreeNodeMain;
            node?.BringIntoView();
            return node != null;
        }

        internal PropertiesTreeNodeMain GetTreeNodeByModel(PropertiesTreeNodeModel model)
        {
            foreach (PropertiesTreeNodeMain node in _loadedNodes)
                if (node.DataContext == model)
                    return node;

            return PropertiesTreeContainers.Find(this, model) as PropertiesTreeNodeMain;
        }
    }

    /// <summary>
    /// Additional part of the properties tree: one PropertiesTreeNodeAdditional row per node,
    /// holding that node's property cells, kept in step with the node part.
    /// </summary>
    public class PropertiesTreeAdditional : TreeView
    {
        static PropertiesTreeAdditional()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertiesTreeAdditional), new FrameworkPropertyMetadata(typeof(PropertiesTreeAdditional)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PropertiesTreeNodeAdditional();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is PropertiesTreeNodeAdditional;
        }

        internal bool BringIntoView(PropertiesTreeNodeModel model)
        {
            PropertiesTreeNodeAdditional node = PropertiesTreeContainers.Realize(this, model) as PropertiesTreeNodeAdditional;
            node?.BringIntoView();
            return node != null;
        }

        internal PropertiesTreeNodeAdditional GetTreeNodeByModel(PropertiesTreeNodeModel model)
        {
            return PropertiesTreeContainers.Find(this, model) as PropertiesTreeNodeAdditional;
        }
    }

    /// <summary>
    /// Row container of the additional part; its content holds the node's property cells.
    /// </summary>
    public class PropertiesTreeNodeAdditional : TreeViewItem
    {
        static PropertiesTreeNodeAdditional()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertiesTreeNodeAdditional), new FrameworkPropertyMetadata(typeof(PropertiesTreeNodeAdditional)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PropertiesTreeNodeAdditional();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is PropertiesTreeNodeAdditional;
        }
    }

    /// <summary>
    /// Container look-up shared by both parts of the properties tree.
    /// </summary>
    internal static class PropertiesTreeContainers
    {
        /// <summary>
        /// The realized container of the model, depth first; null when it is not generated.
        /// </summary>
        internal static ItemsControl Find(ItemsControl parent, PropertiesTreeNodeModel model)
        {
            if (parent == null || model == null)
                return null;

            for (int i = 0; i < parent.Items.Count; i++)
            {
                if (parent.ItemContainerGenerator.ContainerFromIndex(i) is ItemsControl container)
                {
                    if (container.DataContext == model)
                        return container;

                    ItemsControl result = Find(container, model);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Expands the model's ancestors from the root down, generating their containers, and
        /// returns the model's own container.
        /// </summary>
        internal static ItemsControl Realize(ItemsControl tree, PropertiesTreeNodeModel model)
        {
            if (tree == null || model == null)
                return null;

            var path = new Stack<object>();
            for (object node = model; node != null; node = (node as PropertiesTreeNodeModel)?.ParentNode)
                path.Push(node);

            ItemsControl parent = tree;
            while (path.Count > 0 && parent != null)
            {
                object item = path.Pop();
                if (parent is TreeViewItem parentItem && !parentItem.IsExpanded)
                    parentItem.IsExpanded = true;

                parent.UpdateLayout();
                int index = parent.Items.IndexOf(item);
                if (index < 0)
                    return null;

                ItemsControl container = parent.ItemContainerGenerator.ContainerFromIndex(index) as ItemsControl;
                if (container == null)
                {
                    (parent as TreeViewItem)?.BringIntoView();
                    parent.UpdateLayout();
                    container = parent.ItemContainerGenerator.ContainerFromIndex(index) as ItemsControl;
                }
                parent = container;
            }
            return parent == tree ? null : parent;
        }
    }
}
