using System.Windows;

namespace GuiElements.Docking
{
  /// <summary>
  /// Raised by a DockingSplitter while it is dragged: Index is the splitter's position in its hub,
  /// Delta the distance dragged since the last event.
  /// </summary>
  public class SplitterEventArgs : RoutedEventArgs
  {
    public SplitterEventArgs(RoutedEvent routedEvent, int index, double delta) : base(routedEvent)
    {
      Index = index;
      Delta = delta;
    }

    public int Index { get; }

    public double Delta { get; }
  }
}
