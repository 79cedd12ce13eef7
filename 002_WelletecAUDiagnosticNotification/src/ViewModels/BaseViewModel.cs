using System.ComponentModel;

namespace Welletec.AU.DiagnosticNotificationPlugin.ViewModels
{
    /// <summary>
    /// Базовая модель представления с уведомлением об изменении свойств
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
