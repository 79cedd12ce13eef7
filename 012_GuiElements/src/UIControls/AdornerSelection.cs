/*
 * Paints a selection marker over an element as two 2-pixel horizontal lines spanning the rendered
 * width. The marker takes no hit tests, so clicks pass through to the adorned element. Aliased
 * edges and pixel snapping keep the lines crisp.
 */
using System.Windows;
using System.Windows.Media;

namespace GuiElements.UIControls {
    internal class AdornerSelection : AdornerBase {

        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register("Brush", typeof(SolidColorBrush), typeof(AdornerSelection),
                new FrameworkPropertyMetadata(default(SolidColorBrush), FrameworkPropertyMetadataOptions.AffectsRender));

        public SolidColorBrush Brush {
            get { return (SolidColorBrush)GetValue(AdornerSelection.BrushProperty); }
            set { SetValue(AdornerSelection.BrushProperty, value); }
        }

        private double _topLineY;
        private double _height;
        public AdornerSelection(UIElement adornedElement, double height, double topLineY) : base(adornedElement, AdornerKind.SelectionPropertiesTree) {
            IsHitTestVisible = false;
            UseLayoutRounding = false;
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            SnapsToDevicePixels = true;
            _topLineY = topLineY;
            _height=height;
            // The resource reference re-resolves the brush when the theme resource changes, and
            // AffectsRender then triggers a redraw.
            SetResourceReference(BrushProperty, "RegularTreeBorderFocusedBrush");
        }

        protected override void OnRender(DrawingContext drawingContext) {
            var pen = new Pen(Brush, 2);
            drawingContext.DrawLine(pen, new Point(0, _topLineY), new Point(RenderSize.Width, _topLineY));
            // The second line is drawn at the height value. For example, topLineY 0 and height 20
            // give lines at y=0 and y=20.
            drawingContext.DrawLine(pen, new Point(0, _height), new Point(RenderSize.Width, _height));
        }
        public override AdornerBase Clone() {
            // Arguments go in constructor order, height then topLineY, so the copy draws the same
            // two lines.
            return new AdornerSelection(AdornedElement, _height, _topLineY);
        }
    }
}
