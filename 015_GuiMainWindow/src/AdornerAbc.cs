using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace GuiMainWindow
{
	/// <summary>
	/// The frame that points the user at an element: the tool button WalkToToolButton found, or an
	/// element TestUtil reports outside test mode. A click on the element takes the frame away.
	/// </summary>
	public class AdornerAbc : Adorner
	{
		private static readonly Pen FramePen = new Pen(Brushes.OrangeRed, 2);

		private AdornerAbc(UIElement adornedElement) : base(adornedElement)
		{
			IsHitTestVisible = false;
		}

		public static void ChooseAbcAdorner(UIElement adornedElement)
		{
			var layer = AdornerLayer.GetAdornerLayer(adornedElement);
			if (layer == null)
			{
				return;
			}
			var adorner = new AdornerAbc(adornedElement);
			layer.Add(adorner);

			MouseButtonEventHandler remove = null;
			remove = (sender, e) => {
				adornedElement.PreviewMouseDown -= remove;
				layer.Remove(adorner);
			};
			adornedElement.PreviewMouseDown += remove;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			drawingContext.DrawRectangle(null, FramePen, new Rect(AdornedElement.RenderSize));
		}
	}
}
