using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using GuiElements.Commands;
using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Table parameter of the parameter panel (shown by ProcParamDataGrid): typed columns whose
    /// cells are ParamGridColumn models, the selected rows, the last edited cell, the sort mark
    /// and the context menu. The grid reports edits and selection to the host with this model's Id.
    /// </summary>
    public class ParamGridModel : BaseGridModel
    {
        public static readonly string EXT_PROPS_COLUMN_TYPE = "EXT_PROPS_COLUMN_TYPE";
        public static readonly string EXT_PROPS_COLUMN_VISIBLE = "EXT_PROPS_COLUMN_VISIBLE";
        public static readonly string EXT_PROPS_CHECK_BEHAVIOR = "EXT_PROPS_CHECK_BEHAVIOR";

        private uint[] _selectedIndices = new uint[0];
        private int _sortMarkColumnIndex = -1;
        private ListSortDirection _markSortDirection = ListSortDirection.Ascending;
        private bool _isToolBarVisible = true;
        private ObservableCollection<MenuItem> _contextMenuItems;

        public ParamGridModel()
        {
            table = new DataTable();
            SpinMessageType = SpinMessageType.No;
        }

        /// <summary>
        /// Raised with the column id when the host shows or hides a column.
        /// </summary>
        public event Action<string> ColumnVisibilityChanged;

        /// <summary>
        /// Adds a column of the given cell type; a duplicate id is refused.
        /// </summary>
        public bool AddColumn(string columnID, string caption, ParamGridColumnEnum columnType,
            string toolTip = null, bool isReadOnly = false, ParamGridColumnWidthEnum columnWidth = ParamGridColumnWidthEnum.M,
            ParamGridCheckBehaviorEnum checkBehavior = ParamGridCheckBehaviorEnum.Unrestricted)
        {
            if (table.Columns.OfType<DataColumn>().Any(n => string.CompareOrdinal(n.ColumnName, columnID) == 0))
                return false;

            DataColumn column = new DataColumn(columnID, typeof(ParamGridColumn));
            column.Caption = caption;
            column.ReadOnly = isReadOnly;
            column.ExtendedProperties.Add(EXT_PROPS_COLUMN_TIP, toolTip ?? caption);
            column.ExtendedProperties.Add(EXT_PROPS_COLUMN_WIDTH, columnWidth);
            column.ExtendedProperties.Add(EXT_PROPS_COLUMN_TYPE, columnType);
            column.ExtendedProperties.Add(EXT_PROPS_COLUMN_VISIBLE, true);
            column.ExtendedProperties.Add(EXT_PROPS_CHECK_BEHAVIOR, checkBehavior);
            table.Columns.Add(column);
            return true;
        }

        /// <summary>
        /// Puts a cell model in the table, growing it by empty rows up to the row.
        /// </summary>
        public bool AssignCell(int column, int row, ParamGridColumn cellModel)
        {
            if (column < 0 || column >= table.Columns.Count || row < 0)
                return false;
            while (row >= table.Rows.Count)
                table.Rows.Add(table.NewRow());
            table.Rows[row][column] = cellModel;
            return true;
        }

        public void SetColumnVisible(string columnID, bool isVisible)
        {
            DataColumn column = table.Columns[columnID];
            if (column == null)
                return;
            column.ExtendedProperties[EXT_PROPS_COLUMN_VISIBLE] = isVisible;
            ColumnVisibilityChanged?.Invoke(columnID);
        }

        /// <summary>
        /// Whether the grid's tool bar is shown (hidden while the properties tree is extended).
        /// </summary>
        public bool IsToolBarVisible
        {
            get { return _isToolBarVisible; }
            set
            {
                if (_isToolBarVisible != value)
                {
                    _isToolBarVisible = value;
                    NotifyPropertyChanged(nameof(IsToolBarVisible));
                }
            }
        }

        /// <summary>
        /// How a spin edit in a cell is reported: No swallows it, NewValue sends the value at the
        /// end of the edit, SpinNewValue sends every spin step.
        /// </summary>
        public SpinMessageType SpinMessageType { get; set; }

        public int LastEditedColumn { get; set; } = -1;

        public int LastEditedRow { get; set; } = -1;

        public int CurrentColumn { get; set; } = -1;

        public int CurrentRow { get; set; } = -1;

        public uint[] SelectedIndices
        {
            get { return _selectedIndices; }
            set
            {
                _selectedIndices = value ?? new uint[0];
                NotifyPropertyChanged(nameof(SelectedIndices));
            }
        }

        /// <summary>
        /// Column that carries the sort mark; -1 for none.
        /// </summary>
        public int SortMarkColumnIndex
        {
            get { return _sortMarkColumnIndex; }
            set
            {
                if (_sortMarkColumnIndex != value)
                {
                    _sortMarkColumnIndex = value;
                    NotifyPropertyChanged(nameof(SortMarkColumnIndex));
                }
            }
        }

        public ListSortDirection MarkSortDirection
        {
            get { return _markSortDirection; }
            set
            {
                if (_markSortDirection != value)
                {
                    _markSortDirection = value;
                    NotifyPropertyChanged(nameof(MarkSortDirection));
                }
            }
        }

        public ObservableCollection<MenuItem> ContextMenuItems
        {
            get { return _contextMenuItems; }
        }

        public void ClearContextMenu()
        {
            if (_contextMenuItems == null)
                _contextMenuItems = new ObservableCollection<MenuItem>();
            else
                _contextMenuItems.Clear();
        }

        /// <summary>
        /// The item sends CONTEXT_MENU_COMMAND with this grid's Id and the item id.
        /// </summary>
        public void AddContextMenuItem(int menuItemID, string header)
        {
            if (_contextMenuItems == null)
                _contextMenuItems = new ObservableCollection<MenuItem>();
            _contextMenuItems.Add(new MenuItem
            {
                Header = header,
                Command = new ProcessCommandParams(ProcessMessages.CONTEXT_MENU_COMMAND, Id, menuItemID)
            });
        }
    }
}
