/*
 * Orders ToolBarCommandModel objects by Header using ordinal, case-sensitive comparison, so order
 * follows character codes rather than the current culture.
 */
using System.Collections.Generic;
using GuiElements.Common.Models;
using GuiElements.ToolBarTray.Model;

namespace GuiElements.Utils
{
    /// <summary>
    /// Компаратор по заголовку ToolBarCommandModel.
    /// </summary>
    public class ToolBarCommandHeaderComparer : IComparer<object>
    {
        /// <inheritdoc />
        public int Compare(object x, object y)
        {
            return string.CompareOrdinal(((ToolBarCommandModel)x).Header, ((ToolBarCommandModel)y).Header);
        }
    }
}
