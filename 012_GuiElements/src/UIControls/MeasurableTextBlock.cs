/*
 * Text block that reports the width its text needs, rounded down, and caches it until Text changes
 * by ordinal comparison. Empty or null text yields 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    internal class MeasurableTextBlock : TextBlock
    {
        public double MeasureTextWidth()
        {
            if (string.CompareOrdinal(_textCache, Text) != 0)
            {
                _textCache = Text;
                _measuredWidthCache = 0.0;
                if (!string.IsNullOrEmpty(Text))
                {
                    // Measuring against infinite space gives the width of the text without
                    // wrapping or trimming.
                    _measuredWidthCache = Math.Floor(MeasureOverride(new Size(double.PositiveInfinity, double.PositiveInfinity)).Width);
                    MeasureOverride(
                        new Size(ActualWidth, ActualHeight));
                }
            }

            return _measuredWidthCache;
        }

        private string _textCache;
        private double _measuredWidthCache;
    }
}
