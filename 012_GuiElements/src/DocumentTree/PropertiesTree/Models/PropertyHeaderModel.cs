/*
 * Base for column headers in the properties tree. It holds the header's ID, caption, tooltip,
 * group, widths and current flag, plus the multi-edit state. ID links the header to cells: it is
 * matched against CellId in each node's PropertyModels. IsMultiEditEnabled is the permission and
 * IsMultiEditOn the active state. Every attempt to switch multi-edit on passes through the virtual
 * CanMultiEdit, which subclasses override with their own test over the tree model's accented
 * nodes.
 */
using System.Linq;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    public class PropertyHeaderModel : BaseModel
    {
        #region Fields

        private double _width;
        private double _compactWidth;

        private string _id;
        private string _header;
        private string _toolTip;
        private string _groupName;

        private bool _isCurrent;
        private bool _isMultiEditOn;
        private bool _isMultiEditEnabled;

        /// <summary>
        /// Protected so subclasses can scan its AccentedNodes in CanMultiEdit. It must be set
        /// before multi-edit is enabled or checked, because both read it without a null check.
        /// </summary>
        protected PropertiesTreeModel _treeModel;
        #endregion

        #region Properties
        
        /// <summary>
        /// ID, Header, ToolTip and GroupName notify on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public string ID
        {
            get => _id;
            set
            {
                _id = value;
                NotifyPropertyChanged(nameof(ID));
            }
        }

        public string Header
        {
            get => _header;
            set
            {
                _header = value;
                NotifyPropertyChanged(nameof(Header));
            }
        }

        public string ToolTip
        {
            get => _toolTip;
            set
            {
                _toolTip = value;
                NotifyPropertyChanged(nameof(ToolTip));
            }
        }

        public string GroupName
        {
            get => _groupName;
            set
            {
                _groupName = value;
                NotifyPropertyChanged(nameof(GroupName));
            }
        }

        public double Width
        {
            get => _width;
            set
            {
                if (_width != value)
                {
                    _width = value;
                    NotifyPropertyChanged(nameof(Width));
                }
            }
        }

        public double CompactWidth
        {
            get => _compactWidth;
            set
            {
                if (_compactWidth != value)
                {
                    _compactWidth = value;
                    NotifyPropertyChanged(nameof(CompactWidth));
                }
            }
        }

        public bool IsCurrent
        {
            get => _isCurrent;
            set
            {
                if (_isCurrent != value)
                {
                    _isCurrent = value;
                    NotifyPropertyChanged(nameof(IsCurrent));
                }
            }
        }  
        
        public bool IsMultiEditOn
        {
            get => _isMultiEditOn;
            set
            {
                // When CanMultiEdit fails, the requested value is ignored and the flag is forced
                // off. For example, asking for true when no accented node holds an enabled cell
                // leaves it false.
                if (CanMultiEdit())
                {
                    if (_isMultiEditOn != value)
                    {
                        _isMultiEditOn = value;
                        NotifyPropertyChanged(nameof(IsMultiEditOn));
                    }
                }
                else if (_isMultiEditOn)
                {
                    _isMultiEditOn = false;
                    NotifyPropertyChanged(nameof(IsMultiEditOn));
                }
            }
        }

        /// <summary>
        /// Raises no change notification of its own; only the resulting IsMultiEditOn change, if
        /// any, is reported.
        /// </summary>
        public bool IsMultiEditEnabled
        {
            get => _isMultiEditEnabled;
            set
            {
                if (_isMultiEditEnabled != value)
                {
                    _isMultiEditEnabled = value;

                    // Enabling asks for multi-edit on only when some nodes are accented, and
                    // CanMultiEdit still decides; disabling turns it off.
                    if (_isMultiEditEnabled)
                        IsMultiEditOn = _treeModel.AccentedNodes.Count > 0;
                    else
                        IsMultiEditOn = false;
                }
            }
        }

        internal PropertiesTreeModel TreeModel
        {
            get => _treeModel;
            set => _treeModel = value;
        }
        #endregion

        #region Constructors

        public PropertyHeaderModel(PropertiesTreeModel treeModel)
        {
            // Both widths start at 150 and every string but GroupName starts empty; GroupName
            // stays null until it is set.
            _width = 150;
            _compactWidth = 150;

            _id = string.Empty;
            _header = string.Empty;
            _toolTip = string.Empty;

            _isCurrent = false;
            _isMultiEditOn = false;
            // Multi-edit is permitted by default but starts off.
            _isMultiEditEnabled = true;

            _treeModel = treeModel;
        }
        #endregion

        #region Protected methods
        
        /// <summary>
        /// True when multi-edit is enabled and, for at least one accented node, the first cell with
        /// this ID is enabled; nodes without such a cell are skipped. Example: two accented nodes,
        /// one lacking the cell and one with it enabled, give true.
        /// </summary>
        protected virtual bool CanMultiEdit()
        {
            if (IsMultiEditEnabled)
            {
                foreach (PropertiesTreeNodeModel node in _treeModel.AccentedNodes)
                {
                    var cell = node.PropertyModels.Where(n => n.CellId == ID).FirstOrDefault();

                    if (cell?.IsEnabled == true)
                        return true;
                }
            }    
            
            return false;
        }
        #endregion
    }
}
