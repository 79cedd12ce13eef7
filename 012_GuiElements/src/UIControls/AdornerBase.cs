using System.Windows;
using System.Windows.Documents;

namespace GuiElements.UIControls
{
  /// <summary>
  /// Базовый класс украшений: украшение знает свой вид (Kind), по которому Property хранит
  /// и выбирает украшения элемента, и умеет копировать себя.
  /// </summary>
  public abstract class AdornerBase : Adorner
  {
    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="adornedElement">Элемент, к которому применяется украшение.</param>
    /// <param name="kind">Вид украшения.</param>
    protected AdornerBase(UIElement adornedElement, AdornerKind kind)
      : base(adornedElement)
    {
      Kind = kind;
      IsHitTestVisible = false;
    }

    /// <summary>
    /// Вид украшения.
    /// </summary>
    public AdornerKind Kind { get; }

    /// <summary>
    /// Копировать украшение.
    /// </summary>
    public abstract AdornerBase Clone();
  }
}
