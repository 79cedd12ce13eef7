/*
 * Toolbar item that adds an IsHeaderVisible flag, false by default, to the inherited header, icon
 * and overflow state; the flag notifies only when its value actually changes.
 */
namespace GuiElements.Panels.Model
{
    public class PanelsToolBarToolButtonModel : PanelsToolBarItemModel
    {
        private bool _isHeaderVisible;
        public PanelsToolBarToolButtonModel()
        {
        }

        public bool IsHeaderVisible
        {
            get => _isHeaderVisible;
            set
            {
                if (_isHeaderVisible != value)
                {
                    _isHeaderVisible = value;
                    NotifyPropertyChanged(nameof(IsHeaderVisible));
                }
            }
        }
    }
}
