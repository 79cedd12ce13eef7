/*
 * A property cell shown as a link-styled button. It carries a header text, a link theme that
 * defaults to blue, and a flag plus tip text for an empty-state invitation.
 */
using GuiElements.Common.Models;
using GuiElements.UIControls;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
	public class PropertyCellLinkButtonModel : PropertyCellBaseModel
	{
		public PropertyCellLinkButtonModel(string cellID, string header, bool showEmptyInvitation,
			PropertiesTreeNodeModel node) : base(node)
		{
			// Set through the property, unlike the other fields, so it notifies and looks up the
			// column header. The node therefore needs its tree model at construction unless cellID
			// equals the initial value.
			CellId = cellID;
			_header = header;
			_showEmptyInvitation = showEmptyInvitation;
			_linkTheme = LinkThemeEnum.Blue;
		}

		public string Header
		{
			get { return _header; }
			set
			{
				if (value != _header)
				{
					_header = value;
					NotifyPropertyChanged(nameof(Header));
				}
			}
		}

		public bool ShowEmptyInvitation
		{
			get { return _showEmptyInvitation; }
			set
			{
				if (value != _showEmptyInvitation)
				{
					_showEmptyInvitation = value;
					NotifyPropertyChanged(nameof(ShowEmptyInvitation));
				}
			}
		}

		public string EmptyTipText
		{
			get { return _emptyTipText; }
			set
			{
				if (value != _emptyTipText)
				{
					_emptyTipText = value;
					NotifyPropertyChanged(nameof(EmptyTipText));
				}
			}
		}

		public LinkThemeEnum LinkTheme
		{
			get { return _linkTheme; }
			set
			{
				if (value != _linkTheme)
				{
					_linkTheme = value;
					NotifyPropertyChanged(nameof(LinkTheme));
				}
			}
		}

		private string _header;
		private bool _showEmptyInvitation;
		private string _emptyTipText;
		private LinkThemeEnum _linkTheme;
	}
}
