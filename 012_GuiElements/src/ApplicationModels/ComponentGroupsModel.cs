/*
 * Holds the state of the component groups panel: a list of groups with an index-based selection, a
 * toolbar of five group commands plus one overflow menu entry, context menu items, and a nested
 * components tree that shares the same context id. It also carries the panel's layout placement
 * and its availability, enabled and editable flags; each flag raises a property notification only
 * when its value changes. Selecting by group id goes through SetCurrentGroup, which wraps the
 * index change in DisableEvent and EnableEvent, and Clear uses the same wrapping. Every request
 * for the roaming control returns a new RoamingComponentGroups instance.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;

using GuiElements.Common.Models;
using GuiElements.Common.Serialization;
using GuiElements.Common;
using GuiElements.ComponentGroupsPanel;
using GuiElements.ComponentGroupsPanel.Model;
using GuiElements.Commands;
using GuiElements.Localization.Provider;

namespace GuiElements.ApplicationModels
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public sealed class ComponentGroupsModel : BaseModel, IMenuProvider, ILayoutObjectLateral, ISuspendableEvent
    {
        private ObservableCollection<MenuItem> _menuItems;

        private ObservableItemsCollection<ComponentGroupModel> _items;
        private ObservableCollection<StateAwareModel> _toolBar;
        private ObservableCollection<MenuItem> _toolBarMenu;

        private string _layoutObjectID;
        private LayoutParameters _customLayoutParameters;
        private LayoutParameters _defaultLayoutParameters;

        private bool _isBackgroundTab;
        private LayoutObjectAdoptionEnum _adoption;

        private bool _isAvailable;
        /// <summary>
        /// Glyph used as the panel's icon; it is settable, so a host can replace it.
        /// </summary>
        public string Icon { get; set; } = ((char)0xE4EB).ToString();

        private string _header;
        private bool _disableSendEvent;
        private bool _isEnabled;
        private bool _isEditable;
        private ComponentsTree _tree;

        /// <summary>
        /// -1 means no group is selected, and SelectedItem returns null for it.
        /// </summary>
        private int _selectedIndex = -1;

        /// <summary>
        /// The given context id is stored here and copied to the nested components tree, so both
        /// refer to the same context. Events start allowed because _disableSendEvent defaults to
        /// false. The panel starts unavailable and enabled, and the toolbar is filled at once.
        /// </summary>
        public ComponentGroupsModel(int contextId)
        {
            ContextId = contextId;

            // Settings for ILayoutObject
            _layoutObjectID = "LOBJ_COMPONENT_GROUPS";

            _defaultLayoutParameters = new LayoutParameters();

            _defaultLayoutParameters.LayoutDockModern = LayoutDockEnum.LeftHub;
            _defaultLayoutParameters.HubIndexModern = 0;   // HUB1
            _defaultLayoutParameters.StrandIndexModern = 0;   // Main
            // Unlike the plain tree panels, this tab position comes from the shared ledger keyed
            // by the layout object id, so the id must be assigned before this line.
            _defaultLayoutParameters.TabIndexModern = LayoutObjectsIdLedger.GetTabIndexForObj(_layoutObjectID); ;

            _customLayoutParameters = new LayoutParameters();
            _customLayoutParameters = _defaultLayoutParameters;


            // Settings for IMenuProvider
            _isAvailable = false;
            IsCustomAvailability = false;

            _items = new ObservableItemsCollection<ComponentGroupModel>();
            _menuItems = new ObservableCollection<MenuItem>();
            _toolBar = new ObservableCollection<StateAwareModel>();
            _toolBarMenu = new ObservableCollection<MenuItem>();
            _tree = new ComponentsTree();
            _tree.ContextId = contextId;

            _isEnabled = true;

            FillToolBar();
        }

        public ComponentsTree ComponentTree
        {
            get
            {
                return _tree;
            }
        }

        public ObservableItemsCollection<ComponentGroupModel> Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Each read makes a new read-only wrapper. It reflects later AddMenuItems calls, but
        /// callers cannot change the list through it.
        /// </summary>
        public ReadOnlyObservableCollection<MenuItem> MenuItems
        {
            get
            {
                return new ReadOnlyObservableCollection<MenuItem>(_menuItems);
            }
        }

        /// <summary>
        /// Wrapped the same way as MenuItems; it holds the single clear-all entry added by
        /// FillToolBar.
        /// </summary>
        public ReadOnlyObservableCollection<MenuItem> ToolBarMenu
        {
            get
            {
                return new ReadOnlyObservableCollection<MenuItem>(_toolBarMenu);
            }
        }

        /// <summary>
        /// SelectedItem is derived from this index, so both names are notified together; assigning
        /// the current value again raises nothing.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                if (value != _selectedIndex)
                {
                    _selectedIndex = value;
                    NotifyPropertyChanged("SelectedIndex");
                    NotifyPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// Returns null when the index is -1 or past the end, for example index 3 when there are
        /// three groups.
        /// </summary>
        public ComponentGroupModel SelectedItem
        {
            get
            {
                if (_selectedIndex >= 0 && _selectedIndex < _items.Count)
                {
                    return _items[_selectedIndex];
                }
                else
                {
                    return null;
                }
            }
        }

        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                if (value != _header)
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        // Implements ILayoutObject
        public string LayoutObjectID
        {
            get
            {
                return _layoutObjectID;
            }

            set
            {
                _layoutObjectID = value;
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

            // Assigning new defaults also resets the custom parameters to them, so any custom
            // placement is replaced.
            set
            {
                _defaultLayoutParameters = value;
                _customLayoutParameters = _defaultLayoutParameters;
            }
        }

        public FrameworkElement ProvideRoamingControl()
        {
            return new RoamingComponentGroups();
        }

        public void SerializeVisibility(String docType)
        {
            VisibilitySerialization.SerializeVisibilityBase(this, docType);
        }

        public void DeserializeVisibility(String docType)
        {
            VisibilitySerialization.DeserializeVisibilityBase(this, docType);
        }

        public bool IsBackgroundTab
        {
            get
            {
                return _isBackgroundTab;
            }

            // Acts only on a change. If a model context supplies a layout manager, the manager is
            // asked to set the panel background before listeners are notified; without a context,
            // only the field and the notification change.
            set
            {
                if (_isBackgroundTab != value)
                {
                    _isBackgroundTab = value;

                    var layoutManager = ModelContext?.GetLayoutManager();

                    layoutManager?.SetPanelBackground(this, value);

                    NotifyPropertyChanged("IsBackgroundTab");
                }
            }
        }

        public LayoutObjectAdoptionEnum Adoption
        {
            get { return _adoption; }
            set { _adoption = value; }
        }

        //IMenuProvider
        public event EventHandler AvailableChanged;

        /// <summary>
        /// A change raises PropertyChanged first and then AvailableChanged.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAvailable
        {
            get
            {
                return _isAvailable;
            }
            set
            {
                if (_isAvailable != value)
                {
                    _isAvailable = value;
                    NotifyPropertyChanged("IsAvailable");
                    AvailableChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsCustomAvailability { get; set; }

        /// <summary>
        /// Always true; there is no setter.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsSynchronous
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Always 0; assignments are ignored.
        /// </summary>
        public uint PanelID
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// Each read returns a fresh empty array; assignments are ignored.
        /// </summary>
        public object[] ExtendedData
        {
            get
            {
                return new object[0];
            }
            set
            {
            }
        }

        public bool EventsAllowed
        {
            get
            {
                return !_disableSendEvent;
            }
            // The negation of the assigned value is stored into _disableSendEvent. The getter returns
            // the negation of that field.
            set
            {
                if (_disableSendEvent != !value)
                {
                    _disableSendEvent = !value;
                    NotifyPropertyChanged("EventsAllowed");
                }
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    NotifyPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// Turning editing off also notifies Items, so bound views read the group list again.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return _isEditable;
            }
            set
            {
                if (_isEditable != value)
                {
                    _isEditable = value;
                    NotifyPropertyChanged("IsEditable");
                    if (!_isEditable) NotifyPropertyChanged("Items");
                }
            }
        }

        public ObservableCollection<StateAwareModel> ToolBarItems
        {
            get
            {
                return _toolBar;
            }
        }

        /// <summary>
        /// Appends the items in order without checking for duplicates; a null argument throws when
        /// the foreach starts.
        /// </summary>
        public void AddMenuItems(ObservableCollection<MenuItem> menuItems)
        {
            foreach (MenuItem menuItem in menuItems)
            {
                _menuItems.Add(menuItem);
            }
        }

        /// <summary>
        /// Sets EventsAllowed to false, which is stored in _disableSendEvent as described at the
        /// setter.
        /// </summary>
        public void DisableEvent()
        {
            EventsAllowed = false;
        }

        /// <summary>
        /// Sets EventsAllowed to true unconditionally, so after any DisableEvent/EnableEvent pair
        /// events are allowed, even if they were disabled before the pair.
        /// </summary>
        public void EnableEvent()
        {
            EventsAllowed = true;
        }

        /// <summary>
        /// Gives the same value as EventsAllowed, read directly from the field.
        /// </summary>
        public bool IsEnableEvent()
        {
            return !_disableSendEvent;
        }

        /// <summary>
        /// Selects the first group whose Id matches, with events disabled around the index change.
        /// If no group matches, the selection stays as it was. Example: with ids 4, 7, 9, passing 7
        /// sets SelectedIndex to 1.
        /// </summary>
        public void SetCurrentGroup(uint id)
        {
            foreach (ComponentGroupModel item in _items)
            {
                if (item.Id == id)
                {
                    DisableEvent();
                    SelectedIndex = _items.IndexOf(item);
                    EnableEvent();
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the Header of the first group with the given id, or string.Empty when no group
        /// matches.
        /// </summary>
        public string GetGroupName(uint id)
        {
            foreach (ComponentGroupModel item in _items)
            {
                if (item.Id == id)
                {
                    return item.Header;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Empties the list and resets the selection to -1 inside the same event wrapping as
        /// SetCurrentGroup, and leaves events allowed afterwards.
        /// </summary>
        public void Clear()
        {
            DisableEvent();
            Items.Clear();
            SelectedIndex = -1;
            EnableEvent();
        }

        /// <summary>
        /// The order of the additions sets the button order: add group, rename, delete group, add
        /// to group, remove from group. The clear-all command goes into the overflow menu, not onto
        /// a button. Tooltip texts are localized once, when the model is built.
        /// </summary>
        private void FillToolBar()
        {
            _toolBar.Add(new FontButtonModel()
            {
                Command = new WmCommandParams(ComponentGroupsCommands.CM_ADD_GROUP),
                IconSymbol = ((char)0xF704).ToString(),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(GuiElements.Properties.Resources.ComponentGroups_AddGroup), null, null)
            });

            _toolBar.Add(new FontButtonModel()
            {
                Command = new WmCommandParams(ComponentGroupsCommands.CM_RENAME_GROUP),
                IconSymbol = ((char)0xE57D).ToString(),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(GuiElements.Properties.Resources.ComponentGroups_EditName), null, null)
            });

            _toolBar.Add(new FontButtonModel()
            {
                Command = new WmCommandParams(ComponentGroupsCommands.CM_DEL_GROUP),
                IconSymbol = ((char)0xF705).ToString(),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(GuiElements.Properties.Resources.ComponentGroups_DelGroup), null, null)
            });

            _toolBar.Add(new FontButtonModel()
            {
                Command = new WmCommandParams(ComponentGroupsCommands.CM_ADD2GROUP),
                IconSymbol = ((char)0xEB4C).ToString(),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(GuiElements.Properties.Resources.ComponentGroups_AddToGroup), null, null)
            });

            _toolBar.Add(new FontButtonModel()
            {
                Command = new WmCommandParams(ComponentGroupsCommands.CM_DEL_FROM_GROUP),
                IconSymbol = ((char)0xEBA7).ToString(),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(GuiElements.Properties.Resources.ComponentGroups_DelFromGroup), null, null)
            });

            _toolBarMenu.Add(new MenuItem()
            {
                Command = new WmCommandParams(ComponentGroupsCommands.CM_DEL_ALL_GROUPS),
                Header = Utils.LocText(GuiElements.Properties.Resources.ComponentGroups_ClearGroups)
            });
        }
    }
}
