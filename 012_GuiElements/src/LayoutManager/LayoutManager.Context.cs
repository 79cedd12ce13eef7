/*
 * Keeps the docking layout in step with the current data context: it works out which hub tab
 * control holds a panel, records and restores hub column widths, keeps the work area rectangles
 * and reacts when panels become available or unavailable. On a context switch,
 * OnCurrentContextChanged hides the hubs, clears roaming windows and hub panels, and then places
 * each model of the new context again through AccomodateModel. AccomodateModel places a model back
 * in the hub tab control or roaming window it already has when its saved parameters still match,
 * and otherwise re-places it with RestoreLayoutObject. Models are subscribed to the availability
 * and setting-change handlers, so later changes reach LayoutObjAvailableChanged and
 * PanelSettingChanged. The last three methods build the highlight color, theme and icon type
 * submenus of the UI menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Serialization;
using GuiElements.Commands;
using GuiElements.Docking;
using GuiElements.Docking.Model;
using GuiElements.Localization;
using GuiElements.Localization.Provider;
using GuiElements.Trees;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiThemes;
using GuiUtils;
using Microsoft.Win32;
using TabControl = System.Windows.Controls.TabControl;
using LocProvider = GuiElements.Localization.Provider;

namespace GuiElements.LayoutManager
{
    /// <summary> The basic class which implements common of programming of GUI</summary>
    public partial class LayoutManager
    {
        /// <summary>
        /// The UI customization dialog (its commands and panels tabs), open while a customizing
        /// context is current.
        /// </summary>
        private RoamingWindow _customizingDlg;

        /// <summary>
        /// Returns the panel shown at the front of the tab control that holds baseObj, or null when
        /// baseObj is null, has no layout entry, or its hub slot is out of range. Hub tab controls
        /// are addressed as HubIndexModern * 2, plus one for the right and bottom hubs: for example
        /// HubIndexModern 1 on the right hub gives index 3, and on the left hub index 2.
        /// </summary>
        internal ILayoutObjectLateral GetHubActivePanel(ILayoutObjectLateral baseObj)
        {
            if (baseObj != null)
            {
                // The layout data of all three hubs is refreshed first, so the lookup below reads
                // the current dock and hub index and not stale ones.
                UpdateHubPanelsLayoutData(_leftHub, LayoutDockEnum.LeftHub);
                UpdateHubPanelsLayoutData(_rightHub, LayoutDockEnum.RightHub);
                UpdateHubPanelsLayoutData(_bottomHub, LayoutDockEnum.BottomHub);

                var layoutObject = LayoutData.LayoutObjects?.FirstOrDefault(n => string.CompareOrdinal(n.LayoutObjectID, baseObj.LayoutObjectID) == 0);

                if (layoutObject != null)
                {
                    var customLayoutParameters = layoutObject.CustomLayoutParameters;

                    var tabIndex = customLayoutParameters.HubIndexModern * 2;
                    DockingHub dockingHub = null;

                    switch (customLayoutParameters.LayoutDockModern)
                    {
                        case LayoutDockEnum.LeftHub:
                            dockingHub = _leftHub;
                            break;

                        case LayoutDockEnum.RightHub:
                            dockingHub = _rightHub;
                            tabIndex++;
                            break;

                        case LayoutDockEnum.BottomHub:
                            dockingHub = _bottomHub;
                            tabIndex++;
                            break;
                    }

                    if (dockingHub != null && tabIndex >= 0 && tabIndex < dockingHub.Items.Count)
                    {
                        var tabControlModel = dockingHub.Items[tabIndex] as TabControlModel;

                        if (tabControlModel != null)
                        {
                            // Tabs are scanned from the last one down, so the panel returned is
                            // the last one in the list that is not a background tab.
                            for (var i = tabControlModel.Items.Count - 1; i >= 0; i--)
                            {
                                var foregroundModel = tabControlModel.Items[i].AdoptedModel as ILayoutObjectLateral;
                                if (!foregroundModel.IsBackgroundTab)
                                {
                                    return foregroundModel;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Marks a panel's tab as background or foreground. Panels that belong to a data context
        /// other than the current one are ignored.
        /// </summary>
        internal void SetPanelBackground(ILayoutObjectLateral model, bool isBackground)
        {
            if (model != null && ((BaseModel)model).ContextId == CurrentDataContext.Id)
            {
                UpdateLayoutData();

                var layoutObject = LayoutData.LayoutObjects?.FirstOrDefault(n => string.CompareOrdinal(n.LayoutObjectID, model.LayoutObjectID) == 0);
                // When the layout data has no entry for the panel, the panel's own custom
                // parameters are used to find its hub slot.
                var customLayoutParameters = layoutObject == null ? model.CustomLayoutParameters : layoutObject.CustomLayoutParameters;
                
                var tabIndex = customLayoutParameters.HubIndexModern * 2;
                
                DockingHub dockingHub = null;

                switch (customLayoutParameters.LayoutDockModern)
                {
                    case LayoutDockEnum.LeftHub:
                        dockingHub = _leftHub;
                        break;

                    case LayoutDockEnum.RightHub:
                        dockingHub = _rightHub;
                        tabIndex++;
                        break;

                    case LayoutDockEnum.BottomHub:
                        dockingHub = _bottomHub;
                        tabIndex++;
                        break;
                }

                // The tab control is only touched when the hub is known and the index falls inside
                // its items. Otherwise the call has no effect.
                if (dockingHub != null && tabIndex >= 0 && tabIndex < dockingHub.Items.Count)
                {
                    var tabControlModel = dockingHub.Items[tabIndex] as TabControlModel;

                    tabControlModel?.SetTabBackground(model, isBackground, true);
                }
            }
        }


        /// <summary>
        /// Copies the current tab widths of the left and right hubs into the width dictionaries.
        /// Keys that are present overwrite the stored value, and keys the hub no longer reports
        /// keep their old value.
        /// </summary>
        internal void UpdateHubColumnsWidth()
        {
            LeftHub?.TabsWidth.ToList().ForEach((x) =>
            {
                _leftHubColumnsWidth[x.Key] = x.Value;
            });
            
            RightHub?.TabsWidth.ToList().ForEach((x) =>
            {
                _rightHubColumnsWidth[x.Key] = x.Value;
            });
        }

        /// <summary>
        /// Loads the saved left and right widths into the dictionaries before applying them, so the
        /// hubs take the persisted widths and not the in-memory ones.
        /// </summary>
        internal void LoadAndRestoreHubColumnsWidth()
        {
            HubColumnsWidthSerialization.DeserializeLeftRightWidth(_leftHubColumnsWidth, _rightHubColumnsWidth);
            LeftHub?.RestoreWidthTabControl(_leftHubColumnsWidth);
            RightHub?.RestoreWidthTabControl(_rightHubColumnsWidth);
        }

        /// <summary>
        /// Clears both width dictionaries and then applies the empty dictionaries, which hands the
        /// hubs no stored widths.
        /// </summary>
        internal void ResetHubColumnsWidth()
        {
            _leftHubColumnsWidth.Clear();
            LeftHub?.RestoreWidthTabControl(_leftHubColumnsWidth);

            _rightHubColumnsWidth.Clear();
            RightHub?.RestoreWidthTabControl(_rightHubColumnsWidth);
        }

        /// <summary>
        /// For an AdapterModel, returns the first hub under the mouse, checked in the order left,
        /// right, bottom. Any other ancestor is treated as a UIElement and is returned only if it
        /// is visible and under the mouse. Otherwise the result is null.
        /// </summary>
        private UIElement GetMouseOverHost(object panelAncestor)
        {
            if (panelAncestor is AdapterModel)
            {
                if (_leftHub.IsMouseOver)
                {
                    return _leftHub;
                }

                if (_rightHub.IsMouseOver)
                {
                    return _rightHub;
                }

                if (_bottomHub.IsMouseOver)
                {
                    return _bottomHub;
                }
            }
            else
            {
                var hostElement = panelAncestor as UIElement;
                if (hostElement.Visibility == Visibility.Visible && hostElement.IsMouseOver)
                {
                    return hostElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the model of a roaming window by an ordinal, case-sensitive match on its layout
        /// object id, or null if there is none.
        /// </summary>
        private ILayoutObject RoamingWindowById(string layoutObjectID)
        {
            return _roamingWindows.Keys.FirstOrDefault(n => string.CompareOrdinal(n.LayoutObjectID, layoutObjectID) == 0);
        }

        internal Rect WorkAreaRect => _workAreaRect;

        /// <summary>
        /// An empty rectangle is reported as a zero-sized rectangle at the origin. This keeps
        /// GetClearWorkareaRect from converting the infinite coordinates of Rect.Empty into
        /// integers.
        /// </summary>
        internal Rect ClearWorkareaRect
        {
            get
            {
                if (_clearWorkareaRect.IsEmpty)
                {
                    return new Rect(0, 0, 0, 0);
                }

                return _clearWorkareaRect;
            }
            set { _clearWorkareaRect = value; }
        }

        /// <summary>
        /// Writes the clear work area to the caller's native buffer as a Win32 RECT, with each edge
        /// scaled from device-independent units to physical pixels. The pointer must address memory
        /// large enough for a RECT.
        /// </summary>
        public void GetClearWorkareaRect(IntPtr rect)
        {
            Marshal.StructureToPtr(
                new GuiUtils.WinAPI.RECT(
                Convert.ToInt32(DPIAwareness.ScaleToPhysicalX(ClearWorkareaRect.Left)),
                Convert.ToInt32(DPIAwareness.ScaleToPhysicalY(ClearWorkareaRect.Top)),
                Convert.ToInt32(DPIAwareness.ScaleToPhysicalX(ClearWorkareaRect.Right)),
                Convert.ToInt32(DPIAwareness.ScaleToPhysicalY(ClearWorkareaRect.Bottom))), rect, true);
        }

        /// <summary>
        /// Stores the new rectangle, tells the work area window about it, and then raises
        /// WorkAreaGeometryChanged with both the previous and the new rectangle.
        /// OnCurrentContextChanged calls this with the unchanged rectangle so that listeners are
        /// told again after a switch.
        /// </summary>
        public void SetWorkareaRect(Rect workAreaRect)
        {
            var prev = _workAreaRect;
            _workAreaRect = workAreaRect;

            _workareaWindow?.WorkAreaGeometryChanged(_workAreaRect);

            WorkAreaGeometryChanged?.Invoke(prev, _workAreaRect);
        }


        public void SyncPanelVisibility(ILayoutObject obj)
        {
            CurrentDataContext.SyncPanelVisibility(obj);
        }

        /// <summary>
        /// Each handler is removed before it is added, so calling this twice for the same object
        /// leaves one subscription and not two. Setting changes are only hooked for the listed
        /// panel kinds: for master-detail and properties panels, the inner tree model is the one
        /// that raises them.
        /// </summary>
        internal void SubscribeObj(ILayoutObject obj)
        {
            obj.AvailableChanged -= LayoutObjAvailableChanged;
            obj.AvailableChanged += LayoutObjAvailableChanged;

            if (obj is VarTreeModel varTreeModel)
            {
                varTreeModel.SettingChanged -= PanelSettingChanged;
                varTreeModel.SettingChanged += PanelSettingChanged;
            }
            else if (obj is MasterDetailModel masterDetail)
            {
                if (masterDetail.MasterModel is FeatureTreeModel featureTreeModel)
                {
                    featureTreeModel.SettingChanged -= PanelSettingChanged;
                    featureTreeModel.SettingChanged += PanelSettingChanged;
                }
            }
            else if (obj is PropertiesMasterDetailModel propDetail)
            {
                if (propDetail.PropertiesTree is PropertiesTreeModel propModel)
                {
                    propModel.SettingChanged -= PanelSettingChanged;
                    propModel.SettingChanged += PanelSettingChanged;
                }
            }
            else if (obj is GroupsPanelModel bpm)
            {
                bpm.SettingChanged -= PanelSettingChanged;
                bpm.SettingChanged += PanelSettingChanged;
            }
        }

        /// <summary>
        /// Reverses SubscribeObj. Here the variable tree is recognized by its layout object id and
        /// not by its type.
        /// </summary>
        internal void UnsubscribeObj(ILayoutObject obj)
        {
            obj.AvailableChanged -= LayoutObjAvailableChanged;

            if (obj.LayoutObjectID == "LOBJ_VAR_TREE")
            {
                (obj as VarTreeModel).SettingChanged -= PanelSettingChanged;
            }
            else if (obj is MasterDetailModel masterDetail)
            {
                if (masterDetail.MasterModel is FeatureTreeModel featureTreeModel)
                {
                    featureTreeModel.SettingChanged -= PanelSettingChanged;
                }
            }
            else if (obj is PropertiesMasterDetailModel propDetail)
            {
                if (propDetail.PropertiesTree is PropertiesTreeModel propModel)
                {
                    propModel.SettingChanged -= PanelSettingChanged;
                }
            }
            else if (obj is GroupsPanelModel bpm)
            {
                bpm.SettingChanged -= PanelSettingChanged;
            }
        }

        /// <summary>
        /// Passes the request to the work area control, and does nothing when there is no such
        /// control.
        /// </summary>
        internal void UpdateClearWorkareaRect()
        {
            WorkareaControl?.UpdateClearWorkareaRect();
        }

        /// <summary>
        /// Takes the first of the two context models that is a MasterDetailModel. If its master
        /// tree supports search, the panel is brought to the front and the master search gets
        /// focus. Otherwise the detail tree's search gets focus, but only when the panel is already
        /// in front.
        /// </summary>
        internal void ActivateMasterTreeSearch()
        {
            var mdModel = CurrentDataContext.GetModel(1002u) as MasterDetailModel ??
                              CurrentDataContext.GetModel(1003u) as MasterDetailModel;

            if (mdModel != null && mdModel.IsAvailable)
            {
                if (mdModel.MasterModel is BaseTreeModel btmMaster && btmMaster.EnableSearch)
                {
                    mdModel.IsBackgroundTab = false;
                    btmMaster.FocusSearch = true;
                }
                else if (!mdModel.IsBackgroundTab)
                {
                    var btmDetail = mdModel.DetailModel as BaseTreeModel;
                    if (btmDetail != null && btmDetail.EnableSearch)
                    {
                        btmDetail.FocusSearch = true;
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to a panel becoming available or unavailable. Layout changes are applied only to
        /// objects that are not BaseModels, not lateral, global, or part of the current context.
        /// Synchronous objects are synced whichever branch is taken.
        /// </summary>
        private void LayoutObjAvailableChanged(object sender, EventArgs e)
        {
            var obj = sender as ILayoutObject;
            if (obj != null)
            {
                var mm = obj as BaseModel;
                var l = obj as ILayoutObjectLateral;
                if (mm == null || mm.ContextId == CurrentDataContext.Id || l == null || DataContext.IsGlobalModel(l.PanelID))
                {
                    // An available object is restored into the layout, and its visibility is saved
                    // for the current document type, unless it is a global model or not lateral.
                    if (obj.IsAvailable)
                    {
                        RestoreLayoutObject(obj);

                        if (l != null && !DataContext.IsGlobalModel(l.PanelID))
                        {
                            obj.SerializeVisibility(CurrentDataContext.BaseDocType);
                        }
                    }
                    else
                    {
                        // A lateral panel with a positive PanelID is removed by that id. Any other
                        // object is removed by the key derived from its layout object id, and its
                        // visibility is always saved.
                        if (l != null && l.PanelID > 0)
                        {
                            RemoveLayoutObject(l.PanelID);

                            if (!DataContext.IsGlobalModel(l.PanelID))
                            {
                                l.SerializeVisibility(CurrentDataContext.BaseDocType);
                            }
                        }
                        else
                        {
                            RemoveLayoutObject(LayoutObjectsIdLedger.LobjID2modelKeyConverter(obj.LayoutObjectID));
                            obj.SerializeVisibility(CurrentDataContext.BaseDocType);
                        }
                    }
                }

                if (obj.IsSynchronous)
                {
                    SyncPanelVisibility(obj);
                }
            }
        }

        /// <summary>
        /// Saves a panel's changed settings for the current document type and syncs them across the
        /// context. A variable tree first stores its column parameters, so the serialized settings
        /// include the latest column layout, and then syncs its columns separately.
        /// </summary>
        private void PanelSettingChanged(object sender, EventArgs e)
        {
            var netTree = sender as VarTreeModel;
            if (netTree != null)
            {
                netTree.StoreColumnsParams();
                PanelSettingsSerializer.Serialize(netTree, CurrentDataContext.BaseDocType);
                CurrentDataContext.SyncVarTreeColumns(netTree, CurrentDataContext.BaseDocType);
            }
            else
            {
                var mm = sender as BaseModel;
                PanelSettingsSerializer.Serialize(mm, CurrentDataContext.BaseDocType);
                CurrentDataContext.SyncPanelSettings(mm, CurrentDataContext.BaseDocType);
            }
        }

        /// <summary>
        /// Moves the event subscriptions from the models of CurrentDataContext to those of the
        /// given context. It must run while CurrentDataContext still holds the old context, or the
        /// old models stay subscribed.
        /// </summary>
        private void UpdateSubscpirts(DataContext context)
        {
            if (CurrentDataContext != null)
            {
                foreach (var pair in CurrentDataContext.Models)
                {
                    UnsubscribeObj(pair.Value);
                }
            }

            if (context != null)
            {
                foreach (var pair in context.Models)
                {
                    SubscribeObj(pair.Value);
                }
            }
        }

        /// <summary>
        /// Rebuilds the docking layout for a newly current context. _isSuspendedForContextSwitch is
        /// set for the whole rebuild and cleared at the end.
        /// </summary>
        public void OnCurrentContextChanged(DataContext currentContext)
        {
            _isSuspendedForContextSwitch = true;

            // Hubs are concealed before panels are removed and added, and revealed only after
            // every model has been placed again.
            _leftHub?.Conceal(true, IsMaximizedWorkArea);
            _rightHub?.Conceal(true, IsMaximizedWorkArea);
            _bottomHub?.Conceal(true, IsMaximizedWorkArea);

            // All roaming windows and hub panels of the previous context are removed, and any open
            // customization dialog is closed, before the new context places its models.
            ClearRoamingWindows();
            ClearHubPanels();
            _customizingDlg?.Close();
            _customizingDlg = null;

            // In document mode, the saved column widths and the last active toolbar set are
            // applied, and then each model of the context is placed by AccomodateModel.
            if (currentContext.DataContextMode == DataContextModeEnum.Document)
            {

                _leftHub.RestoreWidthTabControl(_leftHubColumnsWidth);
                _rightHub.RestoreWidthTabControl(_rightHubColumnsWidth);

                if (currentContext.ToolBarTrayModel.Items.Count > 0)
                {
                    SwitchToolBarSet(currentContext.LastActiveToolBarSetId, true, true);
                }

                foreach (var layoutModel in currentContext.Models.Values)
                {
                    AccomodateModel(layoutModel);
                }
            }

            // In UI customizing mode, a customization dialog is opened near the cursor and kept in
            // _customizingDlg, so the next context switch can close it.
            if (currentContext.DataContextMode == DataContextModeEnum.UICustomizing)
            {
                if (currentContext.ToolBarTrayModel.Items.Count > 0)
                {
                    SwitchToolBarSet(currentContext.LastActiveToolBarSetId, true, true);
                }
                // Its close button leaves the mode as its exit button does.
                _customizingDlg = RoamingWindow.CreateNearCursor(this, new RoamingContentControl
                {
                    DataContext = new ToolBarTray.CustomizingModeDlgContent(),
                    Header = LocProvider.Utils.LocText(Properties.Resources.MenuItem_UICustomize, "Braverio"),
                    CloseButtonClick = () => GuiCommands.UICustomizingEvent.Execute(false, _id),
                });
                _customizingDlg.Show();
            }
            else if (CurrentDataContext.DataContextMode == DataContextModeEnum.StartPage)
            {
                foreach (ILayoutObjectLateral layoutModel in DataContext.GlobalModels.Values)
                {
                    if (layoutModel.IsAvailable)
                    {
                        var layoutObject = LayoutData.GetLayoutObject(layoutModel.LayoutObjectID);
                        var customParameters = layoutObject != null ? layoutObject.CustomLayoutParameters : layoutModel.CustomLayoutParameters;

                        if (customParameters.LayoutDockModern != LayoutDockEnum.Roaming)
                        {
                            RemoveLayoutObject(LayoutObjectsIdLedger.LobjID2modelKeyConverter(layoutModel.LayoutObjectID));
                            customParameters.LayoutDockModern = LayoutDockEnum.Roaming;
                            if (layoutObject != null)
                            {
                                layoutObject.DefaultLayoutParameters = layoutObject.CustomLayoutParameters = customParameters;
                            }
                            else
                            {
                                layoutModel.DefaultLayoutParameters = layoutModel.CustomLayoutParameters = customParameters;
                            }
                        }
                        AccomodateModel(layoutModel);
                    }
                }
            }

            // Search tokens are reset for every mode, between placing the models and revealing the
            // hubs.
            ResetGlobalSearchTokens(currentContext);

            // Document mode reveals the hubs with the maximized state taken into account,
            // re-announces the work area rectangle, rebuilds the quick panel, shows it only if it
            // has items, and updates the active view handle from the work area.
            if (currentContext.DataContextMode == DataContextModeEnum.Document)
            {
                _leftHub?.Conceal(false, IsMaximizedWorkArea);
                _rightHub?.Conceal(false, IsMaximizedWorkArea);
                _bottomHub?.Conceal(false, IsMaximizedWorkArea);

                SetWorkareaRect(_workAreaRect);

                WorkareaControl?.CreateQuickPanel(currentContext.QuickPanelModel);

                if (currentContext.QuickPanelModel.Items.Count > 0)
                {
                    WorkareaControl.QuickPanel.Visibility = Visibility.Visible;
                }

                UpdateActiveViewHandle(_queryWorkareaView.Invoke());
            }
            else if (currentContext.DataContextMode == DataContextModeEnum.UICustomizing)
            {
                // UI customizing mode reveals the hubs as if the work area were not maximized.
                _leftHub?.Conceal(false, false);
                _rightHub?.Conceal(false, false);
                _bottomHub?.Conceal(false, false);
            }

            _isSuspendedForContextSwitch = false;
        }

        /// <summary>
        /// Places one model for the current context. The model is searched for in the left, right
        /// and bottom hubs and then in the roaming windows. If it is found with parameters that
        /// still match the stored ones, it stays where it is; otherwise it is taken out.
        /// RestoreLayoutObject runs when the model was not found or was taken out, and only if the
        /// model is available.
        /// </summary>
        private void AccomodateModel(ILayoutObject layoutModel)
        {
            var found = false;
            var needRestore = false;

            // Looks for the model in one hub's tab controls. When it is found, found is set, and
            // the tab's dock, hub index and strand index are compared with the stored parameters.
            // The hub index is j / 2, so tab control 3 gives hub index 1, which matches the index
            // used in GetHubActivePanel.
            void discoverHub(HubModel hubModel, LayoutDockEnum layoutDockModern)
            {
                if (hubModel != null)
                {
                    for (var j = 0; j < hubModel.Items.Count; j++)
                    {
                        var tabControlModel = hubModel.Items[j] as TabControlModel;
                        if (tabControlModel != null)
                        {
                            for (var k = 0; k < tabControlModel.Items.Count; k++)
                            {
                                var layoutModelbase = tabControlModel.Items[k].AdoptedModel as ILayoutObject;
                                if (layoutModelbase != null && layoutModel.LayoutObjectID == layoutModelbase.LayoutObjectID)
                                {
                                    found = true;
                                    // Stored parameters come from the layout data when the object
                                    // has an entry there, and from the model's defaults otherwise.
                                    ILayoutObject layoutObject = LayoutData?.GetLayoutObject(layoutModel.LayoutObjectID);                                   
                                    var serializedCustomLayoutParameters = layoutObject != null ? layoutObject.CustomLayoutParameters : layoutModel.DefaultLayoutParameters;

                                    var newCustomLayoutParameters = serializedCustomLayoutParameters;
                                    newCustomLayoutParameters.LayoutDockModern = layoutDockModern;
                                    newCustomLayoutParameters.HubIndexModern = j / 2;
                                    newCustomLayoutParameters.StrandIndexModern = 0;

                                    // When the position found already matches the stored
                                    // parameters, the tab is left in place and no restore is
                                    // needed.
                                    if (newCustomLayoutParameters.Equals(serializedCustomLayoutParameters))
                                    {
                                        break;
                                    }

                                    // A mismatched tab is removed, along with its tab control once
                                    // that is empty, and needRestore makes RestoreLayoutObject
                                    // place it again from the stored parameters.
                                    tabControlModel.RemoveAt(k);
                                    if (tabControlModel.Items.Count == 0)
                                    {
                                        hubModel.Remove(tabControlModel);
                                    }

                                    needRestore = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            var cModel = LeftHub?.DataContext as HubModel;
            discoverHub(cModel, LayoutDockEnum.LeftHub);

            if (!found)
            {
                cModel = RightHub?.DataContext as HubModel;
                discoverHub(cModel, LayoutDockEnum.RightHub);
            }

            if (!found)
            {
                cModel = BottomHub?.DataContext as HubModel;
                discoverHub(cModel, LayoutDockEnum.BottomHub);
            }

            if (!found)
            {
                for (var i = _roamingWindows.Count - 1; i >= 0; i--)
                {
                    var model = _roamingWindows.ElementAt(i).Key;
                    var win = _roamingWindows.ElementAt(i).Value;
                    if (model.LayoutObjectID == layoutModel.LayoutObjectID)
                    {
                        found = true;

                        // Workspace-independent objects are left in their roaming window
                        // unchanged.
                        if (LayoutObjectsIdLedger.IsLayoutObjectWorkspaceIndependent(layoutModel.LayoutObjectID))
                            break;

                        ILayoutObject layoutObject = LayoutData?.GetLayoutObject(layoutModel.LayoutObjectID);
                        
                        var serializedCustomLayoutParameters = layoutObject != null ? layoutObject.CustomLayoutParameters : layoutModel.DefaultLayoutParameters;

                        // The expected parameters are roaming at the model's current roaming
                        // position. A window whose stored parameters differ is closed, and the
                        // model is restored anew.
                        var newCustomLayoutParameters =
                            new LayoutParameters
                            {
                                LayoutDockModern = LayoutDockEnum.Roaming,
                                RoamingPosition = layoutModel.CustomLayoutParameters.RoamingPosition
                            };

                        if (!newCustomLayoutParameters.Equals(serializedCustomLayoutParameters))
                        {
                            win.Close();
                            needRestore = true;
                            break;
                        }

                        ((FrameworkElement)win.Content).DataContext = layoutModel;
                        {
                            var lateral = layoutModel as ILayoutObjectLateral;
                            if (lateral != null)
                            {
                                lateral.IsBackgroundTab = false;
                            }
                        }
                        win.Owner = ChromeWnd;
                        break;
                    }
                }
            }

            // Unavailable models are left out even when they were not found or their window was
            // closed.
            if ((!found || needRestore) && layoutModel.IsAvailable)
            {
                RestoreLayoutObject(layoutModel);
            }
        }

        /// <summary>
        /// Adds a highlight color submenu with four radio items. Each item's command carries the
        /// color in OParam and the highlight command id in SParam, and shows a brush looked up by
        /// key in the application resources. A key that is not found gives a null brush.
        /// </summary>
        private void AddChangeHighlightMenuItem()
        {

            Common.Models.MenuItem highlightColorMenu = new Common.Models.MenuItem()
            {
                Text = LocProvider.Utils.LocText(Properties.Resources.Highlight_Color, "Braverio")
            };

            highlightColorMenu.MenuItems.Add(new Common.Models.MenuItem
            {
                Text = LocProvider.Utils.LocText(Properties.Resources.Highlight_Color_Turquoise, "Braverio"),
                Command = new WpfCommandParams(0, 0, "")
                {
                    OParam = HighlightColorEnum.Turquoise,
                    SParam = UILayerCommands.CMUN_HIGHLIGHT
                },
                BackgroundBrush = System.Windows.Application.Current.Resources["TurquoiseBrush25Tr"] as Brush,
                CheckStyle = MenuItemStyleEnum.RadioButton
            });

            highlightColorMenu.MenuItems.Add(new Common.Models.MenuItem
            {
                Text = LocProvider.Utils.LocText(Properties.Resources.Highlight_Color_Violet, "Braverio"),
                Command = new WpfCommandParams(0, 0, "")
                {
                    OParam = HighlightColorEnum.Violet,
                    SParam = UILayerCommands.CMUN_HIGHLIGHT
                },
                BackgroundBrush = System.Windows.Application.Current.Resources["VioletBrush25Tr"] as Brush,
                CheckStyle = MenuItemStyleEnum.RadioButton
            });

            highlightColorMenu.MenuItems.Add(new Common.Models.MenuItem
            {
                Text = LocProvider.Utils.LocText(Properties.Resources.Highlight_Color_Green, "Braverio"),
                Command = new WpfCommandParams(0, 0, "")
                {
                    OParam = HighlightColorEnum.Green,
                    SParam = UILayerCommands.CMUN_HIGHLIGHT
                },
                BackgroundBrush = System.Windows.Application.Current.Resources["GreenBrush25Tr"] as Brush,
                CheckStyle = MenuItemStyleEnum.RadioButton
            });

            highlightColorMenu.MenuItems.Add(new Common.Models.MenuItem
            {
                Text = LocProvider.Utils.LocText(Properties.Resources.Highlight_Color_Orange, "Braverio"),
                Command = new WpfCommandParams(0, 0, "")
                {
                    OParam = HighlightColorEnum.Orange,
                    SParam = UILayerCommands.CMUN_HIGHLIGHT
                },
                BackgroundBrush = System.Windows.Application.Current.Resources["OrangeBrush25Tr"] as Brush,
                CheckStyle = MenuItemStyleEnum.RadioButton
            });


            _uiMenu.MenuItems.Add(highlightColorMenu);
        }

        /// <summary>
        /// Adds a theme submenu with Light and Dark radio items. The Auto item, after a separator,
        /// is added only when running on Windows 10 or newer. Each command carries the theme in
        /// OParam and the theme command id in SParam.
        /// </summary>
        private void AddThemeChangeMenuItem()
        {

            Common.Models.MenuItem themeMenu = new Common.Models.MenuItem()
            {
                Text = LocProvider.Utils.LocText(Properties.Resources.MenuItem_Theme, "Braverio")
            };

            themeMenu.MenuItems.Add(new Common.Models.MenuItem
            {
                Text = LocProvider.Utils.LocText(Properties.Resources.MenuItem_Theme_Light, "Braverio"),
                Command = new WpfCommandParams(0, 0, "")
                {
                    OParam = ThemeEnum.Light,
                    SParam = UILayerCommands.CMUN_THEME
                },
                BackgroundBrush = System.Windows.Application.Current.Resources["LightThemeMenuItemBrush"] as Brush,
                CheckStyle = MenuItemStyleEnum.RadioButton
            });

            themeMenu.MenuItems.Add(new Common.Models.MenuItem
            {
                Text = LocProvider.Utils.LocText(Properties.Resources.MenuItem_Theme_Dark, "Braverio"),
                Command = new WpfCommandParams(0, 0, "")
                {
                    OParam = ThemeEnum.Dark,
                    SParam = UILayerCommands.CMUN_THEME
                },
                BackgroundBrush = System.Windows.Application.Current.Resources["DarkThemeMenuItemBrush"] as Brush,
                CheckStyle = MenuItemStyleEnum.RadioButton
            });

            if (GuiUtils.WinAPI.IsWindows10orNewer())
            {
                themeMenu.MenuItems.Add(new Common.Models.Separator());

                themeMenu.MenuItems.Add(new Common.Models.MenuItem
                {
                    Text = LocProvider.Utils.LocText(Properties.Resources.MenuItem_Theme_Auto, "Braverio"),
                    Command = new WpfCommandParams(0, 0, "")
                    {
                        OParam = ThemeEnum.Auto,
                        SParam = UILayerCommands.CMUN_THEME
                    },
                    CheckStyle = MenuItemStyleEnum.RadioButton
                });
            }

            _uiMenu.MenuItems.Add(themeMenu);
        }


        /// <summary>
        /// Adds an icon type submenu with radio items for monochrome and color icons. Each command
        /// carries the icon type in OParam and the icon command id in SParam. These items have no
        /// background brush.
        /// </summary>
        private void AddIconTypeMenuItem()
        {

            Common.Models.MenuItem iconTypeMenu = new Common.Models.MenuItem()
            {
                Text = LocProvider.Utils.LocText(Properties.Resources.MenuItem_Icons, "Braverio")
            };

            iconTypeMenu.MenuItems.Add(new Common.Models.MenuItem
            {
                Text = LocProvider.Utils.LocText(Properties.Resources.MenuItem_Icons_Monochrome, "Braverio"),
                Command = new WpfCommandParams(0, 0, "")
                {
                    OParam = ToolBarTray.IconTypeEnum.Monochrome,
                    SParam = UILayerCommands.CMUN_ICON
                },
                CheckStyle = MenuItemStyleEnum.RadioButton
            });

            iconTypeMenu.MenuItems.Add(new Common.Models.MenuItem
            {
                Text = LocProvider.Utils.LocText(Properties.Resources.MenuItem_Icons_Color, "Braverio"),
                Command = new WpfCommandParams(0, 0, "")
                {
                    OParam = ToolBarTray.IconTypeEnum.Color,
                    SParam = UILayerCommands.CMUN_ICON
                },
                CheckStyle = MenuItemStyleEnum.RadioButton
            });

            _uiMenu.MenuItems.Add(iconTypeMenu);
        }

    }
}
