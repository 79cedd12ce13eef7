using System.Collections.ObjectModel;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.DocumentTree;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Attribute combo of a draft tree (views, layers): the items, the selection and whether the
    /// selection change is reported to the host.
    /// </summary>
    public class DraftAttrComboModel : BaseModel, ISuspendableEvent
    {
        private int _selectedIndex = -1;
        private bool _isVisible;
        private bool _eventsAllowed = true;

        public ObservableCollection<AttrComboItem> Items { get; } = new ObservableCollection<AttrComboItem>();

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    NotifyPropertyChanged(nameof(SelectedIndex));
                }
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    NotifyPropertyChanged(nameof(IsVisible));
                }
            }
        }

        public bool EventsAllowed
        {
            get { return _eventsAllowed; }
            set { _eventsAllowed = value; }
        }

        public void DisableEvent()
        {
            _eventsAllowed = false;
        }

        public void EnableEvent()
        {
            _eventsAllowed = true;
        }

        public bool IsEnableEvent()
        {
            return _eventsAllowed;
        }
    }
}
