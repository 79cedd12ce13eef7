using System.Collections.Generic;
using System.Linq;
using GuiElements.ApplicationCommands;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.UICustomization;
using GuiResources;

namespace GuiElements.ToolBarTray.Model
{
	/// <summary>
	/// The segment of a ribbon that holds the buttons switching its tool-bar sets.
	/// </summary>
	public class SetSelectorModel : ToolBarSegmentModel
	{
		public string RibbonId { get; set; }

		public void Move(int oldIndex, int newIndex)
		{
			if (oldIndex >= 0 && oldIndex < Items.Count && newIndex >= 0)
			{
				Items.Move(oldIndex, System.Math.Min(newIndex, Items.Count - 1));
				CacheElements(0, false);
			}
		}

		/// <summary>
		/// Context menu of the selector: the ribbon's row counts and the customizing modes.
		/// </summary>
		public void InflateContextMenu(List<MenuItem> menu)
		{
			var ribbon = ResourcesManager.ResourcesData.GetToolBarTray(RibbonId);
			if (ribbon != null && ribbon.Type == RibbonTypeEnum.Multiline)
			{
				AddRowsItem(menu, ribbon.RowsCount, 1, Properties.Resources.Segment_ContextMenuOneRowRibbon);
				AddRowsItem(menu, ribbon.RowsCount, 2, Properties.Resources.Segment_ContextMenuTwoRowRibbon);
				AddRowsItem(menu, ribbon.RowsCount, 3, Properties.Resources.Segment_ContextMenuThreeRowRibbon);
			}
			if (menu.Count > 0)
			{
				menu.Add(new Separator());
			}
			CustomizingModeMenu.AddModeItems(menu);
			if (menu.Count > 0 && menu[menu.Count - 1] is Separator)
			{
				menu.RemoveAt(menu.Count - 1);
			}
		}

		private static void AddRowsItem(List<MenuItem> menu, int currentRows, uint rows, string header)
		{
			if (currentRows != rows)
			{
				menu.Add(new MenuItem
				{
					Command = new WpfCommandParams(rows, 0, UILayerCommands.CMUN_TRAY_ROWS),
					Header = Localization.Provider.Utils.LocText(header, "Braverio"),
				});
			}
		}
	}

	/// <summary>
	/// Button of the set selector; its command carries the id of the set it switches to.
	/// </summary>
	public class SetSelectorButtonModel : ToolBarCommandModel
	{
		public SetSelectorButtonModel()
		{
			IsActiveItem = true;
			IsFloorItem = true;
		}
	}

	/// <summary>
	/// Set-selector button in customizing mode: it names its ribbon and set, shows whether the
	/// set is hidden and the drag-and-drop highlight, and gives the set's context menu (remove,
	/// icon, show/hide, rename, rows, selector position).
	/// </summary>
	public class CustomizingSetSelectorButtonModel : SetSelectorButtonModel
	{
		private bool _isHiddenSet;
		private bool _isDragDropHighlight;
		private bool _isDropForbiddenHighlight;

		public CustomizingSetSelectorButtonModel(string ribbonId, string setId)
		{
			RibbonId = ribbonId;
			SetId = setId;
			_isHiddenSet = ResourcesManager.ResourcesData?.GetToolBarTray(ribbonId)?.IsHiddenSet(setId) ?? false;
		}

		public string RibbonId { get; }

		public string SetId { get; }

		public bool IsSystem { get; set; }

		public bool IsHiddenSet
		{
			get { return _isHiddenSet; }
			set { if (_isHiddenSet != value) { _isHiddenSet = value; NotifyPropertyChanged(nameof(IsHiddenSet)); } }
		}

		public bool IsDragDropHighlight
		{
			get { return _isDragDropHighlight; }
			set { if (_isDragDropHighlight != value) { _isDragDropHighlight = value; NotifyPropertyChanged(nameof(IsDragDropHighlight)); } }
		}

		public bool IsDropForbiddenHighlight
		{
			get { return _isDropForbiddenHighlight; }
			set { if (_isDropForbiddenHighlight != value) { _isDropForbiddenHighlight = value; NotifyPropertyChanged(nameof(IsDropForbiddenHighlight)); } }
		}

		/// <summary>
		/// The icons a set may take: those of the sets of the resources.
		/// </summary>
		public List<string> IconsList
		{
			get
			{
				var sets = ResourcesManager.ResourcesData?.ToolBarSet;
				return sets == null
					? new List<string>()
					: sets.Values.Select(n => n.IconSymbol).Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList();
			}
		}

		/// <summary>
		/// The icons of IconsList as the items that give the set that icon: the context menu's
		/// icon list and the icon popup of the set button.
		/// </summary>
		public List<MenuItem> IconsMenuItems
		{
			get
			{
				return IconsList.Select(icon => new MenuItem
				{
					Command = new WpfCommandParams(1, 0, UILayerCommands.CMUN_CUSTOMIZING_TOOLBAR_SET) { OParam = icon },
					IconSymbol = icon,
					CheckStyle = MenuItemStyleEnum.IconCheckBox,
				}).ToList();
			}
		}

		/// <summary>
		/// WParam of CMUN_CUSTOMIZING_TOOLBAR_SET: 0 remove, 1 change icon (OParam the icon),
		/// 2 show or hide, 3 rename.
		/// </summary>
		public void InflateContextMenu(List<MenuItem> menu, SetSelectorPositionEnum position)
		{
			if (!IsSystem)
			{
				menu.Add(SetItem(0, "Удалить набор"));
			}
			var icons = SetItem(1, Localization.Provider.Utils.LocText(Properties.Resources.MenuItem_Icons, "Braverio"));
			foreach (var item in IconsMenuItems)
			{
				icons.MenuItems.Add(item);
			}
			if (icons.MenuItems.Count > 0)
			{
				menu.Add(icons);
			}
			menu.Add(SetItem(2, IsHiddenSet ? "Показать набор" : "Скрыть набор"));
			menu.Add(SetItem(3, "Переименовать набор"));
			menu.Add(new Separator());
			foreach (SetSelectorPositionEnum value in System.Enum.GetValues(typeof(SetSelectorPositionEnum)))
			{
				menu.Add(new MenuItem
				{
					Command = new WpfCommandParams((uint)value, 0, UILayerCommands.CMUN_SET_SELECTOR_POSITION),
					Header = value == SetSelectorPositionEnum.Ribbon ? "Наборы на ленте" : value == SetSelectorPositionEnum.Left ? "Наборы слева" : "Наборы справа",
					CheckStyle = MenuItemStyleEnum.Checkable,
					IsChecked = value == position,
				});
			}
		}

		private static MenuItem SetItem(uint action, string header)
		{
			return new MenuItem
			{
				Command = new WpfCommandParams(action, 0, UILayerCommands.CMUN_CUSTOMIZING_TOOLBAR_SET),
				Header = header,
			};
		}
	}
}
