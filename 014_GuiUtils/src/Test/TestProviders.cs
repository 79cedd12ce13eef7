using System.Collections.Generic;
using System.Windows;

namespace GuiUtils.Test
{
    /// <summary>
    /// New size and position of a resized panel or window, or the new column widths of a table.
    /// </summary>
    public class ResizeInfo
    {
        public ResizeInfo(double newWidth, double newHeight, Point newTopLeft)
        {
            NewWidth = newWidth;
            NewHeight = newHeight;
            NewTopLeft = newTopLeft;
            NewColumnWidths = new List<double>();
        }

        public ResizeInfo(List<double> newColumnWidths)
        {
            NewColumnWidths = newColumnWidths;
        }

        public double NewWidth { get; }
        public double NewHeight { get; }
        public Point NewTopLeft { get; }
        public List<double> NewColumnWidths { get; }
    }

    /// <summary>
    /// A control that can replay a recorded resize.
    /// </summary>
    public interface ITestResizeProvider
    {
        void Resize(ResizeInfo resizeInfo);
    }

    /// <summary>
    /// A control whose items can be reordered by sliding; replays a recorded slide.
    /// </summary>
    public interface ITestSlidingProvider
    {
        void StartTestSliding(UIElement dragWidget);
        void SlidingMove(int dropIndex);
    }

    /// <summary>
    /// An element or model that gives a human-readable hint for the test log.
    /// </summary>
    public interface ITestHintable
    {
        string GetHint();
    }

    /// <summary>
    /// A control that can replay a recorded drag and drop.
    /// </summary>
    public interface ITestDragDropProvider
    {
        void PrepareTestDragDropData();
        void DragMoving(Point movingPoint);
        void PreDrop(Point dropPoint);
    }
}
