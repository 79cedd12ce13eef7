/*
 * Builds the configuration menu in _uiMenu and keeps LayoutData in step with the docking hubs,
 * roaming windows and toolbar tray. BuildConfigurationsMenu clears _uiMenu and appends submenus in
 * a fixed order. Each item carries a WpfCommandParams whose SParam picks a UI-layer command and
 * whose OParam, where set, holds that command's value. The hub methods walk _leftHub, _rightHub
 * and _bottomHub from the end, looking only at every second item, to collect panels, drop
 * unavailable ones or empty segment trays. UpdateLayoutData writes the placement of roaming
 * windows and tray segments into LayoutData, updating a representative matched by id or adding a
 * new one.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Docking;
using GuiElements.Docking.Model;
using GuiElements.ToolBarTray.Model;
using GuiElements.Localization.Provider;
using GuiElements.GuiSettings;
using GuiElements.Properties;
using GuiThemes;
using GuiResources;

#endregion //Using directives
namespace GuiElements.LayoutManager
{
	using Utils = GuiElements.Localization.Provider.Utils;
	/// <summary>
	/// LayoutManager manages interactions between: menu items of bar and backstage ribbons and tab items.
	/// Generally it is possible to hide separate menu items, ribbon tabs, whole ribbons and panels.
	/// Also it is possible to provide backstage tab items that were hidden.
	/// </summary>
	public partial class LayoutManager
	{
		/// <summary>
		/// Builds a submenu of checkable items. The save-latest-command item is added only when
		/// ProductInfo.IsViewerVersion is false, so in that version the submenu has just one child.
		/// </summary>
		private void AddTabsAndCommands()
		{
			var newTabsMenu = new MenuItem { Text = Utils.LocText(Resources.MenuItem_NewTabs, "Braverio") };

			var newTabsRightMenuItem = new MenuItem
			{
				Text = Utils.LocText(Resources.MenuItem_NewTabs_Right, "Braverio"),
				Command = new WpfCommandParams() { SParam = UILayerCommands.CMUN_NEW_TABS },
				CheckStyle = MenuItemStyleEnum.Checkable
			};

			newTabsMenu.MenuItems.Add(newTabsRightMenuItem);

			// BugLogic: Не должно быть возможности настройки сохранения последней команды в графе *Сохранять последнюю команду на ленте* - для усеченной версии
			if (!ProductInfo.IsViewerVersion)
			{
				var saveLastCommandMenuItem = new MenuItem
				{
					Text = Utils.LocText(Resources.MenuItem_SaveLatestCommand, "Braverio"),
					Command = new WpfCommandParams() { SParam = UILayerCommands.CMUN_SAVE_LATEST_COMMAND },
					CheckStyle = MenuItemStyleEnum.Checkable
				};

				newTabsMenu.MenuItems.Add(saveLastCommandMenuItem);
			}

			_uiMenu.MenuItems.Add(newTabsMenu);
		}

		private void AddLanguageMenuItem()
		{
			var languageMenu = new MenuItem { Text = Utils.LocText(Resources.Menu_Language, "Braverio") };
			// Adds one radio item per available culture. The label is the culture's native name,
			// title-cased with that culture's own TextInfo, and OParam carries culture.Name. If no
			// cultures are listed, the submenu is still added with no children.
			foreach (var culture in DictionaryProvider.Instance.AvailableCultures)
			{
				languageMenu.MenuItems.Add(new MenuItem
				{
					Text = culture.TextInfo.ToTitleCase(culture.NativeName),
					Command = new WpfCommandParams()
					{
						OParam = culture.Name,
						SParam = UILayerCommands.CMUN_LANGUAGE
					},
					CheckStyle = MenuItemStyleEnum.RadioButton
				});
			}
			_uiMenu.MenuItems.Add(languageMenu);
		}

		private void AddUICustomizationMenuItem()
		{
			// Children are, in order: customize, separator, save, load, separator, reset. The last
			// three also pass a LayoutServicesCommands value, cast to int, to the WpfCommandParams
			// constructor alongside SParam.
			var panelsMenu = new MenuItem { Text = Utils.LocText(Resources.Menu_Panels, "Braverio") };
			
			panelsMenu.MenuItems.Add(new MenuItem
			{
				Text = Utils.LocText(Resources.MenuItem_UICustomize, "Braverio"),
				Command = new WpfCommandParams() { SParam = UILayerCommands.CMUN_UI_CUSTOMIZE }
			});

			panelsMenu.MenuItems.Add(new Separator());
			panelsMenu.MenuItems.Add(new MenuItem
			{
				Text = Utils.LocText(Resources.MenuItem_SaveUIConfiguration, "Braverio"),
				Command = new WpfCommandParams((int)LayoutServicesCommands.SaveLayoutConfigurationToFile) { SParam = UILayerCommands.CMUN_SAVE_UI_CONFIGURATION }
			});
			panelsMenu.MenuItems.Add(new MenuItem
			{
				Text = Utils.LocText(Resources.MenuItem_LoadUIConfiguration, "Braverio"),
				Command = new WpfCommandParams((int)LayoutServicesCommands.LoadLayoutConfigurationFromFile) { SParam = UILayerCommands.CMUN_LOAD_UI_CONFIGURATION }
			});
			panelsMenu.MenuItems.Add(new Separator());
			panelsMenu.MenuItems.Add(new MenuItem
			{
				Text = Utils.LocText(Resources.MenuItem_ResetUIConfiguration, "Braverio"),
				Command = new WpfCommandParams((int)LayoutServicesCommands.RevertLayoutToDefault) { SParam = UILayerCommands.CMUN_RESET_UI_CONFIGURATION }
			});
			_uiMenu.MenuItems.Add(panelsMenu);
		}

		private void AddKeyboardSettingsItem()
		{
			// A single top-level item with a command of its own and no submenu.
			var keyboardSettingsMenu = new MenuItem { Text = Utils.LocText(Resources.MenuItem_KeyboardSettings, "Braverio"), Command = new WpfCommandParams() { SParam = UILayerCommands.CMUN_SETTINGS } };
			_uiMenu.MenuItems.Add(keyboardSettingsMenu);
		}

		private void AddScaleTypesMenuItem()
		{
			// These items set Header rather than Text. The three children share SParam
			// CMUN_FONT_SIZE and differ only in the ScaleMode passed as OParam.
			var scaleModeMenuItemContainer = new MenuItem
			{
				Header = Utils.LocText(Resources.ScaleMode_MenuItemHeader, "Braverio"),
			};
			scaleModeMenuItemContainer.MenuItems.Add(new MenuItem
			{
				Header = Utils.LocText(Resources.ScaleMode_Default, "Braverio"),
				Command = new WpfCommandParams()
				{
					OParam = ScaleMode.Default,
					SParam = UILayerCommands.CMUN_FONT_SIZE
				},
				CheckStyle = MenuItemStyleEnum.RadioButton
			});
			scaleModeMenuItemContainer.MenuItems.Add(new MenuItem
			{
				Header = Utils.LocText(Resources.ScaleMode_Middle, "Braverio"),
				Command = new WpfCommandParams()
				{
					OParam = ScaleMode.Middle,
					SParam = UILayerCommands.CMUN_FONT_SIZE
				},
				CheckStyle = MenuItemStyleEnum.RadioButton
			});
			scaleModeMenuItemContainer.MenuItems.Add(new MenuItem
			{
				Header = Utils.LocText(Resources.ScaleMode_Large, "Braverio"),
				Command = new WpfCommandParams()
				{
					OParam = ScaleMode.Large,
					SParam = UILayerCommands.CMUN_FONT_SIZE
				},
				CheckStyle = MenuItemStyleEnum.RadioButton
			});

			_uiMenu.MenuItems.Add(scaleModeMenuItemContainer);
		}


        private void BuildConfigurationsMenu()
		{
			// Clearing first lets the menu be rebuilt without duplicating entries. The order of
			// the calls below fixes the order of the top-level items.
			_uiMenu.MenuItems.Clear();
			AddChangeHighlightMenuItem();
			AddThemeChangeMenuItem();
			AddScaleTypesMenuItem();
			AddIconTypeMenuItem();
			AddTabsAndCommands();
			AddLanguageMenuItem();
			AddUICustomizationMenuItem();
			AddKeyboardSettingsItem();

			// Runs after every item has been added, so that all of them receive an ItemUid.
			if (ProductInfo.IsTestMode)
			{
				NameUiMenu();
			}
		}

		#region WTF part)

		/// <summary>
		/// Gives each top-level item the ItemUid "LongDelayItem_MenuItem" plus its position from 0,
		/// then names its children recursively. For example, the first real child of the second
		/// top-level item becomes "LongDelayItem_MenuItem1_SubMenuItem0".
		/// </summary>
		private void NameUiMenu()
		{
			int itemCount = 0;
			foreach (MenuItem item in _uiMenu.MenuItems)
			{
				item.ItemUid = "LongDelayItem_MenuItem" + itemCount++;
				NameUiMenuInnerItems(item);
			}
		}

		private void NameUiMenuInnerItems(MenuItem parentItem)
		{
			int itemCount = 0;
			foreach (MenuItem item in parentItem.MenuItems)
			{
				// Separators get no ItemUid and do not advance the counter. In the panels submenu
				// this gives customize _SubMenuItem0, save 1, load 2 and reset 3.
				if (!(item is Separator))
				{
					item.ItemUid = parentItem.ItemUid + "_SubMenuItem" + (itemCount++);
					NameUiMenuInnerItems(item);
				}
			}
		}
		#endregion //WTF part
		/// <summary>
		/// Pins each existing hub's minimum width or height to its current rendered size, so the
		/// hub cannot shrink below that size while frozen. Null hubs are skipped.
		/// UnfreezeDockingContainers undoes this and should be paired with it.
		/// </summary>
		private void FreezeDockingContainers()
		{
			if (_leftHub != null)
			{
				_leftHub.MinWidth = _leftHub.ActualWidth;
			}

			if (_rightHub != null)
			{
				_rightHub.MinWidth = _rightHub.ActualWidth;
			}

			if (_bottomHub != null)
			{
				_bottomHub.MinHeight = _bottomHub.ActualHeight;
			}
		}

		private void UnfreezeDockingContainers()
		{
			if (_leftHub != null)
			{
				// ClearValue removes the local value instead of writing 0, so any MinWidth coming
				// from a style or default applies again.
				_leftHub.ClearValue(FrameworkElement.MinWidthProperty);
			}

			if (_rightHub != null)
			{
				_rightHub.ClearValue(FrameworkElement.MinWidthProperty);
			}

			if (_bottomHub != null)
			{
				_bottomHub.ClearValue(FrameworkElement.MinHeightProperty);
			}
		}

		/// <summary>
		/// Returns pairs of a layout object and the object that shows it. Roaming windows come
		/// first, in reverse index order, paired with the window Content. Then come the left, right
		/// and bottom hubs, each walked backwards. A tab item is keyed by its AdoptedModel as
		/// ILayoutObject, which is null if the model is not one. A tray segment is both key and
		/// value.
		/// </summary>
		private KeyValuePair<ILayoutObject, object>[] GetPanels()
		{
			var panels = new List<KeyValuePair<ILayoutObject, object>>();

			ILayoutObject panel = null;

			// Get roaming windows config 
			for (int i = _roamingWindows.Count - 1; i >= 0; i--)
			{
				panels.Add(new KeyValuePair<ILayoutObject, object>(_roamingWindows.ElementAt(i).Key, _roamingWindows.ElementAt(i).Value.Content));
			}

			if (_leftHub != null)
			{
				// The left hub starts at Count-2, while the right and bottom hubs start at
				// Count-1, and all of them step by 2. With 5 items the left hub visits 3 and 1,
				// and the right hub visits 4, 2 and 0. Any item that is not a TabControlModel is
				// treated as a SegmentsTrayModel.
				for (int i = _leftHub.Items.Count - 2; i >= 0; i -= 2)
				{
					var tabControlModel = _leftHub.Items[i] as TabControlModel;
					if (tabControlModel != null)
					{
						for (int j = tabControlModel.Items.Count - 1; j >= 0; j--)
						{
							panel = tabControlModel.Items[j].AdoptedModel as ILayoutObject;
							panels.Add(new KeyValuePair<ILayoutObject, object>(panel, tabControlModel.Items[j]));
						}
					}
					else
					{
						var segmentsTray = _leftHub.Items[i] as SegmentsTrayModel;
						for (int j = segmentsTray.Items.Count - 1; j >= 0; j--)
						{
							panel = segmentsTray[j];
							panels.Add(new KeyValuePair<ILayoutObject, object>(panel, segmentsTray[j]));
						}
					}
				}
			}

			if (_rightHub != null)
			{
				for (int i = _rightHub.Items.Count - 1; i >= 0; i -= 2)
				{
					var tabControlModel = _rightHub.Items[i] as TabControlModel;
					if (tabControlModel != null)
					{
						for (int j = tabControlModel.Items.Count - 1; j >= 0; j--)
						{
							panel = tabControlModel.Items[j].AdoptedModel as ILayoutObject;
							panels.Add(new KeyValuePair<ILayoutObject, object>(panel, tabControlModel.Items[j]));
						}
					}
					else
					{
						var segmentsTray = _rightHub.Items[i] as SegmentsTrayModel;
						for (int j = segmentsTray.Items.Count - 1; j >= 0; j--)
						{
							panel = segmentsTray[j];
							panels.Add(new KeyValuePair<ILayoutObject, object>(panel, segmentsTray[j]));
						}
					}
				}
			}

			if (_bottomHub != null)
			{
				for (int i = _bottomHub.Items.Count - 1; i >= 0; i -= 2)
				{
					var tabControlModel = _bottomHub.Items[i] as TabControlModel;
					if (tabControlModel != null)
					{
						for (int j = tabControlModel.Items.Count - 1; j >= 0; j--)
						{
							panel = tabControlModel.Items[j].AdoptedModel as ILayoutObject;
							panels.Add(new KeyValuePair<ILayoutObject, object>(panel, tabControlModel.Items[j]));
						}
					}
					else
					{
						var segmentsTray = _bottomHub.Items[i] as SegmentsTrayModel;
						for (int j = segmentsTray.Items.Count - 1; j >= 0; j--)
						{
							panel = segmentsTray[j];
							panels.Add(new KeyValuePair<ILayoutObject, object>(panel, segmentsTray[j]));
						}
					}
				}
			}

			return panels.ToArray();
		}

		private void ClearRoamingWindows()
		{
			// The flag stays set while the windows below are closed and is reset at the end.
			_ignoreLayoutModifications = true;
			for (int i = _roamingWindows.Count - 1; i >= 0; i--)
			{
				// Windows marked IgnoreDataContextChange are left open whatever their panel's
				// state.
				if (!_roamingWindows.ElementAt(i).Value.IgnoreDataContextChange)
				{
					var panel = ((FrameworkElement)_roamingWindows.ElementAt(i).Value.Content).DataContext as ILayoutObject;
					uint panelId = 0;
					// The model key comes from PanelID for information and document-view windows.
					// Other layout objects get it through LobjID2modelKeyConverter. A DataContext
					// that is not an ILayoutObject leaves the key at 0.
					switch (panel)
					{
						case InformationWindowModel _:
							{
								panelId = (panel as InformationWindowModel).PanelID;
								break;
							}
						case DocumentViewWindowModel _:
							{
								panelId = (panel as DocumentViewWindowModel).PanelID;
								break;
							}
						default:
							{
								if (panel != null) panelId = LayoutObjectsIdLedger.LobjID2modelKeyConverter(panel.LayoutObjectID);

								break;
							}
					}

					// A window is closed when its key is absent from CurrentDataContext.Models or
					// that model is not available.
					if (!CurrentDataContext.Models.ContainsKey(panelId) || !CurrentDataContext.Models[panelId].IsAvailable)
					{
						_roamingWindows.ElementAt(i).Value.Close();
					}
				}
			}
			_ignoreLayoutModifications = false;
		}

		/// <summary>
		/// Removes tab items whose model is missing or unavailable in CurrentDataContext, using the
		/// same hub index pattern as GetPanels. Items that are not TabControlModel, such as segment
		/// trays, are skipped.
		/// </summary>
		internal void ClearHubPanels()
		{
			void _clearHubPanels(DockingHub _hub)
			{
				if (_hub != null)
				{
					for (var i = _hub.Items.Count - (_hub == _leftHub ? 2 : 1); i >= 0; i -= 2)
					{
						var collectionTab = _hub.Items[i] as TabControlModel;
						if (collectionTab != null)
						{
							for (var j = collectionTab.Items.Count - 1; j >= 0; --j)
							{
								// Assumes every tab item's AdoptedModel is an ILayoutObject.
								var panelId = LayoutObjectsIdLedger.LobjID2modelKeyConverter((collectionTab.Items[j].AdoptedModel as ILayoutObject).LayoutObjectID);
								if (!CurrentDataContext.Models.ContainsKey(panelId) || !CurrentDataContext.Models[panelId].IsAvailable)
								{
									// Once the last tab is removed, the now-empty tab control is
									// also removed from the hub's HubModel.
									collectionTab.RemoveAt(j);

									// Remove empty panel
									if (collectionTab.Items.Count <= 0)
									{
										((HubModel)_hub.DataContext).Remove(collectionTab);
									}
								}
							}
						}
					}
				}
			}

			_clearHubPanels(_leftHub);
			_clearHubPanels(_rightHub);
			_clearHubPanels(_bottomHub);
		}

		/// <summary>
		/// Empties every segment tray in all three hubs and leaves tab controls untouched. The
		/// emptiness check sits inside the loop, so the tray is removed from its HubModel right
		/// after its last segment (j = 0) goes.
		/// </summary>
		private void ClearLateralToolBarTray()
		{
			if (_leftHub != null)
			{
				for (var i = _leftHub.Items.Count - 2; i >= 0; i -= 2)
				{
					var segmentsTray = _leftHub.Items[i] as SegmentsTrayModel;
					if (segmentsTray != null)
					{
						for (var j = segmentsTray.Items.Count - 1; j >= 0; j--)
						{
							segmentsTray.RemoveAt(j);
							if (segmentsTray.Items.Count <= 0)
							{
								((HubModel)_leftHub.DataContext).Remove(segmentsTray);
							}
						}
					}
				}
			}

			if (_rightHub != null)
			{
				for (var i = _rightHub.Items.Count - 1; i >= 0; i -= 2)
				{
					var segmentsTray = _rightHub.Items[i] as SegmentsTrayModel;
					if (segmentsTray != null)
					{
						for (var j = segmentsTray.Items.Count - 1; j >= 0; j--)
						{
							segmentsTray.RemoveAt(j);
							if (segmentsTray.Items.Count <= 0)
							{
								((HubModel)_rightHub.DataContext).Remove(segmentsTray);
							}
						}
					}
				}
			}

			if (_bottomHub != null)
			{
				for (var i = _bottomHub.Items.Count - 1; i >= 0; i -= 2)
				{
					var segmentsTray = _bottomHub.Items[i] as SegmentsTrayModel;
					if (segmentsTray != null)
					{
						for (var j = segmentsTray.Items.Count - 1; j >= 0; j--)
						{
							segmentsTray.RemoveAt(j);
							if (segmentsTray.Items.Count <= 0)
							{
								((HubModel)_bottomHub.DataContext).Remove(segmentsTray);
							}
						}
					}
				}
			}
		}

		internal void UpdateLayoutData()
		{
			// Does nothing before initialization or when there is no LayoutData.
			if (!_isInitialized || LayoutData == null) return;

            // Workspace-independent roaming windows are written on every call. Everything else is
            // written only when IsDirtyLayout is set, and the flag is then cleared.
            UpdateWorkspaceIndependentRoamingWindows();

			if (IsDirtyLayout)
			{
				UpdateRoamingWindowsLayoutData();
				UpdateRibbonLayoutData();
				UpdateHubPanelsLayoutData(_leftHub, LayoutDockEnum.LeftHub);
				UpdateHubPanelsLayoutData(_rightHub, LayoutDockEnum.RightHub);
				UpdateHubPanelsLayoutData(_bottomHub, LayoutDockEnum.BottomHub);

				IsDirtyLayout = false;
			}
		}

        /// <summary>
        /// Handles only roaming windows whose id LayoutObjectsIdLedger reports as
        /// workspace-independent. The representative is found by ordinal id comparison.
        /// </summary>
        private void UpdateWorkspaceIndependentRoamingWindows()
        {
            if (!_isInitialized || LayoutData == null) return;

            foreach (var kvp in _roamingWindows)
            {
                if (LayoutObjectsIdLedger.IsLayoutObjectWorkspaceIndependent(kvp.Key.LayoutObjectID))
                {
                    var panelRepresentative = LayoutData.LayoutObjects?.Cast<ILayoutObject>().FirstOrDefault(n => string.CompareOrdinal(n.LayoutObjectID, kvp.Key.LayoutObjectID) == 0);

                    // Uses the stored representative's parameters when one exists, and otherwise
                    // the panel's own. Either way the parameters are rewritten and assigned back
                    // below.
                    var panelLayoutParameters = panelRepresentative?.CustomLayoutParameters ?? kvp.Key.CustomLayoutParameters;
                    panelLayoutParameters.LayoutDockModern = LayoutDockEnum.Roaming;
                    // Screen coordinates come from the window's Left and Top passed through
                    // DPIAwareness.ScaleToPhysical.
                    panelLayoutParameters.ScreenCoordinatesModern = GuiUtils.DPIAwareness.ScaleToPhysical(new Point(kvp.Value.Left, kvp.Value.Top));
                    // RoamingPosition is always taken from the panel, even when the
                    // representative's parameters are used.
                    panelLayoutParameters.RoamingPosition = kvp.Key.CustomLayoutParameters.RoamingPosition;
                    // Update RoamingWindowChrome only.

                    if (kvp.Value.Content is RoamingWindowChrome)
                    {
                        // Size is recorded only when the window content is a RoamingWindowChrome.
                        // Other windows keep whatever Size the parameters already held.
                        panelLayoutParameters.Size = new Size(kvp.Value.Width, kvp.Value.Height);
                    }

                    if (panelRepresentative == null)
                    {
                        // With no representative yet, the updated parameters are stored on the
                        // panel and a new representative is added. It has a null second argument
                        // and copies the panel's defaults, availability and ExtendedData.
                        kvp.Key.CustomLayoutParameters = panelLayoutParameters;
                        LayoutData?.Add(new LayoutObjectRepresentative(
                            kvp.Key.LayoutObjectID,
                            null,
                            kvp.Key.DefaultLayoutParameters,
                            kvp.Key.CustomLayoutParameters,
                            kvp.Key.IsAvailable, kvp.Key.ExtendedData));
                    }
                    else
                    {
                        panelRepresentative.CustomLayoutParameters = panelLayoutParameters;
                        panelRepresentative.ExtendedData = kvp.Key.ExtendedData;
                    }
                }
            }
        }

		/// <summary>
		/// Repeats the steps of UpdateWorkspaceIndependentRoamingWindows for every roaming window,
		/// without the workspace filter. It runs only when the layout is dirty.
		/// </summary>
		private void UpdateRoamingWindowsLayoutData()
		{
			if (!_isInitialized || LayoutData == null) return;

			foreach (var kvp in _roamingWindows)
			{
				var panelRepresentative = LayoutData.LayoutObjects?.Cast<ILayoutObject>().FirstOrDefault(n => string.CompareOrdinal(n.LayoutObjectID, kvp.Key.LayoutObjectID) == 0);

				var panelLayoutParameters = panelRepresentative?.CustomLayoutParameters ?? kvp.Key.CustomLayoutParameters;
				panelLayoutParameters.LayoutDockModern = LayoutDockEnum.Roaming;
				panelLayoutParameters.RoamingPosition = kvp.Key.CustomLayoutParameters.RoamingPosition;
				panelLayoutParameters.ScreenCoordinatesModern = GuiUtils.DPIAwareness.ScaleToPhysical(new Point(kvp.Value.Left, kvp.Value.Top));
				// Update RoamingWindowChrome only.
				if (kvp.Value.Content is RoamingWindowChrome)
				{
					panelLayoutParameters.Size = new Size(kvp.Value.Width, kvp.Value.Height);
				}

				if (panelRepresentative == null)
				{
					kvp.Key.CustomLayoutParameters = panelLayoutParameters;
					LayoutData?.Add(new LayoutObjectRepresentative(
						kvp.Key.LayoutObjectID,
						null,
						kvp.Key.DefaultLayoutParameters,
						kvp.Key.CustomLayoutParameters,
						kvp.Key.IsAvailable, kvp.Key.ExtendedData));
				}
				else
				{
					panelRepresentative.CustomLayoutParameters = panelLayoutParameters;
					panelRepresentative.ExtendedData = kvp.Key.ExtendedData;
				}
			}
		}

		private void UpdateRibbonLayoutData()
		{
			// The model and set description are read before the guard. The null-conditionals let
			// either one be null, and the guard then returns.
			var toolBarTrayModel = _toolBarTray?.DataContext as ToolBarSetModel;
			var toolBarSetDescription = ResourcesManager.ResourcesData.GetToolBarSet(toolBarTrayModel?.SetID);

			if (!_isInitialized || LayoutData == null || toolBarTrayModel == null || toolBarSetDescription == null || _toolBarTray.Items.Count <= 0)
			{
				return;
			}

			int index = 0;
			// Only visible segments whose LayoutObjectID belongs to the tray's set description are
			// processed, in tray order. TrayIndex counts just these. With A visible, B collapsed
			// and C visible, A gets 0 and C gets 1.
			foreach (var item in _toolBarTray.Items.Cast<ToolBarSegmentModel>().Where(n => n.Visibility == Visibility.Visible && toolBarSetDescription.Items.Contains(n.LayoutObjectID)))
			{
				var segmentUniqueId = toolBarTrayModel.GetSegmentUniqueID(item);
				// Representatives are matched by the tray's unique segment id rather than the
				// segment's LayoutObjectID, which is used only in the filter above.
				var ribbonRepresentative = LayoutData.LayoutObjects?.FirstOrDefault(n => n.LayoutObjectID == segmentUniqueId);

				var ribbonLayoutParameters = ribbonRepresentative?.CustomLayoutParameters ?? item.CustomLayoutParameters;
				ribbonLayoutParameters.LayoutDockModern = LayoutDockEnum.ToolBarTray;
				ribbonLayoutParameters.TrayIndex = index++;
				if (ribbonRepresentative == null)
				{
					string appIdForSegment = item.AppId;
					// A segment whose AppId is "Braverio" inside a tray owned by another app is
					// stored under the tray's AppId. All other segments keep their own.
					if (toolBarTrayModel.AppId != "Braverio" && item.AppId == "Braverio")
					{
						appIdForSegment = toolBarTrayModel.AppId;
					}

					// New segment representatives are always stored as available (true) and carry
					// the segment's default parameters and ExtendedData.
					LayoutData.Add(new LayoutObjectRepresentative(
						segmentUniqueId,
						appIdForSegment,
						item.DefaultLayoutParameters,
						ribbonLayoutParameters,
						true,
						item.ExtendedData));
				}
				else
				{
					ribbonRepresentative.CustomLayoutParameters = ribbonLayoutParameters;
					ribbonRepresentative.ExtendedData = item.ExtendedData;
				}
			}
		}
	}
}
