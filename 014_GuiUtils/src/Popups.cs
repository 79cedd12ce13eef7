using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiUtils.Test;

namespace GuiUtils
{
    /// <summary>
    /// The popups open on the UI thread, found through their popup roots.
    /// </summary>
    public static class Popups
    {
        /// <summary>
        /// The most recently opened popup that is not a tooltip; null when none is open.
        /// </summary>
        public static Popup OpenedPopup =>
            TestUtil.EnumeratePopups(true).Select(content => (content as FrameworkElement)?.Parent as Popup).LastOrDefault(p => p != null);

        public static bool IsPopupOpen => OpenedPopup != null;

        public static bool IsToolTipOpened()
        {
            return TestUtil.EnumeratePopups(false).Any(content => content is ToolTip);
        }
    }
}
