using System;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Структура ячейки параметра для вещественного числа
    /// </summary>
    public sealed class ParamPropCellNumeric : ParamPropCellBase
    {
        #region Constructors

        public ParamPropCellNumeric(double? value, Validator validator)
            : base()
        {
            _value = value;
            _validator = validator;
            // The default step is 1.
            _spin = 1.0;
        }
        public ParamPropCellNumeric(double? value, Validator validator, double spin)
            : this(value, validator)
        {
            _spin = spin;
        }

        public ParamPropCellNumeric(double? value, Validator validator, double spin, string regExMask)
            : this(value, validator, spin)
        {
            // Replaces the base ".*" mask.
            RegExMask = regExMask;
        }
        #endregion
        /// <summary>
        /// Глубокая копия и возвращение объекта
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The validator is cloned so the copy's validation state is independent. The value and
            // spin are copied as they are.
            return new ParamPropCellNumeric(_value, _validator.Clone() as Validator, _spin, RegExMask);
        }

        #region Fields

        /// <summary>
        /// Валидатор для ввода данных в поле
        /// </summary>
        private Validator _validator;

        /// <summary>
        /// Значение
        /// </summary>
        private double? _value;

        /// <summary>
        /// Множитель для вращения значений: +/- 0.01, +/- 0.1, +/- 1
        /// </summary>
        private double _spin;
        #endregion

        #region Public Properties

        /// <summary>
        /// Тип контрола панели параметра
        /// </summary>
        public override ParamPropCellTypeEnum ParamPropCellType
        {
            get { return ParamPropCellTypeEnum.Double; }
        }

        /// <summary>
        /// Значение
        /// </summary>
        public double? Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Writes are silently dropped while the validator reports an error. Null is
                // accepted only when there is no error.
                if (_validator.ErrorType == ValidationErrorTypeEnum.No)
                {
                    _value = value;
                }
            }
        }

        /// <summary>
        /// Значение данных для отображения
        /// </summary>
        public string FormattedValue
        {
            get
            {
                if (_value!=null)
                {
                    // An empty string stands for a null value. Otherwise the display text comes
                    // from FormatDouble.
                    return FormatValue.FormatDouble(Value.Value, false);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Валидатор для ввода данных в поле
        /// </summary>
        public Validator Validator
        {
            get { return _validator; }
            set { _validator = value; }
        }

        /// <summary>
        /// Множитель для вращения значений: +/- 0.01, +/- 0.1, +/- 1
        /// </summary>
        public double Spin
        {
            get { return _spin; }
            set { _spin = value; }
        }
        #endregion

    }
}
