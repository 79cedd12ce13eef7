/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    public partial class ToleranceButton : UserControl
    {


        public ToleranceButton()
        {
            InitializeComponent();
        }
    }
}
