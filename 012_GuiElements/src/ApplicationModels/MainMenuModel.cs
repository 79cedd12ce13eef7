/*
 * Exposes the main menu as a searchable model that raises a search-tokens-changed notification
 * whenever its top-level item collection changes. In test mode, each such change also walks the
 * item tree depth-first and assigns sequential UIDs to non-separator items whose command WParam is
 * zero.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using System;
using System.Linq;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace GuiElements.ApplicationModels
{
    public class MainMenuModel : MenuModel, ISearchable
    {
        public event Action<ISearchable> SearchTokensCollectionChanged;

        public MainMenuModel()
        {
            MenuItems.CollectionChanged += MenuItems_CollectionChanged;
        }

        private void MenuItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SearchTokensCollectionChanged != null)
            {
                SearchTokensCollectionChanged.Invoke(this);
            }

            // The counter restarts at zero on every change, so the whole tree is renumbered from
            // LongDelayItem_MainMenuItem0.
            var additionalIndex = 0;
            MakeUidsUnique(MenuItems.ToList(), ref additionalIndex);
        }

        private void MakeUidsUnique(List<MenuItem> menuItems, ref int additionalIndex)
        {
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                foreach (var menuItem in menuItems)
                {
                    // Skipping here comes before the recursion check, so no children under a
                    // separator are visited.
                    if (menuItem is Separator)
                        continue;

                    if (menuItem.Command.WParam == 0)
                    {
                        menuItem.ItemUid = $"LongDelayItem_MainMenuItem{additionalIndex++}";
                    }

                    // The counter is passed by ref, so numbering continues across levels: a
                    // zero-WParam item gets 0 and its first zero-WParam child gets 1.
                    if (menuItem.MenuItems.Count > 0)
                        MakeUidsUnique(menuItem.MenuItems.ToList(), ref additionalIndex);
                }
            }
        }
    }
}
