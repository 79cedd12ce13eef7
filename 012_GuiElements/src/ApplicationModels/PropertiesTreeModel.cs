using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.DocumentTree.PropertiesTree.Models;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Model of the properties tree: the rows (PropertiesTreeNodeModel), the additional column
    /// headers, the compact/extended mode and the basement visibility. TreePtr is the host's
    /// pointer to its tree, handed back with every event.
    /// </summary>
    public class PropertiesTreeModel : BaseTreeModel
    {
        private IntPtr _treePtr;
        private bool _isExtendedMode;
        private bool _isTreeBasementVisible;
        private double _maxIndentation;
        private double _headersIndentation;
        private int _uidCounter;
        private SelectionMode _selectionMode = SelectionMode.Extended;
        private readonly ObservableCollection<PropertyHeaderModel> _additionalColumnHeaders = new ObservableCollection<PropertyHeaderModel>();

        public PropertiesTreeModel()
            : base(TreeKindEnum.PropertiesTree)
        {
            layoutObjectID = "LOBJ_PROPERTIES_TREE";
            defaultLayoutParameters = new LayoutParameters
            {
                LayoutDockModern = LayoutDockEnum.LeftHub,
                HubIndexModern = 0,
                StrandIndexModern = 0,
                TabIndexModern = LayoutObjectsIdLedger.GetTabIndexForObj(layoutObjectID)
            };
            customLayoutParameters = defaultLayoutParameters;
        }

        public IntPtr TreePtr
        {
            get { return _treePtr; }
            set { _treePtr = value; }
        }

        public SelectionMode SelectionMode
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

        /// <summary>
        /// The node a shift-selection starts from: the last one clicked.
        /// </summary>
        public BaseTreeItem AnchorNode { get; set; }

        /// <summary>
        /// The cell kind that had the focus last, so keyboard navigation keeps to that column.
        /// </summary>
        public CellContentType PreviouslyFocusedCell { get; set; }

        /// <summary>
        /// The rows now accented (multi-selection), in tree order.
        /// </summary>
        public List<PropertiesTreeNodeModel> AccentedNodes
        {
            get { return GetAllItems().OfType<PropertiesTreeNodeModel>().Where(n => n.IsAccented).ToList(); }
        }

        public ObservableCollection<PropertyHeaderModel> AdditionalColumnHeaders
        {
            get { return _additionalColumnHeaders; }
        }

        public PropertyHeaderModel GetHeaderByID(string id)
        {
            return _additionalColumnHeaders.FirstOrDefault(h => string.Equals(h.ID, id, StringComparison.Ordinal));
        }

        public bool IsExtendedMode
        {
            get { return _isExtendedMode; }
            set
            {
                if (_isExtendedMode != value)
                {
                    _isExtendedMode = value;
                    NotifyPropertyChanged(nameof(IsExtendedMode));
                }
            }
        }

        public bool IsTreeBasementVisible
        {
            get { return _isTreeBasementVisible; }
            set
            {
                if (_isTreeBasementVisible != value)
                {
                    _isTreeBasementVisible = value;
                    NotifyPropertyChanged(nameof(IsTreeBasementVisible));
                }
            }
        }

        public void InvertExtendedState()
        {
            IsExtendedMode = !IsExtendedMode;
        }

        public void InvertTreeBasementVisibilityState()
        {
            IsTreeBasementVisible = !IsTreeBasementVisible;
        }

        /// <summary>
        /// The extended window was closed by the user: the tree returns to compact mode.
        /// </summary>
        public void ExtendedWindowClosing()
        {
            IsExtendedMode = false;
        }

        /// <summary>
        /// The deepest left indentation of any row; the rows pad their cells up to it.
        /// </summary>
        public double MaxIndentation
        {
            get { return _maxIndentation; }
        }

        /// <summary>
        /// Takes a row's indentation into the maximum and returns the maximum.
        /// </summary>
        public double CalculateMaxIndentation(double indentation)
        {
            if (indentation > _maxIndentation)
            {
                _maxIndentation = indentation;
                NotifyPropertyChanged(nameof(MaxIndentation));
            }
            return _maxIndentation;
        }

        /// <summary>
        /// Width of the name/designation part shared by every row.
        /// </summary>
        public double HeadersIndentation
        {
            get { return _headersIndentation; }
        }

        public void UpdateHeadersIndentation(double width)
        {
            if (_headersIndentation != width)
            {
                _headersIndentation = width;
                NotifyPropertyChanged(nameof(HeadersIndentation));
            }
        }

        internal int GetNextUid()
        {
            return ++_uidCounter;
        }

        public override bool IsFinLegit
        {
            get { return false; }
            set { }
        }

        public override FrameworkElement ProvideRoamingControl()
        {
            return new PropertiesTree();
        }
    }
}
