/*
 * Keeps a table of columns and rows in which each column owns one cell per row, and the row's cell
 * type picks the cell's class. Adding a column creates cells for every existing row, and adding a
 * row appends a cell to every existing column. This keeps each column's cell list in the same
 * order as RowCollection. Selection is held in SelectedColumn, which raises a change notification.
 * It is also held in each column's IsSelected flag, and the SelectColumn overloads keep the two in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GuiElements.Common.Models;
using GuiElements.Utils;


namespace GuiElements.UIControls.ReportConfigTable
{
    public class ReportConfigTableModel : BaseModel
    {
        private ObservableCollection<RCTColumnModel> _columns;
        private ObservableCollection<RCTRowModel> _rows;
        /// <summary>
        /// Only exposed here and never filled by this class; callers add validators to the list
        /// themselves.
        /// </summary>
        private List<Validator> _validators;
        private RCTColumnModel _selectedColumn;

        public ReportConfigTableModel()
        {
            _columns = new ObservableCollection<RCTColumnModel>();
            _rows = new ObservableCollection<RCTRowModel>();
            _validators = new List<Validator>();
            _selectedColumn = null;
        }

        /// <summary>
        /// Добавляет новый столбец в конце
        /// </summary>
        /// <returns>Новый столбец</returns>
        public RCTColumnModel AddColumn()
        {
            // The column gets this table as its owner and is appended first. Its cells are then
            // created in RowCollection order, so the cell at position i belongs to row i.
            RCTColumnModel column = new RCTColumnModel(this);
            ColumnCollection.Add(column);
            foreach (RCTRowModel row in RowCollection)
            {
                AddCell(column, row);
            }

            return column;
        }

        /// <summary>
        /// Добавляет новый столбец по указанному индексу
        /// </summary>
        /// <param name="index">индекс, по которому нужно добавить столбец</param>
        /// <returns>Новый столбец</returns>
        public RCTColumnModel AddColumn(int index)
        {
            RCTColumnModel column = new RCTColumnModel(this);
            // An out-of-range index appends instead, and that includes a negative index or one
            // equal to Count. For example, with 3 columns, index 1 inserts between the first and
            // second, while index 3 or -1 adds the column at the end.
            if (index >= 0 && index < ColumnCollection.Count)
            {
                ColumnCollection.Insert(index, column);
            }
            else
            {
                ColumnCollection.Add(column);
            }

            foreach (RCTRowModel row in RowCollection)
            {
                AddCell(column, row);
            }

            return column;
        }

        /// <summary>
        /// Добавляет строку
        /// </summary>
        /// <param name="rowName">Имя строки</param>
        /// <param name="cellsType">Тип ячейки для данной строки</param>
        public void AddRow(string rowName, RCTableCellType cellsType)
        {
            // The row is appended before its cells are made, so the cell each column gains at the
            // end of its list lines up with the row's new last position.
            RCTRowModel row = new RCTRowModel(rowName, cellsType, this);
            RowCollection.Add(row);

            foreach (RCTColumnModel column in ColumnCollection)
            {
                AddCell(column, row);
            }
        }

        /// <summary>
        /// Добавляет ячейку в указанный столбец для указанный строки
        /// </summary>
        /// <param name="column">Столбец</param>
        /// <param name="row">Строка</param>
        private void AddCell(RCTColumnModel column, RCTRowModel row)
        {
            // The cell type comes from the row, not the column, so every cell in a row has the
            // same class. A type not listed below adds no cell for that row.
            RCTableCellType type = row.CellsType;
            switch (type)
            {
                case RCTableCellType.Combo:
                {
                    RCTComboCellModel cell = new RCTComboCellModel(column, row);
                    column.CellCollection.Add(cell);
                    break;
                }

                case RCTableCellType.Check:
                {
                    RCTCheckCellModel cell = new RCTCheckCellModel(column, row);
                    column.CellCollection.Add(cell);
                    break;
                }

                case RCTableCellType.Button:
                {
                    RCTButtonCellModel cell = new RCTButtonCellModel(column, row);
                    column.CellCollection.Add(cell);
                    break;
                }

                case RCTableCellType.Text:
                {
                    RCTTextCellModel cell = new RCTTextCellModel(column, row);
                    column.CellCollection.Add(cell);
                    break;
                }

                case RCTableCellType.Int:
                {
                    RCTIntCellModel cell = new RCTIntCellModel(column, row);
                    column.CellCollection.Add(cell);
                    break;
                }

                case RCTableCellType.Double:
                {
                    RCTDoubleCellModel cell = new RCTDoubleCellModel(column, row);
                    column.CellCollection.Add(cell);
                    break;
                }

                default:
                    break;
            }
        }

        /// <summary>
        /// Колекция столбцов таблицы
        /// </summary>
        public ObservableCollection<RCTColumnModel> ColumnCollection
        {
            get { return _columns; }
        }

        /// <summary>
        /// Колекция строк таблицы
        /// </summary>
        public ObservableCollection<RCTRowModel> RowCollection
        {
            get { return _rows; }
        }

        /// <summary>
        /// Валидаторы для каждого столбца с целыми или вещественными числами
        /// </summary>
        public List<Validator> Validators
        {
            get { return _validators; }
        }

        /// <summary>
        /// Выделенний столбец
        /// </summary>
        public RCTColumnModel SelectedColumn
        {
            get { return _selectedColumn; }
            set
            {
                // Comparing first means that setting the same column again raises no notification.
                if (_selectedColumn != value)
                {
                    _selectedColumn = value;
                    NotifyPropertyChanged("SelectedColumn");
                }
            }
        }

        /// <summary>
        /// Выделяет столбец по указанному индексу
        /// </summary>
        /// <param name="index">Индекс столбца</param>
        public void SelectColumn(int index)
        {
            // An out-of-range index leaves the selection as it was. The old column's flag is
            // cleared before the new one is set, so these methods leave at most one column with
            // IsSelected true.
            if (index >= 0 && index < ColumnCollection.Count)
            {
                if (SelectedColumn != null)
                {
                    SelectedColumn.IsSelected = false;
                }

                SelectedColumn = ColumnCollection[index];
                SelectedColumn.IsSelected = true;
            }
        }

        /// <summary>
        /// Выделяет указанный столбец, если он находится в таблице
        /// </summary>
        /// <param name="column">Столбец</param>
        public void SelectColumn(RCTColumnModel column)
        {
            // A column that is not in this table, such as null or one from another table, changes
            // nothing.
            if (ColumnCollection.Contains(column))
            {
                if (SelectedColumn != null)
                {
                    SelectedColumn.IsSelected = false;
                }

                SelectedColumn = column;
                SelectedColumn.IsSelected = true;
            }
        }

        /// <summary>
        /// Удаляет столбец по указанному индексу
        /// </summary>
        /// <param name="index">Индекс столбца</param>
        public void RemoveColumn(int index)
        {
            if (index >= 0 && index < ColumnCollection.Count)
            {
                // The column's cells are stored in the column itself, so removing it also removes
                // them. If it was selected, SelectedColumn is set to null first, which raises the
                // change notification.
                RCTColumnModel column = ColumnCollection[index];
                if (SelectedColumn == column)
                {
                    SelectedColumn = null;
                }

                ColumnCollection.RemoveAt(index);
            }
        }

        /// <summary>
        /// Удаляет все столбцы и строки
        /// </summary>
        public void Clear()
        {
            // Since columns own their cells, clearing the columns also drops every cell. Rows are
            // cleared separately afterwards.
            ColumnCollection.Clear();
            RowCollection.Clear();
        }

        /// <summary>
        /// Возвращает индекс выделенного столбца
        /// </summary>
        /// <returns>Index выделенного столбца</returns>
        public int GetIndexOfSelectedColumn()
        {
            // Returns -1 when nothing is selected or the selected column is no longer in
            // ColumnCollection.
            return ColumnCollection.IndexOf(SelectedColumn);
        }
    }
}
