/*
 * Describes an optional extra button on a property cell, driven entirely by SetCommand. A command
 * ID looked up in ResourcesData either fills in the icon, header and checked state and shows the
 * button, or hides it.
 */
using System.Windows;
using GuiElements.Common.Models;
using static GuiResources.ResourcesManager;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
	public class PropertyAdditionalButtonModel : BaseModel
	{
		public string CommandId { get; private set; }
		public string IconSymbol
		{
			get { return _icon; }
			private set
			{
				if (value != _icon)
				{
					_icon = value;
					NotifyPropertyChanged(nameof(IconSymbol));
				}
			}
		}

		public string Header
		{
			get { return _header; }
			private set
			{
				if (value != _header)
				{
					_header = value;
					NotifyPropertyChanged(nameof(Header));
				}
			}
		}

		public bool IsChecked
		{
			get { return _isChecked; }
			private set
			{
				if (value != _isChecked)
				{
					_isChecked = value;
					NotifyPropertyChanged(nameof(IsChecked));
				}
			}
		}

		public Visibility Visibility
		{
			get { return _visibility; }
			private set
			{
				if (value != _visibility)
				{
					_visibility = value;
					NotifyPropertyChanged(nameof(Visibility));
				}
			}
		}

		/// <summary>
		/// An unknown ID clears CommandId and collapses the button but leaves the previous icon,
		/// header and checked values in place. Among found commands only
		/// "PRODUCTTREE_VAL_NOT_BY_SRC" is shown checked.
		/// </summary>
		public void SetCommand(string commandId)
		{
			var command = ResourcesData.GetCommand(commandId);
			if (command != null)
			{
				CommandId = commandId;
				IconSymbol = command.IconSymbol;
				if (commandId == "PRODUCTTREE_VAL_NOT_BY_SRC")
				{
					IsChecked = true;
				}
				else
				{
					IsChecked = false;
				}
				Header = command.Header;
				Visibility = Visibility.Visible;
			}
			else
			{
				CommandId = null;
				Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// The button stays hidden until SetCommand finds a command.
		/// </summary>
		private Visibility _visibility = Visibility.Collapsed;
		private string _icon;
		private string _header;
		private bool _isChecked;
	}
}
