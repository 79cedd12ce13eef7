/*
 * Labels a tick bar with numbers: after the base ticks render, one integer label per step from
 * Minimum to Maximum is centred over its position across the width left after ReservedSpace.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Globalization;

namespace GuiElements.UIControls
{
    public class LabeledTickBar : TickBar
    {
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            var renderSize = new Size(ActualWidth, ActualHeight);
            renderSize.Width -= ReservedSpace;
            int numberOfTicksInt = (int)((Maximum - Minimum) / TickFrequency);
            // E.g. Minimum 0, Maximum 10, TickFrequency 2 and 100 usable pixels give 5 steps of 20
            // pixels, so six labels 0 to 10 are drawn, starting half of ReservedSpace in from the
            // left.
            double tickFold = renderSize.Width * TickFrequency / (Maximum - Minimum);

            FormattedText ft = null;

            for (var i = 0; i <= numberOfTicksInt; i++)
            {
                var xTick = i * tickFold + (ReservedSpace * 0.5);
                ft = new FormattedText(
                    Convert.ToString(Convert.ToInt32(Minimum + (TickFrequency * i)), 10),
                    CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight,
                    new Typeface("Verdana"),
                    8,
                    Brushes.Black);

                var x = ft.Width / 2;

                dc.DrawText(ft, new Point(xTick - x, 2));
            }
        }
    }
}
