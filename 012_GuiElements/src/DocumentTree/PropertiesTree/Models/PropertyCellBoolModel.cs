/*
 * A yes/no cell built on the list cell: item 0 is the localized Yes and item 1 the localized No.
 * SelectedIndex and the nullable IsChecked mirror each other, with -1 and null meaning no answer.
 */
using GuiElements.Localization.Provider;
using GuiElements.Properties;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
	using Utils = GuiElements.Localization.Provider.Utils;
	public class PropertyCellBoolModel : PropertyCellListModel
	{
		public PropertyCellBoolModel(PropertiesTreeNodeModel node) : base(node)
		{
			_isList = false;
			_isChecked = null;
			SelectedIndex = -1;
			Items.Add(Utils.LocText(Resources.Property_Bool_Yes));
			Items.Add(Utils.LocText(Resources.Property_Bool_No));
			// Subscribed only after the items are added and the index reset, so construction
			// itself triggers no syncing.
			PropertyChanged += PropertyCellBoolModel_PropertyChanged;
		}

		private void PropertyCellBoolModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(SelectedIndex))
			{
				if (_selectedIndex < 0)
				{
					IsChecked = null;
				}
				else
				{
					IsChecked = (_selectedIndex == 0);
				}
			}
		}

		public bool IsList
		{
			get { return _isList; }
			set
			{
				if (_isList != value)
				{
					_isList = value;
					NotifyPropertyChanged(nameof(IsList));
				}
			}
		}

		public bool? IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				if (_isChecked != value)
				{
					_isChecked = value;
					// null maps to -1, false to 1 and true to 0. _isChecked is stored first, so
					// when the SelectedIndex notification calls this setter again the values match
					// and the round trip ends.
					SelectedIndex = (!_isChecked.HasValue) ? -1 : (!(bool)_isChecked) ? 1 : 0;
					NotifyPropertyChanged(nameof(IsChecked));
				}
			}
		}

		private bool _isList;
		private bool? _isChecked;
	}
}
