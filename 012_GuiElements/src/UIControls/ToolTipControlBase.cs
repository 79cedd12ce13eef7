using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Base of the product's rich tool tips.
    /// </summary>
    public class ToolTipControlBase : ToolTip
    {
        static ToolTipControlBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolTipControlBase), new FrameworkPropertyMetadata(typeof(ToolTipControlBase)));
        }

        public ToolTipControlBase()
        {
        }
    }
}
