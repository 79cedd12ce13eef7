/*
 * Implements the saturation channel of an HSB picker. It draws a vertical strip whose rows step
 * saturation down from 1 using the current color's hue and brightness. It also draws a plane where
 * hue runs across and brightness runs down, all at one saturation. ColorAtPoint and HSBAtPoint
 * read a pick from a 0 to 255 grid, and PointFromColor and PointFromHSB map a color back onto that
 * grid. The strip takes its hue and brightness from the color passed in, which is what
 * IsNormalDependsOnColor reports.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GuiElements.Utils.ColorUtils
{
    class Saturation : ColorComponent
    {
        public override void UpdateNormalBitmap(WriteableBitmap bitmap, Color color)
        {
            // Saturation starts at 1 on the top row and falls by 1/Height per row; with a height
            // of 100, each row is 0.01 less saturated.
            double dBeta = 1 / (double)bitmap.Height;
            double dSaturation = 1;

            // Hue and brightness come from the color passed in, so the strip must be rebuilt
            // whenever either one changes.
            double hue = HComponent(color);
            double brightness = BComponent(color);

            byte[] colors = new byte[bitmap.PixelHeight * bitmap.PixelWidth * 3];

            for (int i = 0; i < bitmap.PixelHeight; i++)
            {
                // Each row is a single color, so the conversion runs once per row and that color
                // is copied across the row.
                Color j = ColorFromHSB(hue, dSaturation, brightness);
                for (int l = 0; l < bitmap.PixelWidth; l++)
                {
                    // Row-major offset at three bytes per pixel, matching the 3 * PixelWidth
                    // stride passed to WritePixels.
                    int index = (int)(i * bitmap.PixelWidth * 3) + (int)(l * 3);
                    colors[index] = j.B;
                    colors[index + 1] = j.G;
                    colors[index + 2] = j.R;
                }
                dSaturation -= dBeta;
            }

            bitmap.WritePixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), colors, 3 * bitmap.PixelWidth, 0);
        }

        public override void UpdateColorPlaneBitmap(WriteableBitmap bitmap, double normalComponentValue)
        {
            // Hue starts at 359 on the left edge and drops by 360/PixelWidth per column;
            // brightness starts at 1 on the top row and drops by 1/PixelHeight per row.
            double beta = 360 / (double)bitmap.PixelWidth;
            double alpha = 1 / (double)bitmap.PixelHeight;

            double brightness = 1;

            double tempR = 0;
            double tempG = 0;
            double tempB = 0;

            // The channel value is used directly as a saturation from 0 to 1; at 0, every pixel
            // takes the grey branch, and each row becomes one flat grey level.
            double saturation = normalComponentValue;

            byte[] colors = new byte[bitmap.PixelHeight * bitmap.PixelWidth * 3];

            for (int i = 0; i < bitmap.PixelHeight; i++)
            {
                double hue = 359;
                for (int j = 0; j < bitmap.PixelWidth; j++)
                {
                    double h = hue;
                    double s = saturation;
                    double v = brightness;
                    if (s == 0)
                    {
                        tempR = v;
                        tempG = v;
                        tempB = v;
                    }
                    else
                    {
                        // Six 60-degree sectors; hue 30 with s = 1 and v = 1 gives i1 = 0 and f =
                        // 0.5, so red is 1, green is t = 0.5 and blue is 0, which is orange.
                        double fHTemp = h / (double)60;
                        int i1 = (int)Math.Floor(fHTemp);
                        double f = fHTemp - i1;
                        double p = v * (1 - s);
                        double q = v * (1 - (s * f));
                        double t = v * (1 - (s * (1 - f)));
                        switch (i1)
                        {
                            case 0:
                                {
                                    tempR = v;
                                    tempG = t;
                                    tempB = p;
                                    break;
                                }
                            case 1:
                                {
                                    tempR = q;
                                    tempG = v;
                                    tempB = p;
                                    break;
                                }
                            case 2:
                                {
                                    tempR = p;
                                    tempG = v;
                                    tempB = t;
                                    break;
                                }
                            case 3:
                                {
                                    tempR = p;
                                    tempG = q;
                                    tempB = v;
                                    break;
                                }
                            case 4:
                                {
                                    tempR = t;
                                    tempG = p;
                                    tempB = v;
                                    break;
                                }
                            case 5:
                                {
                                    tempR = v;
                                    tempG = p;
                                    tempB = q;
                                    break;
                                }
                        }
                    }

                    int index = (int)(i * bitmap.PixelWidth * 3) + (int)(j * 3);
                    colors[index] = Convert.ToByte(tempG * 255);
                    colors[index + 1] = Convert.ToByte(tempB * 255);
                    colors[index + 2] = Convert.ToByte(tempR * 255);
                    hue -= beta;
                }
                brightness -= alpha;
            }

            bitmap.WritePixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), colors, 3 * bitmap.PixelWidth, 0);
        }

        /// <summary>
        /// X scales to a hue from 0 to 359 and Y, inverted, to brightness, while saturation is the
        /// channel value; X = 255, Y = 0 gives hue 359 at full brightness.
        /// </summary>
        public override Color ColorAtPoint(Point selectionPoint, double colorComponentValue)
        {
            double h = 359 * selectionPoint.X / 255;
            double b = 1 - (selectionPoint.Y / 255);
            double s = colorComponentValue;

            return base.ColorFromHSB(h, s, b);
        }

        /// <summary>
        /// Same mapping as ColorAtPoint, returned through the ref parameters.
        /// </summary>
        public override void HSBAtPoint(Point selectionPoint, double colorComponentValue, ref double hue, ref double saturation, ref double brightness)
        {
            hue = 359 * selectionPoint.X / 255;
            saturation = colorComponentValue;
            brightness = 1 - (selectionPoint.Y / 255);
        }

        /// <summary>
        /// RGB (0, 0, 128) has a hue of 240, giving x = round(240 / 359 * 255) = 170, and a
        /// brightness of 128/255, giving y = 255 - 128 = 127.
        /// </summary>
        public override Point PointFromColor(Color color)
        {
            int x = Convert.ToInt32(HComponent(color) / 359 * 255);
            int y = 255 - Convert.ToInt32(BComponent(color) * 255);

            return new Point(x, y);
        }

        public override Point PointFromHSB(double hue, double saturation, double brightness)
        {
            int x = Convert.ToInt32(hue / 359 * 255);
            int y = 255 - Convert.ToInt32(brightness * 255);
            return new Point(x, y);
        }

        /// <summary>
        /// Saturation as a whole percentage; RGB (200, 100, 50) has saturation 0.75 and returns 75.
        /// </summary>
        public override int Value(Color color)
        {
            return Convert.ToInt32(SComponent(color) * 100);
        }

        public override double MinValue => 0;

        public override double MaxValue => 100;

        public override HSBComponent ColorComponentType => HSBComponent.Saturation;

        /// <summary>
        /// True because the strip's rows are built from the current color's hue and brightness.
        /// </summary>
        public override bool IsNormalDependsOnColor => true;
    }
}
