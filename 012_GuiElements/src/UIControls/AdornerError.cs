using GuiElements.Utils;
using System.Windows;
using System.Windows.Media;

namespace GuiElements.UIControls
{
  /// <summary>
  /// Класс, реализующий украшение для ошибок и предупреждений.
  /// </summary>
  internal class AdornerError: AdornerBase
  {
    /// <summary>
    /// Используемая при создании кисть.
    /// </summary>
    private readonly Brush _brush;
    /// <summary>
    /// Тип ошибки украшения.
    /// </summary>
    private ValidationErrorTypeEnum _errType;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="adornedElement">Элемент, к которому применяется украшение.</param>
    /// <param name="errorType">Тип ошибки для создаваемого украшения.</param>
    public AdornerError(UIElement adornedElement, ValidationErrorTypeEnum errorType)
      : base(adornedElement, AdornerKind.Error)
    {
      // Only Warning and Error pick a brush; any other error type leaves _brush null, so the pen
      // draws no visible outline.
      if (errorType == ValidationErrorTypeEnum.Warning)
      {
        // The brush comes from application resources, so Application.Current must exist and hold
        // this key before construction.
        _brush = Application.Current.Resources["TextBoxWarningBorderBrush"] as Brush;
      }
      else if (errorType == ValidationErrorTypeEnum.Error)
      {
        _brush = Application.Current.Resources["TextBoxErrorBorderBrush"] as Brush;
      }

      // The type is kept so that Clone can rebuild an adorner that resolves the same brush.
      _errType = errorType;
    }

    /// <summary>
    /// Копировать украшение.
    /// </summary>
    /// <returns>Копия самого себя.</returns>
    public override AdornerBase Clone()
    {
      // The copy is bound to the same adorned element and looks its brush up again instead of
      // sharing this one.
      return new AdornerError(AdornedElement, _errType);
    }

    /// <summary>
    /// Переопределенная функция прорисовки.
    /// </summary>
    /// <param name="drawingContext">Контекст дизайна.</param>
    protected override void OnRender(DrawingContext drawingContext)
    {
      // The rectangle covers the whole adorner, so the 2-pixel pen is centred on its edge and half
      // of the stroke falls outside it.
      Rect adornedElementRect = new Rect(new Point(0, 0), this.RenderSize);
      SolidColorBrush transparentBrush = new SolidColorBrush(Colors.Transparent);
      Pen pen = new Pen(_brush, 2);
      drawingContext.DrawRectangle(transparentBrush, pen, adornedElementRect);
    }
  }
}
