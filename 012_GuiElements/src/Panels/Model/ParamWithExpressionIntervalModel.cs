using GuiElements.Utils;
using System.Collections.Generic;
using System.Linq;


namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Модель для панели элемента ввода параметра с выражением и интервалом
    /// </summary>
    public class ParamWithExpressionIntervalModel : ParameterControlModel
    {
        #region Constructor

        public ParamWithExpressionIntervalModel()
        {
            // Always exactly two nested fields: index 0 holds the expression and index 1 holds the
            // interval. Every indexed access below relies on this order.
            _nestedModels = new List<ParameterTextBoxModel>() { new ParameterTextBoxModel(), new ParameterTextBoxModel() };
        }

        #endregion Constructor

        #region Fields

        /// <summary>
        /// Наборы полей
        /// ParamNameExpression
        /// ParamNameInterval
        /// </summary>
        private readonly List<ParameterTextBoxModel> _nestedModels;

        /// <summary>
        /// Идентификатор типа: -1 - любой тип, 0 - только доска, 1 - фрагмент, 2 - модель
        /// </summary>
        private int _contextId = -1;

        #endregion

        #region Properties

        /// <summary>
        /// Returns a fresh array each call. The nested models themselves are shared, not copied.
        /// </summary>
        public ParameterTextBoxModel[] NestedModelsArray => _nestedModels.ToArray();

        /// <summary>
        /// Установить вылидатор на первый параметр
        /// </summary>
        public Validator ParameterValidator
        {
            set { _nestedModels[0].Validator = value; }
        }

        /// <summary>
        /// Установить вылидатор на второй параметр (интервал)
        /// </summary>
        public Validator IntervalValidator
        {
            set { _nestedModels[1].Validator = value; }
        }

        /// <summary>
        ///  Параметр первого поля
        /// </summary>
        public string Parameter
        {
            get { return _nestedModels[0].GetValue(); }
            set { _nestedModels[0].SetValue(value); }
        }

        /// <summary>
        ///  Параметр второго поля (интервал)
        /// </summary>
        public string Interval
        {
            get { return _nestedModels[1].GetValue(); }
            set { _nestedModels[1].SetValue(value); }
        }

        /// <summary>
        ///  Корректные значения (обоих полей)
        /// </summary>
        public bool IsValidValue
        {
            // The pair is valid only when both fields are valid.
            get { return _nestedModels[0].IsValidValue && _nestedModels[1].IsValidValue; }
        }

        /// <summary>
        ///  Проверка на изменения значений (обоих полей) 
        /// </summary>
        public bool IsValueChanged
        {
            // A change in either field counts as a change of the pair.
            get { return _nestedModels[0].IsValueChanged || _nestedModels[1].IsValueChanged; }
        }

        /// <summary>
        ///  Проверка на nan значения (обоих полей) 
        /// </summary>
        public bool IsNanValue => _nestedModels[0].IsNanValue || _nestedModels[1].IsNanValue;

        /// <summary>
        ///  Значение 
        /// </summary>
        public bool IsAllowedSendNewValue => IsValidValue && IsValueChanged && !IsNanValue;

        /// <summary>
        ///  Проверка на готовность восстановления параметра (обоих полей) 
        /// </summary>
        public bool IsNeedReestablishParamValue => !IsValidValue || (IsNanValue && State != ProcessControlState.ps_dis);

        /// <summary>
        ///  Изменение состояния интервала
        /// </summary>
        public ProcessControlState IntervalState
        {
            // Changes only the interval field. SetState below overrides it for both fields.
            set { _nestedModels[1].SetState(value); }
        }

        /// <summary>
        ///  Идентификатор типа
        /// </summary>
        /// <remarks>-1 - любой тип, 0 - только доска, 1 - фрагмент, 2 - модель</remarks>
        public override int ContextId
        {
            get { return _contextId; }
            set
            {
                // An unchanged id is not pushed down to the nested fields again.
                if (value == _contextId)
                {
                    return;
                }
                _contextId = value;
                foreach (ParameterTextBoxModel model in _nestedModels)
                {
                    model.ContextId = _contextId;
                }
            }
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        ///  Изменить состояние поля и его подчиненных полей
        /// </summary>
        public override void SetState(ProcessControlState state)
        {
            // The base state is set first, then both nested fields receive the same state.
            base.SetState(state);
            _nestedModels[0].SetState(state);
            _nestedModels[1].SetState(state);
        }

        /// <summary>
        ///  Сбросить значения полей (на их значение изначально)
        /// </summary>
        public void ReestablishParamValue()
        {
            // Each field's Value is set back to its ParamValue. Nothing here resets the
            // validators.
            _nestedModels[0].Value = _nestedModels[0].ParamValue;
            _nestedModels[1].Value = _nestedModels[1].ParamValue;
        }

        #endregion Public methods
    }
}
