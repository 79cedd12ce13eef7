/*
 * Header for the name column. It holds the name text and allows multi-edit when an accented node
 * is not a section and has its header enabled, without looking up cells by ID.
 */
using GuiElements.ApplicationModels;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    public class PropertyHeaderNameModel : PropertyHeaderModel
    {
        #region Fields

        private string _name;
        #endregion

        #region Properties
        
        public string Name
        {
            get => _name;
            set
            {
                // String != compares by value, so only different text, or a change to or from
                // null, raises a notification.
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }
        #endregion

        #region Constructors

        public PropertyHeaderNameModel(PropertiesTreeModel treeModel)
            : base(treeModel)
        {
            _name = string.Empty;
        }
        #endregion

        #region Protected methods
        
        /// <summary>
        /// Returns false at once when multi-edit is disabled, and true at the first qualifying
        /// node.
        /// </summary>
        protected override bool CanMultiEdit()
        {
            if (IsMultiEditEnabled)
            {
                foreach (PropertiesTreeNodeModel node in _treeModel.AccentedNodes)
                {
                    if (node.IsHeaderEnabled && !node.IsSection)
                        return true;
                }
            }
            return false;
        }
        #endregion
    }
}
