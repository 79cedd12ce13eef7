using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.ToolBarElements;
using GuiElements.UICustomization;

namespace GuiElements.ToolBarTray.Model
{
	/// <summary>
	/// Model of one ribbon segment (tool bar): its items laid out in ColumnsCount columns by
	/// VisibleRowsCount rows. The visible items are the active ones; the first columns x rows of
	/// them stand on the floor, the others go to the basement shown when it is expanded.
	/// </summary>
	public class ToolBarSegmentModel : BaseModel, ILayoutObject
	{
		/// <summary>
		/// Widest column of a segment.
		/// </summary>
		public const double MaxColumnWidth = 80;

		protected LayoutParameters defaultLayoutParameters;
		protected LayoutParameters customLayoutParameters;

		private readonly ObservableItemsCollection<ToolBarItemModel> _items = new ObservableItemsCollection<ToolBarItemModel>();
		private readonly List<ToolBarItemModel> _activeItems = new List<ToolBarItemModel>();
		private string _layoutObjectId;
		private string _header;
		private int _columnsCount = 1;
		private int _visibleRowsCount = 1;
		private int _basementItemsCount;
		private bool _isBasementExpanded;
		private bool _isCompressed;
		private Visibility _visibility = Visibility.Visible;
		private ToolBarExtendedData _extendedData = new ToolBarExtendedData(double.NaN);

		public event EventHandler AvailableChanged;

		public ToolBarSegmentModel()
		{
			defaultLayoutParameters = new LayoutParameters();
			customLayoutParameters = defaultLayoutParameters;
			IsAvailable = true;
		}

		/// <summary>
		/// A segment showing the same tool bar as source, with items of its own.
		/// </summary>
		public ToolBarSegmentModel(ToolBarSegmentModel source)
			: this()
		{
			ReplaceModel(source);
		}

		#region Properties

		public virtual string LayoutObjectID
		{
			get { return _layoutObjectId; }
			set { _layoutObjectId = value; }
		}

		public string AppId { get; set; }

		public bool IsSystem { get; set; }

		public string Header
		{
			get { return _header; }
			set { if (_header != value) { _header = value; NotifyPropertyChanged(nameof(Header)); } }
		}

		public int ColumnsCount
		{
			get { return _columnsCount; }
			set { if (_columnsCount != value) { _columnsCount = Math.Max(1, value); NotifyPropertyChanged(nameof(ColumnsCount)); CacheElements(0, false); } }
		}

		public int VisibleRowsCount
		{
			get { return _visibleRowsCount; }
			set { if (_visibleRowsCount != value) { _visibleRowsCount = Math.Max(1, value); NotifyPropertyChanged(nameof(VisibleRowsCount)); CacheElements(0, false); } }
		}

		public bool IsManualResizeAllowed { get; set; }

		public bool IsCompressed
		{
			get { return _isCompressed; }
			set { if (_isCompressed != value) { _isCompressed = value; NotifyPropertyChanged(nameof(IsCompressed)); } }
		}

		/// <summary>
		/// Narrowest column the view laid out, kept for the customizing views.
		/// </summary>
		public double MinColumnWidth { get; set; }

		public Visibility Visibility
		{
			get { return _visibility; }
			set { if (_visibility != value) { _visibility = value; NotifyPropertyChanged(nameof(Visibility)); } }
		}

		public ObservableItemsCollection<ToolBarItemModel> Items
		{
			get { return _items; }
		}

		/// <summary>
		/// The visible items, in order.
		/// </summary>
		public List<ToolBarItemModel> ActiveItems
		{
			get { return _activeItems; }
		}

		public int BasementItemsCount
		{
			get { return _basementItemsCount; }
			private set { if (_basementItemsCount != value) { _basementItemsCount = value; NotifyPropertyChanged(nameof(BasementItemsCount)); } }
		}

		public bool IsBasementExpanded
		{
			get { return _isBasementExpanded; }
			set { if (_isBasementExpanded != value) { _isBasementExpanded = value; NotifyPropertyChanged(nameof(IsBasementExpanded)); } }
		}

		/// <summary>
		/// A segment holding a control (combo, text box ...) keeps its own elements and is not
		/// resized or reused by another tool bar.
		/// </summary>
		public bool IsContainsControl
		{
			get { return _items.Any(n => n is ToolBarControlModel); }
		}

		/// <summary>
		/// Set by the view that shows the segment; called after its items change.
		/// </summary>
		public Action RearrangeLayoutCallback { get; set; }

		/// <summary>
		/// Data kept with the layout: the height of the segment docked in a hub.
		/// </summary>
		public ToolBarExtendedData ExtendedDataStruct
		{
			get { return _extendedData; }
			set { _extendedData = value ?? new ToolBarExtendedData(double.NaN); }
		}

		#endregion

		#region ILayoutObject

		public LayoutParameters CustomLayoutParameters
		{
			get { return customLayoutParameters; }
			set { customLayoutParameters = value; }
		}

		public LayoutParameters DefaultLayoutParameters
		{
			get { return defaultLayoutParameters; }
			set { defaultLayoutParameters = value; }
		}

		public bool IsAvailable { get; set; }

		public bool IsCustomAvailability { get; set; }

		public bool IsSynchronous => false;

		public object[] ExtendedData
		{
			get { return new object[] { _extendedData.DockedHeight }; }
			set
			{
				double height = double.NaN;
				if (value != null && value.Length > 0 && value[0] != null)
				{
					double.TryParse(Convert.ToString(value[0], System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out height);
				}
				_extendedData = new ToolBarExtendedData(height);
			}
		}

		public virtual FrameworkElement ProvideRoamingControl()
		{
			return new RoamingSegment();
		}

		public virtual void SerializeVisibility(string docType)
		{
		}

		public virtual void DeserializeVisibility(string docType)
		{
		}

		#endregion

		#region Methods

		public void Add(ToolBarItemModel item)
		{
			if (item != null)
			{
				_items.Add(item);
				CacheElements(0, false);
			}
		}

		public void Insert(int index, ToolBarItemModel item)
		{
			if (item != null)
			{
				_items.Insert(Math.Max(0, Math.Min(index, _items.Count)), item);
				CacheElements(0, false);
			}
		}

		/// <summary>
		/// Removes an item given as its model (a view's DataContext may be passed as it is).
		/// </summary>
		public void Remove(object item)
		{
			var model = item as ToolBarItemModel;
			if (model != null && _items.Remove(model))
			{
				CacheElements(0, false);
			}
		}

		/// <summary>
		/// Recomputes which items are active (visible) and which of them stand on the floor, the
		/// floor holding ColumnsCount x VisibleRowsCount items from floorStart on. With clear, all
		/// items are taken off, as for a hidden segment.
		/// </summary>
		public void CacheElements(int floorStart, bool clear)
		{
			_activeItems.Clear();
			int floorSize = _columnsCount * _visibleRowsCount;
			foreach (var item in _items)
			{
				bool isActive = !clear && item.Visibility == Visibility.Visible;
				item.IsActiveItem = isActive;
				if (isActive)
				{
					int index = _activeItems.Count;
					item.IsFloorItem = index >= floorStart && index < floorStart + floorSize;
					_activeItems.Add(item);
				}
				else
				{
					item.IsFloorItem = false;
				}
			}
			BasementItemsCount = _activeItems.Count(n => !n.IsFloorItem);
			if (BasementItemsCount == 0)
			{
				IsBasementExpanded = false;
			}
			NotifyPropertyChanged(nameof(ActiveItems));
		}

		/// <summary>
		/// Makes this segment show the tool bar of source: its identity, layout and a fresh copy
		/// of each of its items.
		/// </summary>
		public void ReplaceModel(ToolBarSegmentModel source)
		{
			if (source == null)
			{
				return;
			}
			LayoutObjectID = source.LayoutObjectID;
			AppId = source.AppId;
			IsSystem = source.IsSystem;
			Header = source.Header;
			IsManualResizeAllowed = source.IsManualResizeAllowed;
			IsCompressed = source.IsCompressed;
			customLayoutParameters = source.customLayoutParameters;
			defaultLayoutParameters = source.defaultLayoutParameters;
			_extendedData = source._extendedData;
			_columnsCount = source._columnsCount;
			NotifyPropertyChanged(nameof(ColumnsCount));
			_items.Clear();
			foreach (var item in source.Items)
			{
				// A control keeps its one model; a command gets a copy made from its resource.
				var copy = item is ToolBarControlModel ? item : GuiResources.ResourcesManager.CreateToolBarItem(item);
				if (copy != null)
				{
					_items.Add(copy);
				}
			}
			CacheElements(0, false);
			RearrangeLayoutCallback?.Invoke();
		}

		/// <summary>
		/// Puts back the last chosen command of the split buttons of the command group resId
		/// (of all groups when resId is null).
		/// </summary>
		public void RestoreLatestCommand(string resId)
		{
			foreach (var split in _items.OfType<ToolBarSplitCommandModel>())
			{
				if (resId == null || split.ResourceId == resId)
				{
					split.RestoreLatestCommand();
				}
			}
		}

		/// <summary>
		/// Context menu of a segment docked in a hub: the command under the mouse can be removed
		/// (onCommand), a user tool bar can be renamed or removed, then the customizing modes.
		/// </summary>
		public void InflateContextMenuLateral(List<MenuItem> menu, bool onCommand)
		{
			if (onCommand)
			{
				menu.Add(CreateMenuItem(ContextMenuCommandEnum.RemoveCommand, "Удалить команду"));
			}
			if (!IsSystem)
			{
				menu.Add(CreateMenuItem(ContextMenuCommandEnum.RenameToolBar, "Переименовать панель"));
				menu.Add(CreateMenuItem(ContextMenuCommandEnum.RemoveToolBar, "Удалить панель"));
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

		private static MenuItem CreateMenuItem(ContextMenuCommandEnum command, string header)
		{
			return new MenuItem { Command = new WpfCommandParams((uint)command, 0, string.Empty), Header = header };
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

		protected void NotifyAvailableChanged()
		{
			AvailableChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion
	}

	/// <summary>
	/// Layout data of a segment: the height it had when docked in a hub (NaN when none).
	/// </summary>
	public class ToolBarExtendedData
	{
		public ToolBarExtendedData(double dockedHeight)
		{
			DockedHeight = dockedHeight;
		}

		public double DockedHeight { get; }

		public bool IsDockedHeightHasValue => !double.IsNaN(DockedHeight);
	}
}
