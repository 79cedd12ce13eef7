using System.Windows;
using System.Windows.Media;
using GuiElements.UIControls;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    /// <summary>
    /// Frame of the element that holds the keyboard focus (Property.AdornKbdFocus).
    /// </summary>
    internal class AdornerKbdFocus : AdornerBase
    {
        public AdornerKbdFocus(UIElement adornedElement) : base(adornedElement, AdornerKind.KbdFocus)
        {
        }

        public override AdornerBase Clone()
        {
            return new AdornerKbdFocus(AdornedElement);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var brush = Application.Current?.TryFindResource("InputBorderFocusedBrush") as Brush ?? Brushes.SteelBlue;
            var rect = new Rect(AdornedElement.RenderSize);
            rect.Inflate(-0.5, -0.5);
            if (rect.Width > 0 && rect.Height > 0)
                drawingContext.DrawRectangle(null, new Pen(brush, 1), rect);
        }
    }

    /// <summary>
    /// Highlight of the element under the mouse (Property.AdornMouseOver).
    /// </summary>
    internal class AdornerMouseOver : AdornerBase
    {
        public AdornerMouseOver(UIElement adornedElement) : base(adornedElement, AdornerKind.MouseOver)
        {
        }

        public override AdornerBase Clone()
        {
            return new AdornerMouseOver(AdornedElement);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var brush = Application.Current?.TryFindResource("TreeFocusedBkgndHvrBrush") as Brush;
            if (brush != null)
                drawingContext.DrawRectangle(brush, null, new Rect(AdornedElement.RenderSize));
        }
    }

    /// <summary>
    /// Highlight of the element that stands for the current state (Property.AdornCurState).
    /// </summary>
    internal class AdornerCurState : AdornerBase
    {
        public AdornerCurState(UIElement adornedElement) : base(adornedElement, AdornerKind.CurState)
        {
        }

        public override AdornerBase Clone()
        {
            return new AdornerCurState(AdornedElement);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var brush = Application.Current?.TryFindResource("TreeFocusedBkgndSelBrush") as Brush;
            if (brush != null)
                drawingContext.DrawRectangle(brush, null, new Rect(AdornedElement.RenderSize));
        }
    }
}
