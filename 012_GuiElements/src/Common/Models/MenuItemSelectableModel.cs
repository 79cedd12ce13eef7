/*
 * Menu item variant that adds an IsSelected flag with change notification on real changes, and
 * switches off the inherited RecognizesAccessKey when constructed.
 */
using System.Windows;

namespace GuiElements.Common.Models
{
    public class MenuItemSelectableModel : MenuItem
    {
        private bool _isSelected;
        public MenuItemSelectableModel() 
        {
            RecognizesAccessKey = false;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged(nameof(IsSelected));
                }
            }
        }
    }
}
