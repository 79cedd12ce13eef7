using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiUtils.Test;

namespace GuiElements.ToolBarTray.Model
{
	/// <summary>
	/// Base model of an element of a tool bar or ribbon segment: header, description, icon and the
	/// command search over them.
	/// </summary>
	public abstract class ToolBarItemModel : StateAwareModel, ITestHintable
	{
		private string _header;
		private string _description;
		private string _iconSymbol;
		private FontFamily _iconFont;
		private FontFamily _iconAccentFont;
		private FontFamily _iconColor1Font;
		private FontFamily _iconColor2Font;
		private FontFamily _iconColor3Font;
		private bool _forceMonochrome;
		private bool _isHeaderVisible = true;
		private bool _isActiveItem = true;
		private bool _isFloorItem;
		private string _selection;

		/// <summary>
		/// Id of the element in the UI resource description.
		/// </summary>
		public string ResourceId { get; set; }

		/// <summary>
		/// Kind of the element in the UI resource description.
		/// </summary>
		public GuiResources.ToolBarItemTypeEnum ItemType { get; set; }

		public virtual string Header
		{
			get { return _header; }
			set { if (_header != value) { _header = value; NotifyPropertyChanged(nameof(Header)); } }
		}

		public virtual string Description
		{
			get { return _description; }
			set { if (_description != value) { _description = value; NotifyPropertyChanged(nameof(Description)); } }
		}

		public virtual string IconSymbol
		{
			get { return _iconSymbol; }
			set { if (_iconSymbol != value) { _iconSymbol = value; NotifyPropertyChanged(nameof(IconSymbol)); } }
		}

		public virtual FontFamily IconFont
		{
			get { return _iconFont; }
			set { _iconFont = value; NotifyPropertyChanged(nameof(IconFont)); }
		}

		public virtual FontFamily IconAccentFont
		{
			get { return _iconAccentFont; }
			set { _iconAccentFont = value; NotifyPropertyChanged(nameof(IconAccentFont)); }
		}

		public virtual FontFamily IconColor1Font
		{
			get { return _iconColor1Font; }
			set { _iconColor1Font = value; NotifyPropertyChanged(nameof(IconColor1Font)); }
		}

		public virtual FontFamily IconColor2Font
		{
			get { return _iconColor2Font; }
			set { _iconColor2Font = value; NotifyPropertyChanged(nameof(IconColor2Font)); }
		}

		public virtual FontFamily IconColor3Font
		{
			get { return _iconColor3Font; }
			set { _iconColor3Font = value; NotifyPropertyChanged(nameof(IconColor3Font)); }
		}

		public virtual bool ForceMonochrome
		{
			get { return _forceMonochrome; }
			set { if (_forceMonochrome != value) { _forceMonochrome = value; NotifyPropertyChanged(nameof(ForceMonochrome)); } }
		}

		public bool IsHeaderVisible
		{
			get { return _isHeaderVisible; }
			set { if (_isHeaderVisible != value) { _isHeaderVisible = value; NotifyPropertyChanged(nameof(IsHeaderVisible)); } }
		}

		/// <summary>
		/// False while the element is kept in the segment but not shown (customization).
		/// </summary>
		public bool IsActiveItem
		{
			get { return _isActiveItem; }
			set { if (_isActiveItem != value) { _isActiveItem = value; NotifyPropertyChanged(nameof(IsActiveItem)); } }
		}

		/// <summary>
		/// True for an element of the segment's lower (basement) part.
		/// </summary>
		public bool IsFloorItem
		{
			get { return _isFloorItem; }
			set { if (_isFloorItem != value) { _isFloorItem = value; NotifyPropertyChanged(nameof(IsFloorItem)); } }
		}

		/// <summary>
		/// The part of the header matched by the current search, for highlighting.
		/// </summary>
		public string Selection
		{
			get { return _selection; }
			set { if (_selection != value) { _selection = value; NotifyPropertyChanged(nameof(Selection)); } }
		}

		/// <summary>
		/// Tokens by which the command search finds this element.
		/// </summary>
		public virtual IEnumerable<SearchCommandToken> SearchTokens()
		{
			yield return new SearchCommandToken
			{
				Text = Header,
				Command = Command,
				IconSymbol = IconSymbol,
				IconFont = IconFont,
				IntrinsicModel = this
			};
		}

		/// <summary>
		/// True when the header contains the query (case and diacritics ignored).
		/// </summary>
		public virtual bool HeaderSearchQuery(string searchQuery)
		{
			return Contains(Header, searchQuery);
		}

		/// <summary>
		/// True when the description contains the query (case and diacritics ignored).
		/// </summary>
		public virtual bool DescrSearchQuery(string searchQuery)
		{
			return Contains(Description, searchQuery);
		}

		public string GetHint()
		{
			return Header;
		}

		protected static bool Contains(string text, string searchQuery)
		{
			if (string.IsNullOrEmpty(searchQuery))
			{
				return true;
			}
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}
			return DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf(text, searchQuery, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;
		}
	}
}
