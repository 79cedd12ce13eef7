using System.Windows;
using System.Windows.Controls;

namespace GuiUtils.Test
{
    public static class UIElementExtentions
    {
        /// <summary>
        /// The centre of the element in screen (physical) pixels, as SetCursorPos takes it.
        /// </summary>
        public static WinAPI.POINT GetCenter(this UIElement element)
        {
            var center = element.PointToScreen(new Point(element.RenderSize.Width / 2, element.RenderSize.Height / 2));
            return new WinAPI.POINT((int)center.X, (int)center.Y);
        }

        /// <summary>
        /// A human-readable description for the test log: the element's or its data's own hint,
        /// else its tooltip text, else its data as text.
        /// </summary>
        public static string GetHint(this UIElement element)
        {
            if (element is ITestHintable hintable)
                return hintable.GetHint();
            var fe = element as FrameworkElement;
            if (fe?.DataContext is ITestHintable dataHint)
                return dataHint.GetHint();
            if (fe?.ToolTip is string toolTip)
                return toolTip;
            if (fe?.ToolTip is ToolTip tip && tip.Content is string tipText)
                return tipText;
            return (element as ContentControl)?.Content as string ?? string.Empty;
        }

        /// <summary>
        /// The element itself or its nearest ancestor that a scenario can name: one with a Uid, a
        /// virtual uid, or a tree item.
        /// </summary>
        public static UIElement FindNamedParent(this UIElement element)
        {
            DependencyObject current = element;
            while (current != null)
            {
                if (current is UIElement ui && (!string.IsNullOrEmpty(ui.Uid) || !string.IsNullOrEmpty(TestUtil.GetVirtualUid(ui)) || ui is TreeViewItem))
                    return ui;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }

        public static string ConstructFullUid(this UIElement element)
        {
            return CompoundUid.ConstructFullUid(element);
        }
    }
}
