/*
 * Holds two toolbar command models used by the combo segment: an exclusive selector with a
 * settable ForceMonochrome flag, and a split combo that is always enabled and builds its menu list
 * on demand.
 */
using GuiElements.Common.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GuiUtils;

namespace GuiElements.ToolBarTray.Model
{
    internal class ToolBarExclusiveSelectorModel : ToolBarCommandModel
    {
        bool _forceMonochrome;
        public override bool ForceMonochrome
        {
            get { return _forceMonochrome; }
            set
            {
                if (value != _forceMonochrome)
                {
                    _forceMonochrome = value;
                    NotifyPropertyChanged("ForceMonochrome");
                }
            }
        }
    }
}

namespace GuiElements.ToolBarTray.Model
{
    public class ToolBarSplitComboModel : ToolBarSplitCommandModel
    {
        protected override void DetermineIsEnabled()
        {
            IsEnabled = true;
        }

        public override bool IsChecked
        {
            get
            {
                return base.IsChecked;
            }
            set
            {
                // Writes the field directly and raises a notification only on a real change, so
                // setting the same value twice raises one notification.
                if (isChecked != value)
                {
                    isChecked = value;
                    NotifyPropertyChanged("IsChecked");
                }
            }
        }

        public System.Collections.Generic.IComparer<object> OrderByComparer { private get; set; }
        public System.Collections.Generic.IComparer<object> ThenByComparer { private get; set; }

        /// <summary>
        /// Each read builds a new list from the items with WParam above 0. Unless
        /// IsActiveItemIncluded is set, items whose command equals the latest command are dropped,
        /// and the rest are sorted by OrderByComparer and then by ThenByComparer when these are
        /// set. For example, WParam values 0, 1 and 2, with the latest command on the 2, yield only
        /// the 1 item. ThenByComparer alone is ignored.
        /// </summary>
        public override System.Collections.Generic.List<MenuItem> Items
        {
            get
            {
                if (IsActiveItemIncluded)
                    return _items.Where(n => n.Command.WParam > 0).ToList();
                if(OrderByComparer != null && ThenByComparer == null)
                    return _items.Where(n => n.Command.WParam > 0 && n.Command != latestItem.Command).OrderBy(x => x, OrderByComparer).ToList(); 
                else if(OrderByComparer != null && ThenByComparer != null)
                    return _items.Where(n => n.Command.WParam > 0 && n.Command != latestItem.Command).OrderBy(x => x, OrderByComparer).ThenBy(x => x, ThenByComparer).ToList();
                return _items.Where(n => n.Command.WParam > 0 && n.Command != latestItem.Command).ToList();
            }
        }
    }
}
