/*
 * Defines a table cell control whose arrow keys move focus to the neighbouring cell only when that
 * cell exists. Bounds come from the row and column indexes of the CellModel in its DataContext.
 * When a cell gains focus it asks the owning table to select its model. If the DataContext is not
 * a CellModel, both handlers do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.UIControls.DataTableControl
{
    public class Cell : Control
    {
        static Cell()
        {
            // Lets the default style be found by this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Cell),
                                                                      new FrameworkPropertyMetadata(typeof(Cell)));
        }

        public Cell()
        {
            this.KeyDown += Cell_KeyDown;
            this.GotFocus += Cell_GotFocus;
        }

        private void Cell_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    CellModel cellModel = this.DataContext as CellModel;
                    if (cellModel != null)
                    {
                        // Up moves only when the row index is above 0, so the first row keeps
                        // focus.
                        if (cellModel.RowOwner.GetRowIndex() > 0)
                        {
                            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                        }
                    }
                    break;

                case Key.Down:
                    CellModel model = this.DataContext as CellModel;
                    if (model != null)
                    {
                        int row = model.RowOwner.GetRowIndex();
                        // rowsCount is the last valid index: with 5 rows it is 4, so a cell in row
                        // 4 keeps focus on Down.
                        int rowsCount = model.RowOwner.Owner.RowCollection.Count - 1;
                        if (row < rowsCount)
                        {
                            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                        }
                    }
                    break;

                case Key.Left:
                    CellModel model2 = this.DataContext as CellModel;
                    if (model2 != null)
                    {
                        if (model2.ColumnOwner.GetColumnIndex() > 0)
                        {
                            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                        }
                    }
                    break;

                case Key.Right:
                    CellModel model3 = this.DataContext as CellModel;
                    if (model3 != null)
                    {
                        int columnIndex = model3.ColumnOwner.GetColumnIndex();
                        // As with rows, this is the last column index, so Right does nothing in
                        // the final column.
                        int columnsCount = model3.ColumnOwner.Owner.ColumnCollection.Count - 1;
                        if (columnIndex < columnsCount)
                        {
                            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                        }
                    }
                    break;
            }
        }

        private void Cell_GotFocus(object sender, RoutedEventArgs e)
        {
            CellModel model = this.DataContext as CellModel;
            if (model != null)
            {
                // Selection goes through the row's owner table.
                model.RowOwner.Owner.SelectCell(model);
            }
        }
    }
}
