using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

using GuiElements.Common;
using GuiElements.Common.Models;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Library combo box model
	/// </summary>
	public class LibraryComboModel : BaseModel, ISuspendableEvent
	{
		private readonly ObservableCollection<LibraryComboItem> _items;
		private int _selectedIndex;
		private Boolean _isVisible;
		private Boolean _isEnabled;
		private bool _disableSendEvent;

		/// <summary>
		/// Constructor.
		/// </summary>
		public LibraryComboModel()
		{
			_isVisible = true;
			_isEnabled = true;
			_items = new ObservableCollection<LibraryComboItem>();
		}

		/// <summary>
		/// Items descriptions
		/// </summary>
		public ObservableCollection<LibraryComboItem> Items
		{
			get { return _items; }
		}

		/// <summary>
		/// Selected item index
		/// </summary>
		public int SelectedIndex
		{
			get { return _selectedIndex; }
			set
			{
				// Setting an unchanged value sends no notification.
				if (value != _selectedIndex)
				{
					_selectedIndex = value;
					NotifyPropertyChanged("SelectedIndex");
				}
			}
		}

		/// <summary>
		/// Combo visibility flag
		/// </summary>
		public Boolean IsVisible
		{
			get { return _isVisible; }
			set
			{
				if (value != _isVisible)
				{
					_isVisible = value;
					NotifyPropertyChanged("IsVisible");
				}
			}
		}

		/// <summary>
		/// Combo enability flag
		/// </summary>
		public Boolean IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				if (value != _isEnabled)
				{
					_isEnabled = value;
					NotifyPropertyChanged("IsEnabled");
				}
			}
		}

        #region GuiElements.Common.ISuspendableEvent implementation

        /// <summary>
        /// Property controlling events sending from control
        /// </summary>
        public bool EventsAllowed
		{
			// EventsAllowed returns the inverse of the stored field, and its setter writes the
			// inverse of the value into that field.
			get { return !_disableSendEvent; }
			set
			{
				if (_disableSendEvent != !value)
				{
					_disableSendEvent = !value;
					NotifyPropertyChanged("EventsAllowed");
				}
			}
		}

		/// <summary>
		/// DisableEvent and EnableEvent act through the EventsAllowed setter, which stores the
		/// inverted value.
		/// </summary>
		public void DisableEvent()
		{
			EventsAllowed = false;
		}

		public void EnableEvent()
		{
			EventsAllowed = true;
		}

		public bool IsEnableEvent()
		{
			return !_disableSendEvent;
		}

        #endregion GuiElements.Common.ISuspendableEvent implementation
    }

	/// <summary>
	/// Item description
	/// </summary>
	public class LibraryComboItem
	{
		/// <summary>
		/// .Constructor
		/// </summary>
		public LibraryComboItem()
		{
			// The default header is empty rather than null so ToString never returns null for this
			// constructor.
			Header = String.Empty;
		}

		/// <summary>
		/// .Constructor
		/// </summary>
		public LibraryComboItem(string header)
		{
			Header = header;
		}

		/// <summary>
		/// Item name
		/// </summary>
		public string Header { set; get; }

		/// <summary>
		/// .ToString().
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Header;
		}
	}
}
