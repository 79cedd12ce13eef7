using System.Collections.ObjectModel;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Модель группы кнопок-ссылок: кнопки и значение (номер выбранной кнопки), заданное сервером.
    /// </summary>
    public class ParamLinkButtonsModel : ParameterControlModel
    {
        private readonly ObservableCollection<ParamLinkButtonItemModel> _items = new ObservableCollection<ParamLinkButtonItemModel>();
        private uint _value;

        public ObservableCollection<ParamLinkButtonItemModel> Items => _items;

        public uint Value
        {
            get => _value;
            private set
            {
                if (value == _value) return;
                _value = value;
                NotifyPropertyChanged(nameof(Value));
            }
        }

        public void SetValue(uint value)
        {
            Value = value;
        }
    }
}
