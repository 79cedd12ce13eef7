/*
 * Menu model for a set selector split button: it filters and optionally sorts the menu items it
 * exposes, checks each item whose SParam equals the current set id, and reports itself enabled
 * regardless of state.
 */
using System.Collections.Generic;
using System.Linq;
using GuiElements.Common.Models;

namespace GuiElements.ToolBarTray.Model
{
	public class SetSelectorComboButtonModel : ToolBarSplitCommandModel
	{
		#region Properties

		public override bool IsChecked
		{
			get { return base.IsChecked; }
			set
			{
				// Raises IsChecked only on an actual change, writing the field directly.
				if (this.isChecked != value)
				{
					this.isChecked = value;
					this.NotifyPropertyChanged("IsChecked");
				}
			}
		}

		protected override void DetermineIsEnabled()
		{
			IsEnabled = true;
		}

		public override List<MenuItem> Items
		{
			get
			{
				// Keeps any nonzero WParam, negatives included; the other branches list only
				// positive WParam items other than latestItem's command, and ThenByComparer takes
				// effect only together with OrderByComparer.
				if (IsActiveItemIncluded)
					return _items.Where(n => n.Command.WParam != 0).ToList();
				if (OrderByComparer != null && ThenByComparer == null)
					return _items.Where(n => n.Command.WParam > 0 && n.Command != latestItem.Command).OrderBy(x => x, OrderByComparer).ToList();
				if (OrderByComparer != null && ThenByComparer != null)
					return _items.Where(n => n.Command.WParam > 0 && n.Command != latestItem.Command).OrderBy(x => x, OrderByComparer).ThenBy(x => x, ThenByComparer).ToList();
				return _items.Where(n => n.Command.WParam > 0 && n.Command != latestItem.Command).ToList();
			}
		}

		/// <summary>
		/// Settable from outside but readable only here; each Items read builds a new list with the
		/// current comparers.
		/// </summary>
		public IComparer<object> OrderByComparer { private get; set; }

		public IComparer<object> ThenByComparer { private get; set; }

		#endregion

		#region methods

		public void UpdateCheckedState(string currentSetId)
		{
			foreach (var menuItem in _items)
				menuItem.IsChecked = menuItem.Command.SParam == currentSetId;
		}

		#endregion
	}
}
