using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Serialization;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Model of a master/detail panel pair: the master and detail models shown together, their
    /// orientation and proportion. The pair is available while its master is.
    /// </summary>
    public class MasterDetailModel : BaseModel, IMasterDetailModel, ILayoutObjectLateral, ILayoutObject
    {
        protected LayoutParameters customLayoutParameters;
        protected LayoutParameters defaultLayoutParameters;

        private BaseModel _masterModel;
        private BaseModel _detailModel;
        private double _proportion = 0.54;
        private Orientation _orientation = Orientation.Vertical;
        private bool _isAvailable;
        private bool _isBackgroundTab;
        private uint _panelID;
        private string _layoutObjectID = "LOBJ_MASTER_DETAIL";
        private string _header;

        public MasterDetailModel()
        {
            defaultLayoutParameters = new LayoutParameters();
            customLayoutParameters = defaultLayoutParameters;
        }

        public MasterDetailModel(uint panelId) : this()
        {
            _panelID = panelId;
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

        public BaseModel MasterModel
        {
            get { return _masterModel; }
            set
            {
                if (_masterModel == value)
                    return;
                if (_masterModel != null)
                    _masterModel.PropertyChanged -= MasterModel_PropertyChanged;
                _masterModel = value;
                if (_masterModel != null)
                    _masterModel.PropertyChanged += MasterModel_PropertyChanged;
                if (_masterModel is ILayoutObject master)
                    OnMasterModelIsAvailableChanged(master.IsAvailable);
                NotifyPropertyChanged(nameof(MasterModel));
            }
        }

        public BaseModel DetailModel
        {
            get { return _detailModel; }
            set
            {
                if (_detailModel != value)
                {
                    _detailModel = value;
                    NotifyPropertyChanged(nameof(DetailModel));
                }
            }
        }

        public double MasterDetailProportion
        {
            get { return _proportion; }
            set
            {
                if (_proportion != value)
                {
                    _proportion = value;
                    NotifyPropertyChanged(nameof(MasterDetailProportion));
                }
            }
        }

        public Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    NotifyPropertyChanged(nameof(Orientation));
                }
            }
        }

        #region ILayoutObject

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
            get { return _panelID > 0 ? _layoutObjectID + ":" + _panelID.ToString() : _layoutObjectID; }
            set { _layoutObjectID = value; }
        }

        [XmlIgnore]
        public virtual bool IsSynchronous
        {
            get { return true; }
        }

        public virtual LayoutParameters CustomLayoutParameters
        {
            get { return customLayoutParameters; }
            set { customLayoutParameters = value; }
        }

        public virtual LayoutParameters DefaultLayoutParameters
        {
            get { return defaultLayoutParameters; }
            set { defaultLayoutParameters = value; }
        }

        public virtual object[] ExtendedData
        {
            get { return new object[0]; }
            set { }
        }

        public virtual FrameworkElement ProvideRoamingControl()
        {
            return new Docking.RoamingMasterDetail();
        }

        public virtual void SerializeVisibility(string docType)
        {
            VisibilitySerialization.SerializeVisibilityBase(this, docType);
        }

        public virtual void DeserializeVisibility(string docType)
        {
            VisibilitySerialization.DeserializeVisibilityBase(this, docType);
        }

        #endregion

        #region ILayoutObjectLateral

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

        public uint PanelID
        {
            get { return _panelID; }
            set { _panelID = value; }
        }

        public string Icon { get; set; } = string.Empty;

        #endregion

        /// <summary>
        /// By default the pair follows its master's availability.
        /// </summary>
        protected virtual void OnMasterModelIsAvailableChanged(bool isAvailable)
        {
            IsAvailable = isAvailable;
        }

        private void MasterModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.CompareOrdinal(e.PropertyName, "IsAvailable") == 0 && _masterModel is ILayoutObject master)
            {
                OnMasterModelIsAvailableChanged(master.IsAvailable);
            }
        }
    }
}
