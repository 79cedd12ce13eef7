/*
 * Edits an angle value kept in degrees and shows it in the unit set by AngleUnits: plain decimal,
 * degrees-minutes-seconds, or radians with a localized suffix. SetValue and GetValue move one
 * double across an unmanaged pointer, and SetValue also pulls the parameter's expression through
 * the GetParamExpression delegate. The cached list of preset values is formatted through the same
 * converter. It is pruned against the NumericRangeValidator whenever Validator changes, and the
 * menu is re-raised when the units change so headers are reformatted.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.Utils;

using GuiUtils;

namespace GuiElements.Panels.Model
{
    public class ParameterAngleModel :
        ParamNumericFieldModel
    {
        private AngleUnitsEnum _angleUnits;

        public AngleUnitsEnum AngleUnits
        {
            get => _angleUnits;
            set
            {
                if (value != _angleUnits)
                {
                    _angleUnits = value;
                    NotifyPropertyChanged(nameof(AngleUnits));
                }
            }
        }

        public override Validator Validator
        {
            get => base.Validator;
            set => base.Validator = value;
        }

        /// <summary>
        /// Yields an empty string, not a header, while the value is NaN.
        /// </summary>
        public override string ParamText
        {
            get
            {
                string value = string.Empty;

                if (!IsNanValue)
                {
                    value = string.Format("{0} = {1}", Header, ConvertAngleToString(Value));
                }

                return value;
            }
        }

        public ParameterAngleModel()
        {
        }

        /// <summary>
        /// Reads exactly one double from the pointer; a zero pointer leaves the value, the
        /// expression and the visibility flags untouched.
        /// </summary>
        public override void SetValue(System.IntPtr intPtr)
        {
            if (intPtr != System.IntPtr.Zero)
            {
                var expression = GetParamExpression?.Invoke(PrParameter, FieldNumber);
                ParamExpression = expression;
                Expression = expression;

                double[] dArr = new double[1];
                Marshal.Copy(intPtr, dArr, 0, 1);
                ParamValue = dArr[0];

                SetValueVisibility();
                SetExpressionVisibility();
            }
        }

        /// <summary>
        /// A NaN Value keeps the previous ParamValue and ParamExpression, but that previous value
        /// is still written out. Only a zero pointer makes this return false.
        /// </summary>
        public override bool GetValue(System.IntPtr intPtr)
        {
            bool Success = false;

            if (intPtr != System.IntPtr.Zero)
            {
                if (!double.IsNaN(Value))
                {
                    ParamValue = Value;
                    ParamExpression = Expression;
                }

                double[] darr = { ParamValue };
                Marshal.Copy(darr, 0, intPtr, 1);
                Success = true;
            }

            return Success;
        }

        /// <summary>
        /// Units change only while no expression is set, so an angle driven by an expression keeps
        /// its current display unit.
        /// </summary>
        public override void SetAngleUnits(AngleUnitsEnum angleUnits)
        {
            if (string.IsNullOrEmpty(Expression))
            {
                AngleUnits = angleUnits;
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the cache holds nothing for this Id.
        /// Commands are numbered from 1, so the first preset carries command 1.
        /// </summary>
        public override IEnumerable<object> ValuesListMenuItems
        {
            get
            {
                List<MenuItemSelectableModel> resultList = null;

                int listSize = ViewModelListsCache.GetItemsCount(Id);
                if (listSize > 0)
                {
                    resultList = new List<MenuItemSelectableModel>();
                    var storedList = ViewModelListsCache.GetList(Id);
                    for (int i = 0; i < listSize; i++)
                    {
                        MenuItemSelectableModel menuItem = new MenuItemSelectableModel
                        {
                            Header = ConvertAngleToString((double)storedList.ElementAt(i)),
                            Command = new WmCommandParams((uint)(i + 1))
                        };

                        resultList.Add(menuItem);
                    }
                }

                return resultList;
            }
        }

        /// <summary>
        /// A units change only needs the menu headers reformatted. A new validator first prunes the
        /// cached list, then refreshes the menu.
        /// </summary>
        protected override void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ModelPropertyChanged(sender, e);

            if (string.CompareOrdinal(e.PropertyName, nameof(AngleUnits)) == 0)
            {
                NotifyPropertyChanged(nameof(ValuesListMenuItems));
            }
            else if (e.PropertyName == nameof(Validator))
            {
                CorrectValuesListByValidator();
                NotifyPropertyChanged(nameof(ValuesListMenuItems));
            }
        }

        /// <summary>
        /// Stored presets are degrees, so in radian mode each is converted before the range test.
        /// Example: 90 becomes about 1.571 and is compared with MinValue and MaxValue. Walking from
        /// the end keeps RemoveAt from shifting unvisited indices. Removal changes the shared
        /// cache, so a later validator with a wider range cannot bring values back.
        /// </summary>
        protected override void CorrectValuesListByValidator()
        {
            var valuesList = ViewModelListsCache.GetList(Id);
            var valuesValidator = (NumericRangeValidator)Validator;

            if (valuesList != null && valuesValidator != null)
            {
                valuesList.SuspendNotifications();

                for (int i = valuesList.Count - 1; i >= 0; --i)
                {
                    double item = (double)valuesList.ElementAt(i);

                    if (AngleUnits == AngleUnitsEnum.Radian)
                    {
                        item *= System.Math.PI / 180.0;
                    }

                    if ((item < valuesValidator.MinValue) || (item > valuesValidator.MaxValue))
                    {
                        valuesList.RemoveAt(i);
                    }
                }

                valuesList.ResumeNotifications();
            }
        }

        /// <summary>
        /// Any unit outside the three handled ones yields an empty string.
        /// </summary>
        private string ConvertAngleToString(double value)
        {
            string result = string.Empty;

            if (AngleUnits == AngleUnitsEnum.Denary)
            {
                result = FormatValue.FormatDouble(value, false);
            }
            else if (AngleUnits == AngleUnitsEnum.GradMinSec)
            {
                //decimal degrees, minutes, and seconds
                // Вычислим количество градусов
                int degrees = (int)System.Math.Truncate(value);
                // Вычислим количество неполных минут и осовободим их от градусов
                double minutesDouble = (value - degrees) * 60;
                // Округлим до целого значения минут
                int minutes = (int)System.Math.Truncate(minutesDouble);
                // Вычислим оставшиеся секунды
                double seconds = (minutesDouble - minutes) * 60;

                // Проведем округление оставшихся секунд
                double secondsEps = 0.001;
                // Seconds within 0.001 of 0 or of ±60 are snapped to avoid outputs like 59.9996".
                // Example: 10.9999999 gives 10°, 59', 59.99964", which carries to 60' and then to
                // 11° 0' 0".
                if (System.Math.Abs(seconds) <= secondsEps)
                {
                    seconds = 0.0;
                }
                else if (System.Math.Abs(60.0 - System.Math.Abs(seconds)) <= secondsEps)
                {
                    if (seconds > 0)
                    {
                        minutes += 1;
                    }
                    else
                    {
                        minutes -= 1;
                    }

                    seconds = 0.0;

                    if (System.Math.Abs(minutes) == 60)
                    {
                        degrees += minutes / 60;
                        minutes = 0;
                    }
                }

                // Сформируем строку градусов
                if ((degrees == 0) && (value < 0))
                {
                    result = string.Format("-{0} ° ", degrees);
                }
                else
                {
                    result = string.Format("{0} ° ", degrees);
                }

                // Сформируем строку минут
                result += string.Format("{0} ' ", System.Math.Abs(minutes));

                // Сформируем строку секунд
                result += string.Format("{0} \" ", System.Math.Abs(seconds).ToString("0.###", CultureInfo.InvariantCulture));
            }
            else if (AngleUnits == AngleUnitsEnum.Radian)
            {
                // radians
                double rad = value * System.Math.PI / 180.0;
                // Example: 180 is shown as the formatted 3.14159… followed by the localized radian
                // suffix.
                result = string.Format("{0} {1}", FormatValue.FormatDouble(rad, false), Localization.Provider.Utils.LocText(Resources.String_RAD, "Braverio"));
            }

            return result;
        }
    }
}
