using System;
using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Структура ячейки параметра
    /// </summary>
    public enum ParamPropCellTypeEnum : int
    {
        /// <summary>
        /// Неопределённое значение
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Флаг (Bool: 0/1)
        /// </summary>
        Boolean,

        /// <summary>
        /// Числовое значение (Double)
        /// </summary>
        Double,

        /// <summary>
        /// Комбо-бокс (Индекс из списка)
        /// </summary>
        ComboIndex,

        /// <summary>
        /// Комбо-бокс (Элемент из списка)
        /// </summary>
        ComboItem,

        /// <summary>
        /// Обозначение
        /// </summary>
        Designation,

        /// <summary>
        /// Кнопка
        /// </summary>
        Button,

        /// <summary>
        /// Строка
        /// </summary>
        String,

        /// <summary>
        /// Ссылка
        /// </summary>
        Link,

        /// <summary>
        /// Цвет
        /// </summary>
        Color,

        /// <summary>
        /// Числовой комбо-бокс (Индекс из списка)
        /// </summary>
        NumericComboIndex,

        /// <summary>
        /// Marks the count of cell types and is not itself a real cell type.
        /// </summary>
        Max
    }

    /// <summary>
    /// Базовый класс для структуры ячейки параметра
    /// </summary>
    public abstract class ParamPropCellBase : BaseModel, ICloneable
    {
        #region fields
        /// <summary>
        /// Регулярное выражение для ввода
        /// </summary>
        private string _regExMask;
        private bool _isReadOnly;
        #endregion

        public ParamPropCellBase()
        {
            // The default mask accepts any input.
            _regExMask = ".*";
        }

        public abstract object Clone();

        #region Public Properties


        /// <summary>
        /// Регулярное выражение для ввода
        /// </summary>
        public string RegExMask
        {
            get { return _regExMask; }
            // No change notification is raised for the mask, read-only state, column or row.
            set { _regExMask = value; }
        }

        public virtual bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }

        /// <summary>
        /// Grid position of the cell.
        /// </summary>
        public int Column { get; set; }

        public int Row { get; set; }
        #endregion

        #region Abstarct Properties

        public abstract ParamPropCellTypeEnum ParamPropCellType { get; }

        #endregion
    }
}
