/*
 * Roaming window for a dragged tree node, shown at the cursor without an overlay, and closed
 * through FeedbackDrag when the drag is cancelled.
 */
using System.Windows;
using GuiElements.LayoutManager;

namespace GuiElements.Common
{
    internal class RoamingTreeNode : RoamingWindow
    {
        internal static RoamingTreeNode CreateExactlyAtCursor(LayoutManager.LayoutManager layoutManager, FrameworkElement content)
        {
            return new RoamingTreeNode(layoutManager) { Content = content };
        }

        private RoamingTreeNode(LayoutManager.LayoutManager layoutManager)
            : base(layoutManager, RoamingWindowShowPolicy.cursor, true)
        {
        }

        public override void DragCancelled()
        {
            FeedbackDrag.CloseRoamingWindow(null);
        }

        public override bool NeedOverlay()
        {
            return false;
        }
    }
}
