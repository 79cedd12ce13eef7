using System.Windows;
using System.Windows.Media;
using GuiElements.UIControls;

namespace GuiElements.Common
{
    /// <summary>
    /// Adorner that frames an element with a colored border over an optional background; the
    /// substrate is painted first, so a half-transparent background keeps one look on any panel.
    /// </summary>
    internal class AdornerColoredBorder : AdornerBase
    {
        public AdornerColoredBorder(UIElement adornedElement) : base(adornedElement, AdornerKind.ColoredBorder)
        {
            IsHitTestVisible = false;
        }

        public AdornerColoredBorder(UIElement adornedElement, SolidColorBrush borderBrush) : this(adornedElement)
        {
            BorderBrush = borderBrush;
        }

        public SolidColorBrush SubstrateBrush { get; set; }

        public SolidColorBrush BackgroundBrush { get; set; }

        public SolidColorBrush BorderBrush { get; set; }

        public double BorderThickness { get; set; } = 1.0;

        public override AdornerBase Clone()
        {
            return new AdornerColoredBorder(AdornedElement, BorderBrush)
            {
                SubstrateBrush = SubstrateBrush,
                BackgroundBrush = BackgroundBrush,
                BorderThickness = BorderThickness
            };
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect rect = new Rect(AdornedElement.RenderSize);
            if (SubstrateBrush != null)
                drawingContext.DrawRectangle(SubstrateBrush, null, rect);
            if (BackgroundBrush != null)
                drawingContext.DrawRectangle(BackgroundBrush, null, rect);
            if (BorderBrush != null && BorderThickness > 0)
            {
                double half = BorderThickness / 2;
                rect.Inflate(-half, -half);
                if (rect.Width > 0 && rect.Height > 0)
                    drawingContext.DrawRectangle(null, new Pen(BorderBrush, BorderThickness), rect);
            }
        }
    }
}
