/*
 * Bindable search list entry whose header and icon strings raise change notification only when a
 * different value is set; the header starts empty and the icon starts as a string built from a
 * fixed code point.
 */
using GuiElements.Common.Models;

namespace GuiElements.UIControls
{
    public class SearchListBoxItemModel : BaseModel
	{
		#region Fields

		private string _header;
		private string _icon;

		#endregion

		#region Constructor

		public SearchListBoxItemModel()
		{
			_header = "";
			_icon = char.ConvertFromUtf32(63257);
		}
		#endregion
		#region Properties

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

		public string Icon
		{
			get { return _icon; }
			set
			{
				if (_icon != value)
				{
					_icon = value;
					NotifyPropertyChanged("Icon");
				}
			}
		}

		#endregion
	}
}
