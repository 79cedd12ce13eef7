using System;
using GuiUtils;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Base model of the numeric parameter fields (spin, angle, point coordinates): the value being
    /// edited, the value and expression last taken from or sent to the host, and the fix button.
    /// </summary>
    public abstract class ParamNumericFieldModel : ParamEditFieldModel
    {
        private double _value = double.NaN;
        private double _paramValue = double.NaN;
        private string _expression;
        private string _paramExpression;
        private bool _isPartOfParamPoint;
        private bool _needFixButton;
        private bool? _fixButtonState;
        private bool _fixButtonEnable;
        private SpinMessageType _lastNewValueMessage;

        protected ParamNumericFieldModel()
        {
            ValueType = ControlValueType.Double;
        }

        /// <summary> Значение в поле ввода </summary>
        public double Value
        {
            get => _value;
            set
            {
                if (value.Equals(_value)) return;
                _value = value;
                NotifyPropertyChanged(nameof(Value));
                NotifyPropertyChanged(nameof(ParamText));
            }
        }

        /// <summary> Значение, полученное от параметра сервера или отправленное ему </summary>
        public double ParamValue
        {
            get => _paramValue;
            set
            {
                if (value.Equals(_paramValue)) return;
                _paramValue = value;
                NotifyPropertyChanged(nameof(ParamValue));
            }
        }

        /// <summary> Выражение в поле ввода </summary>
        public string Expression
        {
            get => _expression;
            set
            {
                if (value == _expression) return;
                _expression = value;
                NotifyPropertyChanged(nameof(Expression));
            }
        }

        /// <summary> Выражение параметра сервера </summary>
        public string ParamExpression
        {
            get => _paramExpression;
            set
            {
                if (value == _paramExpression) return;
                _paramExpression = value;
                NotifyPropertyChanged(nameof(ParamExpression));
            }
        }

        /// <summary> Текст параметра для подсказок и плавающей панели </summary>
        public virtual string ParamText => IsNanValue ? string.Empty : $"{Header} = {FormatValue.FormatDouble(Value, false)}";

        public bool IsNanValue => double.IsNaN(_value);

        public bool IsValueChanged => FormatValue.IsDifferent(_value, _paramValue) || SpinMessageType == SpinMessageType.SpinNewValue;

        public bool IsExpressionChanged => (_expression ?? string.Empty) != (_paramExpression ?? string.Empty);

        public bool IsAllowedSendNewValueOnEnter => !IsNanValue && IsValidValue;

        public bool IsAllowedSendNewValueOnLostFocus => !IsNanValue && IsValidValue && (IsValueChanged || IsExpressionChanged);

        /// <summary> Нужно вернуть значение параметра: введённое значение ошибочно или пусто </summary>
        public bool IsNeedReestablishParamValue => !IsValidValue || (IsNanValue && State != ProcessControlState.ps_dis);

        /// <summary> Последнее отправленное сообщение о новом значении </summary>
        public SpinMessageType LastNewValueMessage
        {
            get => _lastNewValueMessage;
            set => _lastNewValueMessage = value;
        }

        /// <summary> Поле является координатой точки (ParameterPoint, ParameterPoint3D) </summary>
        public bool IsPartOfParamPoint
        {
            get => _isPartOfParamPoint;
            set
            {
                if (value == _isPartOfParamPoint) return;
                _isPartOfParamPoint = value;
                NotifyPropertyChanged(nameof(IsPartOfParamPoint));
            }
        }

        public bool NeedFixButton
        {
            get => _needFixButton;
            set
            {
                if (value == _needFixButton) return;
                _needFixButton = value;
                NotifyPropertyChanged(nameof(NeedFixButton));
                SetFixButtonEnable();
            }
        }

        public bool? FixButtonState
        {
            get => _fixButtonState;
            set
            {
                if (value == _fixButtonState) return;
                _fixButtonState = value;
                NotifyPropertyChanged(nameof(FixButtonState));
            }
        }

        public bool FixButtonEnable
        {
            get => _fixButtonEnable;
            set
            {
                if (value == _fixButtonEnable) return;
                _fixButtonEnable = value;
                NotifyPropertyChanged(nameof(FixButtonEnable));
            }
        }

        /// <summary>
        /// The fix button can be pressed while the field has one and is enabled and editable.
        /// </summary>
        public void SetFixButtonEnable()
        {
            FixButtonEnable = NeedFixButton && IsEnabled && !IsReadOnly;
        }

        /// <summary> Возвращает в поле значение и выражение параметра сервера </summary>
        public void ReestablishParamValue()
        {
            Value = ParamValue;
            Expression = ParamExpression;
        }

        /// <summary>
        /// Передаёт серверу выражение поля перед отправкой нового значения.
        /// </summary>
        public void InitParamExpression()
        {
            if (IsExpressionChanged || IsValueChanged)
            {
                SetParamExpression?.Invoke(PrParameter, FieldNumber, Expression, Value);
            }
            ParamExpression = Expression;
        }

        /// <summary> Показывает в поле значение, полученное от сервера </summary>
        protected void SetValueVisibility()
        {
            Value = ParamValue;
            NotifyPropertyChanged(nameof(ParamText));
        }

        /// <summary> Показывает в поле выражение, полученное от сервера </summary>
        protected void SetExpressionVisibility()
        {
            Expression = ParamExpression;
        }

        public override void ClearValue()
        {
            ParamValue = double.NaN;
            ParamExpression = null;
            SetValueVisibility();
            SetExpressionVisibility();
        }

        public override void SetState(ProcessControlState newState)
        {
            base.SetState(newState);
            SetFixButtonEnable();
        }
    }
}
