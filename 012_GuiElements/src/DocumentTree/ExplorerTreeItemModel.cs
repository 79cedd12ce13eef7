using System;
using System.Xml.Serialization;
using System.Windows;

using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// This class is an abstract view model for items of the "explorer tree",
    /// which is also known as the "document tree".
    /// </summary>
    public abstract class ExplorerTreeItemModel : BaseTreeItem, ILayoutObject 
    {
        #region Fields (7) 
        // Protected (1) 

        internal double Width;             //Maximale Breite eines BaseModel, es werden die Breiten der Kindknoten mit einbezogen.
        /// <summary>
        /// Protected so subclasses can set the accent flag without sending a change notification.
        /// </summary>
        protected bool _isAccented;

        #region ILayoutObject Members
        string _layoutObjectID;
        LayoutParameters _customLayoutParameters;
        LayoutParameters _defaultLayoutParameters;
        #endregion ILayoutObject Members

        private ItemStateFlags _states;
        private bool _isInactive;
        private bool _hasError;

        // Private (4) 
        private bool _isInEditMode;

        /// <summary>
        /// Null means an existing item that has not been checked yet; the constructor starts it at
        /// false.
        /// </summary>
        private bool? _isDragPermitted;
        
        private bool _isDragInsideWorkArea;
        private DropPermissionEnum _dropPermission;
        private DropPermissionEnum _latestValidPermission;
        #endregion Fields 

        #region Constructors (1) 
        /// <summary>
        /// Each item supplies the control shown while it is dragged.
        /// </summary>
        public abstract FrameworkElement ProvideRoamingControl();

        // Protected Constructors (1) 

        protected ExplorerTreeItemModel()
        {
            _isAccented = false;
            // New items start as not permitted to drag until they are assessed.
            _isDragPermitted = false;

            // This is the layout object defaults.
            _layoutObjectID = "LOBJ_TREE_NODE";
            // Defaults for the layout object: roaming dock, hub and strand index 0, no tab index.
            _defaultLayoutParameters.LayoutDockModern = LayoutDockEnum.Roaming;
            _defaultLayoutParameters.HubIndexModern = 0;
            _defaultLayoutParameters.StrandIndexModern = 0;
            _defaultLayoutParameters.TabIndexModern = LayoutParameters.UndefinedTabIndex;
            // Custom parameters start as a copy of the defaults.
            _customLayoutParameters = _defaultLayoutParameters;
            IsAvailable = true;
        }

        #endregion Constructors 

        #region Properties (13) 

        /// <summary>
        /// Indicates if the element is in the edit mode etc.
        /// </summary>
        /// <value>
        /// true = the element is in edit mode etc.
        /// </value>
        public bool IsInEditMode
        {
            get
            {
                return _isInEditMode;
            }

            set
            {
                // Notifies only on a real change, as do the other setters below except
                // DropPermission.
                if (value != _isInEditMode)
                {
                    _isInEditMode = value;
                    NotifyPropertyChanged("IsInEditMode");
                }
            }
        }


        /// <summary>
        /// Null if an existing item and not yet checked, true or false if reassessment is necessary after change of some data in the item.
        /// </summary>
        public bool? IsDragPermitted
        {
            get
            {
                return _isDragPermitted;
            }

            set
            {
                if (_isDragPermitted != value)
                {
                    _isDragPermitted = value;
                    NotifyPropertyChanged("IsDragPermitted");
                }
            }
        }

        /// <summary>
        /// If dragging over the tree, this holds the current permission situation
        /// </summary>
        public DropPermissionEnum DropPermission
        {
            get { return _dropPermission; }
            set 
            { 
                // Notifies on every set, even an unchanged value, so listeners such as the dragged
                // node re-evaluate each time.
                _dropPermission = value;

                // save that last valid permission if not forbidden or blocked
                if (_dropPermission > DropPermissionEnum.Forbidden)
                {
                    _latestValidPermission = _dropPermission;
                }

                NotifyPropertyChanged("DropPermission"); 
            }
        }



        /// <summary>
        /// Save the last valid permission for null references
        /// </summary>
        public DropPermissionEnum LatestValidPermission
        {
            // Keeps the last permission above Forbidden, so it survives while the current one is
            // forbidden.
            get { return _latestValidPermission; }
        }


        /// <summary>
        /// True if the roaming item is dragged inside the workarea (tool tips), false if outside.
        /// </summary>
        public bool IsDragInsideWorkArea
        {
            get { return _isDragInsideWorkArea; }
            set 
            { 
                if (_isDragInsideWorkArea != value)
                {
                    _isDragInsideWorkArea = value; 
                    NotifyPropertyChanged("IsDragInsideWorkArea"); 
                }
            }
        }

        /// <summary>
        /// Property indicating whether a document elements has a symbolic link to another
        /// document element.
        /// </summary>
        public virtual bool IsAccented
        {
            get
            {
                return _isAccented;
            }
            set
            {
                if(_isAccented != value)
                {
                    _isAccented = value;
                    NotifyPropertyChanged("IsAccented");
                }
            }
        }

        /// <summary>
        /// If the node is currently not active because it is in draft view but S1 drawings are in edit mode.
        /// </summary>
        public bool IsInactive
        {
            get { return _isInactive; }
            set
            {
                if (value != _isInactive)
                {
                    _isInactive = value;
                    NotifyPropertyChanged("IsInactive");
                }
            }
        }

        /// <summary>
        /// If there is some kind of error associated to the node
        /// </summary>
        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (_hasError != value)
                {
                    _hasError = value;
                    NotifyPropertyChanged("HasError");
                }
            }
        }

        /// <summary>
        /// For dragging views this flag indicates that a fragment must be put after S1 command "drop"
        /// </summary>
        public bool RequiredDropAfter
        {
            get;
            set;
        }

        #region ILayoutObject Members

        /// <summary>
        /// Gets or sets the layout ID.
        /// </summary>
        /// <value>The layout ID.</value>
        public string LayoutObjectID
        {
            get { return _layoutObjectID; }
            set { _layoutObjectID = value; }
        }

        /// <summary>
        /// Gets or sets the custom layout parameters.
        /// </summary>
        /// <value>The custom layout parameters.</value>
        public LayoutParameters CustomLayoutParameters
        {
            get { return _customLayoutParameters; }
            set { _customLayoutParameters = value; }
        }

        /// <summary>
        /// Gets or sets the default layout parameters.
        /// </summary>
        /// <value>The default layout parameters.</value>
        public LayoutParameters DefaultLayoutParameters
        {
            get { return _defaultLayoutParameters; }
            // Setting the defaults also overwrites the custom parameters, discarding any earlier
            // customisation.
            set
            {
                _defaultLayoutParameters = value;
                _customLayoutParameters = _defaultLayoutParameters;
            }
        }

        #endregion ILayoutObject Members


        [XmlIgnore]
        public bool IsAvailable
        {
            get;
            set;
        }

        /// <summary>
        /// Always false; the setter discards the value.
        /// </summary>
        [XmlIgnore]
        public bool IsCustomAvailability
        {
            get { return false; }
            set {; }
        }

        [XmlIgnore]
        public bool IsSynchronous
        {
            get { return false; }
        }
        #endregion Properties 


        #region Events (1) 
        public event EventHandler AvailableChanged;
        #endregion Events

        /// <summary>
        /// The states of the element, which are also shown in the ToolTip.
        /// </summary>
        public ItemStateFlags States
        {
            get { return _states; }
            set 
            { 
                 if (_states!= value)
                 {
                     _states = value; 
                     NotifyPropertyChanged("States");
                 }
            }
        }

        /// <summary>
        /// Prepare the object for serialization
        /// </summary>
        public void SerializeVisibility(string docType)
        {
            // not required here  
        }

        /// <summary>
        /// Deserializing has finished and the visibility state must be working
        /// </summary>
        public void DeserializeVisibility(string docType)
        {
            // not required here  
        }

        /// <summary>
        /// Always returns a new empty array; assignments are ignored.
        /// </summary>
        public object[] ExtendedData
        {
            get { return new object[0]; }
            set { }
        }
    }
}
