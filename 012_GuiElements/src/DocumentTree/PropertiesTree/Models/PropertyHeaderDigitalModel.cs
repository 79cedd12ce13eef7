/*
 * Header for numeric input whose constructor chooses between integer and decimal entry. The step
 * becomes 1 or 0.1, the input mask is picked to match, and a range validator is built from the
 * given minimum and maximum. Each property raises a change notification only when the new value
 * differs.
 */
using GuiElements.ApplicationModels;
using GuiElements.Utils;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    /// <summary>
    /// Модель заголовка для ввода цифровых значений
    /// </summary>
    public class PropertyHeaderDigitalModel : PropertyHeaderModel
    {
        #region Fields
        
        private double _value;

        private double _spin;
        private string _regExMask;

        // Поле валидатора свойства
        private NumericRangeValidator _validator; 
        #endregion

        #region Properties

        /// <summary>
        /// Значение свойства
        /// </summary>
        public double Value
        {
            get => _value;
            set
            {
                // Value starts as NaN, and NaN never equals itself, so assigning NaN over NaN
                // still raises a notification every time.
                if (_value != value)
                {
                    _value = value;
                    NotifyPropertyChanged(nameof(Value));
                }
            } 
        }
        
        /// <summary>
        /// Шаг изменения значения свойства
        /// </summary>
        public double Spin
        {
            get => _spin;
            set
            {
                if (_spin != value)
                {
                    _spin = value;
                    NotifyPropertyChanged(nameof(Spin));
                }
            }
        }
        
        /// <summary>
        /// Маска (регулярное выражение) для валидации ввода
        /// </summary>
        public string RegExMask
        {
            get => _regExMask;
            set
            {
                // Ordinal comparison, so null over null raises no notification.
                if (string.CompareOrdinal(_regExMask, value) != 0)
                {
                    _regExMask = value;
                    NotifyPropertyChanged(nameof(RegExMask));
                }
            }
        }

        /// <summary>
        /// Валидатор диапазона значения
        /// </summary>
        public NumericRangeValidator Validator
        {
            get => _validator;
            set
            {
                if (_validator != value)
                {
                    _validator = value;
                    NotifyPropertyChanged(nameof(Validator));
                }
            }
        }
        #endregion

        #region Constructors

        /// <inheritdoc />
        public PropertyHeaderDigitalModel(PropertiesTreeModel treeModel, bool isInteger, double minValue, double maxValue)
            : base(treeModel)
        {
            // Starts as NaN rather than 0 until a value is assigned.
            _value = double.NaN;

            // Example: isInteger true gives a step of 1 and the integer mask; false gives 0.1 and
            // the decimal mask.
            _spin = isInteger ? 1 : 0.1;
            // The integer mask describes an optional leading minus followed by digits. The decimal
            // mask adds one optional dot or comma and more digits, as in -12,5 or 3.75.
            _regExMask = isInteger ? @"^-?\d*" : @"^-?\d*(\.|,)?\d*";
            _validator = new NumericRangeValidator(minValue, maxValue);
        }
        #endregion
    }
}
