/*
 * Pulls a toolbar split command out into a new roaming window at the cursor and leaves that window
 * captured for dragging. The shared FeedbackDrag.Lock flag makes a second call return while one is
 * active.
 */
using GuiElements.ToolBarTray.Model;
using GuiUtils;

namespace GuiElements.Common
{
    internal static class ToolButtonDecoupler
    {
        public static void Decouple(IWindow window, ToolBarSplitCommandModel commandModel)
        {
            if (FeedbackDrag.Lock)
            {
                return;
            }

            //Locks decoupling
            FeedbackDrag.Lock = true;

            try
            {
                var content = new DragDropContent
                                  {
                                      Content = commandModel
                                  };

                var roamingWindow = RoamingWindow.CreateExactlyAtCursor(window?.WindowLayoutManager, content, false);
                roamingWindow.Show();

                FeedbackDrag.RoamingWindow = roamingWindow;

                //Locking it for draging
                roamingWindow.IsCaptured = true;
            }
            catch (System.Exception)
            {
                // On failure the shared drag state is reset so later decouple calls are not
                // blocked, and the exception is rethrown.
                FeedbackDrag.RoamingWindow = null;
                FeedbackDrag.Lock = false;
                throw;
            }
        }
    }
}
