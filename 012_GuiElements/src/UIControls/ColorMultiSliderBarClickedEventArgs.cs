/*
 * Event data carrying one double Position, set once in the constructor and read-only to handlers
 * afterward.
 */
using System;

namespace GuiElements.UIControls
{
    public class ColorMultiSliderBarClickedEventArgs : EventArgs
    {
        public ColorMultiSliderBarClickedEventArgs(double position)
        {
            this.Position = position;
        }

        public double Position { get; private set; }
    }
}
