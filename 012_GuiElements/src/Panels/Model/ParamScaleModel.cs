using GuiUtils;
using GuiElements.Common;
using GuiElements.Utils;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Модель элемента управления типа ParamScale на панели параметров
    /// </summary>
    public class ParamScaleModel : ParamEditFieldModel
    {
        /// <summary>
        /// Last value set or read from the parameter; compared with Value1/Value2 to find user
        /// edits.
        /// </summary>
        private double _paramValue1;
        private double _paramValue2;

        private double _value1;
        /// <summary>
        /// Значение по оси X
        /// </summary>
        public double Value1
        {
            get { return _value1; }
            set
            {
                if (FormatValue.IsDifferent(_value1, value))
                {
                    _value1 = value;
                    NotifyPropertyChanged("Value1");
                }
            }
        }

        private double _value2;
        /// <summary>
        /// Значение по оси Y
        /// </summary>
        public double Value2
        {
            get { return _value2; }
            set
            {
                if (FormatValue.IsDifferent(_value2, value))
                {
                    _value2 = value;
                    NotifyPropertyChanged("Value2");
                }
            }
        }

        /// <summary>
        /// Валидатор страницы параметра
        /// </summary>
        public override Validator Validator
        {
            // Reads return null; the validators in use are Validator1 and Validator2.
            get => null;

            set
            {
                // The cast throws unless the validator is a NumericRangeValidator; the mask is set
                // on the instance passed in before it is cloned.
                NumericRangeValidator newValidator = (NumericRangeValidator)value;
                newValidator.InputMask = @"\d*(\.|,)?\d*";
                // Separate clones give each part its own validity state.
                Validator1 = (NumericRangeValidator)newValidator.Clone();
                Validator2 = (NumericRangeValidator)newValidator.Clone();
            }
        }

        private Validator _validator1;
        /// <summary>
        /// Валидатор значения по оси X
        /// </summary>
        public Validator Validator1
        {
            get => _validator1;

            set
            {
                if(value != _validator1)
                {
                    _validator1 = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private Validator _validator2;
        /// <summary>
        /// Валидатор значения по оси Y
        /// </summary>
        public Validator Validator2
        {
            get => _validator2;

            set
            {
                if (value != _validator2)
                {
                    _validator2 = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public override bool IsValidValue
        {
            // A value counts as valid when a validator is missing or the field is hidden, disabled
            // or read-only; otherwise both parts must be numbers and pass their validators.
            get => _validator1 == null || _validator2 == null ||
                   Visibility == System.Windows.Visibility.Collapsed || !IsEnabled || IsReadOnly || 
                   !double.IsNaN(Value1) && !double.IsNaN(Value2) && _validator1.IsValid && _validator2.IsValid;
        }

        /// <summary>
        /// Указет на то что значение виджета изменено по сравнению с текущим значением параметра
        /// </summary>
        public bool IsValueChanged
        {
            get { return FormatValue.IsDifferent(_paramValue1, _value1) || FormatValue.IsDifferent(_paramValue2, _value2); }
        }

        /// <summary>
        /// Указет на то, что можна отправлять новое значение в DLL: 
        /// новое значение виджета отличается от текущего значения параметра И виждет содержит валидное значение
        /// </summary>
        public bool IsAllowedSendNewValue
        {
            get { return IsValueChanged && IsValidValue; }
        }

        /// <summary>
        /// Востановить проверинное значение
        /// </summary>
        public void SetCurrentParamValue()
        {
            Value1 = _paramValue1;
            Value2 = _paramValue2;
        }

        public ParamScaleModel() : base()
        {
            Validator1 = new NumericRangeValidator();
            Validator2 = new NumericRangeValidator();
            ValueType = ControlValueType.String;
            // NaN marks "no value yet", so IsValidValue is false until a scale is set.
            Value1 = _paramValue1 = double.NaN;
            Value2 = _paramValue2 = double.NaN;
        }

        /// <summary>
        /// Установить масштаб и выбрать значение в SelectComboBox
        /// </summary>
        public void SetScale(double value1, double value2)
        {
            // Sets the shown and stored values together, so IsValueChanged goes back to false.
            Value1 = _paramValue1 = value1;
            Value2 = _paramValue2 = value2;
            // The list entry is found by the text "value1:value2", the same format AddValue uses.
            ValuesListSelectedIndex = ViewModelListsCache.GetIndexByValue(Id, $"{FormatValue.FormatDouble(Value1, false)}:{FormatValue.FormatDouble(Value2, false)}");
        }

        /// <summary>
        /// Взять текущее значение масштаба
        /// </summary>
        public void GetScale(out double value1, out double value2)
        {
            // Reading the scale makes the shown values the stored ones, so later edits are
            // measured from here.
            value1 = _paramValue1 = Value1;
            value2 = _paramValue2 = Value2;
        }

        /// <summary>
        /// Добавить заргужаемое значение масштаба в SelectComboBox
        /// </summary>
        public void AddValue(double val1, double val2)
        {
            AddToValuesList($"{FormatValue.FormatDouble(val1, false)}:{FormatValue.FormatDouble(val2, false)}");
        }

        public override void AddToValuesList(object value, bool sort = true, bool addExisting = false)
        {
            string onlyDigits = (string)value;
            // The entry text is passed through CorrectValue before it is added, so entries added
            // here go into the list in corrected form.
            FormatValue.CorrectValue(ref onlyDigits);
            base.AddToValuesList(onlyDigits, sort, addExisting);
        }
    }
}
