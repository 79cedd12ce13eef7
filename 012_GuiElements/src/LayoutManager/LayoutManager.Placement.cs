/*
 * Places layout objects into their hosts (roaming windows, the toolbar tray and docking hubs) and
 * writes the positions of objects already on a hub back into LayoutData. UpdateHubPanelsLayoutData
 * walks a hub's items and either updates the matching record in LayoutData or adds a new
 * LayoutObjectRepresentative. The placement methods share the _ignoreLayoutModifications flag,
 * which is raised around programmatic window creation and hub adoption and cleared right after.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Docking;
using GuiElements.Docking.Model;
using GuiElements.Properties;
using GuiElements.ToolBarTray;
using GuiElements.ToolBarTray.Model;
using GuiUtils;
using GuiUtils.Debug;

namespace GuiElements.LayoutManager
{
    public partial class LayoutManager
    {
        /// <summary>
        /// Выполнить обновление информации о размещении активных панелей (в том числе плавающих) в компоновке
        /// </summary>
        /// <param name="hubPanel">Хаб вкладок</param>
        /// <param name="hubDockLocation">Позиция хаба (влево или вправо)</param>
        private void UpdateHubPanelsLayoutData(DockingHub hubPanel, LayoutDockEnum hubDockLocation)
        {
            // Returns without touching LayoutData until the manager is initialized and the hub has
            // at least one item.
            if (!_isInitialized || LayoutData == null || hubPanel == null || hubPanel.Items.Count == 0)
            {
                return;
            }

            // When the tray has no ToolBarSetModel this stays null, and every toolbar segment on
            // the hub is then skipped below.
            ToolBarSetModel switchableSet = _toolBarTray.DataContext as ToolBarSetModel;

            HubModel hubModel = hubPanel.DataContext as HubModel;

            ILayoutObject hubObj = null; // Обрабатываемый объект
            string lobjID = null;  // LobjID для ToolBarTray.Model.ToolBarSegmentModel включает в себя AppId
            ILayoutObject lobj = null; // Обрабатываемый объект в LayoutData.LayoutObjects
            string appId = null; // Добавляется к ID вставляемых объектов
            var newLayoutParams = new LayoutParameters(); // Обрабатываемый объект

            // The closure reads the five captured locals, so every loop pass must assign all of
            // them before invoking it. If no record exists, a new one is added; otherwise the
            // existing record receives the new parameters and the hub object's ExtendedData.
            Action addLayoutObjectRepresentative = delegate
            {
                if (lobj == null)
                {
                    hubObj.CustomLayoutParameters = newLayoutParams;
                    LayoutData.Add(new LayoutObjectRepresentative(lobjID, appId,
                        hubObj.DefaultLayoutParameters, hubObj.CustomLayoutParameters,
                        hubObj.IsAvailable, hubObj.ExtendedData));
                }
                else
                {
                    lobj.CustomLayoutParameters = newLayoutParams;
                    lobj.ExtendedData = hubObj.ExtendedData;
                }
            };

            // Hub items that are neither a TabControlModel nor a SegmentsTrayModel are passed
            // over.
            for (int hubItemsIndex = 0; hubItemsIndex < hubModel.Items.Count; hubItemsIndex++)
            {
                switch (hubModel.Items[hubItemsIndex])
                {
                    case TabControlModel tabControlModel: // вкладки на hub-е
                    {
                        for (int tabsIndex = 0; tabsIndex < tabControlModel.Items.Count; tabsIndex++)
                        {
                            hubObj = tabControlModel.Items[tabsIndex].AdoptedModel as ILayoutObject;
                            if (hubObj == null)
                            {
                                continue;
                            }

                            lobjID = hubObj.LayoutObjectID;
                            // Ordinal, case-sensitive ID match; with duplicates the first record
                            // wins. If LayoutObjects is null, lobj becomes null and a new record
                            // is added.
                            lobj = LayoutData.LayoutObjects?.Cast<ILayoutObject>().FirstOrDefault(n =>
                                string.CompareOrdinal(n.LayoutObjectID, lobjID) == 0);
                            // Reset so that an AppId left over from a previously processed segment
                            // is not stored with a tab.
                            appId = null;
                            // Existing saved parameters take priority over the object's own; only
                            // the dock, hub and strand fields are overwritten.
                            newLayoutParams = lobj?.CustomLayoutParameters ?? hubObj.CustomLayoutParameters;
                            newLayoutParams.LayoutDockModern = hubDockLocation;
                            // Integer halving maps hub item positions 0 and 1 to hub index 0, and
                            // 2 and 3 to hub index 1.
                            newLayoutParams.HubIndexModern = hubItemsIndex / 2;
                            newLayoutParams.StrandIndexModern = 0;
                            addLayoutObjectRepresentative.Invoke();

                        }

                        break;
                    }
                    case SegmentsTrayModel segmentsTray: // сегменты панелей инструментов на hub-е
                    {
                        for (int segmentsIndex = 0; segmentsIndex < segmentsTray.Items.Count; segmentsIndex++)
                        {
                            hubObj = segmentsTray[segmentsIndex];
                            if (hubObj == null || switchableSet == null)
                            {
                                continue;
                            }

                            // Segments are identified by the set's unique ID rather than by their
                            // own LayoutObjectID.
                            lobjID = switchableSet.GetSegmentUniqueID(hubObj as ToolBarSegmentModel);
                            lobj = LayoutData.LayoutObjects?.Cast<ILayoutObject>().FirstOrDefault(n =>
                                string.CompareOrdinal(n.LayoutObjectID, lobjID) == 0);
                            appId = ((ToolBarSegmentModel) hubObj).AppId;
                            // A segment belonging to "Braverio" that is shown in a set of a
                            // different application is recorded under that set's AppId, so its
                            // position is saved with that application's layout.
                            if (switchableSet.AppId != "Braverio" &&
                                ((ToolBarSegmentModel) hubObj).AppId == "Braverio")
                            {
                                appId = switchableSet.AppId;
                            }

                            newLayoutParams = lobj?.CustomLayoutParameters ?? hubObj.CustomLayoutParameters;
                            newLayoutParams.LayoutDockModern = hubDockLocation;
                            newLayoutParams.HubIndexModern = hubItemsIndex / 2;
                            // Unlike tabs, whose strand index is always 0, a segment's strand
                            // index is its position inside the tray.
                            newLayoutParams.StrandIndexModern = segmentsIndex;
                            addLayoutObjectRepresentative.Invoke();

                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Поместить визуальный объект в плавающее окно
        /// </summary>
        private void PutIntoRoamingWindow(ILayoutObject layoutObject, LayoutParameters layoutParams)
        {
            // Поиск вкладки в уже созданных плавающих окнах
            var isNewRoamingWindow = true;
            // An existing roaming window is reused when its content's DataContext carries the same
            // LayoutObjectID.
            foreach (var wnd in _roamingWindows.Values)
            {
                var elem = (FrameworkElement)wnd.Content;
                var lobj = elem.DataContext as ILayoutObject;
                if (layoutObject.LayoutObjectID != lobj.LayoutObjectID)
                {
                    continue;
                }

                // Rebinds the found window to the new object instance, so no second window is
                // created.
                elem.DataContext = layoutObject;
                isNewRoamingWindow = false;
                break;
            }

            // В любой случае не даём вкладке задерживаться в фоне
            if (layoutObject is ILayoutObjectLateral retab)
            {
                retab.IsBackgroundTab = false;
            }

            // Если хост не найден, создать новый
            if (isNewRoamingWindow)
            {
                // Raised for the whole creation and cleared at the end, also when no roaming
                // control is returned.
                _ignoreLayoutModifications = true;
                var elem = layoutObject.ProvideRoamingControl();
                if (elem == null)
                {
                    Logger.Instance.Log(TraceEventType.Error, string.Format(Internal.Error_LayoutManager_NoRoamingControl, layoutObject.GetType()));
                }
                else
                {
                    Point windowScreenCoords = new Point();
                    // Stored coordinates of (0,0) count as unset; other values are converted from
                    // physical to logical units.
                    if (layoutParams.ScreenCoordinatesModern.X != 0 || layoutParams.ScreenCoordinatesModern.Y != 0)
                    {
                        windowScreenCoords.X = DPIAwareness.ScaleToLogicalX(layoutParams.ScreenCoordinatesModern.X);
                        windowScreenCoords.Y = DPIAwareness.ScaleToLogicalY(layoutParams.ScreenCoordinatesModern.Y);
                    }
                    else
                    {
                        // Uses the top-left of ClearWorkareaRect shifted by WorkAreaRect's origin.
                        // For example, (10,20) offset by (100,50) gives (110,70). With an empty
                        // work area the point stays at (0,0).
                        if (!WorkAreaRect.IsEmpty)
                        {
                            var clearWorkAreaRect = ClearWorkareaRect;
                            clearWorkAreaRect.Offset(WorkAreaRect.TopLeft.X, WorkAreaRect.TopLeft.Y);
                            windowScreenCoords.X = clearWorkAreaRect.X;
                            windowScreenCoords.Y = clearWorkAreaRect.Y;
                        }
                    }

                    if (layoutObject is DependenciesTreeModel)
                    {
                        var dependenceTreeParams = layoutParams;
                        // The chosen position is converted back to physical units before being
                        // stored in DependenciesTreeLayoutParams.
                        dependenceTreeParams.ScreenCoordinatesModern = DPIAwareness.ScaleToPhysical(new Point(windowScreenCoords.X, windowScreenCoords.Y));
                        DependenciesTreeLayoutParams = dependenceTreeParams;
                    }
                    elem.DataContext = layoutObject;
                    // A saved size is applied only to RoamingWindowChrome, and only when both
                    // dimensions are positive.
                    if (elem is RoamingWindowChrome && layoutParams.Size.Width > 0 && layoutParams.Size.Height > 0)
                    {
                        elem.Width = layoutParams.Size.Width;
                        elem.Height = layoutParams.Size.Height;
                    }

                    // CreateNearCursor ignores the computed coordinates.
                    var roamingWindow = layoutParams.CreateNearCursor
                        ? RoamingWindow.CreateNearCursor(this, elem, layoutParams.Temporary)
                        : RoamingWindow.CreateInCoordinates(this, elem, windowScreenCoords, layoutParams.Temporary);
                    roamingWindow.IsOverlayEnabled = _isOverlayEnabled;
                    if (ChromeWnd != null && ChromeWnd.IsVisible)
                    {
                        // The window stays hidden while the work area is maximized and the object
                        // counts as suitable for hiding. It is also not shown when ChromeWnd is
                        // absent or invisible.
                        if (!IsMaximizedWorkArea || !LayoutObjectsIdLedger.IsLayoutObjectSuitableForHide(layoutObject))
                        {
                            roamingWindow.Show();
                        }
                    }
                }

                _ignoreLayoutModifications = false;
            }
        }


        /// <summary>
        /// Поместить панель в окно
        /// </summary>
        /// <param name="layoutObject">Визуальный объект</param>
        public void PutIntoTray(ILayoutObject layoutObject)
        {
            // Определить свою позицию
            var selfIndex = layoutObject.CustomLayoutParameters.TrayIndex;
            // Snapshot of the segments' TrayIndex values, taken before the insertion changes the
            // list.
            var segmentIndices = _switchableToolBarSetModel.Items.Select(n => n.CustomLayoutParameters.TrayIndex)
                .ToArray();
            // Вставить сегмент на нужную позицию
            var intersection = false;
            for (var idx = 0; idx < segmentIndices.Length; idx++)
            {
                // Inserts before the first segment whose TrayIndex is equal or larger, so ties go
                // in front. For example, with indices [1,3,5] and self 3, the segment is inserted
                // at position 1. This keeps the list ordered only if it was already ordered.
                if (selfIndex <= segmentIndices[idx])
                {
                    _switchableToolBarSetModel.Insert(idx, layoutObject);
                    intersection = true;
                    break;
                }
            }

            if (!intersection)
            {
                // No larger or equal index was found, so the segment goes last.
                _switchableToolBarSetModel.Add(layoutObject);
            }
        }

        /// <summary>
        /// Поместить визуальный объект в док-хаб
        /// </summary>
        private void PutIntoHub(DockingHub hub, ILayoutObject layoutObject, LayoutParameters layoutParams, LayoutDockEnum layout)
        {
            if (hub == null)
            {
                return;
            }

            // The flag brackets AdoptProgrammatic; a null hub leaves it untouched.
            _ignoreLayoutModifications = true;

            hub.AdoptProgrammatic(layoutObject, layout);
            _ignoreLayoutModifications = false;
        }
    }
}
