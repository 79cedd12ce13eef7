using System.Windows;
using System.Windows.Media;

namespace GuiElements.UIControls
{
  /// <summary>
  /// Класс, реализующий украшение для окантовки красной линией.
  /// </summary>
  internal class AdornerRedBorder: AdornerBase
  {
    /// <summary>
    /// Кисть для создания украшения.
    /// </summary>
    private readonly Brush _brush;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="adornedElement">Элемент, к которому применяется украшение.</param>
    public AdornerRedBorder(UIElement adornedElement) : base(adornedElement, AdornerKind.RedBorder)
    {
      // It uses the same resource key as the error adorner, so both show one colour, but this one
      // draws only two lines.
      _brush = Application.Current.Resources["TextBoxErrorBorderBrush"] as Brush;
    }

    /// <summary>
    /// Копировать украшение.
    /// </summary>
    /// <returns>Копия самого себя.</returns>
    public override AdornerBase Clone()
    {
      // The copy looks the brush up again from resources rather than sharing this one.
      return new AdornerRedBorder(AdornedElement);
    }

    /// <summary>
    /// Переопределенная функция прорисовки.
    /// </summary>
    /// <param name="drawingContext">Контекст дизайна.</param>
    protected override void OnRender(DrawingContext drawingContext)
    {
      // This brush is never passed to a drawing call; only the pen below is used.
      SolidColorBrush _transparentBrush = new SolidColorBrush(Colors.Transparent);
      Pen pen = new Pen(_brush, 1.5);
      // Only the top and bottom edges are drawn, with no side lines. For a 100x24 element these
      // are lines from (0,0) to (100,0) and from (0,24) to (100,24).
      drawingContext.DrawLine(pen, new Point(0, 0), new Point(RenderSize.Width, 0));
      drawingContext.DrawLine(pen, new Point(0, RenderSize.Height),
        new Point(RenderSize.Width, RenderSize.Height));
    }
  }
}
