/*
 * A button that serves as one data table cell, driven by the CellModel in its DataContext. It
 * handles arrow-key movement between cells and selects its cell when it gains focus. A splitter in
 * its template resizes the cell's column. The splitter is fetched in OnApplyTemplate, and its drag
 * handler is attached on Loaded and detached on Unloaded, so the template must be applied before
 * the cell loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GuiElements.UIControls.DataTableControl
{
    internal class ButtonCell : Button, IDataTableCell
    {
        static ButtonCell()
        {
            // Makes WPF look up the default style under ButtonCell rather than Button, so a theme
            // style keyed by this type supplies the template that holds PART_Splitter.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonCell), new FrameworkPropertyMetadata(typeof(ButtonCell)));
        }

        public ButtonCell()
        {
            // The splitter drag handler is attached only while the cell is in the tree and removed
            // when it leaves.
            Loaded += ButtonCell_Loaded;
            Unloaded += ButtonCell_Unloaded;
        }

        #region IDataTableCell
        public virtual TableCellType GetCellType()
        {
            // Requires the DataContext to be a CellModel; any other value makes the cast null and
            // the property access throws.
            return (DataContext as CellModel).CellType;
        }
        #endregion

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Arrow keys are marked handled whenever a CellModel is present, even when no move
            // happens, so the key never reaches the base handling; without a CellModel the key
            // falls through unhandled.
            switch (e.Key)
            {
                case Key.Up:
                    {
                        var cell = DataContext as CellModel;
                        if (cell != null)
                        {
                            // At row 0, Up moves nothing but still swallows the key.
                            if (cell.RowOwner.GetRowIndex() > 0)
                            {
                                MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                            }
                            e.Handled = true;
                        }
                        break;
                    }
                case Key.Down:
                    {
                        var cell = DataContext as CellModel;
                        if (cell != null)
                        {
                            // With 5 rows, Down from index 4 stays put because 4 is not less than
                            // 5 - 1.
                            if (cell.RowOwner.GetRowIndex() < cell.RowOwner.Owner.RowCollection.Count - 1)
                            {
                                MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                            }
                            e.Handled = true;
                        }
                        break;
                    }
                case Key.Left:
                    {
                        var cell = DataContext as CellModel;
                        if (cell != null)
                        {
                            if (cell.ColumnOwner.GetColumnIndex() > 0)
                            {
                                MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                            }
                            e.Handled = true;
                        }
                        break;
                    }
                case Key.Right:
                    {
                        var cell = DataContext as CellModel;
                        if (cell != null)
                        {
                            if (cell.ColumnOwner.GetColumnIndex() < cell.ColumnOwner.Owner.ColumnCollection.Count - 1)
                            {
                                MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                            }
                            e.Handled = true;
                        }
                        break;
                    }
                case Key.Space:
                    {
                        // Space raises ToggleButton.CheckedEvent from this button, then marks the
                        // key handled so the base handling does not also see it.
                        RaiseEvent(new RoutedEventArgs(ToggleButton.CheckedEvent));
                        e.Handled = true;
                        break;
                    }
                default:
                    base.OnPreviewKeyDown(e);
                    break;
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            var cell = DataContext as CellModel;
            // Only an unselected cell asks the table to select it, which stops repeated selection
            // when focus returns to the already selected cell.
            if (cell != null && !cell.IsSelected)
            {
                cell.RowOwner.Owner.SelectCell(cell);
            }
        }

        private GridSplitter _splitter;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Null when the template has no GridSplitter named PART_Splitter.
            _splitter = GetTemplateChild("PART_Splitter") as GridSplitter;
        }

        void ButtonCell_Loaded(object sender, RoutedEventArgs e)
        {
            _splitter.DragDelta += Splitter_DragDelta;
        }

        void ButtonCell_Unloaded(object sender, RoutedEventArgs e)
        {
            _splitter.DragDelta -= Splitter_DragDelta;
        }

        /// <summary>
        /// Adds the drag's horizontal change to the column width: width 100 dragged 15 to the right
        /// becomes 115, and a leftward drag gives a negative change that shrinks it.
        /// </summary>
        private void Splitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            (DataContext as CellModel).ColumnOwner.ColumnWidth += e.HorizontalChange;
        }
    }
}
