using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welletec.AU.ProductManager
{
    /// <summary>
    /// Установленный продукт или его модуль
    /// </summary>
    public class MasterProductInstallation : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public string ProductCode { get; set; }

        public string ProductName { get; set; }

        /// <summary>
        /// Имя модуля без имени семейства продуктов
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// Папка установки, заканчивается разделителем
        /// </summary>
        public string InstallLocation { get; set; }

        public bool IsInstalled { get; set; }

        public bool IsModule { get; set; }

        public bool IsMainProduct { get; set; }

        public bool IsModulesAvailable
        {
            get { return m_isModulesAvailable; }
            set
            {
                m_isModulesAvailable = value;
                OnPropertyChanged("IsModulesAvailable");
            }
        }
        bool m_isModulesAvailable;

        /// <summary>
        /// Выполняемое действие ("Изменение", "Удаление", ...); пустое, пока действие не идёт
        /// </summary>
        public string Action
        {
            get { return m_action; }
            set
            {
                m_action = value;
                OnPropertyChanged("Action");
                OnPropertyChanged("IsActionLine");
            }
        }
        string m_action = "";

        /// <summary>
        /// Продукт или модуль, над которым выполняется действие
        /// </summary>
        public string ActionProduct
        {
            get { return m_actionProduct; }
            set
            {
                m_actionProduct = value;
                OnPropertyChanged("ActionProduct");
            }
        }
        string m_actionProduct = "";

        /// <summary>
        /// Строка действия показывается, пока действие выполняется
        /// </summary>
        public bool IsActionLine => !string.IsNullOrEmpty(Action);

        public ObservableCollection<MasterProductInstallation> Modules { get; set; } = new ObservableCollection<MasterProductInstallation>();
    }
}
