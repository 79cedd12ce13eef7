namespace GuiElements.Utils
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using GuiElements.Panels;
    using GuiUtils;

    /// <summary>
    /// Конвертеор угла из градусов в определённые единицы измерения.
    /// </summary>
    public class AngleToStringConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var result = string.Empty;
            // Anything other than exactly a double angle and an AngleUnitsEnum yields an empty
            // string rather than an exception.
            if (values != null && values.Length == 2 && values[0] is double && values[1] is AngleUnitsEnum)
            {
                var angle = (double)values[0];
                var unit = (AngleUnitsEnum)values[1];
                switch (unit)
                {
                    case AngleUnitsEnum.Denary:
                        result = FormatValue.FormatDouble(angle, false);
                        break;
                    case AngleUnitsEnum.GradMinSec:
                        // Truncation keeps the sign on every part, so -30.5 gives dgr -30, min
                        // -30, d2 0; the sign is printed only once, on the degrees.
                        int dgr = (int)Math.Truncate(angle);
                        double d1 = (angle - dgr) * 60.0;
                        int min = (int)Math.Truncate(d1);
                        double d2 = (d1 - min) * 60.0;

                        // если секунды представляют собой число (абсолютное значение) меньше этого,  то ...
                        double eps1 = 0.001;

                        // Отбрасываем секунды если они малы до округления.
                        // Актуально при начальной инициализации, неоходимо для того, чтобы 84,999999999999
                        // и 85,0 отображались одинаково.
                        if (Math.Abs(d2) <= eps1)
                        {
                            d2 = 0.0;
                        }
                        else if (Math.Abs(60 - Math.Abs(d2)) <= eps1)
                        {
                            // если модуль разности секунд до шестидесяти меньше этого, то считаем, что секунд, ...
                            if (d2 > 0.0)
                            {
                                // Rounding seconds up to a whole minute can leave min at 60 or
                                // -60; it is carried into the degrees below.
                                min = min + 1;
                            }
                            else
                            {
                                min = min - 1;
                            }

                            if (Math.Abs(min) == 60)
                            {
                                dgr = dgr + (min / 60);
                                min = 0;
                            }

                            d2 = 0.0;
                        }

                        // With zero whole degrees the sign would be lost, so -0.5 would show as "0
                        // ° 30 '"; the minus is written explicitly.
                        if (dgr == 0 && angle < 0.0)
                        {
                            result = string.Format("-{0} ° ", dgr);
                        }
                        else
                        {
                            result = string.Format("{0} ° ", dgr);
                        }

                        result += string.Format("{0} ' ", Math.Abs(min));
                        // Invariant culture always uses a dot for the seconds fraction, up to
                        // three places, e.g. 12.346.
                        result += string.Format("{0} \" ", Math.Abs(d2).ToString("0.###", CultureInfo.InvariantCulture));
                        break;
                    case AngleUnitsEnum.Radian:
                        // 180 degrees gives pi, about 3.1416.
                        double rad = angle * Math.PI / 180;
                        result = string.Format("{0} {1}", FormatValue.FormatDouble(rad, false), Localization.Provider.Utils.LocText(Properties.Resources.String_RAD, "Braverio"));
                        break;
                }
            }

            return result;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a two-way binding that writes back throws here.
            throw new NotImplementedException();
        }
    }
}
