/*
 * Builds the tree model's context menu of checkable attribute items and keeps each item's check
 * state mirrored in a notifying Is...Enabled property. The attributes are load type, visibility,
 * edit mode, projection, calculation, PLM status/changes/composition and operation number. The
 * constructor creates and adds the items only for the FeatureTree kind, and subscribes their
 * PropertyChanged handlers last. When an item's IsChecked changes, its handler copies the value
 * into the property and raises OnSettingChanged unless the base lock flag is set. The
 * Set...AttrAvailability methods find an item by the menu id in its command's WParam and show or
 * hide it, which also changes its check state. The constructor also records the tree's layout
 * slot.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.DocumentTree;
using GuiElements.GuiSettings;
using GuiElements.Localization.Provider;
using GuiElements.Properties;

namespace GuiElements.ApplicationModels
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public class FeatureTreeModel : BaseTreeModel
    {
        /// <summary>
        /// Menu ids carried as WParam in each item's command. The Set...AttrAvailability lookups
        /// match on these values, so each id must stay unique among the menu items.
        /// </summary>
        protected static readonly uint MENU_ID_VISIBILITY_MODE = 1;
        protected static readonly uint MENU_ID_EDIT_MODE = 2;
        protected static readonly uint MENU_ID_LOAD_TYPE = 3;
        protected static readonly uint MENU_ID_PROJECTION = 4;
        protected static readonly uint MENU_ID_CALC = 5;
        protected static readonly uint MENU_ID_PLM_STATUS = 6;
        protected static readonly uint MENU_ID_PLM_CHANGES = 7;
        protected static readonly uint MENU_ID_PLM_COMPOSITION = 8;
        protected static readonly uint MENU_ID_OP_NUMBER = 9;

        /// <summary>
        /// Рабочий узел дерева - нужен для работы с оригинальным классом из создавшего графического контрола
        /// для того, чтобы происходило точное взаимодействие компонентов
        /// </summary>
        public TreeItem? CurrentFiniteNode;

        /// <summary>
        /// Предыдущий завершенный узел
        /// </summary>
        internal TreeItem? PreviousFiniteNode;

        /// <summary>
        /// Backing field for IsFinLegit. The constructor sets it to true for every tree kind.
        /// </summary>
        private bool _isFinLegit;

        /// <summary>
        /// Backing fields of the Is...Enabled properties. In the FeatureTree branch their starting
        /// values seed each item's IsChecked, and afterwards the menu handlers copy IsChecked back
        /// into them.
        /// </summary>
        protected bool isLoadTypeEnabled;
        protected bool isVisibilityModeEnabled;
        protected bool isEditModeEnabled;
        protected bool isProjectionEnabled;
        protected bool isCalcEnabled;
        protected bool isPLMStatusEnabled;
        protected bool isPLMChangesEnabled;
        protected bool isPLMCompositionEnabled;
        protected bool isOpNumberEnabled;
        /// <summary>
        /// Created only when the tree kind is FeatureTree. For any other kind they stay null and no
        /// handlers are attached.
        /// </summary>
        protected MenuItem menuLoadType;
        protected MenuItem menuEditMode;
        protected MenuItem menuVisibilityMode;
        protected MenuItem menuProjection;
        protected MenuItem menuCalc;
        protected MenuItem menuPLMStatus;
        protected MenuItem menuPLMChanges;
        protected MenuItem menuPLMComposition;
        protected MenuItem menuOpNumber;

        /// <summary>
        /// Starts as Width1 only in the FeatureTree branch. Other kinds keep the enum's default
        /// value until OpNumberWidth is set.
        /// </summary>
        protected OpNumberWidthEnum opNumberWidth;

        protected double opNumberActualWidth;

        /// <summary>
        /// The public constructor always builds the full feature-tree menu.
        /// </summary>
        public FeatureTreeModel() : this(TreeKindEnum.FeatureTree)
        {
        }

        /// <summary>
        /// Other tree kinds come through here. They skip the menu block but still get the same
        /// layout id, layout defaults and search.
        /// </summary>
        internal FeatureTreeModel(TreeKindEnum treeKind) : base(treeKind)
        {
            _isFinLegit = true;
            if (treeKind == TreeKindEnum.FeatureTree)
            {
                isLoadTypeEnabled = false;
                isEditModeEnabled = false;
                isVisibilityModeEnabled = true;
                isProjectionEnabled = false;
                // Calculation starts checked except in the viewer build, where it starts
                // unchecked.
                isCalcEnabled = !ProductInfo.IsViewerVersion;
                isPLMStatusEnabled = false;
                isPLMChangesEnabled = false;
                isPLMCompositionEnabled = false;
                isOpNumberEnabled = false;
                opNumberWidth = OpNumberWidthEnum.Width1;

                // Each command carries only its menu id as WParam, with zero and an empty string
                // for the other parameters. IsChecked is seeded from the field above.
                menuLoadType = new MenuItem()
                {
                    Command = new WpfCommandParams(MENU_ID_LOAD_TYPE, 0, ""),
                    Text = Utils.LocText(Resources.FeatureTree_MenuAttrLoadType, "Braverio"),
                    CheckStyle = MenuItemStyleEnum.Checkable,
                    IsChecked = isLoadTypeEnabled,
                };

                menuEditMode = new MenuItem()
                {
                    Command = new WpfCommandParams(MENU_ID_EDIT_MODE, 0, ""),
                    Text = Utils.LocText(Resources.FeatureTree_MenuAttrEditMode, "Braverio"),
                    CheckStyle = MenuItemStyleEnum.Checkable,
                    IsChecked = isEditModeEnabled,
                };

                menuVisibilityMode = new MenuItem()
                {
                    Command = new WpfCommandParams(MENU_ID_VISIBILITY_MODE, 0, ""),
                    Text = Utils.LocText(Resources.FeatureTree_MenuAttrVisibility, "Braverio"),
                    CheckStyle = MenuItemStyleEnum.Checkable,
                    IsChecked = isVisibilityModeEnabled,
                };

                menuProjection = new MenuItem()
                {
                    Command = new WpfCommandParams(MENU_ID_PROJECTION, 0, ""),
                    Text = Utils.LocText(Resources.FeatureTree_MenuAttrProjection, "Braverio"),
                    CheckStyle = MenuItemStyleEnum.Checkable,
                    IsChecked = isProjectionEnabled,
                };

                menuCalc = new MenuItem()
                {
                    Command = new WpfCommandParams(MENU_ID_CALC, 0, ""),
                    Text = Utils.LocText(Resources.FeatureTree_MenuAttrCalculation, "Braverio"),
                    CheckStyle = MenuItemStyleEnum.Checkable,
                    IsChecked = isCalcEnabled,
                };

                // The PLM items and the operation-number item start collapsed. They appear only
                // after their Set...AttrAvailability call passes isAvailable as true.
                menuPLMStatus = new MenuItem()
                {
                    Command = new WpfCommandParams(MENU_ID_PLM_STATUS, 0, ""),
                    Text = Utils.LocText(Resources.FeatureTree_MenuAttrPLMStatus, "Braverio"),
                    CheckStyle = MenuItemStyleEnum.Checkable,
                    IsChecked = isPLMStatusEnabled,
                    Visibility = Visibility.Collapsed
                };

                menuPLMChanges = new MenuItem()
                {
                    Command = new WpfCommandParams(MENU_ID_PLM_CHANGES, 0, ""),
                    Text = Utils.LocText(Resources.FeatureTree_MenuAttrPLMChanges, "Braverio"),
                    CheckStyle = MenuItemStyleEnum.Checkable,
                    IsChecked = isPLMChangesEnabled,
                    Visibility = Visibility.Collapsed
                };

                menuPLMComposition = new MenuItem()
                {
                    Command = new WpfCommandParams(MENU_ID_PLM_COMPOSITION, 0, ""),
                    Text = Utils.LocText(Resources.FeatureTree_MenuAttrPLMComposition, "Braverio"),
                    CheckStyle = MenuItemStyleEnum.Checkable,
                    IsChecked = isPLMCompositionEnabled,
                    Visibility = Visibility.Collapsed
                };

                menuOpNumber = new MenuItem()
                {
                    Command = new WpfCommandParams(MENU_ID_OP_NUMBER, 0, ""),
                    Text = Utils.LocText(Resources.FeatureTree_AttrSerialNumber, "Braverio"),
                    CheckStyle = MenuItemStyleEnum.Checkable,
                    IsChecked = isOpNumberEnabled,
                    Visibility = Visibility.Collapsed
                };

                // The hidden-by-default PLM and operation-number items are added ahead of the
                // visible ones, and a separator follows the calculation item.
                AddMenuItem(menuPLMStatus);
                AddMenuItem(menuPLMChanges);
                AddMenuItem(menuPLMComposition);
                AddMenuItem(menuOpNumber);
                AddMenuItem(menuLoadType);
                AddMenuItem(menuVisibilityMode);
                AddMenuItem(menuEditMode);
                AddMenuItem(menuProjection);
                AddMenuItem(menuCalc);
                AddMenuItem(new Separator());

                // Handlers are attached only after every item's IsChecked has been seeded. Setting
                // the initial state therefore neither rewrites the properties nor raises
                // OnSettingChanged.
                menuLoadType.PropertyChanged += LoadTypeMenu_PropertyChanged;
                menuEditMode.PropertyChanged += EditModeMenu_PropertyChanged;
                menuVisibilityMode.PropertyChanged += VisibilityModeMenu_PropertyChanged;
                menuProjection.PropertyChanged += ProjectionMenu_PropertyChanged;
                menuCalc.PropertyChanged += CalcMenu_PropertyChanged;
                menuPLMStatus.PropertyChanged += PLMStatusMenu_PropertyChanged;
                menuPLMChanges.PropertyChanged += PLMChangesMenu_PropertyChanged;
                menuPLMComposition.PropertyChanged += PLMCompositionMenu_PropertyChanged;
                menuOpNumber.PropertyChanged += OpNumberMenu_PropertyChanged;
            }

            // The layout id also selects the tab index from the ledger. Both parameter sets start
            // at the left hub, hub 0, strand 0.
            layoutObjectID = "LOBJ_FEATURE_TREE";
            defaultLayoutParameters = new LayoutParameters()
            {
                LayoutDockModern = LayoutDockEnum.LeftHub,
                HubIndexModern = 0,
                StrandIndexModern = 0,
                TabIndexModern = LayoutObjectsIdLedger.GetTabIndexForObj(layoutObjectID),
            };
            customLayoutParameters = defaultLayoutParameters;

            EnableSearch = true;
        }

        /// <summary>
        /// Признак - является ли дерево деревом отката
        /// </summary>
        public virtual bool IsRollbackTree => true;

        /// <summary>
        /// Raises a change notification only when the value actually changes, so repeated
        /// assignments of the same value are silent.
        /// </summary>
        public override bool IsFinLegit
        {
            get => _isFinLegit;
            set
            {
                if (_isFinLegit == value)
                    return;

                _isFinLegit = value;
                NotifyPropertyChanged(nameof(IsFinLegit));
            }
        }

        /// <summary>
        /// First throws InvalidOperationException if no menu item has this WParam. The same holds
        /// for every Set...AttrAvailability method below.
        /// </summary>
        public void SetLoadTypeAttrAvailability(bool isAvailable, bool isEnabled = false)
        {
            SetAttrAvailability(_menuItems.First(n => n.Command.WParam == MENU_ID_LOAD_TYPE), isAvailable, isEnabled);
        }

        public void SetVisibilityAttrAvailability(bool isAvailable, bool isEnabled = false)
        {
            SetAttrAvailability(_menuItems.First(n => n.Command.WParam == MENU_ID_VISIBILITY_MODE), isAvailable,
                isEnabled);
        }

        public void SetEditModeAttrAvailability(bool isAvailable, bool isEnabled = false)
        {
            SetAttrAvailability(_menuItems.First(n => n.Command.WParam == MENU_ID_EDIT_MODE), isAvailable, isEnabled);
        }

        public void SetProjectionAttrAvailability(bool isAvailable, bool isEnabled = false)
        {
            SetAttrAvailability(_menuItems.First(n => n.Command.WParam == MENU_ID_PROJECTION), isAvailable, isEnabled);
        }

        public void SetCalcAttrAvailability(bool isAvailable, bool isEnabled = false)
        {
            SetAttrAvailability(_menuItems.First(n => n.Command.WParam == MENU_ID_CALC), isAvailable, isEnabled);
        }

        public void SetPLMStatusAttrAvailability(bool isAvailable, bool isEnabled = false)
        {
            SetAttrAvailability(_menuItems.First(n => n.Command.WParam == MENU_ID_PLM_STATUS), isAvailable, isEnabled);
        }

        public void SetPLMChangesAttrAvailability(bool isAvailable, bool isEnabled = false)
        {
            SetAttrAvailability(_menuItems.First(n => n.Command.WParam == MENU_ID_PLM_CHANGES), isAvailable, isEnabled);
        }

        public void SetPLMCompositionAttrAvailability(bool isAvailable, bool isEnabled = false)
        {
            SetAttrAvailability(_menuItems.First(n => n.Command.WParam == MENU_ID_PLM_COMPOSITION), isAvailable,
                isEnabled);
        }

        public void SetOpNumberAttrAvailability(bool isAvailable, bool isEnabled = false)
        {
            SetAttrAvailability(_menuItems.First(n => n.Command.WParam == MENU_ID_OP_NUMBER), isAvailable, isEnabled);
        }

        /// <summary>
        /// Showing an item applies isEnabled as its check state, while hiding always unchecks it. A
        /// hidden attribute therefore ends up reported as disabled. The IsChecked change is what
        /// the menu handlers listen for, so the matching Is...Enabled property and OnSettingChanged
        /// follow from it. Example: SetPLMStatusAttrAvailability(true, true) makes the PLM status
        /// item visible and checked, and IsPLMStatusEnabled becomes true.
        /// SetPLMStatusAttrAvailability(false) collapses it and sets the property to false.
        /// </summary>
        protected override void SetAttrAvailability(MenuItem? mi, bool isAvailable, bool isEnabled)
        {
            if (isAvailable)
            {
                mi.Visibility = Visibility.Visible;
                mi.IsChecked = isEnabled;
            }
            else
            {
                mi.IsChecked = false;
                mi.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The setters of these Is...Enabled properties are private, so within this class only the
        /// menu handlers change them. Each notifies only when its value really changes.
        /// </summary>
        public bool IsLoadTypeEnabled
        {
            get => isLoadTypeEnabled;
            private set
            {
                if (isLoadTypeEnabled != value)
                {
                    isLoadTypeEnabled = value;
                    NotifyPropertyChanged(nameof(IsLoadTypeEnabled));
                }
            }
        }

        public bool IsVisibilityModeEnabled
        {
            get => isVisibilityModeEnabled;
            private set
            {
                if (isVisibilityModeEnabled != value)
                {
                    isVisibilityModeEnabled = value;
                    NotifyPropertyChanged(nameof(IsVisibilityModeEnabled));
                }
            }
        }

        public bool IsEditModeEnabled
        {
            get => isEditModeEnabled;
            private set
            {
                if (isEditModeEnabled != value)
                {
                    isEditModeEnabled = value;
                    NotifyPropertyChanged(nameof(IsEditModeEnabled));
                }
            }
        }
        
        public bool IsProjectionEnabled
        {
            get => isProjectionEnabled;
            private set
            {
                if (isProjectionEnabled != value)
                {
                    isProjectionEnabled = value;
                    NotifyPropertyChanged(nameof(IsProjectionEnabled));
                }
            }
        }

        public bool IsPLMStatusEnabled
        {
            get => isPLMStatusEnabled;
            private set
            {
                if (isPLMStatusEnabled != value)
                {
                    isPLMStatusEnabled = value;
                    NotifyPropertyChanged(nameof(IsPLMStatusEnabled));
                }
            }
        }

        public bool IsPLMChangesEnabled
        {
            get => isPLMChangesEnabled;
            private set
            {
                if (isPLMChangesEnabled != value)
                {
                    isPLMChangesEnabled = value;
                    NotifyPropertyChanged(nameof(IsPLMChangesEnabled));
                }
            }
        }

        public bool IsPLMCompositionEnabled
        {
            get => isPLMCompositionEnabled;
            private set
            {
                if (isPLMCompositionEnabled != value)
                {
                    isPLMCompositionEnabled = value;
                    NotifyPropertyChanged(nameof(IsPLMCompositionEnabled));
                }
            }
        }

        public bool IsCalcEnabled
        {
            get => isCalcEnabled;
            private set
            {
                if (isCalcEnabled != value)
                {
                    isCalcEnabled = value;
                    NotifyPropertyChanged(nameof(IsCalcEnabled));
                }
            }
        }

        public bool IsOpNumberEnabled
        {
            get => isOpNumberEnabled;
            private set
            {
                if (isOpNumberEnabled != value)
                {
                    isOpNumberEnabled = value;
                    NotifyPropertyChanged(nameof(IsOpNumberEnabled));
                }
            }
        }

        /// <summary>
        /// Always reads false. Its setter only raises a change notification, which turns the
        /// property into a one-shot signal for bindings rather than stored state.
        /// </summary>
        public bool IsShowBasementClicked
        {
            get => false;
            private set
            {
                NotifyPropertyChanged(nameof(IsShowBasementClicked));
            }
        }

        /// <summary>
        /// Returns a new RoamingTree on every call.
        /// </summary>
        public override FrameworkElement ProvideRoamingControl()
        {
            return new RoamingTree();
        }

        /// <summary>
        /// Reacts only to IsChecked changes of the load-type item and ignores its other property
        /// changes. The property is updated even while the setting-change lock is held.
        /// </summary>
        protected void LoadTypeMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                // The handler is attached only to menuLoadType in the constructor, so sender is
                // that item.
                IsLoadTypeEnabled = (sender as MenuItem).IsChecked;

                // While the base lock flag is set, the property still follows the menu, but no
                // setting-changed event is raised.
                if (_lockSettingChangedNotification is false)
                {
                    OnSettingChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same pattern as the load-type handler, driving IsVisibilityModeEnabled from its item.
        /// </summary>
        protected void VisibilityModeMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                IsVisibilityModeEnabled = (sender as MenuItem).IsChecked;

                if (_lockSettingChangedNotification is false)
                {
                    OnSettingChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same pattern, driving IsEditModeEnabled.
        /// </summary>
        protected void EditModeMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                IsEditModeEnabled = (sender as MenuItem).IsChecked;

                if (_lockSettingChangedNotification is false)
                {
                    OnSettingChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same pattern, driving IsProjectionEnabled.
        /// </summary>
        protected void ProjectionMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                IsProjectionEnabled = (sender as MenuItem).IsChecked;

                if (_lockSettingChangedNotification is false)
                {
                    OnSettingChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same pattern, driving IsCalcEnabled. In the viewer build that property starts false.
        /// </summary>
        protected void CalcMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                IsCalcEnabled = (sender as MenuItem).IsChecked;

                if (_lockSettingChangedNotification is false)
                {
                    OnSettingChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same pattern, driving IsPLMStatusEnabled. It turns true only after the item has been
        /// made available and checked.
        /// </summary>
        protected void PLMStatusMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                IsPLMStatusEnabled = (sender as MenuItem).IsChecked;

                if (_lockSettingChangedNotification is false)
                {
                    OnSettingChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same pattern, driving IsPLMChangesEnabled.
        /// </summary>
        protected void PLMChangesMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                IsPLMChangesEnabled = (sender as MenuItem).IsChecked;

                if (_lockSettingChangedNotification is false)
                {
                    OnSettingChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same pattern, driving IsPLMCompositionEnabled.
        /// </summary>
        protected void PLMCompositionMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                IsPLMCompositionEnabled = (sender as MenuItem).IsChecked;

                if (_lockSettingChangedNotification is false)
                {
                    OnSettingChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same pattern, driving IsOpNumberEnabled.
        /// </summary>
        protected void OpNumberMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                IsOpNumberEnabled = (sender as MenuItem).IsChecked;

                if (_lockSettingChangedNotification is false)
                {
                    OnSettingChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// On an IsClicked change, matched by ordinal string comparison, it pulses
        /// IsShowBasementClicked, whose getter still returns false afterwards.
        /// </summary>
        private void ShowBasement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.CompareOrdinal(e.PropertyName, "IsClicked") == 0)
            {
                IsShowBasementClicked = true;
            }
        }

        /// <summary>
        /// Notifies only when the width value changes.
        /// </summary>
        public OpNumberWidthEnum OpNumberWidth
        {
            get => opNumberWidth;
            set
            {
                if (opNumberWidth == value)
                    return;

                opNumberWidth = value;
                NotifyPropertyChanged(nameof(OpNumberWidth));
            }
        }

        /// <summary>
        /// Uses exact double equality, so any different value, however small the difference, raises
        /// a notification.
        /// </summary>
        public double OpNumberActualWidth
        {
            get => opNumberActualWidth;
            set
            {
                if (opNumberActualWidth == value)
                    return;

                opNumberActualWidth = value;
                NotifyPropertyChanged(nameof(OpNumberActualWidth));
            }
        }

        /// <summary>
        /// Virtual, so derived trees can override it. This class always returns true.
        /// </summary>
        public virtual bool AttributesVisible => true;
    }
}
