/*
 * Holds the toolbar sets of one tray, tracks which set is active, and answers lookups over sets,
 * toolbars and their items. Add, Remove and Clear keep the active set id in step with the
 * collection and raise the search-token event, so subscribers can re-read AcquireSearchTokens.
 * VisibleRowsCount is copied onto each set when it changes and onto each new set in Add.
 * FindPathToButton walks the sets with the active one first and returns a list of step names that
 * reach a command's button, with steps in front to open an overflowing toolbar or switch sets.
 * SuspendModel and ResumeModel also pause and resume the item collection's notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.ToolBarElements;
using GuiElements.ToolBarTray.Model;
using GuiResources;
using GuiElements.ApplicationCommands;
using GuiElements.Localization.Provider;
using GuiElements.UICustomization;

namespace GuiElements.ApplicationModels
{
	using Utils = GuiElements.Localization.Provider.Utils;
	public class ToolBarTrayModel : BaseModel, ISearchable
	{
		/// <summary>
		/// Row count shared by all sets. It starts at 1, and the setter takes any value without a
		/// range check.
		/// </summary>
		private int _visibleRowsCount;
		private readonly ObservableItemsCollection<ToolBarSetModel> _items;
		/// <summary>
		/// May name no set in Items, and ActiveSet then returns null. It is null after the active
		/// set is removed or the tray is cleared, and the next Add then makes that set active.
		/// </summary>
		private string _activeSetId;

		public event Action<ISearchable> SearchTokensCollectionChanged;

		public ToolBarTrayModel()
		{
			_items = new ObservableItemsCollection<ToolBarSetModel>();
			_visibleRowsCount = 1;

			Id = string.Empty;
			Title = string.Empty;
		}

		public string Id { get; set; }

		public string Title { get; set; }

		public RibbonTypeEnum Type { get; set; }

		public int VisibleRowsCount
		{
			get
			{
				return _visibleRowsCount;
			}
			set
			{
				// Only a real change is pushed down and announced. The new value is written to
				// every current set so they match the tray.
				if (_visibleRowsCount != value)
				{
					_visibleRowsCount = value;
					foreach (var set in Items)
					{
						set.VisibleRowsCount = _visibleRowsCount;
					}
					NotifyPropertyChanged("VisibleRowsCount");
				}
			}
		}

		public SetSelectorModel SetSelector { get; set; }

		/// <summary>
		/// True only for multiline trays with at least two sets.
		/// </summary>
		public bool NeedSetSelector { get { return Type == RibbonTypeEnum.Multiline && Items.Count > 1; } }

		public ObservableItemsCollection<ToolBarSetModel> Items { get { return _items; } }

		public string ActiveSetId
		{
			get
			{
				return _activeSetId;
			}
			set
			{
				// No property-changed notification is raised here, so views bound to ActiveSet are
				// not refreshed by this setter.
				if (value != _activeSetId)
				{
					_activeSetId = value;
				}
			}
		}

		/// <summary>
		/// Searched again on every read. With duplicate SetIDs the first match wins.
		/// </summary>
		public ToolBarSetModel ActiveSet { get { return Items.FirstOrDefault(n => n.SetID == _activeSetId); } }

		public bool SortingEnabled { get; set; }

		public IEnumerable<SearchToken> AcquireSearchTokens()
		{
			// Goes from sets to toolbars to items with a non-empty header and gathers their
			// tokens. It keeps the first token for each command, so a command shown in several
			// sets appears once, then sorts by text. ToArray takes a snapshot, so later changes to
			// the collection don't alter the result.
			return _items.SelectMany(n => n.Items).SelectMany(s => s.Items.Where(it => !string.IsNullOrEmpty(it.Header)).SelectMany(itemModel => itemModel.SearchTokens()))
				.GroupBy(item => item.Command)
				.Select(grp => grp.First())
				.OrderBy(item => item.Text)
				.ToArray();
		}

		public void Add(ToolBarSetModel item)
		{
			// The set gets the tray's row count before it joins the collection.
			item.VisibleRowsCount = _visibleRowsCount;
			// The first set added becomes active.
			if (ActiveSetId == null)
			{
				ActiveSetId = item.SetID;
			}
			_items.Add(item);
			NotifySearchTokensCollectionChanged();
		}

		public void Remove(ToolBarSetModel item)
		{
			// The active id is cleared whenever the SetID matches, even if this instance is not in
			// the collection, and no other set takes its place. The event fires only when an item
			// is actually removed.
			if (ActiveSetId == item.SetID)
			{
				_activeSetId = null;
			}
			if (_items.Contains(item))
			{
				_items.Remove(item);
				NotifySearchTokensCollectionChanged();
			}
		}

		public void Clear()
		{
			_items.Clear();
			_activeSetId = null;
			NotifySearchTokensCollectionChanged();
		}

		public ToolBarSetModel FindToolBarSet(string id)
		{
			return _items.FirstOrDefault(n => n.SetID == id);
		}

		/// <summary>
		/// Returns null when either the set or the toolbar is missing.
		/// </summary>
		public ToolBarSegmentModel FindToolBar(string setId, string toolBarId)
		{
			ToolBarSegmentModel foundToolBar = null;
			var set = FindToolBarSet(setId);
			if (set != null)
			{
				foundToolBar = set.FindToolBar(toolBarId);
			}
			return foundToolBar;
		}

		public ToolBarScaleModel FindScaleModel()
		{
			// Searches only the active set, toolbar by toolbar, and returns the first match.
			// FindPageModel and FindTextBoxModel follow the same pattern.
			if (ActiveSet != null)
			{
				foreach (var bar in ActiveSet.Items)
				{
					var scale = bar.Items.OfType<ToolBarScaleModel>().FirstOrDefault();
					if (scale != null)
						return scale;
				}
			}
			return null;
		}

		public ToolBarPageModel FindPageModel()
		{
			if (ActiveSet != null)
			{
				foreach (var bar in ActiveSet.Items)
				{
					var page = bar.Items.OfType<ToolBarPageModel>().FirstOrDefault();
					if (page != null)
						return page;
				}
			}

			return null;
		}

		public ToolBarTextBoxModel FindTextBoxModel()
		{
			if (ActiveSet != null)
			{
				foreach (var bar in ActiveSet.Items)
				{
					var combobox = bar.Items.OfType<ToolBarTextBoxModel>().FirstOrDefault();
					if (combobox != null)
						return combobox;
				}
			}

			return null;
		}

		public IEnumerable<ToolBarSplitCommandModel> FindSplitButtons(CommandParams command)
		{
			// A lazy iterator over all sets, not just the active one, that looks at each toolbar's
			// ActiveItems. A CommandGroup button is yielded once for every child whose command
			// equals the argument, so duplicate children yield it more than once.
			foreach (var set in Items)
			{
				foreach (var bar in set.Items)
				{
					foreach (var btn in bar.ActiveItems.OfType<ToolBarSplitCommandModel>())
					{
						if (btn.ItemType == ToolBarItemTypeEnum.CommandGroup)
						{
							foreach (var it in btn.Items)
							{
								if (command == it.Command)
									yield return btn;
							}
						}
					}
				}
			}
		}

		public void NotifySearchTokensCollectionChanged()
		{
			// Copying the delegate to a local first means a handler that unsubscribes between the
			// check and the call cannot cause a null call.
			var tokens = SearchTokensCollectionChanged;
			if (tokens != null)
			{
				tokens(this);
			}
		}

		public void RestoreLatestCommand(string resId)
		{
			foreach (var set in _items)
			{
				foreach (var bar in set.Items)
				{
					bar.RestoreLatestCommand(resId);
				}
			}
		}

		public void InflateContextMenu(List<MenuItem> menu)
		{
			// The tray's type and row count come from the resource data for this Id, not from this
			// model. If no entry is found, nothing is added.
			var curTray = ResourcesManager.ResourcesData.GetToolBarTray(Id);
			if (curTray != null)
			{
				if (curTray.Type == RibbonTypeEnum.Multiline)
				{
					// Offers each of 1, 2 and 3 rows except the current count. For example,
					// RowsCount 2 yields items for 1 and 3, and the count travels as the command's
					// first argument.
					if (curTray.RowsCount != 1)
						menu.Add(
							new MenuItem
							{
								Command = new WpfCommandParams(1u, 0, "")
								{
									SParam = UILayerCommands.CMUN_TRAY_ROWS
								},
								Header = Utils.LocText(Properties.Resources.Segment_ContextMenuOneRowRibbon, "Braverio"),
							});

					if (curTray.RowsCount != 2)
						menu.Add(
							new MenuItem
							{
								Command = new WpfCommandParams(2u, 0, "")
								{
									SParam = UILayerCommands.CMUN_TRAY_ROWS
								},
								Header = Utils.LocText(Properties.Resources.Segment_ContextMenuTwoRowRibbon, "Braverio"),
							});

					if (curTray.RowsCount != 3)
						menu.Add(
							new MenuItem
							{
								Command = new WpfCommandParams(3u, 0, "")
								{
									SParam = UILayerCommands.CMUN_TRAY_ROWS
								},
								Header = Utils.LocText(Properties.Resources.Segment_ContextMenuThreeRowRibbon, "Braverio"),
							});
				}
				// A separator is added only when the menu already has entries.
				if (menu.Count > 0)
				{
					menu.Add(new Separator());
				}

				CustomizingModeMenu.AddModeItems(menu);

				// Drops the separator again when AddModeItems appended nothing after it.
				if(menu.Count > 0 && menu[menu.Count - 1] is Separator)
				{
					menu.RemoveAt(menu.Count - 1);
				}
			}
		}

		public List<string> FindPathToButton(string sParam, uint wParam, SetSelectorModel setSelector)
		{
			// For example, sParam "X" and wParam 5 give "X5". It is compared with each item's
			// Command.ToString(), so matches depend on that format.
			var paramsStr = string.Format("{0}{1}", sParam, wParam);
			// Ordering by a bool puts the active set first, since false sorts before true. OrderBy
			// is stable, so the other sets keep their order.
			foreach (var set in _items.OrderBy(set => !ReferenceEquals(set, ActiveSet)))
			{
				foreach (var bar in set.Items)
				{
					// Index of the last button that fits. For example, 4 columns and 2 rows give
					// 7, so an item at btnNum 8 overflows and needs a click on the toolbar first.
					var totalBarButtonsCount = bar.ColumnsCount*VisibleRowsCount - 1;
					var btnNum = 0;

					foreach (var itemModel in bar.Items)
					{
						// Основная команда
						if (itemModel.Command.ToString() == paramsStr)
						{
							// Later steps are inserted at index 0, so the final order is set
							// switch, toolbar click, then button.
							var savePath = new List<string> { "LongDelayItem_ShrTray" + paramsStr };
							if (btnNum > totalBarButtonsCount)
								savePath.Insert(0, "Click_" + bar.LayoutObjectID);
							if (!ReferenceEquals(ActiveSet, set))
								AddSetToPath(set, setSelector, savePath);

							return savePath;
						}

						// Входит в разворачивающийся список
						if (itemModel is ToolBarSplitCommandModel)
						{
							foreach (var toolSplitButton in (itemModel as ToolBarSplitCommandModel).Items)
							{
								if (toolSplitButton.Command.ToString() == paramsStr)
								{
									// The split button is pressed first, then the child command is
									// chosen with a "|" prefix.
									var savePath = new List<string> { string.Format("|{0}", toolSplitButton.Command) };
									savePath.Insert(0, string.Format("MouseDown_LongDelayItem_ShrTray{0}", itemModel.Command));
									if (btnNum > totalBarButtonsCount)
										savePath.Insert(0, "Click_" + bar.LayoutObjectID);
									if (!ReferenceEquals(ActiveSet, set))
										AddSetToPath(set, setSelector, savePath);

									return savePath;
								}
							}
						}

						// Counts every item that did not match, split buttons included, so btnNum
						// follows layout order.
						btnNum++;
					}
				}
			}

			return null;
		}

		private bool SetIsVisible(ToolBarSetModel set, SetSelectorModel setSelector)
		{
			var paramSelButtons = setSelector.Items.Where(item => item is SetSelectorButtonModel);
			var comboBtn = setSelector.Items.Where(item => item is SetSelectorComboButtonModel).Cast<SetSelectorComboButtonModel>().FirstOrDefault();
			// A set counts as visible when a selector button's command text equals the set id
			// followed by "1", or when the combo button's active command text contains the set id.
			// A missing combo button counts as not visible; its active item is used without a null check.
			return paramSelButtons.Where(btn => btn.Command.ToString() == (set.SetID + "1")).FirstOrDefault() != null
				|| (comboBtn != null && comboBtn.ActiveItem.Command.ToString().Contains(set.SetID));
		}

		private void AddSetToPath(ToolBarSetModel set, SetSelectorModel setSelector, List<string> path)
		{
			// For a hidden set, the path expands the selector's split list, then clicks the set
			// entry. For a visible set, it clicks its tab directly.
			uint setAppId = CommandParams.AppIdToUInt(set.AppId);
			if (!SetIsVisible(set, setSelector))
			{
				path.Insert(0, string.Format("Click_{0}{1}", set.SetID, setAppId));
				path.Insert(0, "Click_LongDelayItem_ToolSplitExpandButton");
			}
			else
				path.Insert(0, string.Format("Click_TbSet{0}{1}", set.SetID, setAppId));
		}
		
		public override void SuspendModel()
		{
			base.SuspendModel();
			_items.SuspendNotifications();
		}

		public override void ResumeModel()
		{
			base.ResumeModel();
			_items.ResumeNotifications();
		}

		/// <summary>
		/// Announces both properties and the collection again without changing any values, so
		/// bindings refresh.
		/// </summary>
		public override void NotifyPropertiesChanged()
		{
			NotifyPropertyChanged("VisibleRowsCount");
			NotifyPropertyChanged("IsAnimated");
			_items.NotifyCollectionChanged();
		}
	}
}
