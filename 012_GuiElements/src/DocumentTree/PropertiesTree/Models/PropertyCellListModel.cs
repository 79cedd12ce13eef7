/*
 * A property cell offering a list of strings with one selected index, where -1 means nothing is
 * selected.
 */
using System.Collections.Generic;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
	public class PropertyCellListModel : PropertyCellBaseModel
	{
		public PropertyCellListModel(PropertiesTreeNodeModel node) : base(node)
		{
			_selectedIndex = -1;
			_items = new List<string>();
		}

		/// <summary>
		/// Items is a plain List that raises no events, so callers that change it call this
		/// afterwards to notify bindings.
		/// </summary>
		public void CollectionChanged()
		{
			NotifyPropertyChanged(nameof(Items));
		}

		public List<string> Items
		{
			get { return _items; }
		}

		public int SelectedIndex
		{
			get 
			{
				return _selectedIndex;
			}
			set
			{
				// Values below -1 or at or beyond Count are ignored without error, so items must
				// be added before an index is selected.
				if (value != _selectedIndex && value >= -1 && value < _items.Count)
				{
					_selectedIndex = value;
					NotifyPropertyChanged(nameof(SelectedIndex));
				}
			}
		}

		private readonly List<string> _items;
		protected int _selectedIndex;
	}
}
