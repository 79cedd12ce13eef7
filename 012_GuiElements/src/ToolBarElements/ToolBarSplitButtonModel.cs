/*
 * ToolBarButtonModel plus a MenuItem collection that is created once and never replaced; callers
 * fill it in place, and ObservableCollection reports each change.
 */
using GuiElements.Common.Models;
using System.Collections.ObjectModel;

namespace GuiElements.ToolBarElements
{
	public class ToolBarSplitButtonModel : ToolBarButtonModel
	{
		private readonly ObservableCollection<MenuItem> _items;

		public ToolBarSplitButtonModel()
			: base()
		{
			_items = new ObservableCollection<MenuItem>();
		}

		public ObservableCollection<MenuItem> MenuItems
		{
			get { return _items; }
		}
	}
}
