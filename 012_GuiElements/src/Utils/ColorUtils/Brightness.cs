/*
 * Implements the brightness channel of an HSB picker. It draws a vertical strip whose rows step
 * brightness down from 1 while keeping the current color's hue and saturation. It also draws a
 * plane where hue runs across and saturation runs down, all at one fixed brightness. A pick on the
 * plane is read back through ColorAtPoint or HSBAtPoint, which treat the plane as a 0 to 255 grid
 * on both axes, and PointFromColor or PointFromHSB place a color back on that same grid. Both
 * bitmaps are built as a byte array of three bytes per pixel and pushed with one WritePixels call,
 * so the bitmap's format must match that layout.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GuiElements.Utils.ColorUtils
{
    class Brightness : ColorComponent
    {
        /// <summary>
        /// Fills the strip one row at a time; each row is a single solid color, so ColorFromHSB
        /// runs once per row rather than once per pixel.
        /// </summary>
        public override void UpdateNormalBitmap(WriteableBitmap bitmap, Color color)
        {
            // Step per row, so brightness falls from 1 on the top row toward 0 at the bottom; with
            // a height of 200, each row is 0.005 darker.
            double dBeta = 1 / (double)bitmap.Height;
            double dBrightness = 1;

            // Hue and saturation come from the color passed in, which is why
            // IsNormalDependsOnColor is true here.
            double hue = HComponent(color);
            double saturation = SComponent(color);

            byte[] colors = new byte[bitmap.PixelHeight * bitmap.PixelWidth * 3];

            for (int i = 0; i < bitmap.PixelHeight; i++)
            {
                Color rowColor = ColorFromHSB(hue, saturation, dBrightness);
                for (int l = 0; l < bitmap.PixelWidth; l++)
                {
                    // Row-major offset at three bytes per pixel; in a 10-pixel-wide bitmap, row 2,
                    // column 5 starts at byte 2*30 + 5*3 = 75.
                    int index = i * bitmap.PixelWidth * 3 + l * 3;
                    colors[index] = rowColor.B;
                    colors[index + 1] = rowColor.G;
                    colors[index + 2] = rowColor.R;
                }
                dBrightness -= dBeta;
            }

            // The stride is 3 * PixelWidth because the rows are packed with no padding between
            // them.
            bitmap.WritePixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), colors, 3 * bitmap.PixelWidth, 0);
        }

        /// <summary>
        /// Draws the hue/saturation plane for one brightness; the HSB-to-RGB sector conversion is
        /// done inline here, without the clamp of negative channels that ColorFromHSB applies.
        /// </summary>
        public override void UpdateColorPlaneBitmap(WriteableBitmap bitmap, double normalComponentValue)
        {
            // Hue starts at 359 on the left edge and drops by 360/PixelWidth per column;
            // saturation starts at 1 on the top row and drops by 1/PixelHeight per row.
            double beta = 360 / (double)bitmap.PixelWidth;
            double alpha = 1 / (double)bitmap.PixelHeight;

            double saturation = 1;

            double tempR = 0;
            double tempG = 0;
            double tempB = 0;

            // normalComponentValue is used directly as a brightness from 0 to 1, because each
            // channel below is multiplied by 255.
            double brightness = normalComponentValue;

            byte[] colors = new byte[bitmap.PixelHeight * bitmap.PixelWidth * 3];

            for (int i = 0; i < bitmap.PixelHeight; i++)
            {
                // Hue resets at the start of every row, so every row sweeps the same range of
                // hues.
                double hue = 359;
                for (int j = 0; j < bitmap.PixelWidth; j++)
                {
                    double h = hue;
                    double s = saturation;
                    if (s == 0)
                    {
                        tempR = brightness;
                        tempG = brightness;
                        tempB = brightness;
                    }
                    else
                    {
                        // Splits the hue into one of six 60-degree sectors (i1) and the position f
                        // inside that sector; hue 150 gives i1 = 2 and f = 0.5, so red is p, green
                        // is the brightness and blue is t.
                        double fHTemp = h / 60;
                        int i1 = (int)Math.Floor(fHTemp);
                        double f = fHTemp - i1;

                        double p = brightness * (1 - s);
                        double q = brightness * (1 - s * f);
                        double t = brightness * (1 - s * (1 - f));

                        switch (i1)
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

                    int index = i * bitmap.PixelWidth * 3 + j * 3;
                    colors[index] = Convert.ToByte(tempG * 255);
                    colors[index + 1] = Convert.ToByte(tempB * 255);
                    colors[index + 2] = Convert.ToByte(tempR * 255);
                    hue -= beta;
                }
                saturation -= alpha;
            }
            bitmap.WritePixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), colors, 3 * bitmap.PixelWidth, 0);
        }

        /// <summary>
        /// Maps a pick on the 0 to 255 grid: X scales to a hue from 0 to 359, Y is inverted into
        /// saturation, and brightness stays fixed; X = 128, Y = 51 gives a hue of about 180.2 and a
        /// saturation of 0.8.
        /// </summary>
        public override Color ColorAtPoint(Point selectionPoint, double colorComponentValue)
        {
            double h = (359 * selectionPoint.X) / 255;
            double b = colorComponentValue;
            double s = 1 - (selectionPoint.Y / 255);

            return base.ColorFromHSB(h, s, b);
        }

        /// <summary>
        /// Uses the same mapping as ColorAtPoint but hands back the three components through the
        /// ref parameters instead of a color.
        /// </summary>
        public override void HSBAtPoint(Point selectionPoint, double colorComponentValue, ref double hue, ref double saturation, ref double brightness)
        {
            hue = (359 * selectionPoint.X) / 255;
            brightness = colorComponentValue;
            saturation = 1 - (selectionPoint.Y / 255);
        }

        public override Point PointFromColor(Color color)
        {
            // Reverses the pick mapping; hue 180 gives x = round(127.86) = 128, and saturation 0.5
            // gives y = 255 - 128 = 127, because Convert.ToInt32 rounds 127.5 to the even 128.
            int x = Convert.ToInt32(((HComponent(color) / 359) * 255));
            int y = 255 - Convert.ToInt32(SComponent(color) * 255);
            
            return new Point(x, y);
        }

        public override Point PointFromHSB(double hue, double saturation, double brightness)
        {
            int x = Convert.ToInt32((hue / 359) * 255);
            int y = 255 - Convert.ToInt32(saturation * 255);
            return new Point(x, y);
        }

        /// <summary>
        /// Reports brightness as a percentage of the largest channel; a largest channel of 128
        /// gives 50.2, which rounds to 50.
        /// </summary>
        public override int Value(Color color)
        {
            var actual = Math.Max(color.R, Math.Max(color.G, color.B));

            return Convert.ToInt32(actual * 100.0 / 255.0);
        }

        public override double MinValue => 0;

        public override double MaxValue => 100;

        public override HSBComponent ColorComponentType => HSBComponent.Brightness;

        /// <summary>
        /// True because the strip's rows are built from the current color's hue and saturation.
        /// </summary>
        public override bool IsNormalDependsOnColor => true;
    }
}
