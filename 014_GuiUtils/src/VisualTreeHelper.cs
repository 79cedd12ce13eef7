using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using GuiUtils.Test;
using MediaTreeHelper = System.Windows.Media.VisualTreeHelper;

namespace GuiUtils
{
    /// <summary>
    /// Visual-tree searches: typed parents and children (optionally by Name), elements by uid, and
    /// walks with a condition. Non-visual elements (text elements) climb through the logical tree.
    /// </summary>
    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject d)
        {
            if (d is Visual || d is Visual3D)
                return MediaTreeHelper.GetParent(d) ?? LogicalTreeHelper.GetParent(d);
            return LogicalTreeHelper.GetParent(d);
        }

        public static int GetChildrenCount(DependencyObject d)
        {
            return d is Visual || d is Visual3D ? MediaTreeHelper.GetChildrenCount(d) : 0;
        }

        public static DependencyObject GetChild(DependencyObject d, int index)
        {
            return MediaTreeHelper.GetChild(d, index);
        }

        /// <summary>
        /// The nearest ancestor of type T, with the given Name when one is given.
        /// </summary>
        public static T GetParent<T>(this DependencyObject d, string name = null) where T : DependencyObject
        {
            var parent = d == null ? null : GetParent(d);
            while (parent != null)
            {
                if (parent is T found && (name == null || (parent as FrameworkElement)?.Name == name))
                    return found;
                parent = GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// The first descendant of type T, depth first, with the given Name when one is given.
        /// </summary>
        public static T GetChild<T>(this DependencyObject d, string name = null) where T : DependencyObject
        {
            if (d == null)
                return null;
            int count = GetChildrenCount(d);
            for (int i = 0; i < count; i++)
            {
                var child = GetChild(d, i);
                if (child is T found && (name == null || (child as FrameworkElement)?.Name == name))
                    return found;
                var deeper = GetChild<T>(child, name);
                if (deeper != null)
                    return deeper;
            }
            return null;
        }

        /// <summary>
        /// Every descendant of type T, depth first, with the given Name when one is given.
        /// </summary>
        public static List<T> GetChildren<T>(this DependencyObject d, string name = null) where T : DependencyObject
        {
            var result = new List<T>();
            CollectChildren(d, name, result);
            return result;
        }

        private static void CollectChildren<T>(DependencyObject d, string name, List<T> acc) where T : DependencyObject
        {
            if (d == null)
                return;
            int count = GetChildrenCount(d);
            for (int i = 0; i < count; i++)
            {
                var child = GetChild(d, i);
                if (child is T found && (name == null || (child as FrameworkElement)?.Name == name))
                    acc.Add(found);
                CollectChildren(child, name, acc);
            }
        }

        /// <summary>
        /// The nearest ancestor with a non-empty Uid.
        /// </summary>
        public static UIElement FindParentWithUid(UIElement element)
        {
            var parent = element == null ? null : GetParent(element);
            while (parent != null)
            {
                if (parent is UIElement ui && !string.IsNullOrEmpty(ui.Uid))
                    return ui;
                parent = GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// The first element below root (and root itself, with includeRoot) whose Uid, virtual uid
        /// or tree-item uid is the given one; with onlyVisible, hidden branches are skipped.
        /// </summary>
        public static UIElement FindUIElementByUid(UIElement root, string uid, bool onlyVisible = true, bool includeRoot = true)
        {
            if (root == null)
                return null;
            if (includeRoot && HasUid(root, uid))
                return root;
            int count = GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                if (!(GetChild(root, i) is UIElement child) || (onlyVisible && !child.IsVisible))
                    continue;
                var found = FindUIElementByUid(child, uid, onlyVisible, true);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static bool HasUid(UIElement element, string uid)
        {
            return element.Uid == uid
                || TestUtil.GetVirtualUid(element) == uid
                || (element is TreeViewItem item && TestUtil.GetTreeItemVirtualUid(item) == uid);
        }

        /// <summary>
        /// Walks from the element (included) up through its ancestors, or down through its
        /// descendants, and returns the first element meeting the condition.
        /// </summary>
        public static UIElement FindWithCondition(this UIElement element, bool up, Func<UIElement, bool> condition)
        {
            if (element == null)
                return null;
            if (condition(element))
                return element;
            if (up)
            {
                var parent = GetParent(element);
                while (parent != null)
                {
                    if (parent is UIElement ui && condition(ui))
                        return ui;
                    parent = GetParent(parent);
                }
                return null;
            }
            int count = GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var found = FindWithCondition(GetChild(element, i) as UIElement, false, condition);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Applies the templates of the element and of its descendants down to the given depth, so
        /// that template parts exist before the element has been shown.
        /// </summary>
        public static void ForceVisualTreeInDepth(this DependencyObject d, int depth)
        {
            if (d == null || depth < 0)
                return;
            (d as FrameworkElement)?.ApplyTemplate();
            int count = GetChildrenCount(d);
            for (int i = 0; i < count; i++)
                ForceVisualTreeInDepth(GetChild(d, i), depth - 1);
        }
    }
}
