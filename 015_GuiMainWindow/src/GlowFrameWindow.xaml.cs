/*
 * Provides a frame window whose edge and corner thumbs resize and move its Owner window, plus a
 * message hook on its own native handle. Each drag delta handler adjusts the owner's bounds by the
 * thumb's change, and the hook swallows one kind of show message. Owner must be set before any
 * thumb is dragged.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace GuiMainWindow
{
    public partial class GlowFrameWindow
    {
        public GlowFrameWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The native handle first exists at this point, so the hook can only be attached from
            // this override onward.
            var hwndSource = PresentationSource.FromVisual(this) as HwndSource;

            hwndSource.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Handle window messages.

            const Int32 WM_SHOWWINDOW = 0x0018;

            if (msg == WM_SHOWWINDOW)
            {
                const Int32 SW_PARENTOPENING = 3;
                const Int32 SHOW = 1;

                // Only the show caused by the parent opening is marked handled, which stops
                // default processing of it; every other message returns zero unhandled.
                if ((long)wParam == SHOW && (long)lParam == SW_PARENTOPENING)
                {
                    handled = true;

                    return IntPtr.Zero;
                }
            }

            return IntPtr.Zero;
        }

        private void Left_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Left moves with the pointer while Width shrinks by the same amount, keeping the
            // right edge fixed: Left 100, Width 400 and a change of -10 give Left 90, Width 410,
            // with the right edge still at 500.
            Owner.Left += e.HorizontalChange;
            Owner.Width -= e.HorizontalChange;
        }

        private void Top_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            Owner.Top += e.VerticalChange;
            Owner.Height -= e.VerticalChange;
        }

        /// <summary>
        /// Right and bottom edges change only the size, so the owner's origin stays where it is.
        /// </summary>
        private void Right_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            Owner.Width += e.HorizontalChange;
        }

        private void Bottom_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            Owner.Height += e.VerticalChange;
        }

        private void TopLeft_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            Owner.Left += e.HorizontalChange;
            Owner.Width -= e.HorizontalChange;
            Owner.Top += e.VerticalChange;
            Owner.Height -= e.VerticalChange;
        }

        private void TopRight_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            Owner.Width += e.HorizontalChange;
            Owner.Top += e.VerticalChange;
            Owner.Height -= e.VerticalChange;
        }

        private void BottomRight(object sender, DragDeltaEventArgs e)
        {
            Owner.Width += e.HorizontalChange;
            Owner.Height += e.VerticalChange;
        }

        private void BottomLeft_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            Owner.Left += e.HorizontalChange;
            Owner.Width -= e.HorizontalChange;
            Owner.Height += e.VerticalChange;
        }
    }
}
