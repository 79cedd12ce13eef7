/*
 * Maps a readiness state to the brush that marks it. NotRequired gets transparent, Required gets
 * orange, and Done and AlmostDone get the application's StartButtonBrush resource. AlmostDone can
 * also have a transparent background.
 */
namespace GuiElements.Utils
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using GuiElements.Panels.Model;

    /// <summary>
    /// Конвертирует ReadinessState в SolidColorBrush.
    /// </summary>
    [ValueConversion(typeof(ReadinessState), typeof(SolidColorBrush))]
    public class ReadinessStateToBrushConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ReadinessState)
            {
                var readinessState = (ReadinessState)value;

                switch (readinessState)
                {
                    case ReadinessState.NotRequired:
                        return new SolidColorBrush(Colors.Transparent);
                    case ReadinessState.Required:
                        return new SolidColorBrush(Colors.Orange);
                    // With the parameter "Background", this state gets a transparent brush. Any
                    // other parameter, or none, gets StartButtonBrush, the same as Done.
                    case ReadinessState.AlmostDone:
                        // метод вызывается для Background и Foreground.
                        // Для Background отдельный цвет, для Foreground "зелёный".
                        var param = parameter as string;
                        if (param != null && string.Equals(param, "Background"))
                        {
                            return new SolidColorBrush(Colors.Transparent);
                        }

                        // The lookup yields null if the resource key is missing or holds a brush
                        // that is not a SolidColorBrush.
                        return Application.Current.Resources["StartButtonBrush"] as SolidColorBrush;
                    case ReadinessState.Done:
                        return Application.Current.Resources["StartButtonBrush"] as SolidColorBrush;
                }
            }

            // Values that are not a ReadinessState, and states not listed in the switch, fall
            // through to a transparent brush.
            return new SolidColorBrush(Colors.Transparent);
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Whatever value comes back from the target, the result is NotRequired.
            return ReadinessState.NotRequired;
        }
    }
}
