/*
 * Implements the hue channel of an HSB picker. It draws a vertical strip of fully saturated, fully
 * bright hues, and a plane where saturation runs across and brightness runs down for one hue.
 * ColorAtPoint and HSBAtPoint turn a pick on a 0 to 255 grid into a color or HSB values.
 * PointFromColor and PointFromHSB place a color or HSB triple back on that grid. The strip never
 * reads the color passed in, so IsNormalDependsOnColor is false.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GuiElements.Utils.ColorUtils
{
    class Hue : ColorComponent
    {
        public override void UpdateNormalBitmap(WriteableBitmap bitmap, Color color)
        {
            // Hue starts at 359 on the top row and drops by 360/Height per row; a height of 200
            // gives 1.8 degrees per row.
            double dBeta = 360 / (double)bitmap.Height;
            double hue = 359;

            byte[] colors = new byte[bitmap.PixelHeight * bitmap.PixelWidth * 3];

            for (int i = 0; i < bitmap.PixelHeight; i++)
            {
                // Saturation and brightness are fixed at 1, so the strip shows pure hues whatever
                // color is passed in.
                Color rowColor = ColorFromHSB(hue, 1, 1);
                for (int j = 0; j < bitmap.PixelWidth; j++)
                {
                    int index = i * bitmap.PixelWidth * 3 + j * 3;
                    colors[index] = rowColor.B;
                    colors[index + 1] = rowColor.G;
                    colors[index + 2] = rowColor.R;
                }
                hue -= dBeta;
            }
            bitmap.WritePixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), colors, 3 * bitmap.PixelWidth, 0);
        }

        public override void UpdateColorPlaneBitmap(WriteableBitmap bitmap, double normalComponentValue)
        {
            // Saturation rises from 0 on the left by 1/PixelWidth per column; brightness falls
            // from 1 on the top row by 1/PixelHeight per row.
            double beta = 1 / (double)bitmap.PixelWidth;
            double alpha = 1 / (double)bitmap.PixelHeight;

            double brightness = 1;

            double tempR = 0;
            double tempG = 0;
            double tempB = 0;

            // The plane's hue is 359 minus the channel value, so a value of 59 draws the plane at
            // hue 300.
            double hue = 359 - normalComponentValue;

            byte[] colors = new byte[bitmap.PixelHeight * bitmap.PixelWidth * 3];

            for (int i = 0; i < bitmap.PixelHeight; i++)
            {
                // Saturation resets at the start of each row, so column 0 of every row takes the s
                // == 0 branch and is a grey at that row's brightness.
                double saturation = 0;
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
                        // Six 60-degree sectors; hue 300 gives i1 = 5 and f = 0, so q equals v,
                        // and the pixel is red v, green p, blue v, which is magenta fading toward
                        // white as saturation drops.
                        double fHTemp = h / 60;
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

                    // Same row-major layout of three bytes per pixel that the strip uses, so the
                    // stride passed to WritePixels is 3 * PixelWidth.
                    int index = i * bitmap.PixelWidth * 3 + j * 3;
                    colors[index] = Convert.ToByte(tempG * 255);
                    colors[index + 1] = Convert.ToByte(tempB * 255);
                    colors[index + 2] = Convert.ToByte(tempR * 255);
                    saturation += beta;
                }
                brightness -= alpha;
            }

            bitmap.WritePixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), colors, 3 * bitmap.PixelWidth, 0);
        }


        /// <summary>
        /// Hue is the channel value unchanged; X maps to saturation and Y, inverted, maps to
        /// brightness on the 0 to 255 grid, so X = 51, Y = 0 gives saturation 0.2 at full
        /// brightness.
        /// </summary>
        public override Color ColorAtPoint(Point selectionPoint, double colorComponentValue)
        {
            double h = colorComponentValue;
            double b = 1 - (selectionPoint.Y / 255);
            double s = selectionPoint.X / 255;

            return base.ColorFromHSB(h, s, b);
        }

        public override void HSBAtPoint(Point selectionPoint, double colorComponentValue, ref double hue, ref double saturation, ref double brightness)
        {
            hue = colorComponentValue;
            brightness = 1 - (selectionPoint.Y / 255);
            saturation = selectionPoint.X / 255;
        }

        /// <summary>
        /// Places a color by its saturation and brightness alone; pure red, RGB (255, 0, 0), has
        /// both equal to 1 and lands at (255, 0).
        /// </summary>
        public override Point PointFromColor(Color color)
        {
            int x = Convert.ToInt32(SComponent(color) * 255);
            int y = 255 - Convert.ToInt32(BComponent(color) * 255);

            return new Point(x, y);
        }

        public override Point PointFromHSB(double hue, double saturation, double brightness)
        {
            int x = Convert.ToInt32(saturation * 255);
            int y = 255 - Convert.ToInt32(brightness * 255);
            return new Point(x, y);
        }

        /// <summary>
        /// Rounds the degrees from HComponent to the nearest whole number.
        /// </summary>
        public override int Value(Color color)
        {
            return Convert.ToInt32(HComponent(color));
        }

        public override double MinValue => 0;

        /// <summary>
        /// Hue is reported in degrees, while brightness and saturation are reported as percentages.
        /// </summary>
        public override double MaxValue => 359;

        public override HSBComponent ColorComponentType => HSBComponent.Hue;


        public override bool IsNormalDependsOnColor => false;
    }
}
