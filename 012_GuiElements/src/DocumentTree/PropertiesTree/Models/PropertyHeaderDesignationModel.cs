/*
 * Header for the designation column. It holds its own designation cell model and allows multi-edit
 * by checking each accented node's designation rather than looking up a cell by ID.
 */
using GuiElements.ApplicationModels;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    public class PropertyHeaderDesignationModel : PropertyHeaderModel
    {
        #region Fields

        private PropCellDesignationModel _cellModel;
        #endregion

        #region Properties

        public PropCellDesignationModel CellModel => _cellModel;
        #endregion

        #region Constructors

        public PropertyHeaderDesignationModel(PropertiesTreeModel treeModel)
            : base(treeModel)
        {
            _cellModel = new PropCellDesignationModel(null);
        }
        #endregion

        #region Protected methods
        
        /// <summary>
        /// Returns true as soon as one accented node is not a section and has its designation
        /// enabled. Returns false when multi-edit is disabled or when no node qualifies.
        /// </summary>
        protected override bool CanMultiEdit()
        {
            if (IsMultiEditEnabled)
            {
                foreach (PropertiesTreeNodeModel node in _treeModel.AccentedNodes)
                {
                    if (node.Designation.IsEnabled && !node.IsSection)
                        return true;
                }
            }
            return false;
        }
        #endregion
    }
}
