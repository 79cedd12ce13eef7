/*
 * Search token for commands that switches the inherited check style to icon-decorated.
 */
using GuiElements.Common.Models;

namespace GuiElements.Common
{
    public class SearchCommandToken : SearchToken
    {
        public SearchCommandToken()
        {
            checkStyle = MenuItemStyleEnum.IconDecorated;
        }
    }
}
