/*
 * Holds one toolbar set: an ordered, observable list of segments plus a header, icon glyph and
 * icon fonts, with the glyph and fonts taken from application resources at construction. Segments
 * added or inserted through this class take the set's VisibleRowsCount, and changing that count
 * pushes it to every current segment. QuickSetReplacement and QuickSegmentInsert load another
 * set's segments by reusing local control-free segments through ReplaceModel, creating copies only
 * when none is free and collapsing leftovers instead of deleting them. Segment unique ids join the
 * set id and the segment's LayoutObjectID with SET_ID_SEPARATOR.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Utils;

namespace GuiElements.ToolBarTray.Model
{
	public class ToolBarSetModel : BaseModel, ISwappable
	{
		#region Fields

		/// <summary>
		/// Joins set and segment ids; set "A" with segment "B" gives "A_B".
		/// </summary>
		public static readonly string SET_ID_SEPARATOR = "_";

		private ToolBarTrayModel _ribbonModel;
		private string _setID;
		private bool _forceMonochrome;
		private ObservableItemsCollection<ToolBarSegmentModel> _items;
		private string _header;
		private string _iconSymbol;
		private FontFamily _iconFont;
		private FontFamily _iconAccentFont;
		private FontFamily _iconColor1Font;
		private FontFamily _iconColor2Font;
		private FontFamily _iconColor3Font;
		private int _visibleRowsCount;

		#endregion
		#region Constructor

		public ToolBarSetModel()
		{
			_header = null;

			// These lookups run at construction, so Application.Current must exist; the casts
			// throw if a key maps to a value of another type.
			_iconSymbol = (string)Application.Current.Resources["DefaultIcon"];
			_iconFont = (FontFamily)Application.Current.Resources["GlyphDefaultFont"];
			_iconAccentFont = (FontFamily)Application.Current.Resources["GlyphAccentFont"];
			_iconColor1Font = (FontFamily)Application.Current.Resources["GlyphColor1Font"];
			_iconColor2Font = (FontFamily)Application.Current.Resources["GlyphColor2Font"];
			_iconColor3Font = (FontFamily)Application.Current.Resources["GlyphColor3Font"];
			_items = new ObservableItemsCollection<ToolBarSegmentModel>();
		}

		#endregion
		#region Properties

		public ToolBarTrayModel RibbonModel
		{
			get { return _ribbonModel; }
			set { _ribbonModel = value; }
		}
		public string SetID
		{
			get { return _setID; }
			set { _setID = value; }
		}
		public bool ForceMonochrome
		{
			get { return _forceMonochrome; }
			set
			{
				if (_forceMonochrome != value)
				{
					_forceMonochrome = value;
					NotifyPropertyChanged("ForceMonochrome");
				}
			}
		}
		public string AppId { get; set; }
		public bool IsSystem { get; set; }
		public string Header
		{
			get { return _header; }
			set
			{
				if (_header != value)
				{
					_header = value;
					NotifyPropertyChanged("Header");
				}
			}
		}
		public string IconSymbol
		{
			get { return _iconSymbol; }
			set
			{
				if (_iconSymbol != value)
				{
					_iconSymbol = value;
					NotifyPropertyChanged("IconSymbol");
				}
			}
		}
		public FontFamily IconFont
		{
			get
			{
				// A stored font whose path fails validation is not exposed; a new empty FontFamily
				// is returned while the field keeps its value, and the other icon font getters
				// work the same way.
				if (AppFontsFamilyUtil.IsValidFontFamilyPath(_iconFont))
					return _iconFont;
				else
					return new FontFamily();
			}
			set
			{
				// Null, empty-Source and equal values are ignored, so this setter can never clear
				// the font; the other icon font setters follow the same rule.
				if (value != null && !_iconFont.Equals(value) && !string.IsNullOrEmpty(value.Source))
				{
					_iconFont = value;
					NotifyPropertyChanged("IconFont");
				}
			}
		}
		public FontFamily IconAccentFont
		{
			get
			{
				if (AppFontsFamilyUtil.IsValidFontFamilyPath(_iconAccentFont))
					return _iconAccentFont;
				else
					return new FontFamily();
			}
			set
			{
				if (value != null && !_iconAccentFont.Equals(value) && !string.IsNullOrEmpty(value.Source))
				{
					_iconAccentFont = value;
					NotifyPropertyChanged("IconAccentFont");
				}
			}
		}
		public FontFamily IconColor1Font
		{
			get
			{
				if (AppFontsFamilyUtil.IsValidFontFamilyPath(_iconColor1Font))
					return _iconColor1Font;
				else
					return new FontFamily();
			}
			set
			{
				if (value != null && !_iconColor1Font.Equals(value) && !string.IsNullOrEmpty(value.Source))
				{
					_iconColor1Font = value;
					NotifyPropertyChanged("IconColor1Font");
				}
			}
		}
		public FontFamily IconColor2Font
		{
			get
			{
				if (AppFontsFamilyUtil.IsValidFontFamilyPath(_iconColor2Font))
					return _iconColor2Font;
				else
					return new FontFamily();
			}
			set
			{
				if (value != null && !_iconColor2Font.Equals(value) && !string.IsNullOrEmpty(value.Source))
				{
					_iconColor2Font = value;
					NotifyPropertyChanged("IconColor2Font");
				}
			}
		}
		public FontFamily IconColor3Font
		{
			get
			{
				if (AppFontsFamilyUtil.IsValidFontFamilyPath(_iconColor3Font))
					return _iconColor3Font;
				else
					return new FontFamily();
			}
			set
			{
				if (value != null && !_iconColor3Font.Equals(value) && !string.IsNullOrEmpty(value.Source))
				{
					_iconColor3Font = value;
					NotifyPropertyChanged("IconColor3Font");
				}
			}
		}
		public ObservableCollection<ToolBarSegmentModel> Items
		{
			get { return _items; }
		}
		public int VisibleRowsCount
		{
			get { return _visibleRowsCount; }
			set
			{
				if (_visibleRowsCount != value)
				{
					_visibleRowsCount = value;

					// Pushed to each current segment; segments added later receive it in Add and
					// Insert.
					foreach (var tool in _items)
						tool.VisibleRowsCount = _visibleRowsCount;

					NotifyPropertyChanged("VisibleRowsCount");
				}
			}
		}
		#endregion
		#region Methods

		public void Move(int oldIndex, int newIndex)
		{
			// A target at or past the end moves the item to the last slot; with 3 items, Move(0,
			// 7) becomes Move(0, 2).
			if (newIndex < _items.Count)
				_items.Move(oldIndex, newIndex);
			else
				_items.Move(oldIndex, _items.Count - 1);
		}
		public void Add(object obj)
		{
			// Anything that is not a segment is ignored without error.
			var tool = obj as ToolBarSegmentModel;
			if (tool != null)
			{
				tool.VisibleRowsCount = _visibleRowsCount;
				_items.Add(tool);
			}
		}
		public void Insert(int index, object obj)
		{
			var tool = obj as ToolBarSegmentModel;
			// Index may equal Count to append; out-of-range indexes and non-segments are ignored.
			if (tool != null && index >= 0 && index <= Items.Count)
			{
				tool.VisibleRowsCount = _visibleRowsCount;
				_items.Insert(index, tool);
			}
		}
		public void Remove(object obj)
		{
			var tool = obj as ToolBarSegmentModel;
			if (tool != null && _items.Contains(tool))
			{
				_items.Remove(tool);
			}
		}
		public void Remove(string id)
		{
			var tool = FindToolBar(id);
			if (tool != null)
				_items.Remove(tool);
		}
		/// <summary>
		/// Searches only split commands and returns the toolbar item holding the match, not the
		/// menu item; the first match in segment order wins.
		/// </summary>
		public ToolBarItemModel FindCommandItem(string productID, int commandID)
		{
			foreach (var token in _items)
			{
				foreach (var tool in token.Items)
				{
					var splitCommand = tool as ToolBarSplitCommandModel;
					if (splitCommand != null)
					{
						foreach (var item in splitCommand.Items)
							if (item.Command.SParam == productID && item.Command.WParam == commandID)
								return tool;
					}
				}
			}
			return null;
		}
		public override void SuspendModel()
		{
			base.SuspendModel();
			// Collection notifications stay off until ResumeModel is called.
			_items.SuspendNotifications();
		}
		public override void ResumeModel()
		{
			base.ResumeModel();
			_items.ResumeNotifications();
		}
		public override void NotifyPropertiesChanged()
		{
			base.NotifyPropertiesChanged();
			_items.NotifyCollectionChanged();
		}
		public ToolBarSegmentModel FindToolBar(string id)
		{
			// Returns null when no segment has that LayoutObjectID.
			return _items.FirstOrDefault(n => n.LayoutObjectID == id);
		}
		public string GetSegmentUniqueID(ToolBarSegmentModel segmentModel)
		{
			return this._setID + SET_ID_SEPARATOR + segmentModel.LayoutObjectID;
		}
		public static string GetSegmentUniqueID(string setId, string toolBarId)
		{
			return setId + SET_ID_SEPARATOR + toolBarId;
		}
		public string GetSegmentUniqueID(int segmentIndex)
		{
			// Throws when segmentIndex is outside Items.
			return GetSegmentUniqueID(this.Items[segmentIndex]);
		}

		/// <summary>
		/// Swaps in another set's segments while reusing this set's segments where it can. Index 0
		/// is kept when it holds the set selector.
		/// </summary>
		public void QuickSetReplacement(ToolBarSetModel externalToolBarSetModel)
		{
			// Taken before any removal; index 0 counts as the selector only if it is a
			// SetSelectorModel.
			var selectorModel = this.Items.Count > 0 ? this.Items[0] as SetSelectorModel : null;
			// Counts down so removals do not shift the indexes still to visit; stops before index
			// 0 only when it holds the selector.
			for (int i = this.Items.Count - 1; i >= (selectorModel != null ? 1 : 0); i--)
				if (this.Items[i].IsContainsControl)
					this.Items.Remove(this.Items[i]);

			// The remaining non-selector segments form the reuse pool, consumed front to back in
			// external order.
			var internalModels = Items.Where(n => !(n is SetSelectorModel)).ToList();
			foreach (var model in externalToolBarSetModel.Items)
			{
				ToolBarSegmentModel internalModel = null;
				// An external segment holding a control never takes a pool entry; it is copied and
				// inserted.
				if (!model.IsContainsControl)
					internalModel = internalModels.FirstOrDefault();

				if (internalModel != null)
				{
					internalModel.Visibility = Visibility.Visible;
					internalModel.ReplaceModel(model);
					internalModels.Remove(internalModel);
				}
				else
				{
					// Position in the external set, shifted past the selector; external index 2
					// becomes 3. Insert drops it if it exceeds the current count.
					int index = externalToolBarSetModel.Items.IndexOf(model);
					if (selectorModel != null)
						index++;
					ToolBarSegmentModel temp = new ToolBarSegmentModel(model);
					Insert(index, temp);
					// Every command in the new copy gets DeactivateCanExecute cleared.
					foreach (var itm in temp.Items)
						itm.Command.DeactivateCanExecute = false;
				}
			}

			//reset all other toolbars
			foreach (var model in internalModels)
			{
				// Hidden and cached rather than removed, so QuickSegmentInsert can reuse them as
				// collapsed segments.
				model.Visibility = Visibility.Collapsed;
				model.CacheElements(0, true);
			}
		}

		public void QuickSegmentInsert(int index, ToolBarSegmentModel externalSegment)
		{
			// External segments holding a control are not inserted at all.
			if (externalSegment.IsContainsControl)
				return;

			// Reuses the first collapsed, control-free non-selector segment, then moves it to
			// index, which Move clamps to the last slot.
			var internalModel = Items.Where(n => !(n is SetSelectorModel)).FirstOrDefault(n => !n.IsContainsControl && n.Visibility == Visibility.Collapsed);
			if (internalModel != null)
			{
				internalModel.Visibility = Visibility.Visible;
				internalModel.ReplaceModel(externalSegment);

				var curIndex = Items.IndexOf(internalModel);
				this.Move(curIndex, index);
			}
			else
			{
				// No free segment: a copy is inserted, and nothing happens if index is out of
				// range.
				var tempTool = new ToolBarSegmentModel(externalSegment);
				this.Insert(index, tempTool);
			}
		}

		#endregion
	}
}
