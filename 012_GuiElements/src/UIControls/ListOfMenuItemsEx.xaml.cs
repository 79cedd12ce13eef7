/*
 * A menu list with keyboard navigation over MenuItemSelectableModel items. The selected item's
 * container, or else the list itself, receives focus. Down moves focus to the first container when
 * nothing is selected, and Home and End bring the first or last selectable item into view. After
 * every item change, each item is flagged as IsNonMainMenuItem, and the mouse wheel is swallowed.
 * In test mode, after loading, items and their sub-items get ItemUid strings built from a
 * per-instance counter.
 */
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Neuer ListOfMenuItemsEx. Wie ListOfMenuItems nur mit neuem MenuItemSelectable und BaItemsSource.
    /// </summary>
    internal partial class ListOfMenuItemsEx : MenuBase
    {
        public ListOfMenuItemsEx()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        /// <summary>
        /// Setzt den Tastaturfokus auf ein ausgewähltes Element. Ist keines ausgewählt, wird der Tastaturfokus auf den ersten Eintrag der Liste gesetzt.
        /// </summary>
        /// <param name="bringIntoView"></param>
        public void SetKeyboardFocus(bool bringIntoView = true)
        {
            // The parameter is reused: afterwards it means whether the selected item's container
            // was found and focused.
            if (bringIntoView)
            {
                var selecteditem = Items.OfType<MenuItemSelectableModel>().FirstOrDefault(n => n.IsSelected);
                bringIntoView = BringIntoView(selecteditem);
            }

            // Fallback: makes the list the focused element of its own focus scope and gives it
            // keyboard focus.
            if (!bringIntoView)
            {
                FocusManager.SetFocusedElement(this, this);
                Keyboard.Focus(this);
            }
        }


        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // Runs over all items, not only e.NewItems, so every change re-flags the whole list;
            // each item must be a MenuItem or the cast throws.
            foreach (object menuItem in Items)
            {
                ((MenuItem)menuItem).IsNonMainMenuItem = true;
            }
        }


        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            // Marked handled after the base handling so the wheel event does not bubble on to
            // parent elements.
            e.Handled = true;
        }


        /// <summary>
        /// Da das Model Items unterliegt muss der Zugriff auf Dependency Properties quasi über die Ui abgefragt werden.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == Key.Down)
            {
                // Only when nothing is selected does Down jump to the first container; with a
                // selection the default key handling runs.
                if (Items.OfType<MenuItemSelectableModel>().FirstOrDefault(n => n.IsSelected) == null)
                {
                    SetKeyboardFocusOnFirstItem();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Home)
            {
                // Home and End target the first and last selectable model. If there is none, or
                // its container is not generated, nothing is focused but the key is still handled.
                BringIntoView(Items.OfType<MenuItemSelectableModel>().FirstOrDefault());
                e.Handled = true;
            }
            else if (e.Key == Key.End)
            {
                BringIntoView(Items.OfType<MenuItemSelectableModel>().LastOrDefault());
                e.Handled = true;
            }
        }


        private bool BringIntoView(MenuItemSelectableModel selectItemModel)
        {
            if (selectItemModel != null)
            {
                // ContainerFromItem returns null while no container exists for the item, for
                // instance when it is not generated yet, and then false is returned.
                MenuItemSelectable? selectedUi = ItemContainerGenerator.ContainerFromItem(selectItemModel) as MenuItemSelectable;

                if (selectedUi != null)
                {
                    selectedUi.BringIntoView();
                    Keyboard.Focus(selectedUi);

                    return true;
                }
            }

            return false;
        }



        private void SetKeyboardFocusOnFirstItem()
        {
            if (Items.Count > 0)
            {
                // Index 0 counts any item, not only selectable ones; if the first container is not
                // a MenuItemSelectable, focus stays where it is.
                MenuItemSelectable? elem = ItemContainerGenerator.ContainerFromIndex(0) as MenuItemSelectable;
                if (elem != null)
                {
                    Keyboard.Focus(elem);
                }
            }
        }



        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (ProductInfo.IsTestMode && IsVisible)
            {
                // Deferred to the dispatcher so naming runs after the current load pass; it
                // happens only in test mode and for a visible list.
                _ = Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => NameMenuItems()));
            }
        }


        private void NameMenuItems()
        {
            // Naming needs a non-empty Uid; ItemsSource must also be enumerable as MenuItem, or
            // the cast passes null and nothing is named.
            if (ItemsSource != null && !string.IsNullOrEmpty(Uid))
            {
                NameMenuItems(ItemsSource as IEnumerable<MenuItem> , false);
            }
        }

        private void NameMenuItems(IEnumerable<MenuItem> items, bool addParentUid)
        {
            if (items != null)
            {
                foreach (MenuItem item in items)
                {
                    if (item is not Separator)
                    {
                        // Depth-first numbering: with Uid "M" and the counter at 0, a top item
                        // gets "|ListBoxItem0" and its first child "M|ListBoxItem1". Separators
                        // take no number, and their sub-items are not visited.
                        item.ItemUid = $"{(addParentUid ? Uid : string.Empty)}|ListBoxItem{_itemUid++}";

                        if (item.MenuItems.Count > 0)
                        {
                            NameMenuItems(item.MenuItems, true);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Never reset, so a second load keeps counting from where the first one stopped.
        /// </summary>
        private int _itemUid;
    }
}
