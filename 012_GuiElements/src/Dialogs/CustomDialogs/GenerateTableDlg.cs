using System;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Utils;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Asks for the size of a table to generate: rows and columns, whole numbers from 1 to 1000.
    /// The positive button is refused while a value is not valid; the host reads Rows and Columns.
    /// </summary>
    public class GenerateTableDlg : UserControl, IBaseDialogControl
    {
        private readonly TextBox _rowsBox = new TextBox { Text = "1" };
        private readonly TextBox _columnsBox = new TextBox { Text = "1" };
        private readonly NumericRangeValidator _validator = new NumericRangeValidator(1, 1000) { AllowEmptyValue = false };

        public GenerateTableDlg()
        {
            var grid = new Grid { Margin = new Thickness(8), MinWidth = 250 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            AddRow(grid, 0, "Строк", _rowsBox);
            AddRow(grid, 1, "Столбцов", _columnsBox);
            Content = grid;
        }

        private static void AddRow(Grid grid, int row, string header, TextBox box)
        {
            var label = new TextBlock { Text = header, Margin = new Thickness(0, 2, 8, 2) };
            Grid.SetRow(label, row);
            Grid.SetRow(box, row);
            Grid.SetColumn(box, 1);
            grid.Children.Add(label);
            grid.Children.Add(box);
        }

        public int Rows
        {
            get => ParseCount(_rowsBox.Text);
            set => _rowsBox.Text = value.ToString();
        }

        public int Columns
        {
            get => ParseCount(_columnsBox.Text);
            set => _columnsBox.Text = value.ToString();
        }

        private static int ParseCount(string text)
        {
            int value;
            return int.TryParse(text?.Trim(), out value) ? value : 0;
        }

        private bool CheckBox(TextBox box)
        {
            int value;
            _validator.UIElement = box;
            if (int.TryParse(box.Text?.Trim(), out value) && _validator.Validate(box.Text))
            {
                return true;
            }
            _validator.Validate("0");
            _validator.ShowMessage();
            box.Focus();
            box.SelectAll();
            return false;
        }

        public virtual bool PositiveButtonClick() => CheckBox(_rowsBox) && CheckBox(_columnsBox);
        public virtual bool NegativeButtonClick() => true;
        public virtual bool CancelButtonClick() => true;
        public virtual bool AdditionalButtonClick() => true;
        public virtual void HelpButtonClick() { }
        public virtual object GetData() => Tuple.Create(Rows, Columns);
        public virtual UIElement GetElementToFocus() => _rowsBox;
        public void OnParentNotify(IntPtr wParam, IntPtr lParam) { }
    }
}
