/*
 * Arranges as a normal Grid, but if the base arrange throws InvalidOperationException it reports
 * the full offered size, so layout carries on instead of failing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    internal class PrudentGrid : Grid
    {
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            
            Size size;
            try
            {
                size = base.ArrangeOverride(arrangeSize);
            }
            catch (InvalidOperationException)
            {
                size = arrangeSize;
            }
            return size;
        }
    }
}
