using System.Windows;
using GuiElements.ApplicationModels;
using GuiElements.DocumentTree;

namespace GuiElements.Common.Models
{
    /// <summary>
    /// Routed event arguments that carry the new filter text of a tree.
    /// </summary>
    public class TreeFilterChangedEventArgs : RoutedEventArgs
    {
        public TreeFilterChangedEventArgs(RoutedEvent routedEvent, string filter, TreeID treeId) : base(routedEvent)
        {
            Filter = filter;
            TreeID = treeId;
        }

        public string Filter { get; }

        public TreeID TreeID { get; }
    }

    /// <summary>
    /// Routed event arguments that carry the index chosen in a tree's combo (view, layer, library)
    /// or the index of the clicked link.
    /// </summary>
    public class DraftAttrComboEventArgs : RoutedEventArgs
    {
        public DraftAttrComboEventArgs(RoutedEvent routedEvent, int selectedIndex, TreeID treeId) : base(routedEvent)
        {
            SelectedIndex = selectedIndex;
            TreeID = treeId;
        }

        public int SelectedIndex { get; }

        public TreeID TreeID { get; }
    }

    /// <summary>
    /// Routed event arguments that carry a draft tree node, the attribute changed on it and the
    /// attribute's value.
    /// </summary>
    public class DraftAttributeEventArgs : RoutedEventArgs
    {
        public DraftAttributeEventArgs(RoutedEvent routedEvent, BaseTreeItem node, DraftAttributesEnum attribute, object value) : base(routedEvent)
        {
            Node = node;
            Attribute = attribute;
            Value = value;
        }

        public BaseTreeItem Node { get; }

        public DraftAttributesEnum Attribute { get; }

        public object Value { get; }
    }

    /// <summary>
    /// Routed event arguments that carry the panel that became active.
    /// </summary>
    public class PanelActivatedEventArgs : RoutedEventArgs
    {
        public PanelActivatedEventArgs(RoutedEvent routedEvent, ILayoutObjectLateral obj) : base(routedEvent)
        {
            Obj = obj;
        }

        public ILayoutObjectLateral Obj { get; }
    }
}
