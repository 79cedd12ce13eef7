/*
 * A templated table control that keeps the column-header strip and the row area scrolled together
 * horizontally. It moves keyboard focus to whichever cell the DataTableModel marks as selected,
 * and turns routed clicks from cells into typed events. Template parts are read in
 * OnApplyTemplate. Loaded then finds the rows ScrollViewer inside the rows presenter's own
 * template and subscribes to scroll, click and model events, which Unloaded removes. Selection
 * runs in a loop: a focused ButtonCell asks the model to select it, and the model's SelectedCell
 * change makes this control focus that cell unless it already has focus. Header focus that cannot
 * happen yet is retried on each layout pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.Common;

namespace GuiElements.UIControls.DataTableControl
{
    public class DataTableControl : Control
    {
        private ItemsControl _rowsPresenter;
        private SlidingItemsControl _columnsPresenter;
        private ScrollViewer _rowsScrollViewer;
        private ScrollViewer _columnsScrollViewer;
        /// <summary>
        /// Found lazily in BringRowIntoView and cached from then on.
        /// </summary>
        private VirtualizingStackPanel _rowsVSP;

        /// <summary>
        /// Kept so Unloaded can remove the same delegate instances that Loaded added.
        /// </summary>
        public RoutedEventHandler _toleranceButtonClickHandler;
        public RoutedEventHandler _buttonCellClickHandler;

        public event Action<DoubleCellModel> ToleranceButtonClick;
        public event Action<ButtonCellModel> ButtonCellClick;

        /// <summary>
        /// Captured at Loaded so Unloaded unsubscribes from the same model instance.
        /// </summary>
        private DataTableModel _model;
        /// <summary>
        /// Column container whose header was not yet in the visual tree when SelectColumn ran;
        /// cleared once that header takes focus.
        /// </summary>
        private DependencyObject _columnToFocus;

        static DataTableControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataTableControl), new FrameworkPropertyMetadata(typeof(DataTableControl)));
        }

        public DataTableControl()
        {
            Loaded += DataTableControl_Loaded;
            Unloaded += DataTableControl_Unloaded;
            // LayoutUpdated fires after each layout pass and is used to finish deferred header
            // focus.
            LayoutUpdated += DataTableControl_LayoutUpdated;
            _columnToFocus = null;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _rowsPresenter = GetTemplateChild("PART_RowsPresenter") as ItemsControl;
            _columnsPresenter = GetTemplateChild("PART_ColumnsPresenter") as SlidingItemsControl;
            // The rows ScrollViewer is not a template child of this control, so it is looked up
            // later in Loaded.
            _columnsScrollViewer = GetTemplateChild("PART_ColumnsScroll") as ScrollViewer;
        }

        private void DataTableControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_rowsScrollViewer != null)
            {
                _rowsScrollViewer.ScrollChanged -= RowsScrollViewer_ScrollChanged;
            }
            if (_columnsScrollViewer != null)
            {
                _columnsScrollViewer.ScrollChanged -= ColumnsScrollViewer_ScrollChanged;
            }
            if(_toleranceButtonClickHandler != null)
            {
                this.RemoveHandler(DoubleCell.ToleranceButtonClickEvent, _toleranceButtonClickHandler);
            }
            if (_buttonCellClickHandler != null)
            {
                this.RemoveHandler(ButtonBase.ClickEvent, _buttonCellClickHandler);
            }
            if (_model != null)
            {
                _model.PropertyChanged -= Model_PropertyChanged;
            }
        }

        private void DataTableControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_rowsPresenter != null)
            {
                // Looked up by name in the rows presenter's template, with the presenter as the
                // templated parent.
                _rowsScrollViewer = _rowsPresenter.Template.FindName("PART_RowsScroll", _rowsPresenter) as ScrollViewer;
                if (_rowsScrollViewer != null)
                {
                    _rowsScrollViewer.ScrollChanged += RowsScrollViewer_ScrollChanged;
                }
            }
            if (_columnsScrollViewer != null)
            {
                _columnsScrollViewer.ScrollChanged += ColumnsScrollViewer_ScrollChanged;
            }

            _toleranceButtonClickHandler = new RoutedEventHandler(ToleranceButton_Clicked);
            // Registered on this control, so it catches ToleranceButtonClickEvent bubbling up from
            // any DoubleCell inside.
            AddHandler(DoubleCell.ToleranceButtonClickEvent, _toleranceButtonClickHandler);

            _buttonCellClickHandler = new RoutedEventHandler(ButtonCell_Clicked);
            // Catches Click from every button below this control, not only ButtonCell;
            // ButtonCell_Clicked marks each one handled and raises ButtonCellClick only for a
            // ButtonCell bound to a ButtonCellModel.
            AddHandler(ButtonBase.ClickEvent, _buttonCellClickHandler);

            _model = DataContext as DataTableModel;
            if (_model != null)
            {
                _model.PropertyChanged += Model_PropertyChanged;
            }
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only SelectedCell changes matter; other model properties are ignored.
            if (e.PropertyName == "SelectedCell")
            {
                if (_model.SelectedCell != null)
                {
                    bool doFocus = true;
                    var focused = Keyboard.FocusedElement as IDataTableCell;
                    if (focused != null)
                    {
                        // If the focused cell already sits at the selected row and column,
                        // focusing again is skipped, which ends the focus-to-select-to-focus cycle
                        // that ButtonCell.OnGotFocus starts.
                        var focusedCell = ((focused as Control).DataContext as CellModel);
                        if (focusedCell != null && focusedCell.RowIndex == _model.SelectedCell.RowIndex && focusedCell.ColumnIndex == _model.SelectedCell.ColumnIndex)
                        {
                            doFocus = false;
                        }
                    }
                    if (doFocus)
                    {
                        FocusCell(_model.SelectedCell.RowIndex, _model.SelectedCell.ColumnIndex);
                    }
                }
            }
        }

        private void DataTableControl_LayoutUpdated(object sender, EventArgs e)
        {
            if (_columnToFocus != null)
            {
                // The header may only appear after the container's template is generated, so each
                // layout pass checks again until it is found.
                DataTableColumnHeader header = GuiUtils.VisualTreeHelper.GetChild<DataTableColumnHeader>(_columnToFocus);
                if (header != null)
                {
                    header.Focus();
                    _columnToFocus = null;
                }
            }
        }

        private void RowsScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The OriginalSource check ignores ScrollChanged events that bubble up from nested
            // ScrollViewers.
            if (e.OriginalSource == _rowsScrollViewer)
            {
                if (e.HorizontalChange != 0)
                {
                    // Setting the header offset raises its own ScrollChanged, which mirrors back
                    // here; the round trip stops because the second change is 0 once both offsets
                    // match.
                    _columnsScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
                }
            }
        }

        private void ColumnsScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.OriginalSource == _columnsScrollViewer)
            {
                if (e.HorizontalChange != 0)
                {
                    _rowsScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
                }
            }
        }

        private void ToleranceButton_Clicked(object sender, RoutedEventArgs e)
        {
            // The event is marked handled even when no one listens.
            e.Handled = true;
            if (ToleranceButtonClick != null)
            {
                var doubleCell = e.OriginalSource as DoubleCell;
                if (doubleCell != null)
                {
                    var cellModel = doubleCell.DataContext as DoubleCellModel;
                    if (cellModel != null)
                    {
                        ToleranceButtonClick(cellModel);
                    }
                }
            }
        }

        private void ButtonCell_Clicked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (ButtonCellClick != null)
            {
                var buttonCell = e.OriginalSource as ButtonCell;
                if (buttonCell != null)
                {
                    var cellModel = buttonCell.DataContext as ButtonCellModel;
                    if (cellModel != null)
                    {
                        ButtonCellClick(cellModel);
                    }
                }
            }
        }

        private void FocusCell(int rowIndex, int colIndex)
        {
            // Nothing can be focused before the template is applied.
            if (_rowsPresenter == null)
            {
                return;
            }
            var model = DataContext as DataTableModel;
            // Out-of-range indexes are ignored: with 3 columns, colIndex 3 fails the less-than
            // test.
            if (rowIndex >= 0 && rowIndex < model.RowCollection.Count 
                && colIndex >= 0 && colIndex < model.ColumnCollection.Count)
            {
                // ContainerFromIndex returns null when no container exists for that row, for
                // example a row not realized under virtualization; then nothing is focused.
                var rowContainer = _rowsPresenter.ItemContainerGenerator.ContainerFromIndex(rowIndex);
                if (rowContainer != null)
                {
                    // The first ItemsControl under the row container holds that row's cells,
                    // indexed by column.
                    var rowsColumnsPresenter = GuiUtils.VisualTreeHelper.GetChild<ItemsControl>(rowContainer);
                    if (rowsColumnsPresenter != null)
                    {
                        var cellContainer = rowsColumnsPresenter.ItemContainerGenerator.ContainerFromIndex(colIndex);
                        if (cellContainer != null)
                        {
                            // Searches the cell container's descendants for the first control
                            // implementing IDataTableCell.
                            var cell = GuiUtils.VisualTreeHelper.FindWithCondition(cellContainer as UIElement, false, c => c is IDataTableCell) as Control;
                            if (cell != null)
                            {
                                cell.Focus();
                            }
                        }
                    }
                }
            }
        }

        public void SelectColumn(int colIndex)
        {
            var model = DataContext as DataTableModel;
            // Requires a DataTableModel DataContext, since model is dereferenced without a null
            // check.
            if (colIndex >= 0 && colIndex < model.ColumnCollection.Count)
            {
                var columnContainer = _columnsPresenter.ItemContainerGenerator.ContainerFromIndex(colIndex);
                if (columnContainer != null)
                {
                    var header = GuiUtils.VisualTreeHelper.GetChild<DataTableColumnHeader>(columnContainer);
                    if (header != null)
                    {
                        header.Focus();
                    }
                    else
                    {
                        // The container exists but its header is not generated yet, so focus is
                        // deferred to DataTableControl_LayoutUpdated.
                        _columnToFocus = columnContainer;
                    }
                }
            }
        }

        public void BringRowIntoView(int rowInd)
        {
            if (_rowsVSP == null)
            {
                // Depends on Loaded having found _rowsScrollViewer; if no VirtualizingStackPanel
                // is found, the call does nothing.
                _rowsVSP = GuiUtils.VisualTreeHelper.GetChild<VirtualizingStackPanel>(_rowsScrollViewer);
            }
            if (_rowsVSP != null)
            {
                _rowsVSP.BringIndexIntoViewPublic(rowInd);
            }
        }

        /// <summary>
        /// Returns false at the first invalid validator, after showing its message, so later
        /// validators are not checked. Returns true when no model is bound or every validator is
        /// valid.
        /// </summary>
        public bool Validate()
        {
            var model = DataContext as DataTableModel;
            if (model != null)
            {
                foreach (GuiElements.Utils.Validator v in model.Validators)
                {
                    if(!v.IsValid)
                    {
                        v.ShowMessage();
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
