using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GuiElements.Common.Types;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Grid of the variables table (DataContext: VariablesTableModel). Columns are added through
    /// AddColumn, which adds the DataTable column and its grid column at the same index; each
    /// cell shows the cell object of its row and column. SelectedCellChanged reports the new
    /// current cell.
    /// </summary>
    public class VariablesTable : DataGrid
    {
        public event Action<DataGridCellInfo> SelectedCellChanged;

        public VariablesTable()
        {
            AutoGenerateColumns = false;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            CanUserSortColumns = false;
            IsReadOnly = true;
            SelectionUnit = DataGridSelectionUnit.Cell;
            DataContextChanged += (s, e) => ItemsSource = Model?.TableData.DefaultView;
        }

        private VariablesTableModel Model => DataContext as VariablesTableModel;

        public void AddColumn(VariablesTableCellType cellType, string columnName, int index, bool canRename)
        {
            var model = Model;
            if (model == null)
                return;
            DataTable table = model.TableData;
            if (index < 0 || index > table.Columns.Count)
                index = table.Columns.Count;

            var dataColumn = new DataColumn(Guid.NewGuid().ToString("N"), typeof(object)) { Caption = columnName };
            dataColumn.ExtendedProperties[VariablesTableModel.EXT_PROPS_CAN_RENAME] = canRename;
            dataColumn.ExtendedProperties[VariablesTableModel.EXT_PROPS_CELL_TYPE] = cellType;
            table.Columns.Add(dataColumn);
            dataColumn.SetOrdinal(index);
            foreach (DataRow row in table.Rows)
                row[dataColumn] = VariablesTableModel.CreateCell(dataColumn);

            var column = new DataGridBoundTemplateColumn
            {
                Binding = new Binding("[" + dataColumn.ColumnName + "]"),
                CellTemplateSelector = new VTCellTemplateSelector(),
                HeaderTemplateSelector = new VTHeaderTemplateSelector(dataColumn),
                Header = dataColumn,
            };
            Columns.Insert(index, column);
        }

        public DataRow AddRow(int index)
        {
            var model = Model;
            if (model == null)
                return null;
            DataTable table = model.TableData;
            DataRow row = table.NewRow();
            foreach (DataColumn column in table.Columns)
                row[column] = VariablesTableModel.CreateCell(column);
            if (index >= 0 && index < table.Rows.Count)
                table.Rows.InsertAt(row, index);
            else
                table.Rows.Add(row);
            return row;
        }

        public void RemoveRow(int index)
        {
            var model = Model;
            if (model != null && index >= 0 && index < model.TableData.Rows.Count)
                model.TableData.Rows.RemoveAt(index);
        }

        /// <summary>
        /// A DataRow cannot change its position, so the moved row is re-created at the new index
        /// with the same cell objects.
        /// </summary>
        public void MoveRow(int oldIndex, int newIndex)
        {
            var model = Model;
            if (model == null || oldIndex == newIndex)
                return;
            DataTable table = model.TableData;
            if (oldIndex < 0 || oldIndex >= table.Rows.Count || newIndex < 0 || newIndex >= table.Rows.Count)
                return;
            object[] values = table.Rows[oldIndex].ItemArray;
            table.Rows.RemoveAt(oldIndex);
            DataRow row = table.NewRow();
            row.ItemArray = values;
            table.Rows.InsertAt(row, newIndex);
        }

        public void SelectCell(int rowIndex, int columnIndex)
        {
            if (rowIndex < 0 || rowIndex >= Items.Count || columnIndex < 0 || columnIndex >= Columns.Count)
                return;
            var cell = new DataGridCellInfo(Items[rowIndex], Columns[columnIndex]);
            SelectedCells.Clear();
            SelectedCells.Add(cell);
            CurrentCell = cell;
            ScrollIntoView(Items[rowIndex], Columns[columnIndex]);
        }

        public void SelectColumn(int columnIndex)
        {
            if (columnIndex < 0 || columnIndex >= Columns.Count)
                return;
            SelectedCells.Clear();
            foreach (object item in Items)
                SelectedCells.Add(new DataGridCellInfo(item, Columns[columnIndex]));
            if (Items.Count > 0)
                CurrentCell = new DataGridCellInfo(Items[0], Columns[columnIndex]);
        }

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged(e);
            SelectedCellChanged?.Invoke(CurrentCell);
        }
    }
}
