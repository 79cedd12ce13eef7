using System.Windows;
using System.Windows.Controls;
using GuiUtils;

namespace GuiElements.UIControls 
{
    internal partial class ToolTipExControl : ToolTipControlBase
    {
        public ToolTipExControl() 
        {
            InitializeComponent();
            Loaded += ToolTipExControl_Loaded;
        }

        private void ToolTipExControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded, once the tooltip sits in the visual tree. If no border named
            // PART_ToolTipBorder is found, the padding keeps its styled value.
            var border = VisualTreeHelper.GetParent<Border>(this, "PART_ToolTipBorder");
            if (border != null)
            {
                //Force setting the padding of the ToolTip to 0,
                //because the padding is missing when read from the XAML and set via a style
                border.Padding = new Thickness(0);
            }
        }
    }
}
