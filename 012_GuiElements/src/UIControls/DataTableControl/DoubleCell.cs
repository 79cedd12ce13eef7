using System.Windows;
using System.Windows.Controls.Primitives;

namespace GuiElements.UIControls.DataTableControl
{
  /// <summary>
  /// Numeric table cell (DataContext: DoubleCellModel). Arrow keys and focus work as in Cell; its
  /// template's PART_ToleranceButton raises the bubbling ToleranceButtonClick event from the cell,
  /// which DataTableControl hands on with the cell's model.
  /// </summary>
  public class DoubleCell : Cell, IDataTableCell
  {
    public static readonly RoutedEvent ToleranceButtonClickEvent = EventManager.RegisterRoutedEvent(
      "ToleranceButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DoubleCell));

    public event RoutedEventHandler ToleranceButtonClick
    {
      add { AddHandler(ToleranceButtonClickEvent, value); }
      remove { RemoveHandler(ToleranceButtonClickEvent, value); }
    }

    private ButtonBase _toleranceButton;

    static DoubleCell()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleCell), new FrameworkPropertyMetadata(typeof(DoubleCell)));
    }

    public override void OnApplyTemplate()
    {
      if (_toleranceButton != null)
        _toleranceButton.Click -= ToleranceButton_Click;

      base.OnApplyTemplate();

      _toleranceButton = GetTemplateChild("PART_ToleranceButton") as ButtonBase;
      if (_toleranceButton != null)
        _toleranceButton.Click += ToleranceButton_Click;
    }

    private void ToleranceButton_Click(object sender, RoutedEventArgs e)
    {
      // The button's own click stops here, so the table's ButtonCell handler does not see it.
      e.Handled = true;
      RaiseEvent(new RoutedEventArgs(ToleranceButtonClickEvent, this));
    }

    public virtual TableCellType GetCellType()
    {
      return (DataContext as CellModel).CellType;
    }
  }
}
