using System.Windows;
using GuiElements.Common.Models;
using GuiElements.DocumentTree;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Base model of the draft trees (sketch, specification, text document): views and layers lists,
    /// search and the tree filter.
    /// </summary>
    public class DraftTreeModel : BaseTreeModel
    {
        private bool _isFinLegit;
        private string _searchHint = string.Empty;

        public DraftTreeModel() : this(TreeKindEnum.DraftTree)
        {
        }

        protected DraftTreeModel(TreeKindEnum kind) : base(kind)
        {
        }

        public DraftAttrComboModel ViewsList { get; set; }

        public DraftAttrComboModel LayersList { get; set; }

        public string SearchHint
        {
            get { return _searchHint; }
            set
            {
                if (_searchHint != value)
                {
                    _searchHint = value;
                    NotifyPropertyChanged(nameof(SearchHint));
                }
            }
        }

        public override bool IsFinLegit
        {
            get { return _isFinLegit; }
            set
            {
                if (_isFinLegit != value)
                {
                    _isFinLegit = value;
                    NotifyPropertyChanged(nameof(IsFinLegit));
                }
            }
        }

        public override FrameworkElement ProvideRoamingControl()
        {
            return new RoamingDraftExplorer();
        }
    }
}
