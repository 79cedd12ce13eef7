using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiUtils;

namespace GuiElements.Docking
{
  /// <summary>
  /// The splitter between two hub columns (or between a hub and its ribbon selector). It does not
  /// resize grid cells itself: a drag raises ResizeEvent, and the hub changes the width of the
  /// column beside it.
  /// </summary>
  public class DockingSplitter : GridSplitter
  {
    /// <summary>
    /// Width of the strip beside a splitter that still counts as "over the splitter" while a panel
    /// is dragged.
    /// </summary>
    public const double DockingAdditionalMouseOverSize = 6;

    public static readonly RoutedEvent ResizeEvent = EventManager.RegisterRoutedEvent("Resize",
      RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockingSplitter));

    public static readonly DependencyProperty IsAvailableProperty = DependencyProperty.Register("IsAvailable",
      typeof(bool), typeof(DockingSplitter), new FrameworkPropertyMetadata(true, OnIsAvailableChanged));

    public DockingSplitter()
    {
      Width = 4;
      HorizontalAlignment = HorizontalAlignment.Stretch;
      VerticalAlignment = VerticalAlignment.Stretch;
      ResizeBehavior = GridResizeBehavior.CurrentAndNext;
      AddHandler(DragDeltaEvent, new DragDeltaEventHandler(Splitter_DragDelta));
    }

    public bool ForRibbonSelector { get; set; }

    /// <summary>
    /// False while the hub is concealed (e.g. during a document switch): the splitter is hidden.
    /// </summary>
    public bool IsAvailable
    {
      get { return (bool)GetValue(IsAvailableProperty); }
      set { SetValue(IsAvailableProperty, value); }
    }

    private static void OnIsAvailableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((DockingSplitter)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
      if (e.Property == ResizeDirectionProperty && ResizeDirection == GridResizeDirection.Rows)
      {
        Width = double.NaN;
        Height = 4;
      }
    }

    private void Splitter_DragDelta(object sender, DragDeltaEventArgs e)
    {
      // The splitter sits in an item container, not in a grid, so the grid splitter's own
      // resizing does nothing; the hub resizes the column instead.
      e.Handled = true;
      var hub = this.GetParent<DockingHub>(null);
      int index = hub != null ? hub.Items.IndexOf(DataContext) : -1;
      if (index < 0)
      {
        return;
      }

      double delta = ResizeDirection == GridResizeDirection.Rows ? e.VerticalChange : e.HorizontalChange;
      RaiseEvent(new SplitterEventArgs(ResizeEvent, index, delta));
    }
  }
}
