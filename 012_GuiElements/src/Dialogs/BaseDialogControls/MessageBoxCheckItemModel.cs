using GuiElements.Common.Models;

namespace GuiElements.Dialogs.BaseDialogControls
{
    /// <summary>
    /// One checkable line of a message box list: the shown text and its check state; Uid names the
    /// item for UI tests.
    /// </summary>
    public class MessageBoxCheckItemModel : BaseModel
    {
        private bool _isChecked;

        public string Text { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string Uid { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
