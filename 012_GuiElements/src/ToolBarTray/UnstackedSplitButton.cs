using GuiElements.UIControls;
using GuiElements.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GuiElements.ToolBarTray
{
    /// <summary>
    /// unstacked split-button for toolbartray: button-part + popup-part
    /// the popup goes to the side, covering the unstacked segment
    /// </summary>
    sealed class UnstackedSplitButton : ToolSplitButton
    {
        /// <summary>
        /// determines the popup placements
        /// </summary>
        /// <param name="popupSize">the popup size</param>
        /// <param name="targetSize">the target size</param>
        /// <param name="offset">the offset</param>
        /// <returns>the array with the popup placements to calculate</returns>
        protected override CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            // Opens to the right, overlapping the button by 1 pixel; the second choice is to the
            // left, overlapping by 5 pixels. For a 200-wide popup that is (-195, 0).
            CustomPopupPlacement placementA = new CustomPopupPlacement(new Point(targetSize.Width - 1, 0.0), PopupPrimaryAxis.Horizontal);
            CustomPopupPlacement placementB = new CustomPopupPlacement(new Point(-popupSize.Width + 5, 0.0), PopupPrimaryAxis.Horizontal);
            return new[] { placementA, placementB };
        }
    }
}
