/*
 * Reads and writes one int or double through an unmanaged pointer, according to ValueType. It
 * formats the value as "Header = value" for display. SetValue also refreshes the expression from
 * the GetParamExpression callback, and GetValue first commits the edited Value and Expression.
 */
using System;
using System.Runtime.InteropServices;

namespace GuiElements.Panels.Model
{
    public class ParameterSpinModel : ParamNumericFieldModel
    {
        public override string ParamText
        {
            get
            {
                var val = string.Empty;
                if (!IsNanValue)
                {
                    val = $"{Header} = {GuiUtils.FormatValue.FormatDouble(Value, false)}";
                }

                return val;
            }
        }

        /// <summary>
        /// A zero pointer is ignored. The expression is null when no callback is set. A ValueType
        /// other than Int or Double leaves ParamValue unchanged but still refreshes visibility.
        /// </summary>
        public override void SetValue(IntPtr intPtr)
        {
            if (intPtr == IntPtr.Zero) return;
            
            var prExpression = GetParamExpression?.Invoke(PrParameter, FieldNumber);
            Expression = ParamExpression = prExpression;
            
            switch (ValueType)
            {
                case ControlValueType.Int:
                    ParamValue = Marshal.ReadInt32(intPtr);
                    break;
                case ControlValueType.Double:
                    var doubleVal = new double[1];
                    Marshal.Copy(intPtr, doubleVal, 0, 1);
                    ParamValue = doubleVal[0];
                    break;
            }

            SetValueVisibility();
            SetExpressionVisibility();
        }

        /// <summary>
        /// Returns false for a zero pointer or for a ValueType other than Int or Double. When Value
        /// is NaN, the previous ParamValue is written. Convert.ToInt32 rounds halves to even: 2.5
        /// writes 2, and 3.5 writes 4.
        /// </summary>
        public override bool GetValue(IntPtr intPtr)
        {
            var res = false;
            if (intPtr == IntPtr.Zero) return res;

            if (!double.IsNaN(Value))
            {
                ParamValue = Value;
                ParamExpression = Expression;
            }

            switch (ValueType)
            {
                case ControlValueType.Int:
                    var intVal = Convert.ToInt32(ParamValue);
                    Marshal.WriteInt32(intPtr, intVal);
                    res = true;
                    break;
                case ControlValueType.Double:
                    Marshal.Copy(new[] {ParamValue}, 0, intPtr, 1);
                    res = true;
                    break;
            }

            return res;
        }
    }
}
