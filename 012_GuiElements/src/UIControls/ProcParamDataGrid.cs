/*
 * Shows a ParamGridModel's TableData as an editable grid and turns user actions into
 * CommandExecutedEvent routed events that carry ProcessCommandParams messages such as NEW_VALUE,
 * REMOVE_VALUE, SELECTED_INDEX_CHANGED and CONTEXT_MENU_REQUEST, tagged with the model's Id.
 * Columns are regenerated as template columns whose cell templates come from a resource dictionary
 * chosen by the cell value type. Width and visibility are read from each DataTable column's
 * ExtendedProperties. The constructor loads templates, OnApplyTemplate picks up template parts,
 * Loaded wires handlers and syncs selection, scroll position and sort marks from the model, and
 * Unloaded removes those handlers again. Selection, current cell and last edited cell flow both
 * ways between grid and model, and a checksum over selected indices keeps selection events from
 * repeating.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.GuiSettings;
using GuiElements.Panels;
using GuiElements.Panels.Model;
using GuiUtils;
using GuiUtils.Test;
using GuiThemes;


namespace GuiElements.UIControls
{
    class ProcParamDataGrid : DataGrid, ITestResizeProvider
    {
        /// <summary>
        /// Assigned as the grid's ContextMenu in Loaded, with its items bound to the model's
        /// ContextMenuItems; commands chosen from it are re-raised as CommandExecutedEvent.
        /// </summary>
        private readonly ContextMenuControl _contextMenu = new ContextMenuControl();
        /// <summary>
        /// Set by any column's ActualWidth change and consumed on the next left-button release,
        /// which stores all column widths in the model once per drag instead of on every width
        /// step.
        /// </summary>
        private bool _columnWidthChanged;
        /// <summary>
        /// One popup is reused for every error cell; its PlacementTarget tells which cell it is
        /// currently attached to.
        /// </summary>
        private ErrorMessagePopup _errorMsgPopup = new ErrorMessagePopup();
        /// <summary>
        /// False until Loaded runs; while false, both left-button preview overrides skip all work
        /// including the base call.
        /// </summary>
        internal bool mayHandlePreviewMouseLeftButtonDown;
        /// <summary>
        /// Loaded once per instance in the constructor and read by key in OnAutoGeneratingColumn; a
        /// missing key leaves the template null.
        /// </summary>
        private readonly ResourceDictionary _resourceDictionary;
        /// <summary>
        /// Refreshed from DataContext in OnApplyTemplate, on DataContext change and in Loaded;
        /// Unloaded unsubscribes but keeps the reference.
        /// </summary>
        private ParamGridModel _model;
        /// <summary>
        /// Order-sensitive hash of the selected row indices last written by SyncSelection or the
        /// selection handler; SELECTED_INDEX_CHANGED is raised only when a new selection hashes
        /// differently.
        /// </summary>
        private int _selIndCheckSum;
        /// <summary>
        /// True from an accepted OnBeginningEdit until OnCellEditEnding; commit logic, Escape,
        /// Delete and type-to-edit all depend on it.
        /// </summary>
        private bool _isEditing;
        //обработчики событий
        private RoutedEventHandler _commandExecutedHandler;
        /// <summary>
        /// These delegate fields hold the exact instances passed to AddHandler in Loaded so
        /// RemoveHandler in Unloaded removes the same ones.
        /// </summary>
        private RoutedEventHandler _spinControlValueChangedHandler;
        private RoutedEventHandler _mouseWheelHandler;
        private RoutedEventHandler _columnHeaderClickHandler;

        /// <summary>
        /// Trash button from the template; its click and the Delete key both raise REMOVE_VALUE,
        /// and the key works only while the button is visible.
        /// </summary>
        private ButtonBase _trashCan;
        /// <summary>
        /// Header presenter fetched from the template; the header lookups below walk the visual
        /// tree instead.
        /// </summary>
        private DataGridColumnHeadersPresenter _headersPresenter;
        private ScrollContentPresenter _scrollContentPresenter;
        /// <summary>
        /// Keyboard focus leaving this viewer is what triggers committing a pending row edit in
        /// OnLostKeyboardFocus.
        /// </summary>
        private ScrollViewer _scrollViewer;

        private LinkLabelControl _refreshButton;

        /// <summary>
        /// Cell under the pointer at a plain left press (no Shift or Ctrl); the release acts on a
        /// cell only when it is this same cell, and it is cleared after every release.
        /// </summary>
        private DataGridCell _lmbDownCell;

        /// <summary>
        /// Templates are loaded once through a pack URI; Loaded and Unloaded attach and detach all
        /// other handlers so a grid that is reloaded is wired again.
        /// </summary>
        public ProcParamDataGrid()
        {
            Uri resourceLocator = new Uri(
                "/GuiElements;component/UIControls/ProcParamControls/DataGrids/ProcParamDataGridStyle.xaml",
                UriKind.RelativeOrAbsolute);
            _resourceDictionary = (ResourceDictionary) Application.LoadComponent(resourceLocator);
            Loaded += PrParDataGrid_Loaded;
            Unloaded += PrParDataGrid_Unloaded;
        }

        /// <summary>
        /// Overriding the default style key makes WPF look up the theme style registered for this
        /// type rather than DataGrid's.
        /// </summary>
        static ProcParamDataGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ProcParamDataGrid),
                new FrameworkPropertyMetadata(typeof(ProcParamDataGrid)));
        }

        /// <summary>
        /// Template parts are read here because they exist only after the template is applied; the
        /// trash can and refresh button found here are hooked in Loaded.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _trashCan = GetTemplateChild("PART_trashCan") as ButtonBase;
            _headersPresenter = GetTemplateChild("PART_ColumnHeadersPresenter") as DataGridColumnHeadersPresenter;

            _refreshButton = GetTemplateChild("PART_RefreshButton") as LinkLabelControl;
            _model = (ParamGridModel) DataContext;
            SubscribeToModel();
        }

        /// <summary>
        /// Row indices shift when items are added or removed, so the model's selected indices are
        /// reapplied; before Loaded, SyncSelection runs from the Loaded handler instead.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (IsLoaded)
                SyncSelection();
        }

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            base.OnAutoGeneratingColumn(e);
            DataGridBoundTemplateColumn newColumn = new DataGridBoundTemplateColumn();
            if (e.PropertyType == typeof(ParamGridColumnNumeric))
            {
                newColumn.CellTemplate = _resourceDictionary["TypeDoubleCellTemplate"] as DataTemplate;
                newColumn.CellEditingTemplate = _resourceDictionary["TypeDoubleCellEditingTemplate"] as DataTemplate;
            }
            else
            {
                if (e.PropertyType == typeof(ParamGridColumnImgList))
                {
                    newColumn.CellTemplate = _resourceDictionary["ImageListCellTemplate"] as DataTemplate;
                }
                else
                {
                    if (e.PropertyType == typeof(ParamGridComboBoxImage))
                    {
                        newColumn.CellTemplate = _resourceDictionary["ComboBoxImageTemplate"] as DataTemplate;
                    }
                    else
                    {
                        if (e.PropertyType == typeof(ParamGridColumnRegistrator))
                        {
                            newColumn.CellTemplate = _resourceDictionary["RegistratorCellTemplate"] as DataTemplate;
                        }
                        else
                        {
                            if (e.PropertyType == typeof(ParamGridColumnCheck))
                            {
                                newColumn.CellTemplate = _resourceDictionary["TypeCheckCellTemplate"] as DataTemplate;
                            }
                            else
                            {
                                if (e.PropertyType == typeof(ParamGridColumnLineStyle))
                                {
                                    newColumn.CellTemplate = _resourceDictionary["LineStyleCellTemplate"] as DataTemplate;
                                }
                                else
                                {
                                    if (e.PropertyType == typeof(ParamGridColumnNumeric))
                                    {
                                        newColumn.CellTemplate = _resourceDictionary["TypeDoubleCellTemplate"] as DataTemplate;
                                        newColumn.CellEditingTemplate =
                                            _resourceDictionary["TypeDoubleCellEditingTemplate"] as DataTemplate;
                                    }
                                    else
                                    {
                                        if (e.PropertyType == typeof(ParamGridComboBox))
                                        {
                                            newColumn.CellTemplate = _resourceDictionary["ComboBoxTextTemplate"] as DataTemplate;
                                        }
                                        else
                                        {
                                            newColumn.CellTemplate = _resourceDictionary["TypeStringCellTemplate"] as DataTemplate;
                                            newColumn.CellEditingTemplate =
                                                _resourceDictionary["TypeStringCellEditingTemplate"] as DataTemplate;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The header text is the DataTable column name, and the lines below use it as the key
            // into TableData.Columns.
            newColumn.Header = e.Column.Header;
            newColumn.IsReadOnly = e.Column.IsReadOnly;
            // Width comes from the column's width extended property, converted to int and passed
            // through ScaleHelper.ScaleDefaultValue; a column without that property gives a null
            // to Convert.ToInt32 and so a base width of 0.
            newColumn.Width = ScaleHelper.ScaleDefaultValue(Convert.ToInt32(_model.TableData.Columns[e.Column.Header.ToString()].ExtendedProperties[BaseGridModel.EXT_PROPS_COLUMN_WIDTH]));
            // A column is visible when it has no visibility property or that property converts to
            // true; only an explicit false collapses it.
            if (!_model.TableData.Columns[e.Column.Header.ToString()].ExtendedProperties.ContainsKey(ParamGridModel.EXT_PROPS_COLUMN_VISIBLE) ||
                Convert.ToBoolean(_model.TableData.Columns[e.Column.Header.ToString()].ExtendedProperties[ParamGridModel.EXT_PROPS_COLUMN_VISIBLE]))
                newColumn.Visibility = Visibility.Visible;
            else
            {
                newColumn.Visibility = Visibility.Collapsed;
            }
            DataGridBoundColumn dataGridBoundColumn = e.Column as DataGridBoundColumn;
            newColumn.Binding = dataGridBoundColumn.Binding as Binding;
            e.Column = newColumn;
        }

        /// <summary>
        /// Once the editing template exists, focus moves to its first FrameworkElement so
        /// keystrokes that started the edit go into the editor.
        /// </summary>
        protected override void OnPreparingCellForEdit(DataGridPreparingCellForEditEventArgs e)
        {
            base.OnPreparingCellForEdit(e);
            FocusCellEditingControl(e.EditingElement as ContentPresenter);
        }

        /// <summary>
        /// Looks up the cell value by row index and column DisplayIndex in TableData and refuses
        /// the edit for non-ParamGridColumn values and for read-only, empty or error cells. On
        /// refusal the base is not called and _isEditing stays false.
        /// </summary>
        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            ParamGridColumn column = _model.TableData.Rows[e.Row.GetIndex()][e.Column.DisplayIndex] as ParamGridColumn;
            if (column == null || column.IsReadOnly || column.IsEmpty || column.IsError)
            {
                e.Cancel = true;
                return;
            }

            base.OnBeginningEdit(e);
            _isEditing = true;
        }

        /// <summary>
        /// Writes the edited text back into the model's cell object and raises NEW_VALUE, only for
        /// committed edits in template columns that this grid itself began. The column kind comes
        /// from the DataTable column's type extended property.
        /// </summary>
        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            if (_isEditing && e.EditAction == DataGridEditAction.Commit && e.Column is DataGridBoundTemplateColumn)
            {
                var newRowIndex = e.Row.GetIndex();
                string columnName = e.Column.Header.ToString();
                ContentPresenter cell = e.Column.GetCellContent(e.Row) as ContentPresenter;
                switch ((ParamGridColumnEnum) _model.TableData.Columns[columnName]
                    .ExtendedProperties[ParamGridModel.EXT_PROPS_COLUMN_TYPE])
                {
                    // These kinds are changed outside this path; check boxes and image lists are
                    // handled on mouse release, so a commit here stores nothing.
                    case ParamGridColumnEnum.Check:
                    case ParamGridColumnEnum.LineStyle:
                    case ParamGridColumnEnum.ImageList:
                    case ParamGridColumnEnum.ComboBoxImage:
                        break;
                    // Numeric cells compare the spin control's text with the text it had when
                    // editing began; unchanged text stores and raises nothing.
                    case ParamGridColumnEnum.RestrictedDouble:
                    case ParamGridColumnEnum.Integer:
                        var spinControl =
                            VisualTreeHelper.GetChild<SpinControl>(cell);
                        if (string.CompareOrdinal(spinControl.GridCellOldText, spinControl.Text) != 0)
                        {
                            double value;
                            // Unparsable text cancels the edit, leaving the model value as it was.
                            if (FormatValue.ConvertToDouble(spinControl.Text, out value))
                            {
                                // The last edited coordinates are set before the value and event,
                                // so a NEW_VALUE handler can read them; they are set even when the
                                // validator below rejects the value.
                                _model.LastEditedColumn = e.Column.DisplayIndex;
                                _model.LastEditedRow = newRowIndex;
                                ParamGridColumnNumeric paramGridColumnNumeric =
                                    _model.TableData.Rows[newRowIndex][columnName] as ParamGridColumnNumeric;
                                if (paramGridColumnNumeric.Validator == null)
                                {
                                    paramGridColumnNumeric.Value = value;
                                    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                                        new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, newRowIndex)));
                                }
                                else
                                {
                                    // A validator rejection stores nothing and raises nothing, but
                                    // the edit is not cancelled.
                                    if (paramGridColumnNumeric.Validator.Validate(value.ToString(), false))
                                    {
                                        paramGridColumnNumeric.Value = value;
                                        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                                            new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, newRowIndex)));
                                    }
                                }
                            }
                            else
                            {
                                e.Cancel = true;
                                CancelEdit();
                            }
                        }
                        break;
                    // Text cells store the editor text only when it differs from the model and
                    // fits MaxLength; with MaxLength 10, a 12-character entry cancels the edit and
                    // keeps the old text.
                    case ParamGridColumnEnum.Text:
                        var textbox = VisualTreeHelper.GetChild<TextBox>(cell);
                        var gridColumn = _model.TableData.Rows[newRowIndex][columnName] as ParamGridColumnText;
                        if (gridColumn != null)
                        {
                            if (string.CompareOrdinal(textbox.Text, gridColumn.Text) != 0)
                            {
                                if (textbox.Text.Length <= gridColumn.MaxLength)
                                {
                                    gridColumn.Text = textbox.Text;
                                    _model.LastEditedColumn = e.Column.DisplayIndex;
                                    _model.LastEditedRow = newRowIndex;
                                    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, newRowIndex)));
                                }
                                else
                                {
                                    e.Cancel = true;
                                    CancelEdit();
                                }
                            }
                        }
                        break;
                }
            }

            // Cleared on every path, including cancelled and non-template commits, so the next
            // edit starts from a clean state.
            _isEditing = false;
        }

        /// <summary>
        /// F2 always begins an edit, and Escape cancels only an active edit. When not editing,
        /// Delete requests removal of the selection and is always consumed. Other keys go to the
        /// base first, and a printable key begins an edit, so typing on a selected cell starts
        /// editing. While editing, Delete is not handled here and reaches the editor.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                e.Handled = true;
                BeginEdit();
                return;
            }

            if (e.Key == Key.Escape)
            {
                if (_isEditing)
                {
                    e.Handled = true;
                    CancelEdit();
                    return;
                }
            }
            else
            {
                if (e.Key == Key.Delete)
                {
                    if (!_isEditing)
                    {
                        // IsRepeat stops a held Delete from sending repeated removal requests, and
                        // the trash-can check ties the key to the same availability as the button.
                        if (!e.IsRepeat && SelectedItems.Count > 0 && _trashCan.Visibility == Visibility.Visible)
                        {
                            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                                new ProcessCommandParams(ProcessMessages.REMOVE_VALUE, _model.Id, 0)
                                { OParam = _model.SelectedIndices }));
                        }
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    base.OnPreviewKeyDown(e);
                    if (!_isEditing)
                    {
                        // Letters, top-row digits, the numpad range up to Divide, OEM punctuation,
                        // Back and Space count as typing that starts an edit.
                        if ((e.Key >= Key.A && e.Key <= Key.Z) || (e.Key >= Key.D0 && e.Key <= Key.D9) ||
                            (e.Key >= Key.NumPad0 && e.Key <= Key.Divide) ||
                            (e.Key >= Key.OemSemicolon && e.Key < Key.System) || e.Key == Key.Back || e.Key == Key.Space ||
                            e.Key == Key.Delete)
                        {
                            BeginEdit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every key-up is marked handled after the base runs, so it does not bubble to ancestors.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            e.Handled = true;
        }

        /// <summary>
        /// While editing, Return commits through the base and then restores the original row
        /// selection and refocuses the same cell, so Enter does not move down a row. Outside
        /// editing Return is swallowed, and with no current item it goes straight to the base. Left
        /// and Right publish the new current cell only when the column actually changes.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    if (CurrentItem != null)
                    {
                        if (_isEditing)
                        {
                            // Row and column are captured before the base handles Return, because
                            // the base moves the selection.
                            int index = SelectedIndex;
                            int columnIndex = CurrentCell.Column.DisplayIndex;
                            base.OnKeyDown(e);
                            if (index > -1 && index < Items.Count)
                            {
                                SelectedIndex = index;
                                // The row container is null when that row is virtualized out of
                                // view; then selection is restored but focus is not moved.
                                DataGridRow currentRow = ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
                                if (currentRow != null)
                                {
                                    var presenter = VisualTreeHelper.GetChild<DataGridCellsPresenter>(currentRow);
                                    var cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
                                    Keyboard.Focus(cell);
                                }
                            }
                        }
                        else
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                    else
                    {
                        base.OnKeyDown(e);
                        return;
                    }
                    break;
                case Key.Left:
                case Key.Right:
                    // With no current column yet, the model's CurrentColumn is the starting point;
                    // pressing Right on the last column leaves the index equal, so nothing is
                    // published or raised.
                    int prevColumnIndex = CurrentCell.Column == null ? _model.CurrentColumn : CurrentCell.Column.DisplayIndex;
                    base.OnKeyDown(e);
                    if (CurrentCell.Column != null)
                    {
                        if (prevColumnIndex != CurrentCell.Column.DisplayIndex)
                        {
                            PublishCurrentCell(SelectedIndex, CurrentCell.Column.DisplayIndex);
                            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                                new ProcessCommandParams(ProcessMessages.SELECTED_INDEX_CHANGED, _model.Id, 0) { OParam = _model.SelectedIndices }));
                        }
                    }
                    break;
                default:
                    base.OnKeyDown(e);
                    break;
            }
        }

        /// <summary>
        /// A new ParamGridModel DataContext moves the subscriptions from the old model to the new
        /// one; a null or other DataContext leaves _model and its subscriptions unchanged.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                if (DataContext != null)
                {
                    if (DataContext is ParamGridModel)
                    {
                        if (_model != null)
                            UnsubscribeFromModel();

                        _model = (ParamGridModel) DataContext;
                        SubscribeToModel();
                    }
                }
            }
        }

        /// <summary>
        /// If focus left an editing TextBox because its own context menu opened, the method returns
        /// before anything is committed. Otherwise focus leaving the grid reselects the
        /// predefined-input item. Focus leaving the scroll viewer commits any item edit or add-new,
        /// on both the grid and its collection view.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            if (_isEditing)
            {
                TextBox lastFocusedTextBox = e.OldFocus as TextBox;
                if (lastFocusedTextBox != null)
                {
                    if (lastFocusedTextBox.ContextMenu.IsOpen)
                        return;
                }
            }

            if (!IsKeyboardFocusWithin)
            {
                PredefinedInputNavigator.SelectCurrentItem(this);
            }

            if (!_scrollViewer.IsKeyboardFocusWithin)
            {
                IEditableCollectionView newItemPlaceholder = Items;
                if (newItemPlaceholder.IsEditingItem)
                {
                    CommitEdit();
                    newItemPlaceholder.CommitEdit();
                }
                else
                {
                    if (newItemPlaceholder.IsAddingNew)
                    {
                        CommitEdit();
                        newItemPlaceholder.CommitEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Re-evaluates predefined-input availability for the current cell whenever the grid or a
        /// child gains focus.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            DetermineAvailabilityPredefinedInput(GetCurrentDataGridCell());
        }

        /// <summary>
        /// Only single-cell selections are checked; the cell is reached through its content's
        /// Parent, and an unrealized cell has no content and is skipped.
        /// </summary>
        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
        {
            base.OnSelectedCellsChanged(e);
            if (e.AddedCells.Count == 1)
            {
                DataGridCellInfo newCell = e.AddedCells[0];
                FrameworkElement content = newCell.Column.GetCellContent(newCell.Item);
                if (content != null)
                {
                    DataGridCell newDataGridCell = content.Parent as DataGridCell;
                    DetermineAvailabilityPredefinedInput(newDataGridCell);
                }
            }
        }

        /// <summary>
        /// Shows the error popup over error cells, and moving from one error cell to another closes
        /// and reopens it at the new cell, because ShowErrorMessage does nothing while the popup is
        /// open. A non-error cell leaves the popup as it is; leaving all cells or the grid closes
        /// it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var cell = VisualTreeHelper.GetParent<DataGridCell>(
                InputHitTest(Mouse.GetPosition(this)) as FrameworkElement);
            if (cell != null)
            {
                var column = cell.DataContext as ParamGridColumn;
                if (column != null && column.IsError)
                {
                    if (!ReferenceEquals(_errorMsgPopup.PlacementTarget, cell))
                    {
                        CloseErrorMessage();
                    }
                    ShowErrorMessage(cell, column.ErrorMessage);
                }
            }
            else
            {
                CloseErrorMessage();
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            CloseErrorMessage();
        }

        /// <summary>
        /// Runs only after Loaded and only when no popup other than a tooltip is open; otherwise
        /// even the base handling is skipped. A plain click records the pressed cell so the release
        /// can tell a click from a drag between cells.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (mayHandlePreviewMouseLeftButtonDown)
            {
                if (!GuiUtils.Popups.IsPopupOpen || GuiUtils.Popups.IsToolTipOpened())
                {

                    base.OnPreviewMouseLeftButtonDown(e);

                    FrameworkElement element = InputHitTest(Mouse.GetPosition(this)) as FrameworkElement;
                    if (element != null)
                    {
                        var row = VisualTreeHelper.GetParent<DataGridRow>(element);
                        if (row != null)
                        {
                            if (((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift) &&
                                ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control))
                            {
                                int currentRowIndex = row.GetIndex();
                                var cell = VisualTreeHelper.GetParent<DataGridCell>(element);
                                if (cell != null)
                                {
                                    _lmbDownCell = cell;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Persists widths after a column resize and, in test mode, records the new widths against
        /// the first element whose Uid contains "Resizable". A release on the trash can cancels the
        /// edit. Otherwise a plain click that started on a cell acts on the cell under the pointer.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (mayHandlePreviewMouseLeftButtonDown)
            {
                base.OnPreviewMouseLeftButtonUp(e);
                if (_columnWidthChanged)
                {
                    _model.StoreGridColumnsWidth(Columns);
                    _columnWidthChanged = false;
                    if (ProductInfo.IsTestMode)
                    {
                        var uiElement = VisualTreeHelper.FindWithCondition(this, true,
                            (el) => el.Uid.Contains("Resizable"));
                        if (uiElement != null)
                        {
                            // Widths are recorded in column order, the same order Resize later
                            // applies them by index.
                            Recorder.Instance.AddColumnsResizeAction(uiElement.Uid, Columns.Select(c => c.Width.Value).ToList());
                        }
                    }
                }

                if (e.Source == _trashCan)
                {
                    CancelEdit();
                }
                else
                {
                    if (_lmbDownCell != null)
                    {
                        FrameworkElement element = InputHitTest(Mouse.GetPosition(this)) as FrameworkElement;
                        if (element != null)
                        {
                            var row = VisualTreeHelper.GetParent<DataGridRow>(element);
                            if (row != null)
                            {
                                var cell = VisualTreeHelper.GetParent<DataGridCell>(element);
                                if (cell != null)
                                {
                                    if (((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift) &&
                                        ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control))
                                    {
                                        var column = cell.DataContext as ParamGridColumn;
                                        if (column != null && !column.IsEmpty && !column.IsError)
                                        {
                                            // The current cell is published for any non-empty,
                                            // non-error cell under the pointer, even if the press
                                            // began on a different cell.
                                            PublishCurrentCell(SelectedIndex, cell.Column.DisplayIndex);

                                            // Registrator and combo-box cells do their own click
                                            // handling, so they get no further action, and the
                                            // rest runs only when press and release hit the same
                                            // cell.
                                            if (VisualTreeHelper.GetChild<RegistratorCell>(cell) == null)
                                            {
                                                if (ReferenceEquals(cell, _lmbDownCell))
                                                {
                                                    if (VisualTreeHelper.GetChild<ComboBox>(cell) == null)
                                                    {
                                                        var lightCheckBox = VisualTreeHelper.GetChild<CheckBoxControl>(cell);
                                                        if (lightCheckBox != null)
                                                        {
                                                            cell.Focus();
                                                            // Check-box cells toggle on a click without entering
                                                            // edit mode.
                                                            TrySwitchCheckBox(lightCheckBox, row, cell);
                                                        }
                                                        else
                                                        {
                                                            int currentRowIndex = row.GetIndex();
                                                            var gridColumn = _model.TableData.Rows[currentRowIndex][cell.Column.DisplayIndex] as ParamGridColumn;
                                                            var imgGridColumn = gridColumn as ParamGridColumnImgList;
                                                            // An editable image-list cell raises NEW_VALUE
                                                            // without changing a value here; the model reads
                                                            // LastEditedRow and LastEditedColumn to know which
                                                            // cell was clicked.
                                                            if (imgGridColumn != null && !imgGridColumn.IsReadOnly)
                                                            {
                                                                _model.LastEditedColumn = cell.Column.DisplayIndex;
                                                                _model.LastEditedRow = currentRowIndex;
                                                                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                                                                    new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, currentRowIndex)));
                                                            }
                                                            else if (gridColumn.IsReadOnly)
                                                            {
                                                                cell.Focus();
                                                                Keyboard.Focus(cell);
                                                            }
                                                            else
                                                            {
                                                                // Any other editable cell enters edit mode on a
                                                                // single click and focuses its TextBox, so one click
                                                                // is enough to start typing.
                                                                if (!cell.IsEditing)
                                                                    BeginEdit();
                                                                var textBox = VisualTreeHelper.GetChild<TextBox>(cell);
                                                                if (textBox != null)
                                                                {
                                                                    if (!textBox.IsFocused)
                                                                    {
                                                                        textBox.Focus();
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Cleared on every release, including ignored ones, so a stale press never pairs with
            // a later release.
            _lmbDownCell = null;
        }

        /// <summary>
        /// Right-clicking an unselected row selects and focuses it, so the context menu request
        /// that follows refers to that row; right-clicking inside an existing selection keeps the
        /// multi-selection.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);

            FrameworkElement element = InputHitTest(Mouse.GetPosition(this)) as FrameworkElement;
            if (element != null)
            {
                var row = VisualTreeHelper.GetParent<DataGridRow>(element);
                if (row != null)
                {
                    if (!row.IsSelected)
                    {
                        SelectedIndex = row.GetIndex();

                        var cell = VisualTreeHelper.GetParent<DataGridCell>(element);
                        if (cell != null)
                        {
                            cell.Focus();
                            Keyboard.Focus(cell);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Outside a cell the menu is suppressed. For a cell not being edited, the model's menu is
        /// cleared and CONTEXT_MENU_REQUEST is raised with SelectedIndex, so handlers can fill
        /// ContextMenuItems during RaiseEvent. If the list is still empty afterwards the menu is
        /// suppressed. Cells in edit mode are left alone.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);

            DataGridCell cellOrigin =
                VisualTreeHelper.GetParent<DataGridCell>(e.OriginalSource as DependencyObject);
            if (cellOrigin != null)
            {
                if (!cellOrigin.IsEditing)
                {
                    bool isNonEmptyContextMenu = false;
                    ParamGridModel dataContext = (ParamGridModel)DataContext;
                    if (dataContext != null)
                    {
                        dataContext.ClearContextMenu();
                        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                            new ProcessCommandParams(ProcessMessages.CONTEXT_MENU_REQUEST, _model.Id, SelectedIndex)));

                        if (dataContext.ContextMenuItems.Count > 0)
                            isNonEmptyContextMenu = true;
                    }

                    if (!isNonEmptyContextMenu)
                        e.Handled = true;
                }
            }
            else
                e.Handled = true;
        }

        /// <summary>
        /// The editing template's first FrameworkElement is taken as the input control.
        /// </summary>
        private void FocusCellEditingControl(ContentPresenter editingElement)
        {
            FrameworkElement textControl = VisualTreeHelper.GetChild<FrameworkElement>(editingElement);
            textControl.Focus();
        }

        /// <summary>
        /// Acts only when the cell itself or something inside it has keyboard focus. Editable
        /// text-like cells deselect the predefined-input item, while check-box, registrator or
        /// read-only cells and non-ParamGridColumn contexts select it.
        /// </summary>
        private void DetermineAvailabilityPredefinedInput(DataGridCell dataGridCell)
        {
            if (dataGridCell != null)
            {
                if (dataGridCell.IsKeyboardFocused || dataGridCell.IsKeyboardFocusWithin)
                {
                    ParamGridColumn model = dataGridCell.DataContext as ParamGridColumn;
                    if (model != null && !(model is ParamGridColumnCheck) && !(model is ParamGridColumnRegistrator) &&
                        !model.IsReadOnly)
                    {
                        PredefinedInputNavigator.DeselectCurrentItem(this);
                    }
                    else
                    {
                        PredefinedInputNavigator.SelectCurrentItem(this);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the row first and the column second, the reverse of the model's CurrentColumn and
        /// CurrentRow assignment order.
        /// </summary>
        private void PublishCurrentCell(int currentRowIndex, int currentColumnIndex)
        {
            _model.CurrentColumn = currentColumnIndex;
            _model.CurrentRow = currentRowIndex;
        }

        /// <summary>
        /// The check behavior comes from the DataTable column's extended property and defaults to
        /// Unrestricted when absent. AssignOnly sets the cell when the box shows unchecked or
        /// indeterminate, and ClearOnly clears it only when the box shows checked, leaving
        /// indeterminate alone. Unrestricted flips the model's value. NEW_VALUE is raised only when
        /// something changed, so a ClearOnly click on an unchecked box raises nothing.
        /// </summary>
        private void TrySwitchCheckBox(CheckBoxControl checkBox, DataGridRow row, DataGridCell cell)
        {
            int rowIndex = row.GetIndex();
            ParamGridColumnCheck column = _model.TableData.Rows[rowIndex][cell.Column.DisplayIndex] as ParamGridColumnCheck;
            if (column != null && !column.IsReadOnly)
            {
                bool lastEditedCellChanged = false;
                var checkBehavior = _model.TableData.Columns[cell.Column.DisplayIndex].ExtendedProperties[ParamGridModel.EXT_PROPS_CHECK_BEHAVIOR];
                ParamGridCheckBehaviorEnum behaviorCheck = ParamGridCheckBehaviorEnum.Unrestricted;
                if (checkBehavior != null)
                    behaviorCheck = (ParamGridCheckBehaviorEnum)checkBehavior;

                switch (behaviorCheck)
                {
                    case ParamGridCheckBehaviorEnum.AssignOnly:
                        if (checkBox.IsChecked.HasValue)
                        {
                            if (!checkBox.IsChecked.Value)
                            {
                                column.IsChecked = true;
                                lastEditedCellChanged = true;
                            }
                        }
                        else
                        {
                            column.IsChecked = true;
                            lastEditedCellChanged = true;
                        }
                        break;
                    case ParamGridCheckBehaviorEnum.ClearOnly:
                        if (checkBox.IsChecked.HasValue)
                        {
                            if (checkBox.IsChecked.Value)
                            {
                                column.IsChecked = false;
                                lastEditedCellChanged = true;
                            }
                        }
                        break;
                    case ParamGridCheckBehaviorEnum.Unrestricted:
                    default:
                        column.IsChecked = !column.IsChecked;
                        lastEditedCellChanged = true;
                        break;
                }

                if (lastEditedCellChanged)
                {
                    _model.LastEditedColumn = cell.Column.DisplayIndex;
                    _model.LastEditedRow = rowIndex;
                    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                        new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, rowIndex)));
                }
            }
        }

        /// <summary>
        /// Folds one index into the running value as (sum + index) * 113 and reduces modulo
        /// 10000007 only when the product exceeds it. Starting from 1 with indices 3 then 5 gives
        /// (1+3)*113 = 452, then (452+5)*113 = 51641; the order of indices changes the result.
        /// </summary>
        private int CalculateCheckSum(int checkSum, int element)
        {
            int m = 113;
            int M = 10000007;
            checkSum = (checkSum + element) * m;
            if (checkSum > M)
            {
                checkSum %= M;
            }
            return checkSum;
        }

        /// <summary>
        /// Copies the model's selected indices into the grid with SelectionChanged detached, so
        /// this programmatic change is not echoed back to the model.
        /// </summary>
        private void SyncSelection()
        {
            SelectionChanged -= ProcParamDataGrid_SelectionChanged;
            if (SelectionMode == DataGridSelectionMode.Extended)
            {
                SelectedItems.Clear();
                _selIndCheckSum = 1;
                // Extended mode ignores indices past the last item; with indices {2, 5} and four
                // items only row 2 is selected and the checksum becomes (1+2)*113 = 339.
                foreach (uint index in _model.SelectedIndices)
                {
                    if (index < Items.Count)
                    {
                        SelectedItems.Add(Items[(int)index]);
                        _selIndCheckSum = CalculateCheckSum(_selIndCheckSum, (int)index);
                    }
                }
            }
            else
            {
                // FirstOrDefault yields 0 for an empty list, so an empty model selection selects
                // row 0 in single-selection mode; this path seeds the checksum from 0, giving
                // index * 113.
                uint newSelectedIndex = _model.SelectedIndices.FirstOrDefault();
                SelectedIndex = (int)newSelectedIndex;
                _selIndCheckSum = CalculateCheckSum(0, SelectedIndex);
            }
            SelectionChanged += ProcParamDataGrid_SelectionChanged;
            // CurrentRow follows SelectedIndex, which is -1 when nothing is selected.
            _model.CurrentRow = SelectedIndex;

            // When cells are selected but focus is not on a cell, DataGrid's private anchor field
            // is read by reflection and, if it holds no cell, set to the first selected cell, so
            // later Shift-based range selection has a starting cell.
            if (SelectedCells.Count > 0 && !(Keyboard.FocusedElement is DataGridCell))
            {
                FieldInfo prop = typeof(DataGrid).GetField("_selectionAnchor", BindingFlags.Instance | BindingFlags.NonPublic);
                
                if (prop != null)
                {
                    if (prop.GetValue(this) as DataGridCellInfo? == null)
                    {
                        prop.SetValue(this, SelectedCells[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the header Tag of the sort column to the direction name and clears the other Tags;
        /// an out-of-range sort index changes no Tag here.
        /// </summary>
        private void SyncSortMark()
        {
            List<DataGridColumnHeader> headerCollection = GetColumnHeaderCollection();
            if (headerCollection != null)
            {
                if (_model.SortMarkColumnIndex >= 0 && _model.SortMarkColumnIndex < Columns.Count)
                {
                    var markedColumn = Columns[_model.SortMarkColumnIndex];
                    if (markedColumn != null)
                    {
                        foreach (var header in headerCollection)
                        {
                            if (ReferenceEquals(header.Column, markedColumn))
                            {
                                header.Tag = _model.MarkSortDirection.ToString();
                            }
                            else
                            {
                                if (header.Tag != null)
                                    header.Tag = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves CurrentItem and CurrentCell's column to the realized cell container; returns
        /// null when there is no current item or its row is not realized.
        /// </summary>
        private DataGridCell GetCurrentDataGridCell()
        {
            DataGridCell dataGridCell = null;
            if (CurrentItem != null)
            {
                var row = ItemContainerGenerator.ContainerFromItem(CurrentItem) as DataGridRow;
                if (row != null)
                {
                    var presenter = VisualTreeHelper.GetChild<DataGridCellsPresenter>(row);
                    dataGridCell = presenter.ItemContainerGenerator.ContainerFromIndex(CurrentCell.Column.DisplayIndex) as DataGridCell;
                }
            }
            return dataGridCell;
        }

        /// <summary>
        /// A valid index is scrolled into view once and reset to -1, so the request is consumed; an
        /// out-of-range index is left in the model.
        /// </summary>
        private void BringRowIntoView()
        {
            if (_model.BringIntoViewIndex >= 0 && _model.BringIntoViewIndex < _model.TableData.Rows.Count)
            {
                ScrollIntoView(Items[_model.BringIntoViewIndex]);
                _model.BringIntoViewIndex = -1;
            }
        }

        /// <summary>
        /// Undoes everything Loaded attached, in the same handler instances, so reloading the grid
        /// does not double any subscription; _model itself is kept.
        /// </summary>
        private void PrParDataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_model != null)
                UnsubscribeFromModel();

            SelectionChanged -= ProcParamDataGrid_SelectionChanged;
            if (_commandExecutedHandler != null)
                RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            if (_spinControlValueChangedHandler != null)
                RemoveHandler(SpinControl.SpinValueChangedEvent, _spinControlValueChangedHandler);
            if (_mouseWheelHandler != null)
                RemoveHandler(MouseWheelEvent, _mouseWheelHandler);
            if (_columnHeaderClickHandler != null)
                RemoveHandler(ButtonBase.ClickEvent, _columnHeaderClickHandler);

            var dpd = DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));
            foreach (var dataGridColumn in Columns)
            {
                dpd.RemoveValueChanged(dataGridColumn, ColumnWidthPropertyChanged);
            }

            if (_scrollContentPresenter != null)
            {
                _scrollContentPresenter.MouseWheel -= ScrollContentPresenter_MouseWheel;
            }
            if (_trashCan != null)
            {
                _trashCan.Click -= TrashCan_Click;
            }
            if (_refreshButton != null)
            {
                _refreshButton.Click -= RefreshButton_Click;
            }
            _contextMenu.CommandExecuted -= ContextMenuCommandExecuted;
        }

        /// <summary>
        /// The model's widths are restored before the width watchers are attached, and layout is
        /// forced before scrolling and selection so row containers exist. SyncSortMark may rebuild
        /// the columns, which is why the width watchers are attached after it.
        /// </summary>
        private void PrParDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            _model = (ParamGridModel)DataContext;
            if (_model != null)
            {
                _model.RestoreGridColumnsWidth(Columns);
                SubscribeToModel();
                _contextMenu.ItemsSource = _model.ContextMenuItems;
            }

            mayHandlePreviewMouseLeftButtonDown = true;
            UpdateLayout();
            BringRowIntoView();
            SyncSelection();
            SyncSortMark();

            _commandExecutedHandler = CommandExecuted;
            AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            _spinControlValueChangedHandler = SpinControlValueChanged;
            AddHandler(SpinControl.SpinValueChangedEvent, _spinControlValueChangedHandler);
            _mouseWheelHandler = OnMouseWheel;
            // Passing true also delivers wheel events already handled by children, so OnMouseWheel
            // decides for every wheel turn inside the grid.
            AddHandler(MouseWheelEvent, _mouseWheelHandler, true);
            _columnHeaderClickHandler = ColumnHeader_Click;
            AddHandler(ButtonBase.ClickEvent, _columnHeaderClickHandler);

            var dpd = DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));
            foreach (var dataGridColumn in Columns)
            {
                // Removing first keeps a single subscription where the header lookup above has
                // regenerated the columns and already attached it.
                dpd.RemoveValueChanged(dataGridColumn, ColumnWidthPropertyChanged);
                dpd.AddValueChanged(dataGridColumn, ColumnWidthPropertyChanged);
            }

            // These parts are looked up by name in the visual tree after layout; the trash can and
            // refresh button hooked below come from OnApplyTemplate.
            _scrollContentPresenter = VisualTreeHelper.GetChild<ScrollContentPresenter>(this, "PART_ScrollContentPresenter");
            _scrollContentPresenter.MouseWheel += ScrollContentPresenter_MouseWheel;
            _scrollViewer = VisualTreeHelper.GetChild<ScrollViewer>(this, "PART_ScrollViewer");
            _trashCan.Click += TrashCan_Click;
            _refreshButton.Click += RefreshButton_Click;
            _contextMenu.CommandExecuted += ContextMenuCommandExecuted;

            ContextMenu = _contextMenu;
            _lmbDownCell = null;
        }

        /// <summary>
        /// Header clicks arrive as bubbled ButtonBase clicks, so other buttons are filtered out by
        /// the header type check. The header's position among headers that have columns is sent as
        /// LParam, and only while the model's IsEnableEvent allows events.
        /// </summary>
        private void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            DataGridColumnHeader header = e.OriginalSource as DataGridColumnHeader;
            if (header != null)
            {
                if (_model != null && IsLoaded)
                {
                    if (_model.IsEnableEvent())
                    {
                        var headerCollection = GetColumnHeaderCollection();
                        if (headerCollection != null)
                        {
                            int headerIndex = headerCollection.IndexOf(header);
                            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                                new ProcessCommandParams(ProcessMessages.DATAGRID_COLHEADER_CLICK, _model.Id, 0) { LParam = headerIndex }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removing each handler before adding it keeps exactly one subscription however often this
        /// is called.
        /// </summary>
        private void SubscribeToModel()
        {
            _model.PropertyChanged -= Model_PropertyChanged;
            _model.PropertyChanged += Model_PropertyChanged;
            _model.ColumnVisibilityChanged -= Model_ColumnVisibilityChanged;
            _model.ColumnVisibilityChanged += Model_ColumnVisibilityChanged;
        }

        private void UnsubscribeFromModel()
        {
            _model.PropertyChanged -= Model_PropertyChanged;
            _model.ColumnVisibilityChanged -= Model_ColumnVisibilityChanged;
        }

        /// <summary>
        /// Sees every wheel turn inside the grid. Over a spin control the wheel is consumed so it
        /// adjusts the value. While a non-tooltip popup is open it is consumed too. Otherwise
        /// Handled becomes whether the grid can scroll, so a non-scrollable grid lets an outer
        /// scroller take the wheel.
        /// </summary>
        private void OnMouseWheel(object sender, RoutedEventArgs e)
        {
            SpinControl spinControl =
                VisualTreeHelper.GetParent<SpinControl>((DependencyObject)e.OriginalSource) as SpinControl;
            if (spinControl != null)
            {
                e.Handled = true;
            }
            else
            {
                if (GuiUtils.Popups.IsPopupOpen && !GuiUtils.Popups.IsToolTipOpened())
                {
                    e.Handled = true;
                }
                else
                    e.Handled = _scrollViewer.ScrollableHeight > 0;
            }
        }

        /// <summary>
        /// Marks wheel turns coming from inside a spin control handled at the scroll content
        /// presenter.
        /// </summary>
        private void ScrollContentPresenter_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            SpinControl spinControl =
                VisualTreeHelper.GetParent<SpinControl>((DependencyObject)e.OriginalSource) as SpinControl;
            if (spinControl != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same REMOVE_VALUE request as the Delete key, carrying the model's selected indices, sent
        /// only with a non-empty selection.
        /// </summary>
        private void TrashCan_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedItems.Count > 0)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new ProcessCommandParams(ProcessMessages.REMOVE_VALUE, _model.Id, 0)
                    { OParam = _model.SelectedIndices }));
            }
        }

        /// <summary>
        /// Asks for a refresh of the model's items with a zero row argument.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                new ProcessCommandParams(ProcessMessages.REFRESH_ITEMS, _model.Id, 0)));
        }

        /// <summary>
        /// Finds the column by ID in TableData and applies the same visibility rule as column
        /// generation to the grid column at that index, so grid and table columns must be in the
        /// same order.
        /// </summary>
        private void Model_ColumnVisibilityChanged(string columnID)
        {
            int columnIndex = _model.TableData.Columns.IndexOf(columnID);
            if (columnIndex < Columns.Count)
            {
                if (!_model.TableData.Columns[columnIndex].ExtendedProperties.ContainsKey(ParamGridModel.EXT_PROPS_COLUMN_VISIBLE) ||
                Convert.ToBoolean(_model.TableData.Columns[columnIndex].ExtendedProperties[ParamGridModel.EXT_PROPS_COLUMN_VISIBLE]))
                    Columns[columnIndex].Visibility = Visibility.Visible;
                else
                {
                    Columns[columnIndex].Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Handles value changes raised by spin controls inside cells and always consumes them.
        /// Only incremental spin changes are processed here; typed text is committed through
        /// OnCellEditEnding. The target row and column come from CurrentCell, not from the
        /// control's position.
        /// </summary>
        private void SpinControlValueChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // With message type No, spin changes are swallowed and nothing is stored or
            // raised.
            if (_model.SpinMessageType != SpinMessageType.No)
            {
                SpinControl spinControl = e.OriginalSource as SpinControl;
                SpinControlEventArgs sce = e as SpinControlEventArgs;
                double result;
                if (spinControl != null && sce != null)
                {
                    if (sce.IsIncrementalChange)
                    {
                        if (FormatValue.ConvertToDouble(spinControl.Text, out result))
                        {
                            // The row index is found by looking up the current item in Items, so
                            // it is the grid's display order.
                            int rowIndex = Items.IndexOf(CurrentCell.Item);
                            string columnName = CurrentCell.Column.Header.ToString();

                            _model.LastEditedColumn = CurrentCell.Column.DisplayIndex;
                            _model.LastEditedRow = rowIndex;

                            ParamGridColumnNumeric paramGridColumnNumeric =
                                _model.TableData.Rows[rowIndex][columnName] as ParamGridColumnNumeric;

                            if (paramGridColumnNumeric.Validator == null)
                            {
                                paramGridColumnNumeric.Value = result;
                                // NewValue raises NEW_VALUE, SpinNewValue raises SPIN_NEW_VALUE,
                                // and other message types store the value without raising
                                // anything.
                                if (_model.SpinMessageType == SpinMessageType.NewValue)
                                {
                                    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                                        new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, rowIndex)));
                                }
                                else
                                {
                                    if (_model.SpinMessageType == SpinMessageType.SpinNewValue)
                                    {
                                        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                                            new ProcessCommandParams(ProcessMessages.SPIN_NEW_VALUE, _model.Id, rowIndex)));
                                    }
                                }
                            }
                            else
                            {
                                if (paramGridColumnNumeric.Validator.Validate(result.ToString(), false))
                                {
                                    paramGridColumnNumeric.Value = result;
                                    if (_model.SpinMessageType == SpinMessageType.NewValue)
                                    {
                                        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                                            new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, rowIndex)));
                                    }
                                    else
                                    {
                                        if (_model.SpinMessageType == SpinMessageType.SpinNewValue)
                                        {
                                            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                                                new ProcessCommandParams(ProcessMessages.SPIN_NEW_VALUE, _model.Id, rowIndex)));
                                        }
                                    }
                                }
                            }
                            // The column's validator (if any) is attached to the spin control and
                            // rerun on its text so the control reflects the current validation state.
                            spinControl.Validator = paramGridColumnNumeric.Validator;
                            if (spinControl.Validator != null)
                            {
                                spinControl.Validator.UIElement = spinControl;
                                spinControl.Validator.Validate(spinControl.Text, false);
                            }
                        }
                    }
                }
            }
        }

        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            if (ReferenceEquals(e.OriginalSource, this))
            {
                ToolButton toolButton = e.OriginalSource as ToolButton;
                if (toolButton != null)
                {
                    e.Handled = true;
                    StateAwareModel model = toolButton.DataContext as StateAwareModel;
                    if (model != null)
                    {
                        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                            new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, (int)model.Command.WParam)));
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to the grid's own selection changes, not to SelectionChanged bubbling from
        /// combo boxes in cells. The new selection is written to the model in SelectedItems order,
        /// with the write wrapped in SuspendModel and ResumeModel. The event is raised only when
        /// the checksum differs from the last one, so selecting the same rows in the same order
        /// again is silent.
        /// </summary>
        private void ProcParamDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ReferenceEquals(e.OriginalSource, this))
            {
                e.Handled = true;
                int selIndCheckSum = 1;
                uint[] selectedItems = new uint[SelectedItems.Count];
                int arrIndex = -1;
                foreach (var item in SelectedItems)
                {
                    selectedItems[++arrIndex] = (uint)Items.IndexOf(((DataRowView)item));
                    // Seeded with 1 as in extended-mode SyncSelection, so selecting row 3 alone
                    // gives (1+3)*113 = 452.
                    selIndCheckSum = CalculateCheckSum(selIndCheckSum, (int)selectedItems[arrIndex]);
                }
                _model.SuspendModel();
                _model.SelectedIndices = selectedItems;
                _model.ResumeModel();
                if (selIndCheckSum != _selIndCheckSum)
                {
                    _selIndCheckSum = selIndCheckSum;
                    // With an empty table no current cell is published and no event is raised,
                    // though the checksum is still updated.
                    if (_model.TableData.Rows.Count > 0)
                    {
                        if (CurrentItem != null)
                        {
                            PublishCurrentCell(SelectedIndex, CurrentColumn.DisplayIndex);
                        }

                        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                            new ProcessCommandParams(ProcessMessages.SELECTED_INDEX_CHANGED, _model.Id, 0) { OParam = _model.SelectedIndices }));
                    }
                }
            }
        }

        /// <summary>
        /// Routes model changes to grid updates: selection resyncs, a bring-into-view request
        /// scrolls, a new sort column retags headers and a new direction retags only the marked
        /// header.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.CompareOrdinal(e.PropertyName, nameof(ParamGridModel.SelectedIndices)) == 0)
            {
                SyncSelection();
            }
            else
            {
                if (string.CompareOrdinal(e.PropertyName, nameof(ParamGridModel.BringIntoViewIndex)) == 0)
                {
                    BringRowIntoView();
                }
                else
                {
                    if (string.CompareOrdinal(e.PropertyName, nameof(ParamGridModel.SortMarkColumnIndex)) == 0)
                    {
                        var headerCollection = GetColumnHeaderCollection();
                        if (headerCollection != null)
                        {
                            // Unlike SyncSortMark, an out-of-range sort index here clears every
                            // header Tag, which removes the sort mark.
                            if (_model.SortMarkColumnIndex >= 0 && _model.SortMarkColumnIndex < Columns.Count)
                            {
                                var markedColumn = Columns[_model.SortMarkColumnIndex];
                                if (markedColumn != null)
                                {
                                    foreach (var header in headerCollection)
                                    {
                                        if (ReferenceEquals(header.Column, markedColumn))
                                        {
                                            header.Tag = _model.MarkSortDirection.ToString();
                                        }
                                        else
                                        {
                                            if (header.Tag != null)
                                                header.Tag = null;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (var header in headerCollection)
                                {
                                    if (header.Tag != null)
                                        header.Tag = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (string.CompareOrdinal(e.PropertyName,
                                nameof(ParamGridModel.MarkSortDirection)) == 0)
                        {
                            if (_model.SortMarkColumnIndex >= 0 && _model.SortMarkColumnIndex < Columns.Count)
                            {
                                var markedColumn = Columns[_model.SortMarkColumnIndex];
                                if (markedColumn != null)
                                {
                                    var headerCollection = GetColumnHeaderCollection();
                                    if (headerCollection != null)
                                    {
                                        foreach (var header in headerCollection)
                                        {
                                            // Only the marked header's Tag is updated; the others
                                            // already had theirs cleared when the sort column was
                                            // set.
                                            if (ReferenceEquals(header.Column, markedColumn))
                                            {
                                                header.Tag = _model.MarkSortDirection.ToString();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only sets a flag, so dragging a column edge does not store widths on every step; the
        /// next left-button release stores them.
        /// </summary>
        private void ColumnWidthPropertyChanged(object sender, EventArgs e)
        {
            _columnWidthChanged = true;
        }

        /// <summary>
        /// Collects realized column headers, dropping ones without a column such as the filler
        /// header. If the count differs from TableData's column count, ItemsSource is rebound to
        /// TableData, which regenerates all columns through OnAutoGeneratingColumn, and the headers
        /// are collected again after layout. For example, five table columns with three realized
        /// headers triggers a rebuild. When DataContext is not a ParamGridModel the compared count
        /// is null and the rebuild runs on every call.
        /// </summary>
        private List<DataGridColumnHeader> GetColumnHeaderCollection()
        {
            var headerCollection = VisualTreeHelper.GetChildren<DataGridColumnHeader>(this);
            RemoveHeadersWithoutColumns(headerCollection);
            if (headerCollection.Count != (this.DataContext as ParamGridModel)?.TableData.Columns.Count)
            {
                // Width tracking moves from the replaced columns to the regenerated ones once they
                // are laid out, as in Loaded, while the grid is loaded.
                var dpd = DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));
                foreach (var dataGridColumn in Columns)
                {
                    dpd.RemoveValueChanged(dataGridColumn, ColumnWidthPropertyChanged);
                }
                ItemsSource = null;
                this.SetBinding(ItemsSourceProperty, new Binding(nameof(ParamGridModel.TableData)));
                UpdateLayout();
                if (IsLoaded)
                {
                    foreach (var dataGridColumn in Columns)
                    {
                        dpd.AddValueChanged(dataGridColumn, ColumnWidthPropertyChanged);
                    }
                }
                headerCollection = VisualTreeHelper.GetChildren<DataGridColumnHeader>(this);
                RemoveHeadersWithoutColumns(headerCollection);
            }
            return headerCollection;
        }

        /// <summary>
        /// Removes in place and advances the index only when an item is kept, so two adjacent
        /// header entries without columns are both removed.
        /// </summary>
        private void RemoveHeadersWithoutColumns(List<DataGridColumnHeader> headerCollection)
        {
            for (int index = 0; index < headerCollection.Count;)
            {
                if (headerCollection[index].Column == null)
                {
                    headerCollection.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }
        }

        /// <summary>
        /// Does nothing while the popup is open, so a visible message is not retargeted; StaysOpen
        /// keeps it up until mouse movement or leaving the grid closes it.
        /// </summary>
        private void ShowErrorMessage(UIElement uiElement, string message)
        {
            if (!_errorMsgPopup.IsOpen)
            {
                _errorMsgPopup.ErrorMessage = message;
                _errorMsgPopup.PlacementTarget = uiElement;
                _errorMsgPopup.StaysOpen = true;
                _errorMsgPopup.IsOpen = true;
            }
        }

        private void CloseErrorMessage()
        {
            if (_errorMsgPopup.IsOpen)
            {
                _errorMsgPopup.IsOpen = false;
                _errorMsgPopup.StaysOpen = false;
            }
        }

        /// <summary>
        /// Re-raises a context menu choice as a grid command, passing its message, WParam and
        /// LParam through unchanged.
        /// </summary>
        private void ContextMenuCommandExecuted(CommandParams commandParams)
        {
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(commandParams.Message, commandParams.WParam, commandParams.LParam)));
        }

        /// <summary>
        /// Replays a recorded resize during test playback and does nothing unless the player is
        /// playing. With no widths only the height is applied. A different column count logs a
        /// column-count error, stops playback and also terminates it unless slow motion is on.
        /// Otherwise widths are applied by column index and stored in the model.
        /// </summary>
        public void Resize(ResizeInfo resizeInfo)
        {
            if (!Player.Instance.Playing)
                return;

            if (resizeInfo.NewColumnWidths.Count == 0)
            {
                Height = resizeInfo.NewHeight;
                return;
            }

            if (Columns.Count != resizeInfo.NewColumnWidths.Count)
            {
                ErrorMessage error;
                error.LogicalElement = GetType().Name;
                error.ErrorType = "[COLUMNS_COUNT]";
                error.ErrorSource = Uid;
                error.ExpectedValue = "Empty";
                error.ActualValue = "Количество столбцов изменилось";
                TestUtil.LogErrors("Ошибки сценария", error);
                Player.Instance.Stop(false);
                if (!Player.Instance.IsSlowMotion)
                    Player.Instance.Terminate();
                return;
            }

            for (int index = 0; index < resizeInfo.NewColumnWidths.Count; index++)
            {
                Columns[index].Width = resizeInfo.NewColumnWidths[index];
            }
            _model.StoreGridColumnsWidth(Columns);
        }
    }
}
