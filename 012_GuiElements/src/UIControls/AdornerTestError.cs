using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GuiElements.UIControls
{
  /// <summary>
  /// Класс украшения для тестирования ошибок.
  /// </summary>
  internal class AdornerTestError: Adorner
  {
    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="adornedElement">Элемент, к которому применяется украшение.</param>
    public AdornerTestError(UIElement adornedElement) : base(adornedElement)
    {
    }

    /// <summary>
    /// Переопределенная функция прорисовки.
    /// </summary>
    /// <param name="drawingContext">Контекст дизайна.</param>
    protected override void OnRender(DrawingContext drawingContext)
    {
      // This uses the same full-bounds outline as AdornerError, but in a fixed colour that does
      // not depend on resources.
      Rect adornedElementRect = new Rect(new Point(0, 0), this.RenderSize);
      SolidColorBrush transparentBrush = new SolidColorBrush(Colors.Transparent);
      SolidColorBrush purpleBrush = new SolidColorBrush(Colors.DarkViolet);
      Pen redPen = new Pen(purpleBrush, 2);
      drawingContext.DrawRectangle(transparentBrush, redPen, adornedElementRect);
    }
  }
}
