/*
 * Bindable model for a page's number, enabled state and visibility. Each setter stores the value
 * and raises NotifyPropertyChanged with the property name only when the value differs, so
 * assigning the same value again raises nothing. A new instance starts visible, disabled and at
 * page 0.
 */
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using System.Windows;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Атрибут номера бланка 
	/// </summary>
	public class PageNumberAttributeModel : BaseModel
	{
		uint _pageNumber;

		bool _isEnabled;

		Visibility _visibility;

		public PageNumberAttributeModel()
		{
			_visibility = Visibility.Visible;
		}


		public uint PageNumber
		{
			get
			{
				return _pageNumber;
			}
			set
			{
				if (_pageNumber != value)
				{
					_pageNumber = value;

					NotifyPropertyChanged("PageNumber");
				}
			}
		}

		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				if (_isEnabled != value)
				{
					_isEnabled = value;

					NotifyPropertyChanged("IsEnabled");
				}
			}
		}

		public Visibility Visibility
		{
			get
			{
				return _visibility;
			}
			set
			{
				if (_visibility != value)
				{
					_visibility = value;

					NotifyPropertyChanged("Visibility");
				}
			}
		}
	}
}
