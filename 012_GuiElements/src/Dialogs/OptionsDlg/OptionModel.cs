/*
 * Base of every option model: a free Id, a Label that notifies only on change, and a
 * SuspendControlEvents flag that OptionComboModel raises while announcing SelectedIndex.
 */
using GuiElements.Common.Models;

namespace GuiElements.Dialogs.OptionsDlg
{
    public abstract class OptionModel : BaseModel
    {
        protected OptionModel()
        { }

        public string Id { get; set; }

        private string _label;
        public string Label
        {
            get { return _label; }
            set
            {
                if (_label != value)
                {
                    _label = value;
                    NotifyPropertyChanged("Label");
                }
            }
        }

        public bool SuspendControlEvents { get; set; }
    }
}
