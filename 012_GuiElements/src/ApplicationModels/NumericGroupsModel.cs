using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Xml.Serialization;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Serialization;
using GuiElements.NumericTable;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Model of the numeric-groups panel: the groups the host fills, the selected group (whose table
    /// the panel shows), the sort direction and the docking settings of the panel.
    /// </summary>
    public class NumericGroupsModel : BaseModel, ILayoutObjectLateral, ISuspendableEvent
    {
        private readonly ObservableCollection<NumericGroupModel> _items = new ObservableCollection<NumericGroupModel>();
        private NumericGroupModel _selectedItem;
        private string _header;
        private bool _isAscendingSort = true;
        private bool _eventsAllowed = true;
        private bool _isAvailable;
        private bool _isBackgroundTab;
        private string _layoutObjectID = "LOBJ_NUMERIC_GROUPS";
        private LayoutParameters _customLayoutParameters;
        private LayoutParameters _defaultLayoutParameters;

        public NumericGroupsModel(int contextId)
        {
            ContextId = contextId;
            _defaultLayoutParameters = new LayoutParameters
            {
                LayoutDockModern = LayoutDockEnum.LeftHub,
                HubIndexModern = 0,
                StrandIndexModern = 0,
                TabIndexModern = LayoutObjectsIdLedger.GetTabIndexForObj(_layoutObjectID)
            };
            _customLayoutParameters = _defaultLayoutParameters;
            PanelID = (uint)LayoutObjectsIdLedger.PanelID.NumericGroupsModel;
        }

        public string Header
        {
            get { return _header; }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    NotifyPropertyChanged(nameof(Header));
                }
            }
        }

        public ObservableCollection<NumericGroupModel> Items
        {
            get { return _items; }
        }

        public NumericGroupModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    NotifyPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        /// <summary>
        /// Sort direction of the groups; the panel flips it and asks the host to sort.
        /// </summary>
        public bool IsAscendingSort
        {
            get { return _isAscendingSort; }
            set
            {
                if (_isAscendingSort != value)
                {
                    _isAscendingSort = value;
                    NotifyPropertyChanged(nameof(IsAscendingSort));
                }
            }
        }

        #region ISuspendableEvent

        public bool EventsAllowed
        {
            get { return _eventsAllowed; }
            set { _eventsAllowed = value; }
        }

        public void DisableEvent()
        {
            _eventsAllowed = false;
        }

        public void EnableEvent()
        {
            _eventsAllowed = true;
        }

        public bool IsEnableEvent()
        {
            return _eventsAllowed;
        }

        #endregion

        #region ILayoutObjectLateral

        public event EventHandler AvailableChanged;

        [XmlIgnore]
        public bool IsAvailable
        {
            get { return _isAvailable; }
            set
            {
                if (_isAvailable != value)
                {
                    _isAvailable = value;
                    NotifyPropertyChanged(nameof(IsAvailable));
                    AvailableChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        [XmlIgnore]
        public bool IsCustomAvailability { get; set; }

        public string LayoutObjectID
        {
            get { return _layoutObjectID; }
            set { _layoutObjectID = value; }
        }

        public LayoutParameters CustomLayoutParameters
        {
            get { return _customLayoutParameters; }
            set { _customLayoutParameters = value; }
        }

        public LayoutParameters DefaultLayoutParameters
        {
            get { return _defaultLayoutParameters; }
            set { _defaultLayoutParameters = value; }
        }

        public bool IsSynchronous
        {
            get { return true; }
        }

        public object[] ExtendedData
        {
            get { return new object[0]; }
            set { }
        }

        public FrameworkElement ProvideRoamingControl()
        {
            return new RoamingNumericTable();
        }

        public void SerializeVisibility(string docType)
        {
            VisibilitySerialization.SerializeVisibilityBase(this, docType);
        }

        public void DeserializeVisibility(string docType)
        {
            VisibilitySerialization.DeserializeVisibilityBase(this, docType);
        }

        public bool IsBackgroundTab
        {
            get { return _isBackgroundTab; }
            set
            {
                if (_isBackgroundTab != value)
                {
                    _isBackgroundTab = value;
                    NotifyPropertyChanged(nameof(IsBackgroundTab));
                }
            }
        }

        public LayoutObjectAdoptionEnum Adoption { get; set; } = LayoutObjectAdoptionEnum.Programmatic;

        public uint PanelID { get; set; }

        public string Icon { get; set; } = string.Empty;

        #endregion
    }
}
