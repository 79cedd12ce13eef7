/*
 * A popup context menu that opens at the mouse cursor and closes on Escape or a system key, or
 * when a command-executed event bubbles up from its content. The command handler is attached in
 * OnOpened and removed in OnClosed, so it is only active while the menu is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using static GuiUtils.WinAPI;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Interaction logic for ContextMenuEx.xaml
    /// </summary>
    public partial class ContextMenuEx : PopupEmbedded
    {
        RoutedEventHandler _executedHandler;
        public ContextMenuEx()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            CustomPopupPlacementCallback = DetermineLocation;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Key.System is reported while Alt is involved, such as Alt or F10.
            if (e.Key == Key.Escape || e.Key == Key.System)
            {
                IsOpen = false;
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            RemoveHandler(Property.CommandExecutedEvent, _executedHandler);
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // The delegate is kept in a field so OnClosed can remove this same instance.
            _executedHandler = new RoutedEventHandler(CommandExecutedHandler);
            AddHandler(Property.CommandExecutedEvent, _executedHandler);
        }

        CustomPopupPlacement[] DetermineLocation(Size popupSize, Size targetSize, Point offset)
        {
            POINT point;
            if (GetCursorPos(out point))
            {
                Point pos = Window.GetWindow(this).PointToScreen(new Point(0, 0));
                // Cursor screen position minus the window's screen origin, e.g. cursor (500,300)
                // and window at (100,50) gives (400,250).
                Point _ul = new Point(point.X - pos.X, point.Y - pos.Y);
                return new CustomPopupPlacement[] { new CustomPopupPlacement(_ul, PopupPrimaryAxis.Horizontal) };
            }
            else
                return new CustomPopupPlacement[] { new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.Horizontal) };
        }

        void CommandExecutedHandler(object sender, RoutedEventArgs e)
        {
            // Any command run from inside the menu closes it.
            IsOpen = false;
        }
    }
}
