using GuiElements.Localization.Provider;
using GuiElements.Properties;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace GuiElements.UIControls
{
  /// <summary>
  /// Класс, реализующий украшение указывающее на неоднородность значений.
  /// </summary>
  internal class AdornerSeveralDifferent: AdornerBase
  {
    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="adornedElement">Элемент, к которому применяется украшение.</param>
    public AdornerSeveralDifferent(UIElement adornedElement)
      : base(adornedElement, AdornerKind.SeveralDifferentValues)
    {
    }

    /// <summary>
    /// Копировать украшение.
    /// </summary>
    /// <returns>Копия самого себя.</returns>
    public override AdornerBase Clone()
    {
      // The copy holds no state apart from the adorned element it is bound to.
      return new AdornerSeveralDifferent(AdornedElement);
    }

    /// <summary>
    /// Переопределенная функция прорисовки.
    /// </summary>
    /// <param name="drawingContext">Контекст дизайна.</param>
    protected override void OnRender(DrawingContext drawingContext)
    {
      // The hint is drawn only while the adorned element is enabled, so a disabled field shows
      // nothing.
      if (AdornedElement.IsEnabled == true)
      {
        //format text
        object fontSizeObject = Application.Current.FindResource("GeneralFontSize");
        // The font size, brush and font all come from application resources; if the font key is
        // missing, fontTypeFace.Source throws.
        SolidColorBrush textBrush = Application.Current.FindResource("TextBrush") as SolidColorBrush;
        FontFamily fontTypeFace = Application.Current.FindResource("PrincipalFont") as FontFamily;
        // The text is localized when each render runs, so it follows the current culture.
        FormattedText formatedText = new FormattedText(
          Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.String_SeveralDifferent, "Braverio"),
          CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(fontTypeFace.Source), (double)fontSizeObject,
          textBrush);

        //calculate text position
        double leftMargin = 5;
        // The text is centred vertically using DesiredSize rather than RenderSize. For a height of
        // 24 and text 16 high, top = 12 - 8 = 4.
        double top = this.DesiredSize.Height / 2 - formatedText.Height / 2;

        //draw text
        drawingContext.DrawText(formatedText, new Point(leftMargin, top));
      }
    }
  }
}
