using System;
using System.Windows.Media;

using GuiElements.ApplicationModels;

namespace GuiElements.ModePanel
{
  /// <summary>
  /// Описание элемента панели режимов
  /// </summary>
  public class ModeButtonDescription : IEquatable<ModeButtonDescription>
  {
    /// <summary>
    /// Идентификатор команды, которая будет запущена при нажатии
    /// </summary>
    public int Command { get; set; }

    /// <summary>
    /// Символ иконки
    /// </summary>
    public string IconSymbol { get; set; }

    /// <summary>
    /// Шрифт иконки
    /// </summary>
    public FontFamily IconFont { get; set; }

    /// <summary>
    /// Триггренное состояние иконки (неактивна, активна, выделена)
    /// </summary>
    public DocumentModeStateIconEnum State { get; set; }

    /// <summary>
    /// "Ручка" обработчика события, генерируемого Компасом. Определяет действия для обновления состояния элемента в режиме документа
    /// </summary>
    public IntPtr BraverioEventHandler { get; set; }

    /// <summary>
    /// All other properties keep their default values until they are set.
    /// </summary>
    public ModeButtonDescription(Int32 command)
    {
      Command = command;
    }

    /// <summary>
    /// Equality depends only on Command. The icon, state and handler are ignored.
    /// </summary>
    public bool Equals(ModeButtonDescription other)
    {
      return other.Command == Command;
    }
  }
}
