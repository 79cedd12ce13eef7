/*
 * Models one numeric cell of a grouped register editor for data binding, keeping a committed Value
 * and Expression beside the bound ControlValue and ControlExpression that the view edits. SetValue
 * loads a number into both pairs and then pulls the matching expression from ParamModel. GetValue
 * commits the control pair into the committed pair, and RestoreValidValue reverts the control pair
 * to the last commit. InitParamExpression pushes the control pair back to ParamModel through its
 * SetParamExpression delegate, keyed by PrParameter and Index.
 */
using GuiElements.Common.Models;
using GuiElements.Panels.Model;
using GuiElements.Utils;
using System.Globalization;
using static GuiUtils.FormatValue;

namespace GuiElements.ParamModels
{
    public class GroupRegisterDoubleCellModel : BaseModel
    {
        #region fields
        private uint _index;
        private double _controlValue;
        /// <summary>
        /// Committed value that RestoreValidValue falls back to; within this class only SetValue
        /// and GetValue write it.
        /// </summary>
        private double _value;
        private string _controlExpression;
        private string _expression;
        private NumericRangeValidator _validator;
        private bool _toleranceIndicator;
        #endregion fields

        #region bindings properties
        public uint Index
        {
            get => _index;
            set => _index = value;
        }
        internal double Value
        {
            get => _value;
            set => _value = value;
        }
        public double ControlValue
        {
            get => _controlValue;
            set
            {
                // Raises change notification only when the value differs, so assigning the same
                // number again does not refresh bindings.
                if (value.IsDifferent(_controlValue))
                {
                    _controlValue = value;
                    NotifyPropertyChanged(nameof(ControlValue));
                }
            }
        }
        internal string Expression 
        {
            get => _expression;
            set => _expression = value; 
        }
        public string ControlExpression
        {
            get => _controlExpression;
            set
            {
                if (value != _controlExpression)
                {
                    _controlExpression = value;
                    NotifyPropertyChanged(nameof(ControlExpression));
                }
            }
        }
        public NumericRangeValidator Validator
        {
            get => _validator;
            set
            {
                if (value != _validator)
                {
                    _validator = value;
                    NotifyPropertyChanged(nameof(Validator));
                }
            }
        }
        public bool ToleranceIndicator
        {
            get => _toleranceIndicator;
            set
            {
                if (value != _toleranceIndicator)
                {
                    _toleranceIndicator = value;
                    NotifyPropertyChanged(nameof(ToleranceIndicator));
                }
            }
        }
        #endregion bindings properties

        public ParameterControlModel ParamModel { get; set; }

        public void InitParamExpression()
        {
            if (ParamModel != null)
            {
                // Without an expression the plain number is sent as text; invariant culture keeps
                // the decimal point, e.g. 2.5 becomes "2.5" even under a comma locale.
                if (!string.IsNullOrEmpty(ControlExpression))
                {
                    ParamModel.SetParamExpression?.Invoke(ParamModel.PrParameter, Index,
                        ControlExpression, ControlValue);
                }
                else
                {
                    ParamModel.SetParamExpression?.Invoke(ParamModel.PrParameter, Index,
                        ControlValue.ToString(CultureInfo.InvariantCulture), ControlValue);
                }
            }
        }

        public void SetValue(double value)
        {
            // Value and ControlValue get the same number before the expression is refreshed, so an
            // expression from ParamModel then replaces both expression fields.
            ControlValue = Value = value;
            GetParamExpression();
        }

        public double GetValue()
        {
            Value = ControlValue;
            Expression = ControlExpression;
            return Value;
        }

        public void GetParamExpression()
        {
            if (ParamModel != null)
            {
                // If the delegate is unset the result is null, which clears both expressions.
                string expression = ParamModel.GetParamExpression?.Invoke(ParamModel.PrParameter, Index);
                string controlExpression = expression;
                Expression = expression;
                ControlExpression = controlExpression;
            }
        }

        /// <summary>
        /// Reverts the editable pair to what GetValue or SetValue last committed, notifying only
        /// for fields that actually change.
        /// </summary>
        public void RestoreValidValue()
        {
            ControlValue = Value;
            ControlExpression = Expression;
        }
    }
}
