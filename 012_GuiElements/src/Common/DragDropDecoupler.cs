using GuiElements.LayoutManager;
using System;
using System.Windows;

namespace GuiElements.Common
{
    /// <summary>
    /// Выделяем и закрепляем модель вкладки, которая перетаскивается, в отдельное окно, перекрывающее родное окно
    /// </summary>
    internal static class DragDropDecoupler
    {
        /// <summary>
        /// Подготовить модель к перетаскиванию
        /// </summary>
        /// <param name="layoutManager"></param>
        /// <param name="model">Обьект, который будем "отрывать"</param>
        public static void Decouple(LayoutManager.LayoutManager layoutManager, Common.Models.BaseModel model)
        {
            // The Lock flag lets only one decoupling run at a time; a second call while a drag is
            // active does nothing.
            if (!FeedbackDrag.Lock && model != null && layoutManager != null)
            {
                FeedbackDrag.Lock = true;

                try
                {
                    DragDropContent content = new DragDropContent()
                    {
                        Content = model                        
                    };
                    RoamingWindow window = RoamingWindow.CreateExactlyAtCursor(layoutManager, content, false);
                    window.Owner = layoutManager.ChromeWnd;
                    // The window is shown before it becomes the feedback window and is captured,
                    // so it follows the cursor from its first position.
                    window.Show();
                    FeedbackDrag.RoamingWindow = window;
                    window.IsCaptured = true;
                }
                catch (Exception)
                {
                    // Исключение, связанное с перетаскиванием. timeStamps - пусто.
                    // Скорей всего появляется окно Loading при перетаскивании и поэтому возникает исключение. Ловлю и сбрасываю все.
                    FeedbackDrag.CloseRoamingWindow(null);
                    FeedbackDrag.Reset();
                }
            }
        }
    }
}
