/*
 * Holds the style library items in one list that starts empty and is exposed without a setter;
 * callers change its contents directly, and a plain List raises no change notifications.
 */
using GuiElements.Common.Models;
using System.Collections.Generic;

namespace GuiElements.UIControls
{
    public class StyleLibObserverModel:BaseModel
    {
        List<StyleLibObserverItemModel> _items;
        public StyleLibObserverModel()
        {
            _items = new List<StyleLibObserverItemModel>();
        }
        public List<StyleLibObserverItemModel> Items
        {
            get { return _items; }
        }
    }
}
