using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Popup that stays attached to its owner window: while it is open it follows the window when
    /// the window moves or resizes, and it closes when the window is minimized.
    /// </summary>
    public class PopupEmbedded : Popup
    {
        private Window _ownerWindow;

        public PopupEmbedded()
        {
            AllowsTransparency = true;
        }

        /// <summary>
        /// The popup itself, for derived controls.
        /// </summary>
        protected Popup popup
        {
            get { return this; }
        }

        /// <summary>
        /// The element shown by the popup.
        /// </summary>
        public UIElement Content
        {
            get { return Child; }
            set { Child = value; }
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            _ownerWindow = Window.GetWindow(PlacementTarget ?? this);
            if (_ownerWindow != null)
            {
                _ownerWindow.LocationChanged += OwnerWindow_LocationChanged;
                _ownerWindow.SizeChanged += OwnerWindow_LocationChanged;
                _ownerWindow.StateChanged += OwnerWindow_StateChanged;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (_ownerWindow != null)
            {
                _ownerWindow.LocationChanged -= OwnerWindow_LocationChanged;
                _ownerWindow.SizeChanged -= OwnerWindow_LocationChanged;
                _ownerWindow.StateChanged -= OwnerWindow_StateChanged;
                _ownerWindow = null;
            }
        }

        /// <summary>
        /// Changing an offset makes the popup recompute its place relative to the target.
        /// </summary>
        public void UpdatePosition()
        {
            double offset = HorizontalOffset;
            HorizontalOffset = offset + 1;
            HorizontalOffset = offset;
        }

        private void OwnerWindow_LocationChanged(object sender, EventArgs e)
        {
            if (IsOpen)
            {
                UpdatePosition();
            }
        }

        private void OwnerWindow_StateChanged(object sender, EventArgs e)
        {
            if (_ownerWindow != null && _ownerWindow.WindowState == WindowState.Minimized)
            {
                IsOpen = false;
            }
        }
    }
}
