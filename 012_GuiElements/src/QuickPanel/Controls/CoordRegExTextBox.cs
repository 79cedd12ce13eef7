/*
 * A regex-filtered coordinate text box that raises CoordGotFocus on focus, runs the base focus
 * handling, then scrolls its text back to the start.
 */
using System;
using System.Windows;
using GuiElements.UIControls;

namespace GuiElements.QuickPanel.Controls
{
    internal class CoordRegExTextBox : RegExTextBox
    {
        public event Action CoordGotFocus;

        public CoordRegExTextBox()
        {
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Groups whatever subscribers change, the base handling and the scroll into one change
            // block.
            BeginChange();
            
            CoordGotFocus?.Invoke();

            base.OnGotFocus(e);
            ScrollToHome();
            EndChange();
        }
    }
}
