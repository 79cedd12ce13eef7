using System.Windows;
using System.Windows.Input;

namespace GuiElements.Utils
{
    /// <summary>
    /// Pointer tests on framework elements.
    /// </summary>
    public static class FrameworkElementEx
    {
        /// <summary>
        /// True when the mouse pointer lies within the element's bounds, widened on each side by
        /// dx and dy (negative values narrow them). A hidden element never has the pointer over it.
        /// </summary>
        public static bool IsMouseOverThis(this FrameworkElement element, double dx = 0, double dy = 0)
        {
            if (element == null || !element.IsVisible)
                return false;

            Point position = Mouse.GetPosition(element);
            return position.X >= -dx && position.Y >= -dy &&
                   position.X < element.ActualWidth + dx && position.Y < element.ActualHeight + dy;
        }
    }
}
