/*
 * Search result entry built on a menu item: it is matched by its Text, can carry any attached
 * model object, and exposes overridable selection and action hooks that do nothing here.
 */
using GuiElements.Common.Models;

namespace GuiElements.Common
{
    public class SearchToken : MenuItem
    {
        protected string _selection;

        public SearchToken()
        {
            checkStyle = MenuItemStyleEnum.PlainStyle;
        }

        public object IntrinsicModel { get; set; }

        public virtual string SearchString {
            get => Text;
            // The setter discards the value, so assigning SearchString has no effect unless a
            // subclass overrides it.
            set { }
        }
        
        public virtual string Selection {
            get => _selection;
            set { }
        }

        public virtual void PerformAction()
        {
        }
    }
}
