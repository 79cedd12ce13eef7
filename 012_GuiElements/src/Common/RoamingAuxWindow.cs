using System.Windows;

namespace GuiElements.Common
{
    /// <summary>
    /// Минимальная заготовка окна, которая позволяет изолированно выполнить определенное действие независимо от того, какой слой
    /// размещен в нижележащем окне либо выполняется в простом окне. Содержимое устанавливает вызывающий код.
    /// </summary>
    internal class RoamingAuxWindow : RoamingWindow
    {
        #region Constructor & finalizer

        /// <summary>
        /// Instances come only from CreateInCoordinates, which turns the point into screen
        /// coordinates and registers the window.
        /// </summary>
        private RoamingAuxWindow(GuiElements.LayoutManager.LayoutManager layoutManager, Point coordinates)
            : base(layoutManager, coordinates, true)
        {
            // не прозрачный фон
            this.AllowsTransparency = false;
        }
        #endregion

        #region Public fields

        /// <summary>
        /// The window keeps its content when its DataContext changes; the caller owns the content.
        /// </summary>
        public override bool IgnoreDataContextChange
        {
            get
            {
                return true;
            }
        }

        #endregion

        /// <summary>
        /// Заменяет предварительное размещение в точке coordintates на абсолютное размещение поверх рабочей области родительского Layout Manager
        /// </summary>
        internal static RoamingAuxWindow CreateInCoordinates(GuiElements.LayoutManager.LayoutManager layoutManager, FrameworkElement content, Point coordinates)
        {
            // coordinates are relative to the work area: with the work area at (100, 50), the
            // point (10, 20) becomes (110, 70) on screen.
            Point screenCoordinates = new Point(layoutManager.WorkAreaRect.Left + coordinates.X,
                                                layoutManager.WorkAreaRect.Top + coordinates.Y);

            RoamingAuxWindow window = new RoamingAuxWindow(layoutManager, screenCoordinates)
            {
                Content = content,
            };

            layoutManager.Add(window, true);

            return window;
        }
    }
}
