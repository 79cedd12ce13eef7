/*
 * Orders MenuItem objects by Header using ordinal, case-sensitive comparison. Any other type makes
 * the cast throw.
 */
using System.Collections.Generic;
using GuiElements.Common.Models;

namespace GuiElements.Utils
{
    /// <summary>
    /// Компаратор по заголовку MenuItem.
    /// </summary>
    public class MenuItemHeaderComparer : IComparer<object>
    {
        /// <inheritdoc />
        public int Compare(object x, object y)
        {
            return string.CompareOrdinal(((MenuItem)x).Header, ((MenuItem)y).Header);
        }
    }
}
