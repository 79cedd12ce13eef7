using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Serialization;
using GuiElements.Docking;
using GuiElements.Docking.Model;
using GuiElements.GuiSettings;
using GuiElements.Panels;
using GuiElements.ToolBarTray;
using GuiElements.ToolBarTray.Model;

namespace GuiElements.LayoutManager
{
    /// <summary>
    /// Core of the layout manager: creation and registry of the managers, the hubs, ribbon and work
    /// area handed over by the host window, the current data context, and the placing of panels
    /// (RestoreLayoutObject / RemoveLayoutObject) in hubs, roaming windows, the tray and the
    /// floating parameters popup.
    /// </summary>
    public partial class LayoutManager
    {
        private readonly Dictionary<int, double> _leftHubColumnsWidth;
        private readonly Dictionary<int, double> _rightHubColumnsWidth;
        private Rect _workAreaRect = Rect.Empty;
        private ToolBarSetModel _switchableToolBarSetModel;
        private bool _isMaximizedWorkArea;
        private static int _nextLayoutManagerId;

        static LayoutManager()
        {
            _allLayoutManagers = new Dictionary<int, LayoutManager>();
            _returnCommand = new FontButtonModel { Visibility = Visibility.Collapsed };
        }

        public LayoutManager()
        {
            _id = _nextLayoutManagerId++;
            _allLayoutManagers[_id] = this;
            _currentLayoutManagerId = _id;

            _roamingWindows = new Dictionary<ILayoutObject, RoamingWindow>();
            _leftHubColumnsWidth = new Dictionary<int, double>();
            _rightHubColumnsWidth = new Dictionary<int, double>();
            _uiMenu = new UIMenuModel();
            _currentLayoutData = new LayoutData();
            _customLayoutData = _currentLayoutData;
        }

        #region Registry

        public static Dictionary<int, LayoutManager> AllLayoutManagers
        {
            get { return _allLayoutManagers; }
        }

        /// <summary>
        /// The manager with the given id, or the current one when no such manager exists.
        /// </summary>
        public static LayoutManager GetLayoutManager(int id)
        {
            LayoutManager manager;
            if (_allLayoutManagers.TryGetValue(id, out manager))
            {
                return manager;
            }

            _allLayoutManagers.TryGetValue(_currentLayoutManagerId, out manager);
            return manager;
        }

        /// <summary>
        /// Makes the manager with the given id the current one (the host activates a frame).
        /// </summary>
        public static void ActivateLayoutManager(int id)
        {
            if (_allLayoutManagers.ContainsKey(id))
            {
                _currentLayoutManagerId = id;
            }
        }

        public static void RemoveLayoutManager(int id)
        {
            LayoutManager manager;
            if (_allLayoutManagers.TryGetValue(id, out manager))
            {
                manager.UpdateSubscpirts(null);
                _allLayoutManagers.Remove(id);
                DataContext.RemoveLayoutManager(id);
                if (_currentLayoutManagerId == id && _allLayoutManagers.Count > 0)
                {
                    _currentLayoutManagerId = _allLayoutManagers.Keys.First();
                }
            }
        }

        public int Id
        {
            get { return _id; }
        }

        #endregion

        #region Host hand-over

        /// <summary>
        /// Set up once the host window is loaded: the two callbacks reach the native work-area view,
        /// the saved layout and hub widths are loaded and the UI settings menu is built.
        /// </summary>
        public void Initialize(Func<IntPtr> queryWorkareaView, Action<IntPtr> updateWorkareaView)
        {
            _queryWorkareaView = queryWorkareaView;
            _updateWorkareaView = updateWorkareaView;

            if (_isInitialized)
            {
                return;
            }

            LoadCustomized();
            HubColumnsWidthSerialization.DeserializeLeftRightWidth(_leftHubColumnsWidth, _rightHubColumnsWidth);
            BuildConfigurationsMenu();
            _isInitialized = true;
        }

        public Window ChromeWnd { get; set; }

        public UIMenuModel UIMenu
        {
            get { return _uiMenu; }
        }

        public DockingHub LeftHub
        {
            get { return _leftHub; }
            set { _leftHub = PrepareHub(value, LayoutDockEnum.LeftHub); }
        }

        public DockingHub RightHub
        {
            get { return _rightHub; }
            set { _rightHub = PrepareHub(value, LayoutDockEnum.RightHub); }
        }

        public DockingHub BottomHub
        {
            get { return _bottomHub; }
            set { _bottomHub = PrepareHub(value, LayoutDockEnum.BottomHub); }
        }

        private static DockingHub PrepareHub(DockingHub hub, LayoutDockEnum dock)
        {
            if (hub != null)
            {
                DockingHub.SetLayoutDock(hub, dock);
                if (!(hub.DataContext is HubModel))
                {
                    hub.DataContext = new HubModel { LayoutDock = dock };
                }
            }

            return hub;
        }

        /// <summary>
        /// The ribbon: it shows the ribbon segments of the active tool bar set.
        /// </summary>
        public ShrinkableTray Ribbon
        {
            get { return _toolBarTray; }
            set
            {
                _toolBarTray = value;
                if (_toolBarTray != null && _switchableToolBarSetModel != null)
                {
                    _toolBarTray.DataContext = _switchableToolBarSetModel;
                }
            }
        }

        internal RoamingWorkareaWindow WorkareaWindow
        {
            get { return _workareaWindow; }
            set { _workareaWindow = value; }
        }

        internal WorkareaControl WorkareaControl
        {
            get { return _workareaWindow?.Content as WorkareaControl; }
        }

        internal bool IsSuspendedForContextSwitch
        {
            get { return _isSuspendedForContextSwitch; }
        }

        public LayoutParameters DependenciesTreeLayoutParams { get; set; }

        /// <summary>
        /// When set, the host enables and disables each chrome window on its own.
        /// </summary>
        public static bool EnableIndividualChromeWindows { get; set; }

        #endregion

        #region Data context

        /// <summary>
        /// The data context shown in this manager's window. Setting it attaches the manager to the
        /// context, moves the model subscriptions from the old context to the new one and raises
        /// DataContextChanged, whose handler places the context's panels (OnCurrentContextChanged).
        /// </summary>
        public DataContext CurrentDataContext
        {
            get { return _currentDataContext; }
            set
            {
                if (_currentDataContext == value)
                {
                    return;
                }

                if (value != null && !value.LayoutManagersId.Contains(_id))
                {
                    value.LayoutManagersId.Add(_id);
                }

                UpdateSubscpirts(value);
                _currentDataContext = value;
                TriggerDataContextChanged();
            }
        }

        public void TriggerDataContextChanged()
        {
            if (_currentDataContext != null)
            {
                DataContextChanged?.Invoke(_currentDataContext);
            }
        }

        /// <summary>
        /// Asks the host to drop the hubs it keeps for a context that is being released.
        /// </summary>
        internal void ReleaseDockingHub(int contextId)
        {
            ReleaseDockingHubRequest?.Invoke(contextId);
        }

        #endregion

        #region Layout data

        public LayoutData LayoutData
        {
            get { return _currentLayoutData; }
        }

        public bool IsDirtyLayout
        {
            get { return _isDirtyLayout; }
            set { _isDirtyLayout = value; }
        }

        /// <summary>
        /// Marks the layout as changed by the user; changes made by the manager itself while it
        /// places panels do not count.
        /// </summary>
        public void SetIsDirty()
        {
            if (!_ignoreLayoutModifications && !_isSuspendedForContextSwitch)
            {
                _isDirtyLayout = true;
            }
        }

        /// <summary>
        /// Reads the saved layout (the user's arrangement) and makes it the current one.
        /// </summary>
        public void LoadCustomized()
        {
            _customLayoutData = LayoutData.Load(FilePath.UILayoutConfigFilePath) ?? new LayoutData();
            _currentLayoutData = _customLayoutData;
        }

        /// <summary>
        /// Writes the current arrangement of all panels and the hub widths to the config files.
        /// </summary>
        public void SaveWorkspace()
        {
            _isDirtyLayout = true;
            UpdateLayoutData();
            _currentLayoutData.Save(FilePath.UILayoutConfigFilePath);
            UpdateHubColumnsWidth();
            HubColumnsWidthSerialization.SerializeLeftRightWidth(_leftHubColumnsWidth, _rightHubColumnsWidth);
        }

        /// <summary>
        /// Keeps the arrangement made in UI customization mode as the user's layout.
        /// </summary>
        public void ApplyCustomization()
        {
            _isDirtyLayout = true;
            UpdateLayoutData();
            _customLayoutData = _currentLayoutData;
            SaveWorkspace();
        }

        /// <summary>
        /// Drops the user's arrangement: every panel goes back to its default place.
        /// </summary>
        public void ResetCustomization()
        {
            _currentLayoutData = new LayoutData();
            _customLayoutData = _currentLayoutData;
            if (File.Exists(FilePath.UILayoutConfigFilePath))
            {
                File.Delete(FilePath.UILayoutConfigFilePath);
            }

            if (_currentDataContext != null)
            {
                foreach (var model in _currentDataContext.Models.Values)
                {
                    model.CustomLayoutParameters = model.DefaultLayoutParameters;
                }
            }

            ApplyLayout();
        }

        /// <summary>
        /// Places all panels and ribbon segments of the current context again from LayoutData.
        /// </summary>
        public void ApplyLayout()
        {
            if (_currentDataContext == null)
            {
                return;
            }

            _ignoreLayoutModifications = true;
            foreach (var window in _roamingWindows.Values.ToList())
            {
                if (!window.IgnoreDataContextChange)
                {
                    window.Close();
                }
            }

            ClearLateralToolBarTray();
            foreach (var hub in new[] { _leftHub, _rightHub, _bottomHub })
            {
                (hub?.DataContext as HubModel)?.Items.Clear();
            }

            _ignoreLayoutModifications = false;

            if (_currentDataContext.ToolBarTrayModel.Items.Count > 0)
            {
                SwitchToolBarSet(_currentDataContext.LastActiveToolBarSetId, true, false);
            }

            foreach (var model in _currentDataContext.Models.Values)
            {
                RestoreLayoutObject(model);
            }

            _isDirtyLayout = false;
        }

        #endregion

        #region Placing panels

        /// <summary>
        /// Registers a roaming window of this manager and forwards its events to the host.
        /// </summary>
        internal void Add(RoamingWindow window, bool subscribe)
        {
            var element = window.Content as FrameworkElement;
            var layoutObject = element?.DataContext as ILayoutObject;
            if (layoutObject != null)
            {
                _roamingWindows[layoutObject] = window;
            }

            if (subscribe)
            {
                SubscribeToRoamingEvents(window);
            }
        }

        /// <summary>
        /// Called when a roaming window closes: it leaves the registry.
        /// </summary>
        internal void Remove(RoamingWindow window)
        {
            foreach (var key in _roamingWindows.Where(n => n.Value == window).Select(n => n.Key).ToList())
            {
                _roamingWindows.Remove(key);
            }

            UnSubscribeFromRoamingEvents(window);
        }

        internal void RestoreLayoutObject(DataContext context, uint id)
        {
            ILayoutObject model;
            if (context != null && context == _currentDataContext && context.Models.TryGetValue(id, out model))
            {
                RestoreLayoutObject(model);
            }
        }

        internal void RestoreLayoutObject(DataContext context, ILayoutObject obj)
        {
            if (context != null && context == _currentDataContext)
            {
                RestoreLayoutObject(obj);
            }
        }

        /// <summary>
        /// Shows an available panel where the layout data (or, without an entry, the panel itself)
        /// places it: in a hub, a roaming window, the ribbon or the floating parameters popup.
        /// </summary>
        internal void RestoreLayoutObject(ILayoutObject obj)
        {
            if (obj == null || !obj.IsAvailable)
            {
                return;
            }

            var saved = LayoutData?.GetLayoutObject(obj.LayoutObjectID);
            var layoutParams = saved != null ? saved.CustomLayoutParameters : obj.CustomLayoutParameters;
            if (layoutParams.LayoutDockModern == LayoutDockEnum.Undefined)
            {
                layoutParams = obj.DefaultLayoutParameters;
            }

            obj.CustomLayoutParameters = layoutParams;
            if (saved != null && saved.ExtendedData != null)
            {
                obj.ExtendedData = saved.ExtendedData;
            }

            if (obj is FloatingProcessPanelModel floatingModel)
            {
                ShowFloatingParams(floatingModel);
                return;
            }

            if (IsPlaced(obj))
            {
                return;
            }

            switch (layoutParams.LayoutDockModern)
            {
                case LayoutDockEnum.LeftHub:
                    PutIntoHub(_leftHub, obj, layoutParams, LayoutDockEnum.LeftHub);
                    break;
                case LayoutDockEnum.RightHub:
                    PutIntoHub(_rightHub, obj, layoutParams, LayoutDockEnum.RightHub);
                    break;
                case LayoutDockEnum.BottomHub:
                    PutIntoHub(_bottomHub, obj, layoutParams, LayoutDockEnum.BottomHub);
                    break;
                case LayoutDockEnum.ToolBarTray:
                    if (_switchableToolBarSetModel != null)
                    {
                        PutIntoTray(obj);
                    }
                    break;
                default:
                    PutIntoRoamingWindow(obj, layoutParams);
                    break;
            }
        }

        /// <summary>
        /// True when a panel with the same id already is in a hub or a roaming window.
        /// </summary>
        private bool IsPlaced(ILayoutObject obj)
        {
            if (RoamingWindowById(obj.LayoutObjectID) != null)
            {
                return true;
            }

            foreach (var hub in new[] { _leftHub, _rightHub, _bottomHub })
            {
                var hubModel = hub?.DataContext as HubModel;
                if (hubModel != null && hubModel.Items.OfType<TabControlModel>().Any(t => t.Items.Any(a => (a.AdoptedModel as ILayoutObject)?.LayoutObjectID == obj.LayoutObjectID)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Takes the panel with the given key out of its hub, roaming window or popup. Its place is
        /// written to the layout data first, so RestoreLayoutObject puts it back there.
        /// </summary>
        public void RemoveLayoutObject(uint panelId)
        {
            ILayoutObject model = null;
            if (_currentDataContext == null || !_currentDataContext.Models.TryGetValue(panelId, out model))
            {
                ILayoutObjectLateral global;
                if (DataContext.GlobalModels.TryGetValue(panelId, out global))
                {
                    model = global;
                }
            }

            if (model == null)
            {
                return;
            }

            _isDirtyLayout = true;
            UpdateLayoutData();
            _ignoreLayoutModifications = true;

            if (model is FloatingProcessPanelModel)
            {
                HideFloatingParams();
            }

            foreach (var pair in _roamingWindows.Where(n => n.Key.LayoutObjectID == model.LayoutObjectID).ToList())
            {
                pair.Value.Close();
            }

            foreach (var hub in new[] { _leftHub, _rightHub, _bottomHub })
            {
                var hubModel = hub?.DataContext as HubModel;
                if (hubModel == null)
                {
                    continue;
                }

                foreach (var tab in hubModel.Items.OfType<TabControlModel>().ToList())
                {
                    for (int i = tab.Items.Count - 1; i >= 0; i--)
                    {
                        if ((tab.Items[i].AdoptedModel as ILayoutObject)?.LayoutObjectID == model.LayoutObjectID)
                        {
                            tab.RemoveAt(i);
                        }
                    }

                    if (tab.Items.Count == 0)
                    {
                        hubModel.Remove(tab);
                    }
                }
            }

            _ignoreLayoutModifications = false;
        }

        /// <summary>
        /// Shows the active tool bar set: its segments go to the ribbon or, as the layout data
        /// places them, to segment trays of the hubs.
        /// </summary>
        public void SwitchToolBarSet(string setId, bool forceSwitch, bool storeAsLastActive)
        {
            var trayModel = _currentDataContext?.ToolBarTrayModel;
            var set = trayModel?.FindToolBarSet(setId) ?? trayModel?.Items.FirstOrDefault();
            if (set == null)
            {
                return;
            }

            if (!forceSwitch && _switchableToolBarSetModel != null && _switchableToolBarSetModel.SetID == set.SetID)
            {
                return;
            }

            UpdateLayoutData();
            _ignoreLayoutModifications = true;
            ClearLateralToolBarTray();

            if (_switchableToolBarSetModel == null)
            {
                _switchableToolBarSetModel = new ToolBarSetModel();
            }

            _switchableToolBarSetModel.Items.Clear();
            _switchableToolBarSetModel.SetID = set.SetID;
            _switchableToolBarSetModel.AppId = set.AppId;
            _switchableToolBarSetModel.RibbonModel = trayModel;

            foreach (var segment in set.Items.ToList())
            {
                var saved = LayoutData?.GetLayoutObject(set.GetSegmentUniqueID(segment));
                if (saved != null)
                {
                    segment.CustomLayoutParameters = saved.CustomLayoutParameters;
                }

                switch (segment.CustomLayoutParameters.LayoutDockModern)
                {
                    case LayoutDockEnum.LeftHub:
                        PutIntoHub(_leftHub, segment, segment.CustomLayoutParameters, LayoutDockEnum.LeftHub);
                        break;
                    case LayoutDockEnum.RightHub:
                        PutIntoHub(_rightHub, segment, segment.CustomLayoutParameters, LayoutDockEnum.RightHub);
                        break;
                    case LayoutDockEnum.BottomHub:
                        PutIntoHub(_bottomHub, segment, segment.CustomLayoutParameters, LayoutDockEnum.BottomHub);
                        break;
                    default:
                        PutIntoTray(segment);
                        break;
                }
            }

            // The set selector opens the ribbon, or docks at the outer edge of a side hub.
            var selector = trayModel.SetSelector;
            var selectorPosition = GuiResources.ResourcesManager.ResourcesData.GetRibbonSelectorPosition(_currentDataContext.BaseDocType);
            if (selector != null)
            {
                foreach (var button in selector.Items)
                {
                    button.IsChecked = button.Command?.SParam == set.SetID;
                }
                if (selectorPosition == SetSelectorPositionEnum.Ribbon)
                {
                    _switchableToolBarSetModel.Insert(0, selector);
                }
            }
            if (_leftHub?.DataContext is HubModel leftHubModel)
            {
                leftHubModel.RibbonSelector = selectorPosition == SetSelectorPositionEnum.Left ? selector : null;
            }
            if (_rightHub?.DataContext is HubModel rightHubModel)
            {
                rightHubModel.RibbonSelector = selectorPosition == SetSelectorPositionEnum.Right ? selector : null;
            }

            if (_toolBarTray != null)
            {
                _toolBarTray.DataContext = null;
                _toolBarTray.DataContext = _switchableToolBarSetModel;
            }

            trayModel.ActiveSetId = set.SetID;
            if (storeAsLastActive)
            {
                _currentDataContext.LastActiveToolBarSetId = set.SetID;
            }

            _ignoreLayoutModifications = false;
            ActiveSetChanged?.Invoke(trayModel.Id, set.SetID);
        }

        /// <summary>
        /// Opens the floating parameters popup over the work area, near the cursor.
        /// </summary>
        private void ShowFloatingParams(FloatingProcessPanelModel model)
        {
            if (ChromeWnd == null)
            {
                return;
            }

            if (_floatingParams == null)
            {
                _floatingParams = new FloatingParamsPopup(ChromeWnd, _id);
                SubscribeToFloatingEvents(_floatingParams);
            }

            _floatingParams.Content = new GroupHost { DataContext = model };
            var cursor = ChromeWnd.PointToScreen(Mouse.GetPosition(ChromeWnd));
            var logical = GuiUtils.DPIAwareness.ScaleToLogical(cursor);
            _floatingParams.HorizontalOffset = logical.X;
            _floatingParams.VerticalOffset = logical.Y;
            _floatingParams.IsOpen = true;
        }

        public void HideFloatingParams()
        {
            if (_floatingParams != null)
            {
                _floatingParams.IsOpen = false;
            }
        }

        public void HideContextPanel()
        {
            _contextPanel?.Hide();
        }

        /// <summary>
        /// Closes the popups that stay open on their own (the floating parameters and the tool tip)
        /// when the window loses activation or moves.
        /// </summary>
        public void CloseStaysOpenPopup()
        {
            if (_floatingParams != null && _floatingParams.StaysOpen && _floatingParams.IsOpen)
            {
                _floatingParams.IsOpen = false;
            }

            if (_tooltip != null)
            {
                _tooltip.IsOpen = false;
            }
        }

        /// <summary>
        /// Forwards the host's view handle to the work area.
        /// </summary>
        internal void UpdateActiveViewHandle(IntPtr handle)
        {
            _updateWorkareaView?.Invoke(handle);
        }

        /// <summary>
        /// The global search collects the search tokens of the new context's models.
        /// </summary>
        private void ResetGlobalSearchTokens(DataContext context)
        {
            context?.ToolBarTrayModel?.NotifySearchTokensCollectionChanged();
        }

        /// <summary>
        /// Shows the transparent (mirror) tree of a context in a roaming window.
        /// </summary>
        internal void InitTransparentTree(MirrorModel mirror)
        {
            if (mirror != null && mirror.ContextId == _currentDataContext?.Id)
            {
                RestoreLayoutObject(mirror as ILayoutObject);
            }
        }

        internal void ReleaseTransparentTree(int contextId)
        {
            if (_currentDataContext != null && _currentDataContext.Id == contextId)
            {
                RemoveLayoutObject((uint)LayoutObjectsIdLedger.PanelID.TransparentTree);
            }
        }

        #endregion

        #region Work area

        public bool IsMaximizedWorkArea
        {
            get { return _isMaximizedWorkArea; }
        }

        public FontButtonModel MaximizeWorkAreaCommand
        {
            get { return _maximizeWorkAreaCommand; }
        }

        public FontButtonModel ReturnCommand
        {
            get { return _returnCommand; }
        }

        public void CreateMaximizeWorkAreaButton()
        {
            _maximizeWorkAreaCommand = new FontButtonModel
            {
                Command = new WpfCommandParams { SParam = UILayerCommands.CMUN_MAXIMIZE_WORKAREA, OParam = Visibility.Collapsed }
            };
        }

        /// <summary>
        /// Hides (Collapsed) or shows (Visible) hubs, ribbon and hideable roaming panels, so the work
        /// area takes the whole window.
        /// </summary>
        public void ToggleWorkAreaMaximization(Visibility visibility)
        {
            _isMaximizedWorkArea = visibility != Visibility.Visible;
            if (_maximizeWorkAreaCommand != null)
            {
                _maximizeWorkAreaCommand.IsChecked = _isMaximizedWorkArea;
                _maximizeWorkAreaCommand.Command.OParam = _isMaximizedWorkArea ? Visibility.Visible : Visibility.Collapsed;
            }

            FreezeDockingContainers();
            foreach (var hub in new[] { _leftHub, _rightHub, _bottomHub })
            {
                if (hub != null)
                {
                    hub.Visibility = visibility;
                }
            }

            if (_toolBarTray != null)
            {
                _toolBarTray.Visibility = visibility;
            }

            foreach (var pair in _roamingWindows)
            {
                if (LayoutObjectsIdLedger.IsLayoutObjectSuitableForHide(pair.Key))
                {
                    if (_isMaximizedWorkArea)
                    {
                        pair.Value.Hide();
                    }
                    else if (ChromeWnd != null && ChromeWnd.IsVisible)
                    {
                        pair.Value.Show();
                    }
                }
            }

            UnfreezeDockingContainers();
            UpdateClearWorkareaRect();
        }

        /// <summary>
        /// Shows the return button that repeats the given command; the host calls it for the
        /// command that was interrupted.
        /// </summary>
        public static void ShowReturnButton(uint cmd, string header)
        {
            _returnCommand.Command = new WmCommandParams(cmd);
            _returnCommand.Header = header;
            _returnCommand.Visibility = string.IsNullOrEmpty(header) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Overlay mode disables every chrome window and roaming window of all managers. The window
        /// that was active when it started is activated again when it ends.
        /// </summary>
        public static bool IsOverlayEnabled
        {
            get { return _isOverlayEnabled; }
            set
            {
                if (_isOverlayEnabled == value)
                {
                    return;
                }

                _isOverlayEnabled = value;
                if (value)
                {
                    _activeWndBeforeOverlay = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
                }

                foreach (var manager in _allLayoutManagers.Values)
                {
                    if (manager.ChromeWnd is IWindowWithOverlay chrome)
                    {
                        chrome.IsOverlayEnabled = value;
                    }

                    foreach (var window in manager._roamingWindows.Values)
                    {
                        window.IsOverlayEnabled = value;
                    }
                }

                if (!value)
                {
                    _activeWndBeforeOverlay?.Activate();
                    _activeWndBeforeOverlay = null;
                }
            }
        }

        public void EnableRoamingWindows(bool isEnabled)
        {
            foreach (var window in _roamingWindows.Values)
            {
                window.IsEnabled = isEnabled;
            }
        }

        public List<IntPtr> RoamingHandles
        {
            get { return _roamingWindows.Values.Select(w => new WindowInteropHelper(w).Handle).ToList(); }
        }

        /// <summary>
        /// The point is in logical screen units.
        /// </summary>
        public bool IsPointWithinRoamingWindow(Point point)
        {
            return _roamingWindows.Values.Any(w => w.IsVisible && new Rect(w.Left, w.Top, w.ActualWidth, w.ActualHeight).Contains(point));
        }

        /// <summary>
        /// The point is in physical screen pixels.
        /// </summary>
        public bool IsPointWithinHubs(Point point)
        {
            foreach (var hub in new[] { _leftHub, _rightHub, _bottomHub })
            {
                if (hub != null && hub.IsVisible && PresentationSource.FromVisual(hub) != null)
                {
                    var local = hub.PointFromScreen(point);
                    if (new Rect(hub.RenderSize).Contains(local))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The panel under the mouse, in a hub or a roaming window, or null.
        /// </summary>
        public ILayoutObject GetMouseOverPanel()
        {
            foreach (var pair in GetPanels())
            {
                if ((pair.Value is AdapterModel || pair.Value is UIElement) && GetMouseOverHost(pair.Value) != null)
                {
                    return pair.Key;
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Switches every ribbon between monochrome and colour icons; with save the settings are
        /// written to their files.
        /// </summary>
        public static void SetIconType(IconTypeEnum iconType, bool save)
        {
            Settings.IconType = iconType;
            if (save)
            {
                Settings.Serialize();
            }
            foreach (var manager in _allLayoutManagers.Values)
            {
                if (manager._toolBarTray != null)
                {
                    ShrinkableTray.SetIsMonochrome(manager._toolBarTray, iconType == IconTypeEnum.Monochrome);
                }
            }
        }
    }
}
