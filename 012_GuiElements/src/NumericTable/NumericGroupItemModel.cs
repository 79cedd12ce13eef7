/*
 * Holds a name, a number and a native-sized data value for one row of a numeric table, and raises
 * change notifications when the name or number is set.
 */
using GuiElements.Common.Models;

namespace GuiElements.NumericTable
{
    public class NumericGroupItemModel : BaseModel
    {
        private string _name;
        private string _number;

        /// <summary>
        /// Starts both strings as empty so the getters never return null on a default-built item.
        /// </summary>
        public NumericGroupItemModel()
        {
            _name = string.Empty;
            _number = string.Empty;
        }

        /// <summary>
        /// Assigns through the properties, so Name and Number each raise a change notification
        /// during construction, while ItemData is a plain auto-property that raises none.
        /// </summary>
        public NumericGroupItemModel(string name, string number, nint data) 
        {
            Name = name;
            Number = number;
            ItemData = data;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Номер ТЭ
        /// </summary>
        public string Number
        {
            get { return _number; }
            set
            {
                _number = value;
                NotifyPropertyChanged(nameof(Number));
            }
        }

        /// <summary>
        /// Указатель на элемент таблицы
        /// </summary>
        public nint ItemData { get; set; }

    }
}
