using System.Data;
using GuiElements.Common.Models;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Data of the variables table: one DataTable whose cells are VariablesTableCellBase objects.
    /// Each column carries its cell type and its can-rename flag as extended properties.
    /// </summary>
    public class VariablesTableModel : BaseModel
    {
        public const string EXT_PROPS_CAN_RENAME = "CanRename";
        public const string EXT_PROPS_CELL_TYPE = "CellType";

        public VariablesTableModel()
        {
            TableData = new DataTable();
        }

        public DataTable TableData { get; }

        /// <summary>
        /// A new empty cell of the column's type.
        /// </summary>
        public static VariablesTableCellBase CreateCell(DataColumn column)
        {
            var cellType = column.ExtendedProperties[EXT_PROPS_CELL_TYPE] as VariablesTableCellType?;
            if (cellType == VariablesTableCellType.Numeric)
                return new VariablesTableCellNumeric();
            return new VariablesTableCellText();
        }
    }

    /// <summary>
    /// One cell of the variables table.
    /// </summary>
    public abstract class VariablesTableCellBase : BaseModel
    {
        public abstract VariablesTableCellType CellType { get; }
    }

    public class VariablesTableCellText : VariablesTableCellBase
    {
        private string _text = string.Empty;

        public override VariablesTableCellType CellType => VariablesTableCellType.Text;

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                }
            }
        }

        public override string ToString()
        {
            return _text;
        }
    }

    public class VariablesTableCellNumeric : VariablesTableCellBase
    {
        private double _value;

        public override VariablesTableCellType CellType => VariablesTableCellType.Numeric;

        public double Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        public override string ToString()
        {
            return _value.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
