/*
 * Routed event data for spin control events, adding a read-only flag, fixed at construction, that
 * tells handlers whether the change was incremental.
 */
using System.Windows;

namespace GuiElements.UIControls
{
    internal class SpinControlEventArgs : RoutedEventArgs
    {
        readonly bool _isIncrementalChange;

        public SpinControlEventArgs(RoutedEvent e, bool isIncrementalChange)
            : base(e)
        {
            this._isIncrementalChange = isIncrementalChange;
        }

        public bool IsIncrementalChange
        {
            get { return _isIncrementalChange; }
        }
    }
}
