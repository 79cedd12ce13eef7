/*
 * Defines the contract for one HSB channel of a color picker, along with the HSB math its
 * subclasses share. Each subclass draws a one-dimensional strip for its own channel and a
 * two-dimensional plane for the other two channels, and converts between plane coordinates, HSB
 * values and colors. ColorFromHSB, HComponent, SComponent and BComponent supply the conversions
 * between WPF colors and HSB, using hue in degrees and saturation and brightness from 0 to 1.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GuiElements.Utils.ColorUtils
{
    public abstract class ColorComponent
    {
        public abstract void UpdateNormalBitmap(WriteableBitmap bitmap, Color color);
        public abstract void UpdateColorPlaneBitmap(WriteableBitmap bitmap, double normalComponentValue);
        public abstract Color ColorAtPoint(Point selectionPoint, double colorComponentValue);
        public abstract void HSBAtPoint(Point selectionPoint, double colorComponentValue, ref double hue, ref double saturation, ref double brightness);

        public abstract Point PointFromColor(Color color);
        public abstract Point PointFromHSB(double hue, double saturation, double brightness);

        /// <summary>
        /// True when UpdateNormalBitmap builds the strip from the other components of the color
        /// passed in, so the strip changes with that color.
        /// </summary>
        public abstract bool IsNormalDependsOnColor { get; }

        /// <summary>
        /// Range of the number returned by Value: 0 to 100 for brightness and saturation, 0 to 359
        /// for hue.
        /// </summary>
        public abstract double MinValue { get; }
        public abstract double MaxValue { get; }

        public abstract int Value(Color color);

        public abstract HSBComponent ColorComponentType { get; }

        /// <summary>
        /// Sector conversion from a hue in degrees, plus saturation and brightness from 0 to 1, to
        /// an RGB color; zero saturation gives a grey at the brightness level.
        /// </summary>
        public Color ColorFromHSB(double hue, double saturation, double brightness)
        {
            double tempR = 0;
            double tempG = 0;
            double tempB = 0;
            if (saturation == 0)
            {
                tempR = brightness;
                tempG = brightness;
                tempB = brightness;
            }
            else
            {
                // For hue 90, saturation 1 and brightness 1: i = 1, f = 0.5, p = 0, q = 0.5, so
                // the result is R 128 (127.5 rounded to even), G 255, B 0.
                double dHCalc = hue / 60;
                int i = (int)Math.Floor(dHCalc);
                double f = dHCalc - i;
                double p = brightness * (1 - saturation);
                double q = brightness * (1 - (saturation * f));
                double t = brightness * (1 - (saturation * (1 - f)));
                // A hue of 360 or more, or below 0, gives an i outside 0 to 5; no case runs, and
                // all three channels stay 0.
                switch (i)
                {
                    case 0:
                        {
                            tempR = brightness;
                            tempG = t;
                            tempB = p;
                            break;
                        }
                    case 1:
                        {
                            tempR = q;
                            tempG = brightness;
                            tempB = p;
                            break;
                        }
                    case 2:
                        {
                            tempR = p;
                            tempG = brightness;
                            tempB = t;
                            break;
                        }
                    case 3:
                        {
                            tempR = p;
                            tempG = q;
                            tempB = brightness;
                            break;
                        }
                    case 4:
                        {
                            tempR = t;
                            tempG = p;
                            tempB = brightness;
                            break;
                        }
                    case 5:
                        {
                            tempR = brightness;
                            tempG = p;
                            tempB = q;
                            break;
                        }
                }
            }
            // Negative channels are clamped to 0 before scaling; a channel above 1 is not clamped,
            // and it makes Convert.ToByte throw an OverflowException.
            return Color.FromRgb(Convert.ToByte((tempR > 0 ? tempR : 0) * 255), Convert.ToByte((tempG > 0 ? tempG : 0) * 255), Convert.ToByte((tempB > 0 ? tempB : 0) * 255));
        }

        /// <summary>
        /// Delegates to System.Drawing's GetHue, which returns degrees from 0 up to 360, and 0 for
        /// greys.
        /// </summary>
        public double HComponent(Color color)
        {
            return System.Drawing.Color.FromArgb(255, color.R, color.G, color.B).GetHue();
        }

        /// <summary>
        /// Saturation is (max - min) / max over the channels; RGB (200, 100, 50) gives (200 - 50) /
        /// 200 = 0.75. Black returns 0 early so there is no division by zero.
        /// </summary>
        public double SComponent(Color color)
        {
            double dMax = Math.Max(Math.Max(color.R, color.G), color.B) / 255d;

            if (dMax == 0)
                return 0;

            double dMin = Math.Min(Math.Min(color.R, color.G), color.B) / 255d;
            return (dMax - dMin) / dMax;
        }

        /// <summary>
        /// Brightness is the largest channel divided by 255, so RGB (0, 0, 128) gives about 0.502.
        /// </summary>
        public double BComponent(Color color)
        {
            double dMax = Math.Max(Math.Max(color.R, color.G), color.B) / 255d;
            return dMax;
        }
    }
}
