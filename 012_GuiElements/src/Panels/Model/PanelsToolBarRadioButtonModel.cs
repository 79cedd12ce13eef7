/*
 * Holds the state of a toolbar radio button: its group name and whether its header is shown. Each
 * setter raises a change notification only when the new value differs from the stored one.
 */
namespace GuiElements.Panels.Model
{
    public class PanelsToolBarRadioButtonModel : PanelsToolBarItemModel
    {
        private string _groupName;
        private bool _isHeaderVisible;

        /// <summary>
        /// Stores the group name directly, so no change notification is raised for this initial
        /// value.
        /// </summary>
        public PanelsToolBarRadioButtonModel(string groupName)
        {
            _groupName = groupName;
        }

        public string GroupName
        {
            get => _groupName;
            set
            {
                if (value != _groupName)
                {
                    _groupName = value;
                    NotifyPropertyChanged(nameof(GroupName));
                }
            }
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
