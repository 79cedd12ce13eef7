using System.Collections.Generic;
using System.Windows;
using GuiElements.Trees;

namespace GuiElements.ApplicationModels
{
    public enum ESelectionMode
    {
        SingleSelection,
        MultiSelection
    }

    /// <summary>
    /// Plain tree with single or multiple selection; SimpleTree keeps the accented nodes here.
    /// </summary>
    public class SimpleTreeModel : BaseTreeModel
    {
        private readonly List<SimpleTreeItemModel> _accentedNodes = new List<SimpleTreeItemModel>();
        private ESelectionMode _selectionMode = ESelectionMode.SingleSelection;

        public SimpleTreeModel() : base(TreeKindEnum.SimpleTree)
        {
        }

        public ESelectionMode SelectionMode
        {
            get { return _selectionMode; }
            set
            {
                if (_selectionMode != value)
                {
                    _selectionMode = value;
                    NotifyPropertyChanged(nameof(SelectionMode));
                }
            }
        }

        public List<SimpleTreeItemModel> AccentedNodes
        {
            get { return _accentedNodes; }
        }

        public override bool IsFinLegit
        {
            get { return false; }
            set { }
        }

        public override FrameworkElement ProvideRoamingControl()
        {
            return new SimpleTree();
        }
    }
}
