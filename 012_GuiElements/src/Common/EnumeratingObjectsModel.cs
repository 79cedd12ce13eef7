/*
 * Backs the enumerating-objects panel as a layout object: it fixes the layout ID, a localized
 * header and a default placement in the roaming layer, and holds a ParameterListModel for the
 * panel's content. The context id given to the constructor is stored in ContextId. A change of
 * availability raises both a property-change notification and AvailableChanged.
 * ProvideRoamingControl hands out a new EnumeratingObjectsControl on each call.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using GuiElements.ControlHost;
using GuiElements.Panels;
using GuiElements.Panels.Model;
using GuiElements.Common.Models;
using GuiElements.Docking;
using GuiElements.Localization.Provider;
using GuiElements.Properties;

namespace GuiElements.Common
{
    using Utils = GuiElements.Localization.Provider.Utils;
    /// <summary>
    /// Модель отображения панели перечислений объектов.
    /// </summary>
    public class EnumeratingObjectsModel : BaseModel, ILayoutObject
    {
        private string _layoutObjectId;
        private LayoutParameters _customLayoutParameters;
        private LayoutParameters _defaultLayoutParameters;
        private string _header;
        private bool _isAvailable;
        private ParameterListModel _parameterListModel;

        #region Constructor & finalizer
        /// <summary>
        /// Конструктор.
        /// </summary>
        public EnumeratingObjectsModel(int contextId) : base()
        {
            // Stored in the inherited ContextId.
            ContextId = contextId;
            _layoutObjectId = "LOBJ_ENUMERATING_OBJECTS_PANEL";
            // The header is localized once here; after that it changes only through the Header
            // setter.
            _header = Utils.LocText(Resources.EnumeratingObjectsPanel_Header, "Braverio");
            // Defaults: roaming layer, right-bottom position, created near the cursor, temporary.
            _defaultLayoutParameters = new LayoutParameters
            {
                LayoutDockModern = LayoutDockEnum.Roaming,
                HubIndexModern = 0,
                StrandIndexModern = 0,
                TabIndexModern = LayoutParameters.UndefinedTabIndex,
                RoamingPosition = RoamingPositionEnum.RightBottom,
                CreateNearCursor = true,
                Temporary = true
            };
            _customLayoutParameters = new LayoutParameters();
            // Custom parameters end up equal to the defaults.
            _customLayoutParameters = _defaultLayoutParameters;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Заголовок панели.
        /// </summary>
        public string Header
        {
            get { return _header; }
            set
            {
                // Notifies only when the text really changes.
                if (value != _header)
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        /// <summary>
        /// Assigning raises no change notification, unlike Header.
        /// </summary>
        public ParameterListModel ParameterListModel
        {
            get { return _parameterListModel; }
            set { _parameterListModel = value; }
        }
        #endregion

        #region LayoutObject implementation
        public event EventHandler AvailableChanged;
        #region ILayoutObject implementation
        public string LayoutObjectID
        {
            get
            {
                return _layoutObjectId;
            }
            set
            {
                _layoutObjectId = value;
            }
        }
        public LayoutParameters CustomLayoutParameters
        {
            get
            {
                return _customLayoutParameters;
            }
            set
            {
                _customLayoutParameters = value;
            }
        }
        public LayoutParameters DefaultLayoutParameters
        {
            get
            {
                return _defaultLayoutParameters;
            }
            // Setting defaults also resets the custom parameters to them and discards any
            // customization, so assign DefaultLayoutParameters before CustomLayoutParameters, not
            // after.
            set
            {
                _defaultLayoutParameters = value;
                _customLayoutParameters = _defaultLayoutParameters;
            }
        }
        [XmlIgnore]
        public bool IsAvailable
        {
            get
            {
                return _isAvailable;
            }
            set
            {
                // PropertyChanged fires first, then AvailableChanged; neither fires if the value
                // is unchanged.
                if (_isAvailable != value)
                {
                    _isAvailable = value;
                    NotifyPropertyChanged("IsAvailable");
                    AvailableChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Always false; assignments are discarded.
        /// </summary>
        [XmlIgnore]
        public bool IsCustomAvailability
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always false; there is no setter.
        /// </summary>
        [XmlIgnore]
        public bool IsSynchronous
        {
            get
            {
                return false;
            }
        }
        #endregion
        #endregion

        #region IConvertibleToLayoutObject implementation
        /// <summary>
        /// A fresh control on every call; no DataContext is assigned here.
        /// </summary>
        public FrameworkElement ProvideRoamingControl()
        {
            return new EnumeratingObjectsControl();
        }
        #endregion

        #region ISerializable implementation
        public virtual void SerializeVisibility(string docType)
        {
            // Не требуется
        }
        public virtual void DeserializeVisibility(string docType)
        {
            // Не требуется
        }
        #endregion

        public object[] ExtendedData { get; set; }
    }
}
