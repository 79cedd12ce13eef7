/*
 * Tool button that lets left-button presses and releases keep routing after its own handling:
 * resetting Handled to false after the base call lets ancestors' ordinary handlers still receive
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace GuiElements.UIControls
{
    public class ToolButtonForSlider : ToolButton
    {
        public ToolButtonForSlider()
            : base()
        {
        }
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = false;
        }
        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            e.Handled = false;
        }
    }
}
