/*
 * Hosts a piece of content in a RoamingWindow subclass that always reads its data from the model
 * and never from the target's DataContext. Create builds the window at (0,0), sets its content and
 * registers it with the layout manager. Positions are kept two ways: Move and GetRect use logical
 * Left/Top, while MovePhysical and GetPhysicalRect work in physical units measured from the work
 * area's top-left corner, with DesiredSize as the size. When the work area's origin moves, the
 * window moves by the same amount, so it keeps its place relative to the work area.
 */
using System.Windows;
using GuiElements.LayoutManager;
using GuiUtils;
using System.Windows.Interop;

namespace GuiElements.Common
{
    /// <summary>
    /// Окно, внутри которого содержится контрол без границ окна, прямоугольником заполняющее весь экран,
    /// внутри которого находится сама панель
    /// </summary>
    internal class ConstraintsPanelWindow : RoamingWindow
    {
        /// <summary>
        /// Нужно игнорировать TargetChanged и брать данные всегда из modelData, а не из target.DataContext.
        /// </summary>
        public override bool IgnoreDataContextChange 
        {
            get => true;
        }  

        #region Конструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        private ConstraintsPanelWindow(LayoutManager.LayoutManager layoutManager, Point coordinates)
            : base(layoutManager, coordinates, true)
        {
            // Set after the base constructor runs, overriding any value the base assigned.
            AllowsTransparency = false;
        }

        protected override void OnWorkAreaGeometryChanged(Rect oldRect, Rect newRect)
        {
            base.OnWorkAreaGeometryChanged(oldRect, newRect);
            // Only a shift of the origin moves the window; a pure resize gives zero deltas and
            // leaves it alone. Example: old Left 0, new Left 40 and window Left 100 give a new
            // Left of 140.
            var xDelta = newRect.Left - oldRect.Left;
            var yDelta = newRect.Top - oldRect.Top;
            if (xDelta != 0 || yDelta != 0)
            {
                var oldRoamingRect = GetRect();
                var newLeft = oldRoamingRect.Left + xDelta;
                var newTop = oldRoamingRect.Top + yDelta;
                Move(newLeft, newTop);
            }
        }

        #endregion

        #region Методы

        internal static ConstraintsPanelWindow Create(LayoutManager.LayoutManager layoutManager, FrameworkElement content)
        {
            // Starts at (0,0); the content is set before the window is registered, so the layout
            // manager receives it already filled.
            ConstraintsPanelWindow result = new ConstraintsPanelWindow(layoutManager, new Point(0.0, 0.0));
            result.Content = content;
            layoutManager.Add(result, true);
            return result;
        }

        internal void MovePhysical(int left, int top)
        {
            // The offset is relative to the work area, so left = 0, top = 0 puts the window at the
            // work area's corner. Position and size pass through DPIAwareness before going to
            // WinAPI.MoveWindow.
            var workArea = WindowLayoutManager.WorkAreaRect;
            var h = new WindowInteropHelper(this);
            WinAPI.MoveWindow(h.Handle,
                (int)DPIAwareness.ScaleToPhysicalX(workArea.Left) + left,
                (int)DPIAwareness.ScaleToPhysicalY(workArea.Top) + top,
                (int)DPIAwareness.ScaleToPhysicalX(DesiredSize.Width), (int)DPIAwareness.ScaleToPhysicalY(DesiredSize.Height),
                true);
        }

        internal void Move(double left, double top)
        {
            Left = left;
            Top = top;
        }

        internal Rect GetPhysicalRect()
        {
            // Mirrors MovePhysical: it subtracts the work-area origin before converting to
            // physical units.
            var workArea = WindowLayoutManager.WorkAreaRect;
            return new Rect(
                DPIAwareness.ScaleToPhysicalX(Left - workArea.Left),
                DPIAwareness.ScaleToPhysicalY(Top - workArea.Top),
                DPIAwareness.ScaleToPhysicalX(DesiredSize.Width),
                DPIAwareness.ScaleToPhysicalY(DesiredSize.Height));
        }

        internal Rect GetRect()
        {
            // Logical, absolute coordinates, in the same space that Move and
            // OnWorkAreaGeometryChanged use.
            return new Rect(Left, Top, DesiredSize.Width, DesiredSize.Height);
        }

        #endregion
    }
}
