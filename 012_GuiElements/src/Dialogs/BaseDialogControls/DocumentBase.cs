using System.ComponentModel;

namespace GuiElements.Dialogs.BaseDialogControls
{
    /// <summary>
    /// Base of the document rows listed in dialogs: raises PropertyChanged for a named property.
    /// </summary>
    public abstract class DocumentBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
