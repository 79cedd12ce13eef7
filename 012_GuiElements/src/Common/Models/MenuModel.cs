/*
 * Wraps the top-level collection of menu items and offers lookup, removal, insertion, state
 * changes and search-token extraction keyed by CommandParams. Searches into nested items are
 * delegated to each item's own FindItem, RemoveItem and FindParentItem. ItemIndex, the index-based
 * methods and SpotRedundantSeparators look only at the top level. AcquireSearchTokens walks the
 * tree depth-first, building a header path for each leaf from a stack of submenu headers. Column
 * and row counts are bindable layout values, and MultiColumn is derived from ColumnsCount.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GuiElements.Commands;
using System.Windows;
using System.Linq;

namespace GuiElements.Common.Models
{
    public class MenuModel : BaseModel
    {
        /// <summary>
        /// Top-level items only; submenu entries live in each item's own MenuItems collection.
        /// </summary>
        public ObservableCollection<MenuItem> MenuItems { get; private set; }

        public int ColumnsCount
        {
            get { return _columnsCount; }
            set
            {
                if (_columnsCount != value)
                {
                    _columnsCount = value;
                    NotifyPropertyChanged(nameof(ColumnsCount));
                    // Keeps MultiColumn in step: setting 2 makes it true, and setting 1 or 0 makes
                    // it false.
                    MultiColumn = value > 1;
                }
            }
        }

        public int RowsCount
        {
            get { return _rowsCount; }
            set
            {
                if (_rowsCount != value)
                {
                    // Only a non-positive value or a value larger than the current one is
                    // accepted. With RowsCount at 5, setting 3 is ignored, 8 is accepted, and 0
                    // resets it so that any later positive value is accepted.
                    if ( value <= 0 || value > _rowsCount )
                    {
                        _rowsCount = value;
                        NotifyPropertyChanged(nameof(RowsCount));
                    }
                }
            }
        }

        public bool MultiColumn
        {
            get { return _multiColumn; }
            set
            {
                if ( _multiColumn != value )
                {
                    // Can also be set directly; doing so does not change ColumnsCount.
                    _multiColumn = value;
                    NotifyPropertyChanged(nameof(MultiColumn));
                }
            }
        }

        public MenuModel()
        {
            MenuItems = new ObservableCollection<MenuItem>();
        }

        public MenuModel( ObservableCollection<MenuItem> menuItems )
        {
            // Keeps the caller's collection instance, so later changes through this model show up
            // in that collection and the reverse.
            MenuItems = menuItems;               
        }

        // Ид. меню
        public string MenuId { get; internal set; }

        /// <summary>
        /// Очистить коллекцию команд
        /// </summary>
        public void Clear()
        {
            // Removes only the top-level entries, which takes their nested items with them.
            MenuItems.Clear();
        }

        /// <summary>
        /// Получить пункт меню по команде
        /// </summary>
        public MenuItem GetItem(CommandParams command)
        {
            MenuItem result = null;
            // Each top-level item searches its own subtree; the first non-null result in
            // collection order wins, and null means no match anywhere.
            foreach (var item in MenuItems)
            {
                result = item.FindItem(command);
                if (result != null)
                    break;
            }
            return result;
        }

        public bool FindItem(CommandParams command)
        {
            MenuItem result = null;
            foreach (var item in MenuItems)
            {
                result = item.FindItem(command);
                if (result != null)
                    break;
            }
            // Same search as GetItem, reduced to whether a match was found.
            return result != null;
        }

        public uint ItemIndex(CommandParams command)
        {
            for (int i = 0; i < MenuItems.Count; i++)
            {
                var item = MenuItems[i];
                if (command == item.Command)
                    return Convert.ToUInt32(i);
            }
            // Only top-level commands are compared; uint.MaxValue is the not-found result, so
            // callers must test for it before using the index.
            return uint.MaxValue;
        }

        public bool RemoveItem(CommandParams command)
        {
            bool res = false;
            foreach (MenuItem item in MenuItems)
            {
                // A direct top-level match is removed here, otherwise the item's own RemoveItem
                // searches its subtree.
                if (command == item.Command)
                {
                    MenuItems.Remove(item);
                    res = true;
                }
                else
                {
                    res = item.RemoveItem(command);
                }
                // Stopping at the first success also ends the enumeration right after the
                // collection was modified, which would otherwise throw on the next step.
                if (res)
                    break;
            }
            return res;
        }

        public void RemoveItem(uint index)
        {
            // An out-of-range index is silently ignored.
            if (index < MenuItems.Count)
                MenuItems.RemoveAt( (int)index );
        }

        public void InsertRangeAfter(MenuItem after, MenuModel range)
        {
            Tuple<MenuItem, int> findResult = null;
            var idx = -1;
            foreach (var item in MenuItems)
            {
                ++idx;
                // idx tracks the top-level position, so a top-level anchor yields a null parent
                // and its index. A nested anchor yields the parent and index that FindParentItem
                // reports.
                if (item.Command == after.Command)
                {
                    findResult = new Tuple<MenuItem, int>(null, idx);
                    break;
                }
                if ((findResult = item.FindParentItem(after.Command)) != null)
                    break;
            }
            if (findResult != null)
            {
                var parentItem = findResult.Item1;
                idx = findResult.Item2;
                // Range items are inserted one after another right behind the anchor. An anchor at
                // index 2 and a range of X and Y puts X at 3 and Y at 4. If the anchor is not
                // found, nothing is inserted.
                foreach (var newItem in range.MenuItems)
                {
                    ++idx;
                    if (parentItem == null)
                    {
                        MenuItems.Insert(idx, newItem);
                    }
                    else
                    {
                        parentItem.MenuItems.Insert(idx, newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Сделать пункт меню checked. 
        /// </summary>
        public void SetCheckItem(CommandParams command, bool check)
        {
            // Unknown commands are ignored, as in the enable and visibility setters below.
            MenuItem menu = GetItem(command);
            if (menu != null)
                menu.IsChecked = check;
        }

        public void SetEnableItem(CommandParams command, bool enable)
        {
            MenuItem menu = GetItem(command);
            if (menu != null)
                menu.IsEnabled = enable;
        }

        public void SetVisibilityItem(CommandParams command, bool isVisible)
        {
            MenuItem menu = GetItem(command);
            if (menu != null)
                menu.Visibility = (isVisible ? Visibility.Visible : Visibility.Collapsed);
        }

        public void SetVisibilityItem( int position, bool isVisible )
        {
            var item = new MenuItem();
            // Only top-level positions below Count are affected; larger positions do nothing.
            if ( position < MenuItems.Count )
            {
                item = MenuItems[position];
                if ( item != null )
                    item.Visibility = ( isVisible ? Visibility.Visible : Visibility.Collapsed );
            }
        }

        /// <summary>
        /// Обходит все пункты меню и скрывает избыточные разделители
        /// </summary>
        public void SpotRedundantSeparators()
        {
            // A separator is shown only if a visible non-separator item came before it since the
            // previous separator. For example, Separator, A, Separator, Separator, B gives
            // collapsed, visible, collapsed, with A and B visible.
            var prevVisibilityState = Visibility.Collapsed;
            Separator prevSeparator = null;
            for (int i = 0; i < MenuItems.Count; i++)
            {
                if (MenuItems[i] is Separator)
                {
                    MenuItems[i].Visibility = prevVisibilityState;
                    prevVisibilityState = Visibility.Collapsed;
                    prevSeparator = MenuItems[i] as Separator;
                }
                else if (MenuItems[i].Visibility == Visibility.Visible)
                {
                    prevVisibilityState = Visibility.Visible;
                    prevSeparator = null;
                }
            }
            // A separator followed by no visible item is collapsed, so A, Separator, hidden B
            // leaves the separator collapsed.
            if (prevSeparator != null)
                prevSeparator.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Получить родительский пункт указанного пункта
        /// </summary>
        /// <param name="command">Команда пункта</param>
        /// <returns>Родительский или null, если не найден или это корневой пункт</returns>
        public MenuItem GetParentItem(CommandParams command)
        {
            MenuItem result = null;
            Tuple<MenuItem, int> findResult = null;
            foreach (var item in MenuItems)
            {
                // A top-level match yields a tuple with a null parent, so root items return null
                // just like unknown commands.
                if (item.Command == command)
                {
                    findResult = new Tuple<MenuItem, int>(null, 0);
                    break;
                }
                if ((findResult = item.FindParentItem(command)) != null)
                    break;
            }
            if (findResult != null)
                result = findResult.Item1;
            return result;
        }


        private void AcquireSearchTokens(ObservableCollection<MenuItem> items,
                                         Stack<string> parentItems,
                                         ref List<SearchToken> stList)
        {
            // Items with children count only as submenus and never become tokens themselves. Leaf
            // items need non-empty Text and must pass IsNeedExcludeToken.
            foreach (MenuItem item in items)
            {
                if (item.MenuItems.Count > 0)
                {
                    (parentItems ?? (parentItems = new Stack<string>())).Push(item.Header);
                    AcquireSearchTokens(item.MenuItems, parentItems, ref stList);
                    parentItems.Pop();
                }
                else if (!IsNeedExcludeToken(item) && !String.IsNullOrEmpty(item.Text))
                {
                    SearchMenuItemToken tok = new SearchMenuItemToken();
                    // With parents File and Export and header Save, ItemPath becomes "File →
                    // Export" and SearchString becomes "File → Export → Save". A root leaf gets an
                    // empty path and its bare header.
                    string pathSeparator = " " + Char.ConvertFromUtf32(8594 /* → */) + " ";
                    tok.SearchString = MakeItemPath(pathSeparator, parentItems);
                    tok.ItemPath = tok.SearchString;
                    if (!String.IsNullOrEmpty(tok.SearchString))
                        tok.SearchString += pathSeparator;
                    tok.SearchString += item.Header;
                    tok.ResourceId = item.ResourceId;
                    tok.Command = item.Command;
                    // Underscores are stripped from the stored text only; Header and the path keep
                    // them.
                    tok.Text = item.Text.Replace("_", "");
                    tok.IntrinsicModel = item;
                    tok.Shortcut = item.Shortcut;
                    tok.CheckStyle = item.CheckStyle;
                    tok.IconSymbol = item.IconSymbol;
                    tok.IconFont = item.IconFont;
                    stList.Add(tok);
                }
            }
        }

        public IEnumerable<SearchToken> AcquireSearchTokens()
        {
            var list = new List<SearchToken>();
            // Starts with no stack, so root-level leaves get an empty path; the list is returned
            // as an array.
            AcquireSearchTokens(MenuItems, null, ref list);
            return list.ToArray();
        }

        protected virtual bool IsNeedExcludeToken(MenuItem item)
        {
            var wmParams = item.Command as WmCommandParams;
            if (wmParams != null)
            {
                // All three ranges are inclusive on both ends and apply only when the command is a
                // WmCommandParams.
                if (wmParams.WParam >= 57616 && wmParams.WParam <= 57631 ||
                    wmParams.WParam >= 7280 && wmParams.WParam <= 7288 ||
                    wmParams.WParam >= 15700 && wmParams.WParam <= 15708) // ИСКЛЮЧАЕМ ПУНКТЫ ПО ВКЛЮЧЕНИЮ ОТЧЕТОВ (служебные)
                    return true;
            }
            // Resource IDs are compared by exact, case-sensitive string equality.
            if (item.ResourceId == "RECENT_MITEM" ||
                item.ResourceId == "TRAINING_MATERIALS_MITEM" ||
                item.ResourceId == "CUSTOMIZE_MITEM" ||
                item.ResourceId == "CONFIGURATION_MITEM_SPDS" ||
                item.ResourceId == "RECALC_TOLERANCE_USER" ||
                item.ResourceId == "CM_RECALC_TOLERANCE_USER_STUB"
                ) // ИСКЛЮЧАЕМ ПУСТЫЕ (напр. "Последние") И СЕРВИСНЫЕ ПУНКТЫ МЕНЮ
                return true;
            return false;
        }

        protected virtual string MakeItemPath(string separator, Stack<string> parentItems)
        {
            // A Stack enumerates newest first, so Reverse puts the outermost header first; an
            // empty stack joins to an empty string.
            return parentItems != null ? string.Join(separator, parentItems.Reverse()) : string.Empty;
        }

        private int _columnsCount = 0;
        private int _rowsCount = 0;
        private bool _multiColumn = false;
    }
}
