namespace GuiElements.Panels.Model
{
  using Utils = GuiElements.Localization.Provider.Utils;
  using GuiElements.Commands;
  using GuiElements.Common;
  using GuiElements.Common.Models;
  using GuiElements.Localization.Provider;
  using GuiElements.Properties;
  using GuiElements.Utils;
  using GuiResources;
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Data;
  using System.Linq;
  using ParameterControls;

  /// <summary>
  /// Класс, предоставляющий доступ к данным, представляющим параметр в виде свойства, таких как объект-модель
  /// и ViewModel. В том числе содержти базовый функционал для табличного
  /// представления данных и их оформления.
  /// </summary>
  public class ParamPropertiesGridModel : BaseGridModel
  {
    private IntPtr _masterTreePtr;
    private int _lastEditedColumn;
    private int _lastEditedRow;
    private ObservableCollection<MenuItem> _contextMenuItems;
    private bool _isContextMenuDisplayed;
    private int _groupColumn = -1;
    private ParamPropCellDesignation _designationCell;
    private DesignationCellInitializerDelegate _designationCellInitializer;

    /// <inheritdoc />
    public ParamPropertiesGridModel()
      : base()
    {
      table = new DataTable();
    }

    /// <summary>
    /// Возвращает модель ячейки обозначения.
    /// </summary>
    public ParamPropCellDesignation DesignationCellModel
    {
      get => _designationCell;
    }

    /// <summary>
    /// Возвращает последний редактированный столбец.
    /// </summary>
    public int LastEditedColumn
    {
      get => _lastEditedColumn;
      internal set => _lastEditedColumn = value;
    }

    /// <summary>
    /// Возвращает последнюю редактированную строку.
    /// </summary>
    public int LastEditedRow
    {
      get => _lastEditedRow;
      internal set => _lastEditedRow = value;
    }

    /// <summary>
    /// Очистка контекстного меню параметра.
    /// </summary>
    public void ClearContextMenu()
    {
      // The menu collection is created lazily. ContextMenuItems stays null until one of these menu
      // methods is called at least once.
      if (_contextMenuItems == null)
      {
        _contextMenuItems = new ObservableCollection<MenuItem>();
      }
      else
      {
        _contextMenuItems.Clear();
      }
    }

    /// <summary>
    /// Добавление пункта меню.
    /// </summary>
    /// <param name="menuItemID"> Идентификатор пункта меню.</param>
    /// <param name="header"> Текст пункта меню.</param>
    public void AddContextMenuItem(int menuItemID, string header)
    {
      if (_contextMenuItems == null)
      {
        _contextMenuItems = new ObservableCollection<MenuItem>();
      }

      // Every item's command carries this model's Id and the menu item id, so a single handler for
      // CONTEXT_MENU_COMMAND can tell which grid and which item was chosen.
      _contextMenuItems.Add(new MenuItem()
      {
        Header = header,
        Command = new ProcessCommandParams(ProcessMessages.CONTEXT_MENU_COMMAND, Id, menuItemID),
      });
    }

    /// <summary>
    /// Добавление разделителя контекстного меню.
    /// </summary>
    public void AddContextMenuSeparator()
    {
      if (_contextMenuItems == null)
      {
        _contextMenuItems = new ObservableCollection<MenuItem>();
      }

      _contextMenuItems.Add(new Separator());
    }

    /// <summary>
    /// Возвращает коллекцию пунктов контекстного меню.
    /// </summary>
    public ObservableCollection<MenuItem> ContextMenuItems
    {
      get => _contextMenuItems;
    }

    /// <summary>
    /// Возвращает значение, открыто ли контестное меню.
    /// </summary>
    public bool IsContextMenuDisplayed
    {
      get => _isContextMenuDisplayed;
      set => _isContextMenuDisplayed = value;
    }

    /// <summary>
    /// Возвращает метод-инициализатор ячейки UV-обозначения.
    /// </summary>
    public DesignationCellInitializerDelegate DesignationCellInitializer
    {
      get => _designationCellInitializer;
      private set => _designationCellInitializer = value; 
    }

    /// <summary>
    /// Добавление столбца данных.
    /// </summary>
    /// <param name="columnID">Идентификатор столбца данных. Уникален в рамках модели данных.</param>
    /// <param name="caption">Заголовок колонки.</param>
    /// <param name="toolTip">Текст подсказки.</param>
    /// <param name="isReadOnly">Признак, доступен ли столбец только для чтения.</param>
    /// <returns> 
    ///   <c>true</c> - столбец успешно добавлен, <para><c>false</c> иначе.</para>
    /// </returns>
    public bool AddColumn(string columnID, string caption,
      string toolTip = null, bool isReadOnly = false, ParamGridColumnWidthEnum columnWidth = ParamGridColumnWidthEnum.M)
    {
      // Column ids are compared ordinally, which is case-sensitive. A duplicate id leaves the
      // table untouched and returns false.
      if (table.Columns.OfType<DataColumn>().Any(n => string.CompareOrdinal(n.ColumnName, columnID) == 0))
      {
        return false;
      }

      DataColumn column = new DataColumn(columnID, typeof(ParamPropCellBase));
      // When no tooltip is given, the caption doubles as the tooltip.
      column.ExtendedProperties.Add(EXT_PROPS_COLUMN_TIP,
        toolTip == null ? caption : toolTip);
      column.Caption = caption;
      column.ReadOnly = isReadOnly;
      column.ExtendedProperties.Add(EXT_PROPS_COLUMN_WIDTH, columnWidth);
      table.Columns.Add(column);

      return true;
    }

    /// <summary>
    /// Привязка модели данных к ячейке.
    /// </summary>
    /// <param name="column">Идентификатор колонки, в которую привязываем.</param>
    /// <param name="row">Идентификатор строки, в которую привязываем.</param>
    /// <param name="cellModel">Модель данных.</param>
    /// <param name="isReadOnlyCell">
    /// <c>true</c> - ячейка доступна только для чтения, <para><c>false</c> иначе.</para>
    /// </param>
    /// <returns> 
    ///   <c>true</c> - если удалось установить связь, <para><c>false</c> иначе.</para>
    /// </returns>
    public bool AssignCell(int column, int row, ParamPropCellBase cellModel, bool isReadOnlyCell = false)
    {
      // Columns are checked against the column count, but rows are not bounded: any row index past
      // the end grows the table with empty rows up to it. A negative column or row is not guarded
      // here.
      if (column >= table.Columns.Count)
      {
        return false;
      }

      while (row >= table.Rows.Count)
      {
        table.Rows.Add(table.NewRow());
      }

      // A column created with isReadOnly rejects writes at the DataTable level. So the flag is
      // lifted for the single assignment below and restored afterwards, and the cell itself is
      // marked read-only instead.
      bool isReadOnly = table.Columns[column].ReadOnly;
      if (isReadOnly)
      {
        table.Columns[column].ReadOnly = false;
        isReadOnlyCell = true;
      }

      cellModel.IsReadOnly = isReadOnlyCell;

      // Row and column coordinates are stamped into the cell only in test mode. Outside it they
      // keep whatever values the cell already had.
      if (GuiSettings.ProductInfo.IsTestMode)
      {
        cellModel.Row = row;
        cellModel.Column = column;
      }

      table.Rows[row][column] = cellModel;
      // This restores the column's original read-only flag, so the column stays writable only for
      // the moment of assigning the cell model.
      table.Columns[column].ReadOnly = isReadOnly;

      return true;
    }

    /// <summary>
    /// Установка возможности редактирования ячейки таблицы.
    /// </summary>
    /// <param name="column">Идентификатор колонки.</param>
    /// <param name="row">Идентификатор строки.</param>
    /// <param name="isReadOnly">
    ///   <c>true</c> отправить ячейку в read-only, <para><c>false</c> иначе.</para>
    /// </param>
    public void SetCellReadOnly(int column, int row, bool isReadOnly)
    {
      // Indexes out of range, and cells that hold no ParamPropCellBase, are silently ignored.
      if (row < table.Rows.Count && column < table.Columns.Count)
      {
        if (table.Rows[row][column] is ParamPropCellBase item)
        {
          item.IsReadOnly = isReadOnly;
        }
      }
    }

    /// <summary>
    /// Задать стили и картинку для заголовка таблицы
    /// </summary>
    /// <param name="columnIndex">Колоноки.</param>
    /// <param name="icon">Иконка.</param>
    /// <param name="font">Шрифт с иконками.</param>
    public void AssignColumnHeaderIconFont(int columnIndex, int icon, string font)
    {
      // Out-of-range column indexes are ignored. The icon is always written, but the font is kept
      // unchanged when null or empty is passed.
      if (columnIndex >= table.Columns.Count)
      {
        return;
      }

      if (table.Columns[columnIndex].ExtendedProperties.ContainsKey(EXT_PROPS_COLUMN_ICON))
      {
        table.Columns[columnIndex].ExtendedProperties[EXT_PROPS_COLUMN_ICON] = icon;
      }
      else
      {
        table.Columns[columnIndex].ExtendedProperties.Add(EXT_PROPS_COLUMN_ICON, icon);
      }

      if (!string.IsNullOrEmpty(font))
      {
        if (table.Columns[columnIndex].ExtendedProperties.ContainsKey(EXT_PROPS_COLUMN_ICON_FONT))
        {
          table.Columns[columnIndex].ExtendedProperties[EXT_PROPS_COLUMN_ICON_FONT] = font;
        }
        else
        {
          table.Columns[columnIndex].ExtendedProperties.Add(EXT_PROPS_COLUMN_ICON_FONT, font);
        }
      }
    }

    /// <summary>
    /// Очистка значения после того, как значение установлено.
    /// </summary>
    public override void ClearValue()
    {
      base.ClearValue();
      // The base state is cleared first, then all rows are removed from the table. The column
      // definitions are kept.
      TableData.Clear();
    }

    /// <summary>
    /// Создание ячейки текстового значения параметра.
    /// </summary>
    /// <param name="text">Значение ячейки.</param>
    /// <param name="regExMask">Правило валидации значения, по которому будут фильтроваться вводимые символы.</param>
    /// <returns>Модель ячейки.</returns>
    public ParamPropCellBase CreateParamPropCell(string text, string regExMask = ".*")
    {
      return new ParamPropCellText(text, regExMask);
    }

    /// <summary>
    /// Создание ячейки числового значения параметра.
    /// </summary>
    /// <param name="value">Значение ячейки.</param>
    /// <param name="validator">Правило валидации значения.</param>
    /// <param name="spin">Шаг, с которым изменяется значение ячейки.</param>
    /// <param name="regExMask">Правило валидации значения, по которому будут фильтроваться вводимые символы.</param>
    /// <returns>Модель ячейки.</returns>
    public ParamPropCellBase CreateParamPropCell(
      double? value,
      double spin = 1.0,
      Validator validator = null,
      string regExMask = "^-?\\d*(\\.|,)?\\d*")
    {
      // When no validator is given, a default NumericRangeValidator is used. The default mask
      // allows an optional minus sign and either '.' or ',' as the decimal separator.
      validator = validator == null ? new NumericRangeValidator() : validator;

      return new ParamPropCellNumeric(value, validator, spin, regExMask);
    }

    /// <summary>
    /// Создание ячейки булева значения параметра со значениями Да/Нет.
    /// </summary>
    /// <param name="isChecked">Установленное значение.</param>
    /// <returns>Модель ячейки.</returns>
    public ParamPropCellBase CreateParamPropCell(bool? isChecked)
    {
      return new ParamPropCellBool(isChecked);
    }

    /// <summary>
    /// Создание ячейки комбо-строки.
    /// </summary>
    /// <param name="selectedID">Идентфикатор значения</param>
    /// <param name="items">Набор элементов комбо-строки. Каждый в виде пары: идентификатор элемента - данные пункта списка.</param>
    /// <returns>Модель ячейки.</returns>
    public ParamPropCellBase CreateParamPropCell(int selectedID = -1, ParamPropCellComboItem[] items = null)
    {
      return new ParamPropCellCombo(selectedID, items);
    }

    /// <summary>
    /// Создает ячейку ссылки.
    /// </summary>
    /// <param name="text"> Текст ссылки.</param>
    /// <returns> Ячейка ссылки.</returns>
    public ParamPropCellBase CreateParamPropLinkCell(string text)
    {
      return new ParamPropCellLink(text);
    }

    /// <summary>
    /// Создание ячейки числового значения с выпадающий списком.
    /// </summary>
    /// <param name="sorted">
    /// <c> true </c> - список в выпадающей панели отсортирован, <para><c> false </c> иначе.</para>
    /// </param>
    /// <param name="addExisting">
    /// <c> true </c> - список содержит значение введенное пользователем, <para><c> false </c> иначе.</para>
    /// </param>
    /// <param name="spin">Шаг, с которым изменяется значение ячейки при нажатии на кнопки вверх/вниз.</param>
    /// <param name="validator">Правило валидации значения.</param>
    /// <param name="regExMask">Правило валидации значения, по которому будут фильтроваться вводимые символы.</param>
    /// <returns>Модель ячейки.</returns>
    public ParamPropCellBase CreateParamPropComboCell(bool sorted, bool addExisting, double spin = 1.0,
      Validator validator = null, string regExMask = "^-?\\d*(\\.|,)?\\d*")
    {
      validator = validator == null ? new NumericRangeValidator() : validator;

      return new ParamPropCellNumericCombo(sorted, addExisting, validator, spin, regExMask);
    }

    /// <summary>
    /// Создание ячейки значения параметра цвет цвет.
    /// </summary>
    /// <returns>Модель ячейки.</returns>
    public ParamPropCellBase CreateParamPropColorCell()
    {
      return new ParamPropCellColor();
    }

    /// <summary>
    /// Создание ячейки обозначения с несколькими полями ввода.
    /// </summary>
    /// <param name="designationCellInitializer">Метод инициализатор, вызывается при открытии popup окна.</param>
    /// <param name="designationText">Полное текстовое представление обозначения.</param>
    /// <param name="baseText">Текст первого поля обозначения.</param>
    /// <param name="numberText">Текст второго поля обозначения.</param>
    /// <param name="additionalNumber">Текст третьего поля обозначения.</param>
    /// <param name="key">Текст четвертого поля обозначения.</param>
    /// <param name="baseCaption">Каюшка первого поля обозначения.</param>
    /// <param name="numberCaption">Каюшка второго поля обозначения.</param>
    /// <param name="additionalNumberCaption">Каюшка третьего поля обозначения.</param>
    /// <param name="keyCaption">Каюшка четвертого поля обозначения.</param>
    /// <param name="separatorF">Разделитель первого поля.</param>
    /// <param name="separatorM">Разделитель второго поля.</param>
    /// <param name="separatorL">Разделитель третьего поля.</param>
    /// <param name="commandId">Идентификатор команды на возможность доступа к изменению стратегии обозначений.</param>
    /// <param name="buttonResId">Текст кнопки, открывающей popup окно редактирования обозначения.</param>
    /// <param name="baseVisibility">Видимость первого поля обозначения.</param>
    /// <param name="numberVisibility">Видимость второго поля обозначения.</param>
    /// <param name="additionalNumberVisibility">Видимость третьего поля обозначения.</param>
    /// <param name="keyVisibility">Видимость четвертого поля обозначения.</param>
    /// <param name="separatorFVisibility">Видимость первого разделителя.</param>
    /// <param name="separatorMVisibility">Видимость второго разделителя</param>
    /// <param name="separatorLVisibility">Видимость третьего разделителя.</param>
    public ParamPropCellBase CreateParamPropCell(DesignationCellInitializerDelegate designationCellInitializer,
      string designationText, string baseText, string numberText, string additionalNumber, string key,
      string baseCaption, string numberCaption, string additionalNumberCaption, string keyCaption,
      string separatorF, string separatorM, string separatorL, uint commandId, string buttonResId,
      bool baseVisibility = true, bool numberVisibility = true, bool additionalNumberVisibility = true,
      bool keyVisibility = true, bool separatorFVisibility = true, bool separatorMVisibility = true,
      bool separatorLVisibility = true)
    {
      // Only one designation cell is kept per grid. Creating another one replaces both the stored
      // cell and the initializer, so OpenDesignationPopup always acts on the most recent one.
      DesignationCellInitializer = designationCellInitializer;
      _designationCell = new ParamPropCellDesignation(designationText, baseText, numberText, additionalNumber, key, baseCaption,
        numberCaption, additionalNumberCaption, keyCaption, separatorF, separatorM, separatorL, commandId, buttonResId, Id, baseVisibility,
        numberVisibility, additionalNumberVisibility, keyVisibility, separatorFVisibility, separatorMVisibility, separatorLVisibility);
      return _designationCell;
    }

    /// <summary>
    /// Создание popup окна редактирования обозначения.
    /// </summary>
    /// <param name="designationField">Идентификатор активного поля обозначения.</param>
    /// <param name="caretPos">Позиция каретки в активном поле.</param>
    public void OpenDesignationPopup(DesignationField designationField, int caretPos)
    {
      // If no designation cell has been created yet, the call does nothing.
      if(_designationCell != null)
      {
        _designationCell.OpenPopup(designationField, caretPos);
      }
    }

    /// <summary>
    /// Учитывать групровку столбца при обработке данных ячейки.
    /// </summary>
    /// <param name="row"> Идентификатор группируемой строки.</param>
    /// <returns> Индекс строки в таблице.</returns>
    internal int GetRowIndex(System.Windows.Controls.DataGridRow row)
    {
      // Without grouping, the visual row index equals the table row index. With grouping, the
      // visual order differs, so the index is looked up through the bound DataRow instead. The
      // method returns -1 if the row item is not a DataRowView.
      if (this.GroupColumn < 0)
      {
        return row.GetIndex();
      }

      int result = -1;
      if (row.Item is DataRowView)
      {
        DataRow dataRow = (row.Item as DataRowView).Row;
        if (dataRow != null)
        {
          result = TableData.Rows.IndexOf(dataRow);
        }
      }

      return result;
    }

    /// <summary>
    /// Возвращает указатель на мастер-модель.
    /// </summary>
    public IntPtr MasterTreePtr
    {
      get => _masterTreePtr;
      set => _masterTreePtr = value;
    }

    /// <summary>
    /// Номер столбца, по которому выполняется группировка.
    /// </summary>
    public int GroupColumn
    {
      get => _groupColumn;
      set
      {
        // Values at or beyond the column count are ignored without notification. A negative value
        // such as -1 is accepted and turns grouping off.
        if (value >= table.Columns.Count)
        {
          return;
        }

        _groupColumn = value;

        NotifyPropertyChanged("GroupColumn");
      }
    }
  }

  /// <summary>
  /// Модель ячейки с текстовыми данными.
  /// </summary>
  public sealed class ParamPropCellText : ParamPropCellBase
  {
    #region Fields

    private string _text;

    private readonly int _MAX_LENGTH = 1024;
    private bool _isLinkValue;

    #endregion Fields

    #region Init

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="text">Внутренний текст.</param>
    public ParamPropCellText(string text)
    {
      _text = text;
      _isLinkValue = false;
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="text">Внутренний текст.</param>
    /// <param name="regExMask">Рег. выражение для валидации текста.</param>
    public ParamPropCellText(string text, string regExMask) : this(text)
    {
      RegExMask = regExMask;
    }

    #endregion Init

    #region Public properties / functions

    /// <inheritdoc />
    public override ParamPropCellTypeEnum ParamPropCellType
    {
      get => ParamPropCellTypeEnum.String;
    }

    /// <summary>
    /// Внутренний текст.
    /// </summary>
    public string Text
    {
      get => _text;
      set
      {
        // Assigning null throws here because Length is read on it. Values longer than MaxLength
        // (1024) are silently ignored rather than truncated.
        if ((value.Length <= MaxLength) && (value != _text))
        {
          _text = value;

          // Any real text edit drops the link flag, so the cell stops being shown as a link once
          // the user changes its text.
          if(IsLinkValue)
          { 
            IsLinkValue = false; 
          }

          NotifyPropertyChanged("Text");
        }
      }
    }

    /// <summary>
    /// Максимальная длина данных в ячейке.
    /// </summary>
    public int MaxLength
    {
      get => _MAX_LENGTH;
      // The setter ignores its value on purpose, so MaxLength is always 1024. The empty setter
      // keeps the property settable, for example for two-way bindings.
      set { }
    }

    /// <summary>
    /// Признак, что строка содержит данные в виде ссылки.
    /// </summary>
    public bool IsLinkValue
    {
      get => _isLinkValue;
      set
      {
        if (value != _isLinkValue)
        {
          _isLinkValue = value;

          NotifyPropertyChanged("IsLinkValue");
        }
      }
    }

    /// <summary>
    /// Запрашивает копию колонки.
    /// </summary>
    /// <returns>Копия колонки.</returns>
    public override object Clone()
    {
      // Clone builds a ParamGridColumnText carrying only the text and the mask. The link flag and
      // the read-only and error states are not copied.
      return new ParamGridColumnText(_text, RegExMask);
    }

    #endregion Public properties / functions
  }
 
  /// <summary>
  /// Модель параметра с размещаемым окном.
  /// </summary>
  public class ParamWndHostModel : ParameterControlModel
  {
    private bool _destroyed;

    /// <inheritdoc />
    public ParamWndHostModel() : base()
    {
    }

    /// <summary>
    /// Надо ли удалять обработчик окна.
    /// </summary>
    public bool Destroyed
    {
      get => _destroyed;
      set
      {
        if (_destroyed != value)
        {
          _destroyed = value;

          NotifyPropertyChanged(nameof(Destroyed));
        }
      }
    }
  }

  /// <summary>
  /// Модель логического свойства со значениями Да/Нет.
  /// </summary>
  public class PropertyBooleanModel : PropertyEditFieldModel
  {
    /// <inheritdoc />
    public PropertyBooleanModel() : base()
    {
      PropValueType = ControlValueType.String;

      // The list holds exactly two localized strings. The true and false values are stored as
      // these display strings, not as bool.
      AddToValuesList(Utils.LocText(Resources.Property_Bool_Yes, "Braverio"));
      AddToValuesList(Utils.LocText(Resources.Property_Bool_No, "Braverio"));
    }

    /// <inheritdoc />
    public override void SetValue(object value)
    {
      if(value != null)
      { 
        // The value must be a boxed bool, or the cast throws. Null leaves the current value
        // unchanged.
        PropertyValue = BooleanToString((bool)value);
        Value = PropertyValue;
      }
    }

    /// <inheritdoc />
    public override object GetValue()
    {
      PropertyValue = Value;
      // This also copies the edited Value back into PropertyValue. Any string other than the
      // localized "yes", including an empty string after ClearValue, reads as false.
      return StringToBoolean((string)Value);
    }

    /// <inheritdoc />
    public override void ClearValue()
    {
      PropertyValue = string.Empty;
      Value = string.Empty;
    }

    /// <summary>
    /// Сменить значение на противоположное.
    /// </summary>
    public void InvertValue()
    {
      // An empty or unrecognised value counts as false, so inverting it produces "yes".
      bool val = StringToBoolean((string)Value);
      Value = BooleanToString(!(val));
    }

    #region private
    //Перевести bool значение в строку
    private string BooleanToString(bool value)
    {
      if (!value)
      {
        return Utils.LocText(Resources.Property_Bool_No, "Braverio");
      }

      return Utils.LocText(Resources.Property_Bool_Yes, "Braverio");
    }

    //Перевести строку в bool значение
    private bool StringToBoolean(string value)
    {
      // The comparison is exact and culture-bound. A value stored under a different UI language
      // than the current one is read as false.
      return value == Utils.LocText(Resources.Property_Bool_Yes, "Braverio") ? true : false;
    }
    #endregion
  }

  /// <summary>
  /// Модель свойства с выбором цвета.
  /// </summary>
  public class PropertyColorModel : PropertyControlModel
  {
    private System.Windows.Media.Color _value;
    private bool _docColorEnabled;
    private bool _isColorDefault;
    private System.Windows.Media.Color _defaultColor;
    private bool _isDifferentValues;

    /// <inheritdoc />
    public PropertyColorModel() : base()
    {
      _value = System.Windows.Media.Colors.Transparent;
      _defaultColor = System.Windows.Media.Colors.Transparent;
      _isColorDefault = false;
      IsSimpleTemplate = false;
    }

    /// <summary>
    /// Возможность редактирования цвета документа.
    /// </summary>
    public bool DocColorEnabled
    {
      get => _docColorEnabled;
      set
      {
        if(value != _docColorEnabled)
        {
          _docColorEnabled = value;

          NotifyPropertyChanged("DocColorEnabled");
        }
      }
    }

    /// <summary>
    /// Признак, что используемый цвет задан по умолчанию, т.е. получен из стиля редактора.
    /// </summary>
    public bool IsColorDefault
    {
      get => _isColorDefault;
      set
      {
        if (value != _isColorDefault)
        {
          _isColorDefault = value;

          NotifyPropertyChanged("IsColorDefault");
        }
      }
    }

    /// <summary>
    /// Цвет используемый по-умолчанию.
    /// </summary>
    public System.Windows.Media.Color DefaultColor
    {
      get => _defaultColor;
      set
      {
        if (value != _defaultColor)
        {
          _defaultColor = value;

          NotifyPropertyChanged("DefaultColor");
        }
      }
    }

    /// <summary>
    /// Выбранный цвет.
    /// </summary>
    public System.Windows.Media.Color Value
    {
      get => _value;
      set
      {
        if(value != _value)
        {
          _value = value;

          NotifyPropertyChanged("Value");
        }
      }
    }

    /// <inheritdoc />
    public bool IsDifferentValues
    {
      get => _isDifferentValues;
      set
      {
        _isDifferentValues = value;

        NotifyPropertyChanged(nameof(IsDifferentValues));
      }
    }

    /// <inheritdoc />
    public override void SetValue(object value)
    {
      if (value != null)
      {
        // Setting a concrete value clears the mixed-values state. This property notifies even when
        // the value is unchanged.
        IsDifferentValues = false;

        // Events are suspended so that a value pushed in from outside is not reported back as a
        // user change.
        DisableEvent();
        // The value must be a boxed Color. Its alpha is dropped and rebuilt by FromRgb as fully
        // opaque, so Transparent turns into opaque black.
        System.Windows.Media.Color color = (System.Windows.Media.Color)value;
        Value = System.Windows.Media.Color.FromRgb(color.R, color.G, color.B);
        EnableEvent();
      }
    }

    /// <inheritdoc />
    public override object GetValue()
    {
      return Value;
    }
  }

  /// <summary>
  /// Модель свойства обозначения.
  /// </summary>
  public sealed class PropertyDesignationModel : PropertyControlModel, IDesignationControlModel
  {
    #region Fields

    private string _designationText;
    private string _base;
    private string _firstSeparator;
    private string _number;
    private string _midSeparator;
    private string _additionalNumber;
    private string _key;
    private string _lastSeparator;
    private string _baseCaption;
    private string _numberCaption;
    private string _additionalNumberCaption;
    private string _keyCaption;
    private bool _additionalNumberVisibility;
    private bool _keyVisibility;
    private bool _separatorMVisibility;
    private bool _separatorLVisibility;
    private FontButtonModel _buttonModel;
    #endregion Fields

    #region Metods

    /// <summary>
    /// Делегат клика по кнопке, открывает popup окно редактирования обозначения.
    /// </summary>
    public BtnClickedDelegate BtnClicked
    { get; set; }
    
    /// <summary>
    /// Делегат клика по тексту поля обозначения, открывает popup окно редактирования обозначения.
    /// </summary>
    public TextClickedDelegate TextClicked
    { get; set; }

    /// <summary>
    /// Делегат, который устанавливает позицию каретки определенного поля обозначения.
    /// </summary>
    public SetCaretPosDelegate SetCaretPos
    { get; set; }

    #endregion Metods

    #region Init

    /// <summary>
    /// Конструктор.
    /// </summary>
    public PropertyDesignationModel() : base()
    {
      _additionalNumberVisibility = false;
      _keyVisibility = false;
      _separatorMVisibility = false;
      _separatorLVisibility = false;
      _buttonModel = new FontButtonModel()
      {
        Command = null,
        Visibility = System.Windows.Visibility.Collapsed
      };
      IsSimpleTemplate = false;
    }

    #endregion Init

    /// <inheritdoc />
    public override uint Id
    {
      get => base.Id;
      set
      {
        base.Id = value;
        // Every Id change rebuilds NewValueCommand, so update requests always carry the current
        // Id. Set Id before binding to NewValueCommand.
        NewValueCommand = new PropertyCommandParams(Id);
      }
    }

    /// <summary>
    /// Запрос на обновление значения обозначения.
    /// </summary>
    public CommandParams NewValueCommand
    { get; set; }

    /// <summary>
    /// Полное текстовое представление обозначения.
    /// </summary>
    public string DesignationText
    {
      get => _designationText;
      set
      {
        if(_designationText != value)
        {
          _designationText = value;

          NotifyPropertyChanged("DesignationText");
        }
      }
    }

    /// <summary>
    /// Каюшка первого поля обозначения.
    /// </summary>
    public string BaseTextCaption
    {
      get => _baseCaption;
      set
      {
        if(_baseCaption != value)
        {
          _baseCaption = value;

          NotifyPropertyChanged("BaseTextCaption");
        }
      }
    }

    /// <summary>
    /// Каюшка второго поля обозначения.
    /// </summary>
    public string NumberCaption
    {
      get => _numberCaption;
      set
      {
        if(_numberCaption != value)
        {
          _numberCaption = value;

          NotifyPropertyChanged("NumberCaption");
        }
      }
    }

    /// <summary>
    /// Каюшка третьего поля обозначения.
    /// </summary>
    public string AdditionalNumberCaption
    {
      get => _additionalNumberCaption;
      set
      {
        if(_additionalNumberCaption != value)
        {
          _additionalNumberCaption = value;

          NotifyPropertyChanged("AdditionalNumberCaption");
        }
      }
    }

    /// <summary>
    /// Каюшка четвертого поля обозначения.
    /// </summary>
    public string DocumentKeyCaption
    {
      get => _keyCaption;
      set
      {
        if(_keyCaption != value)
        {
          _keyCaption = value;

          NotifyPropertyChanged("DocumentKeyCaption");
        }
      }
    }

    /// <summary>
    /// Текст первого поля обозначения.
    /// </summary>
    public string BaseText
    {
      get => _base;
      set
      {
        if(_base != value)
        {
          _base = value;

          NotifyPropertyChanged("BaseText");
        }
      }
    }

    /// <summary>
    /// Разделитель первого поля.
    /// </summary>
    public string FirstSeparator
    {
      get => _firstSeparator;
      set
      {
        if(_firstSeparator != value)
        {
          _firstSeparator = value;

          NotifyPropertyChanged("FirstSeparator");
        }
      }
    }

    /// <summary>
    /// Текст второго поля обозначения.
    /// </summary>
    public string Number
    {
      get => _number;
      set
      {
        if(_number != value)
        {
          _number = value;

          NotifyPropertyChanged("Number");
        }
      }
    }

    /// <summary>
    /// Разделитель второго поля.
    /// </summary>
    public string MidSeparator
    {
      get => _midSeparator;
      set
      {
        if(_midSeparator != value)
        {
          _midSeparator = value;

          NotifyPropertyChanged("MidSeparator");
        }
      }
    }

    /// <summary>
    /// Текст третьего поля обозначения.
    /// </summary>
    public string AdditionalNumber
    {
      get => _additionalNumber;
      set
      {
        if(_additionalNumber != value)
        {
          _additionalNumber = value;

          NotifyPropertyChanged("AdditionalNumber");
        }
      }
    }

    /// <summary>
    /// Разделитель третьего поля.
    /// </summary>
    public string LastSeparator
    {
      get => _lastSeparator;
      set
      {
        if(_lastSeparator != value)
        {
          _lastSeparator = value;

          NotifyPropertyChanged("LastSeparator");
        }
      }
    }

    /// <summary>
    /// Текст четвертого поля обозначения.
    /// </summary>
    public string DocumentKey
    {
      get => _key;
      set
      {
        if (_key != value)
        {
          _key = value;

          NotifyPropertyChanged("DocumentKey");
        }
      }
    }

    /// <summary>
    /// Видимость первого поля обозначения.
    /// </summary>
    public bool BaseVisibility
    {
      // The first field, the first separator and the second field are always visible. Only the
      // later fields and separators can be toggled.
      get => true;
    }

    /// <summary>
    /// Видимость первого разделителя.
    /// </summary>
    public bool SeparatorFVisibility
    {
      get => true;
    }

    /// <summary>
    /// Видимость второго поля обозначения.
    /// </summary>
    public bool NumberVisibility
    {
      get => true;
    }

    /// <summary>
    /// Видимость второго разделителя.
    /// </summary>
    public bool SeparatorMVisibility
    {
      get => _separatorMVisibility;
      set
      {
        if (_separatorMVisibility != value)
        {
          _separatorMVisibility = value;

          NotifyPropertyChanged(nameof(SeparatorMVisibility));
        }
      }
    }

    /// <summary>
    /// Видимость третьего поля обозначения.
    /// </summary>
    public bool AdditionalNumberVisibility
    {
      get => _additionalNumberVisibility;
      set
      {
        if (_additionalNumberVisibility != value)
        {
          _additionalNumberVisibility = value;

          NotifyPropertyChanged(nameof(AdditionalNumberVisibility));
        }
      }
    }

    /// <summary>
    /// Видимость третьего разделителя.
    /// </summary>
    public bool SeparatorLVisibility
    {
      get => _separatorLVisibility;
      set
      {
        if (_separatorLVisibility != value)
        {
          _separatorLVisibility = value;

          NotifyPropertyChanged(nameof(SeparatorLVisibility));
        }
      }
    }

    /// <summary>
    /// Видимость четвертого поля обозначения.
    /// </summary>
    public bool KeyVisibility
    {
      get => _keyVisibility;
      set
      {
        if (_keyVisibility != value)
        {
          _keyVisibility = value;

          NotifyPropertyChanged(nameof(KeyVisibility));
        }
      }
    }

    /// <inheritdoc />
    public override void ClearValue()
    {
      // Only the first three fields and their two separators are reset. DesignationText,
      // LastSeparator, DocumentKey and the captions keep their values.
      DisableEvent();
      BaseText = null;
      FirstSeparator = null;
      Number = null;
      MidSeparator = null;
      AdditionalNumber = null;
      EnableEvent();
    }

    /// <inheritdoc/>
    public bool IsCleanable => false;

    /// <inheritdoc />
    public Validator Validator
    {
      get => null;
    }

    /// <summary>
    /// Модель кнопки для открытия Popup окна.
    /// </summary>
    public FontButtonModel ButtonModel
    {
      get => _buttonModel;
      set
      {
        if(_buttonModel != value)
        {
          _buttonModel = value;

          NotifyPropertyChanged("ButtonModel");
        }
      }
    }

    /// <summary>
    /// Установка свойств кнопки.
    /// </summary>
    public void SetButton(string resId)
    {
      // An unknown resource id hides the button instead of throwing. A known id sets the icon, the
      // localized tooltip and visibility on the existing ButtonModel.
      CommandDescription command = ResourcesManager.ResourcesData.GetCommand(resId);
      if (command != null)
      {
        ButtonModel.IconSymbol = command.IconSymbol;
        ButtonModel.ToolTipDefinition = new ToolTipDefinition(Utils.LocText(command.Header, "Braverio"), null, null);
        ButtonModel.Visibility = System.Windows.Visibility.Visible;
      }
      else
      {
        ButtonModel.Visibility = System.Windows.Visibility.Collapsed;
      }
    }
  }

  /// <summary>
  /// Модель свойства ввода шрифта.
  /// </summary>
  public class PropertyFontModel : PropertyControlModel
  {
    private string _value;

    public string Value
    {
      get => _value;
      set
      {
        if(value != _value)
        {
          _value = value;

          NotifyPropertyChanged("Value");
        }
      }
    }
    /// <inheritdoc />
    public PropertyFontModel() : base()
    {
      _value = string.Empty;
      IsSimpleTemplate = false;
    }

    /// <inheritdoc />
    public override void SetValue(object value)
    {
      if (value != null)
      {
        // Events are suspended so that an externally set font is not reported as a user edit. The
        // value must be a string, or the cast throws.
        DisableEvent();
        Value = (string)value;
        EnableEvent();
      }
    }

    /// <inheritdoc />
    public override object GetValue()
    {
      return Value;
    }
  }

  /// <summary>
  /// Модель свойства с выбором из списка значений.                                                          
  /// </summary>
  public class PropertyImageComboBoxModel : PropertyControlModel
  {
    private readonly ObservableCollection<BaseButtonModel> _items;
    private int _selectedIndex;
    private bool _isSelectedHeaderVisible = true;

    /// <inheritdoc />
    public PropertyImageComboBoxModel() : base()
    {
      _items = new ObservableCollection<BaseButtonModel>();
      _selectedIndex = -1;
    }

    /// <summary>
    /// Список значений.
    /// </summary>
    public ObservableCollection<BaseButtonModel> Items
    {
      get => _items;
    }

    /// <summary>
    /// Текущий элемент списка.
    /// </summary>
    public BaseButtonModel CurrentItem
    {
      get
      {
        if (SelectedIndex < 0)
        {
          return null;
        }

        // This does not check SelectedIndex against Items.Count. Clearing the items leaves
        // SelectedIndex as it was, so an index beyond the list would throw here.
        return _items[SelectedIndex];
      }
    }

    /// <summary>
    /// Индекс выбранного значения списка.
    /// </summary>
    public int SelectedIndex
    {
      get => _selectedIndex;
      set
      {
        if(value != _selectedIndex)
        {
          _selectedIndex = value;

          NotifyPropertyChanged("SelectedIndex");
        }
      }
    }

    /// <summary>
    /// Возможность отображения заголовка активного элемента списка.
    /// </summary>
    public bool IsSelectedHeaderVisible
    {
      get
      {
        return _isSelectedHeaderVisible;
      }
      set
      {
        if (_isSelectedHeaderVisible != value)
        {
          _isSelectedHeaderVisible = value;
          NotifyPropertyChanged("IsSelectedHeaderVisible");
        }
      }
    }

    /// <summary>
    /// Добавить группу команд.
    /// </summary>
    /// <param name="commandsGroupId">Идентификатор группы команд.</param>
    /// <param name="filter">Список идентификаторов команд, которые останутся в выпадающем списке после добавления группы команд.</param>
    /// <remarks>Если список идентификаторов команд указали в параметрах функции, то в выпадающем списке останутся только команды, идентификаторы которых содержит данный список.</remarks>
    public void AddCommandsGroup(string commandsGroupId, List<int> filter)
    {
      CommandsGroup cg = ResourcesManager.ResourcesData.GetCommandsGroup(commandsGroupId);
      if (cg != null)
      {
        if (filter == null)
        {
          foreach (string commandId in cg.Items)
          {
            CommandDescription cd = ResourcesManager.ResourcesData.GetCommand(commandId);
            if (cd != null)
            {
              Add(cd);
            }
          }
        }
        else
        {
          foreach (var commandId in filter)
          {
            // Filtered commands are resolved through the group rather than the global resources.
            // Filter ids that the group does not contain are silently skipped, and the order of
            // the filter list decides the item order.
            CommandDescription cd = cg.GetCommand((uint)commandId);
            if (cd != null)
            {
              Add(cd);
            }
          }
        }
      }
    }

    /// <summary>
    /// Добавить команду.
    /// </summary>
    /// <param name="commandId">Идентификатор команды.</param>
    public void AddCommand(string commandId)
    {
      CommandDescription command = ResourcesManager.ResourcesData.GetCommand(commandId);
      if (command != null)
      {
        Add(command);
      }
    }

    /// <summary>
    /// Добавить модель команды.
    /// </summary>
    /// <param name="item">Модель команды.</param>
    public void Add(BaseButtonModel item)
    {
      if (item != null)
      {
        _items.Add(item);
      }
    }

    /// <summary>
    /// Очистка всех установленных данных.
    /// </summary>
    public void Clear()
    {
      if (_items.Count > 0)
      {
        // Events are suspended around the bulk clear so that emptying the list does not report a
        // value change.
        DisableEvent();
        _items.Clear();
        EnableEvent();
      }
    }

    /// <inheritdoc />
    public override void SetValue(object value)
    {
      // The value must be a boxed int. It is matched against each item's Command.LParam, and the
      // first match wins. If no item matches, the current selection is left unchanged.
      int commandId = (int)value;
      for (int i = 0; i < _items.Count; ++i)
      {
        if (_items[i].Command.LParam == commandId)
        {
          DisableEvent();
          SelectedIndex = i;
          EnableEvent();
          break;
        }
      }
    }

    /// <inheritdoc />
    public override object GetValue()
    {
      // If nothing is selected, CurrentItem is null and this call throws. Callers should check
      // SelectedIndex first.
      return (int)CurrentItem.Command.LParam;
    }

    /// <inheritdoc />
    public override void ClearValue()
    {
      SelectedIndex = -1;
    }

    private void Add(CommandDescription command)
    {
      if (command != null)
      {
        // Each item's command carries this property's Id together with the real command id.
        // SetValue and GetValue compare against that real id through LParam.
        FontButtonModel item = new FontButtonModel()
        {
          Command = new PropertyCommandParams(Id, (int)command.RealCommandId),
          Header = Utils.LocText(command.Header, "Braverio"),
          IconFont = AppFontsFamilyUtil.CreateMonochrome(command),
          IconSymbol = command.IconSymbol
        };

        Add(item);
      }
    }

    /// <summary>
    /// Добавить общий список команд.
    /// </summary>
    /// <param name="commandsGroupIds">Список идентификаторов групп комнад.</param>
    /// <param name="filter">Список идентификаторов команд, которые останутся в выпадающем списке после добавления общего списка команд.</param>
    /// <remarks>Если список идентификаторов команд указали в параметрах функции, то в выпадающем списке останутся только команды, идентификаторы которых содержит данный список.</remarks>
    public void AddCommonCommandsGroup(List<string> commandsGroupIds, List<int> filter)
    {
      Dictionary<string, int> map = new Dictionary<string, int>();
      List<CommandDescription> commonCommands = new List<CommandDescription>();

      foreach (string item in commandsGroupIds)
      {
        CommandsGroup cg = ResourcesManager.ResourcesData.GetCommandsGroup(item);
        if (cg != null)
        {
          foreach (var commandId in cg.Items)
          {
            int val;
            if (map.TryGetValue(commandId, out val))
            {
              map[commandId] = val + 1;
            }
            else
            {
              map.Add(commandId, 1);
            }

            // With no filter, a command is added at the moment its occurrence count equals the
            // number of groups. This happens during the last group that contains it, so only
            // commands present in every group are collected. For example, with 3 groups, a command
            // found in all three is added while the third one is scanned. The rule assumes a
            // command is not repeated within one group, since a repeat would inflate its count.
            if ((filter == null) && (map[commandId] == commandsGroupIds.Count))
            {
              CommandDescription cd = ResourcesManager.ResourcesData.GetCommand(commandId);
              if (cd != null)
              {
                commonCommands.Add(cd);
              }
            }
          }
          // With a filter, each group's filter pass checks counts gathered so far. Only in the
          // pass where the count has reached the group count, usually the last group, do commands
          // qualify. The map lookup by cd.Id assumes that id is one of the group's item keys
          // already counted.
          if (filter != null)
          {
            foreach (var commandId in filter)
            {
              CommandDescription cd = cg.GetCommand((uint)commandId);
              if (cd != null && map[cd.Id] == commandsGroupIds.Count)
              {
                commonCommands.Add(cd);
              }
            }
          }
        }
      }
      // Common commands are added in the order they were collected: first the order within the
      // qualifying group, then the filter order.
      foreach (CommandDescription command in commonCommands)
      {
        Add(command);
      }
    }

    /// <summary>
    /// Добавить общий список команд.
    /// </summary>
    /// <param name="commandIds">Список идентификаторов команд.</param>
    public void AddCommonCommands(List<string> commandIds)
    {
      foreach (string item in commandIds)
      {
        CommandDescription cd = ResourcesManager.ResourcesData.GetCommand(item);
        if (cd != null)
        {
          Add(cd);
        }
      }
    }
  }

  /// <summary>
  /// Модель свойства с числовым значением.
  /// </summary>
  public class PropertyNumericModel : PropertyEditFieldModel
  {
    /// <inheritdoc />
    public PropertyNumericModel() : base() { }
  }

  /// <summary>
  /// Модель свойства с полем ввода текста.
  /// </summary>
  public class PropertyTextModel : PropertyEditFieldModel
  {
    private bool _needExternalEditButton;
    private bool _externalEditAtFieldClick;

    /// <inheritdoc />
    public PropertyTextModel() : base()
    {
      PropValueType = ControlValueType.String;
    }
    /// <summary>
    /// Вызывать ли внешний редактор значения при щелчке по полю.
    /// </summary>
    public bool ExternalEditAtFieldClick
    {
      get => _externalEditAtFieldClick;
      set
      {
        // This property does not notify, so bindings pick up the value only when they next read
        // it. NeedExternalEditButton below does notify.
        _externalEditAtFieldClick = value;
      }
    }

    /// <summary>
    /// Нужна ли кнопка вызова внешнего редактора значения.
    /// </summary>
    public bool NeedExternalEditButton
    {
      get => _needExternalEditButton;
      set
      {
        _needExternalEditButton = value;

        NotifyPropertyChanged("NeedExternalEditButton");
      }
    }
  }

  /// <summary>
  /// Базовый класс для столбцов таблицы грида.
  /// </summary>
  public abstract class ParamGridColumn : BaseModel, ICloneable
  {
    #region Fields

    private int _row;
    private int _column;
    private bool _isReadOnly;
    private bool _isEmpty;
    private bool _isError;
    private string _errorMessage;
    private string _regExMask;

    #endregion Fields

    #region Init

    /// <summary>
    /// Конструктор.
    /// </summary>
    public ParamGridColumn() : base()
    {
      // The default mask accepts any input. A restricting mask only has an effect if the view
      // enforces it on text input.
      _regExMask = ".*";
    }

    #endregion Init

    #region Public properties / functions

    /// <summary>
    /// Регулярка для ограничения ввода символов в полях редактирования ячейки. 
    /// 
    /// По умолчанию установлена *. При установке иного правила необходимо добавить 
    /// такой дескриптор на событие PreviewTextInput у компонента графического отображения 
    /// данных, чтобы остановить ввод неприемлемых значенийэту регулярку.
    /// </summary>
    public string RegExMask
    {
      get => _regExMask;
      set => _regExMask = value;
    }

    /// <summary>
    /// Получение и установка значения, что столбец доступен лишь на чтение.
    /// </summary>
    public bool IsReadOnly
    {
      get => _isReadOnly;
      set
      {
        if    (_isReadOnly != value)
        {
          _isReadOnly = value;
          NotifyPropertyChanged("IsReadOnly");
        }
      }
    }

    /// <summary>
    /// Признак, что значение в ячейке пустое.
    /// </summary>
    public bool IsEmpty
    {
      get => _isEmpty;
      set
      {
        if    (_isEmpty != value)
        {
          _isEmpty = value;
          NotifyPropertyChanged("IsEmpty");
        }
      }
    }

    /// <summary>
    /// Признак, установленного значения ошибки.
    /// </summary>
    public bool IsError
    {
      get => _isError;
      set
      {
        if    (_isError != value)
        {
          _isError = value;
          NotifyPropertyChanged("IsError");
        }
      }
    }

    /// <summary>
    /// Текст сообщения об ошибке валидации.
    /// </summary>
    public string ErrorMessage
    {
      get => _errorMessage;
      // Setting the message raises no notification, so set it before toggling IsError to have the
      // view show the current text.
      set => _errorMessage = value;
    }

    /// <summary>
    /// Запросить тип ячейки.
    /// </summary>
    public abstract ParamGridColumnEnum ColumnType
    {
      get;
    }

    /// <summary>
    /// Идентификатор столбца.
    /// </summary>
    public int Column
    {
      get => _column;
      set => _column = value;
    }

    /// <summary>
    /// Идентификатор строки.
    /// </summary>
    public int Row
    {
      get => _row;
      set => _row = value;
    }

    /// <summary>
    /// Запросить копию колонки.
    /// </summary>
    /// <returns>Копия колонки.</returns>
    public abstract object Clone();

    #endregion Public properties / functions
  }
}
