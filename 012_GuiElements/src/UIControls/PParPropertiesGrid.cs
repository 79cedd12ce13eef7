/*
 * Shows the cell objects of a ParamPropertiesGridModel in a WPF DataGrid and edits them in place.
 * It reports each committed value, selection and context-menu request to ancestors as a routed
 * CommandExecutedEvent carrying ProcessCommandParams. The model comes from DataContext, and the
 * grid writes LastEditedRow and LastEditedColumn on it just before most of these events so
 * receivers can tell which cell is meant. Loaded restores height and column widths from the model
 * and attaches the mouse, wheel, context-menu and column-width handlers, and Unloaded detaches
 * them again. Keyboard and mouse overrides decide when editing starts, using _isEditing to tell
 * edit mode apart, and OnCellEditEnding copies SpinControl or TextBox text back into the cell
 * objects. Column widths are stored on the mouse-up after a change, and a test player can replay
 * recorded resizes through Resize.
 */
namespace GuiElements.UIControls
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using ApplicationModels;
    using Commands;
    using GuiThemes;
    using GuiUtils;
    using GuiUtils.Test;
    using Panels.Model;

    /// <summary>
    /// Implements ITestResizeProvider so a recorded test scenario can set the grid's height and
    /// column widths.
    /// </summary>
    public class PParPropertiesGrid : DataGrid, ITestResizeProvider
    {
        /// <summary>
        /// One menu instance is reused for every right-click; it becomes the grid's ContextMenu
        /// only when the model offers items.
        /// </summary>
        private readonly ContextMenuControl      _contextMenu            = new ContextMenuControl();
        /// <summary>
        /// Set to true only in Loaded; while false, the preview left-button handler does nothing
        /// and the left-button-up override skips even the base call.
        /// </summary>
        internal         bool                    mayHandlePreviewMouseLeftButtonDown;
        /// <summary>
        /// Taken from DataContext in OnPropertyChanged; null whenever DataContext is not a
        /// ParamPropertiesGridModel.
        /// </summary>
        protected        ParamPropertiesGridModel model;

        /// <summary>
        /// Template part used to check where keyboard focus is and whether the rows can scroll at
        /// all.
        /// </summary>
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Inner presenter of the scroll viewer, looked up in Loaded so wheel events over spin
        /// controls can be stopped before scrolling.
        /// </summary>
        private ScrollContentPresenter _scrollContentPresenter;
        /// <summary>
        /// True from a successful OnBeginningEdit until OnCellEditEnding; it changes how Space, F2,
        /// Enter and focus loss are handled.
        /// </summary>
        private bool _isEditing;
        /// <summary>
        /// Kept so that the same delegate instance can be removed in Unloaded.
        /// </summary>
        private RoutedEventHandler _mouseWheelHandler;
        /// <summary>
        /// Raised by any column ActualWidth change and cleared when the widths are stored on the
        /// next left mouse-up.
        /// </summary>
        private bool _columnWidthChanged;

        static PParPropertiesGrid()
        {
            // Makes themes look up a style keyed by this type instead of the plain DataGrid style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PParPropertiesGrid), new FrameworkPropertyMetadata(typeof(PParPropertiesGrid)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Handlers are attached once here; Loaded and Unloaded can run several times, and they
            // attach and detach the rest in pairs.
            Loaded += PParPropertiesGrid_Loaded;
            Unloaded += PParPropertiesGrid_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as-cast leaves the field null if the template has no ScrollViewer by that name.
            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty)
            {
                // The old model is unsubscribed so its GroupColumn changes no longer regroup this
                // grid.
                if (this.model != null)
                {
                    this.model.PropertyChanged -= this.Model_PropertyChanged;
                }

                this.model = this.DataContext as ParamPropertiesGridModel;
                if (this.model != null)
                {
                    this.model.PropertyChanged += Model_PropertyChanged;
                }

            }
            else if (e.Property == HeightProperty)
            {
                // Height changes made before the grid is loaded are not written back to the model.
                if (this.IsLoaded == true)
                {
                    this.model.Height = this.Height;
                }
            }
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a GroupColumn change regroups; other model property changes are ignored here.
            if (e.PropertyName == "GroupColumn")
            {
                this.GroupData();
            }
        }

        private void GroupData()
        {
            // Grouping is applied to the default view, which everything bound to the same
            // ItemsSource shares.
            ICollectionView collectionView = CollectionViewSource.GetDefaultView(this.ItemsSource);
            // Clearing first keeps at most one group description at any time.
            collectionView.GroupDescriptions.Clear();

            // A negative GroupColumn means no grouping. For example, GroupColumn 2 groups by the
            // header of column 2, shows all other columns and collapses column 2.
            if (model.GroupColumn >= 0)
            {
                collectionView.GroupDescriptions.Add(new PropertyGroupDescription(this.Columns[model.GroupColumn].Header.ToString(), new CellConverter()));
                // Only the grouped column stays hidden; a column hidden by an earlier grouping is shown again.
                foreach (DataGridColumn column in this.Columns)
                {
                    column.Visibility = Visibility.Visible;
                }
                this.Columns[model.GroupColumn].Visibility = Visibility.Collapsed;
                
            }
            else
            {
                // Without grouping every column is made visible again, including one collapsed by
                // an earlier grouping.
                foreach (DataGridColumn column in this.Columns)
                {
                    column.Visibility = Visibility.Visible;
                }
            }
        }

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            base.OnAutoGeneratingColumn(e);

            Common.Types.DataGridBoundTemplateColumn templateColumn = new Common.Types.DataGridBoundTemplateColumn();
            templateColumn.Header = e.Column.Header;
            templateColumn.IsReadOnly = e.Column.IsReadOnly;
            var Column = e.Column as DataGridBoundColumn;
            templateColumn.Binding = Column.Binding as Binding;
            templateColumn.CellTemplateSelector = new CellTemplateSelector();
            templateColumn.CellEditingTemplateSelector = new CellEditingTemplateSelector();

            // The header text also names the DataTable column whose extended property holds the
            // stored width; that value is converted to int and passed through ScaleHelper.
            templateColumn.Width = ScaleHelper.ScaleDefaultValue(Convert.ToInt32(model.TableData.Columns[e.Column.Header.ToString()].ExtendedProperties[BaseGridModel.EXT_PROPS_COLUMN_WIDTH]));
            e.Column = templateColumn;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Outside edit mode, Space or F2 on a combo cell first opens the combo's list; other
            // keys and other cells get default handling.
            var key = e.Key;
            switch (key)
            {
                case Key.Space:
                case Key.F2:
                    {
                        if (_isEditing == true)
                        {
                            base.OnPreviewKeyDown(e);
                        }
                        else
                        {
                            DataRowView dataRowView = this.CurrentItem as DataRowView;
                            // The row is indexed by the column's display position, so display
                            // order must match the DataTable column order.
                            ParamPropCellCombo paramPropCellCombo = dataRowView.Row[this.CurrentColumn.DisplayIndex] as ParamPropCellCombo;
                            if (paramPropCellCombo != null)
                            {
                                // ShowPopup is set before the base call so that the editor the
                                // base opens on F2 can show the list at once.
                                paramPropCellCombo.ShowPopup = true;

                                if (e.Key == Key.F2)
                                {
                                    base.OnPreviewKeyDown(e);
                                }
                                else
                                {
                                    // The DataGrid does not start editing on Space by itself, so
                                    // BeginEdit is called explicitly after the base call.
                                    base.OnPreviewKeyDown(e);
                                    BeginEdit();
                                }
                            }
                            else
                            {
                                base.OnPreviewKeyDown(e);
                            }
                        }
                    }
                    break;

                default:
                    {
                        base.OnPreviewKeyDown(e);
                    }
                    break;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter while editing lets the base commit, then puts focus back on the cell captured
            // before the base call. Enter on a current item outside edit mode is swallowed, and
            // with no current item the default applies.
            if (e.Key == Key.Enter)
            {
                if (this.CurrentItem != null)
                {
                    if (_isEditing == true)
                    {
                        DataGridCell dataGridCell = GetCurrentDataGridCell();
                        base.OnKeyDown(e);
                        System.Windows.Input.Keyboard.Focus(dataGridCell);
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    base.OnKeyDown(e);
                }
            }
            else
            {
                base.OnKeyDown(e);

                // After the base call, a printable key starts editing the current cell.
                if (IsPrintableChar(e.Key) == true) //typing
                {
                    this.BeginEdit();
                }
            }
        }

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            // найдём исходную модель для ячейки
            ParamPropCellBase cell = model.TableData.Rows[model.GetRowIndex(e.Row)][e.Column.DisplayIndex] as ParamPropCellBase;

            // Cells with no cell object, read-only cells, link cells and designation cells cancel
            // the edit, and _isEditing stays false.
            if (cell == null || cell.IsReadOnly == true || cell is ParamPropCellLink || cell is ParamPropCellDesignation)
            {
                e.Cancel = true;
                return;
            }

            base.OnBeginningEdit(e);

            // Set only after the base has accepted the edit.
            this._isEditing = true;
        }

        protected override void OnPreparingCellForEdit(DataGridPreparingCellForEditEventArgs e)
        {
            base.OnPreparingCellForEdit(e);

            // Fixes the column at its current pixel width so that it keeps that width while the
            // editor is shown.
            e.Column.Width = e.Column.ActualWidth;

            // Moves focus into the editor so that keystrokes reach it straight away.
            FocusCellEditingControl(e.EditingElement as ContentPresenter);
        }

        /// <summary>
        /// Reports a value that a cell's own editor changed (check box, combo list) as the grid's
        /// new value of the cell's row and column.
        /// </summary>
        internal void CommitCellValue(ParamPropCellBase cell)
        {
            // Without a model there is nothing to record, and no event is raised.
            if (model == null)
                return;
            // Uses the cell's own row and column rather than the grid's current cell.
            model.LastEditedColumn = cell.Column;
            model.LastEditedRow = cell.Row;
            TriggerNewValueEvent();
        }

        protected virtual void TriggerNewValueEvent()
        {
            // NEW_VALUE carries the model Id and the edited row; the column is read from the
            // model's LastEditedColumn.
            RaiseEvent((new RoutedEventArgs(GuiElements.Property.CommandExecutedEvent, (new ProcessCommandParams(ProcessMessages.NEW_VALUE, model.Id, model.LastEditedRow)))));
        }

        protected virtual void TriggerSelectedIndexChangedEvent()
        {
            // The row goes out as a one-element uint array in OParam, with 0 as the third
            // argument.
            RaiseEvent((new RoutedEventArgs(GuiElements.Property.CommandExecutedEvent, (new ProcessCommandParams(ProcessMessages.SELECTED_INDEX_CHANGED, model.Id, 0) { OParam = new uint[] {(uint)model.LastEditedRow} }))));
        }

        protected virtual void TriggerToolBarCommandEvent(CommandParams commandParams)
        {
            // Forwards a context-menu command's message and parameters unchanged.
            RaiseEvent((new RoutedEventArgs(GuiElements.Property.CommandExecutedEvent, (new ProcessCommandParams(commandParams.Message, commandParams.WParam, commandParams.LParam)))));
        }

        protected virtual void TriggerContextMenuRequestEvent()
        {
            // RaiseEvent runs handlers synchronously, so the right-click handler can read
            // IsContextMenuDisplayed and ContextMenuItems straight after this call.
            RaiseEvent((new RoutedEventArgs(GuiElements.Property.CommandExecutedEvent, (new ProcessCommandParams(ProcessMessages.CONTEXT_MENU_REQUEST, model.Id, model.LastEditedRow)))));
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);

            // Cleared for both commit and cancel; only a commit writes a value back.
            _isEditing = false;

            if (e.EditAction == DataGridEditAction.Commit)
            {
                // For a spin editor, unchanged text does nothing. Empty text clears the value,
                // parsable text sets it, and unparsable text is ignored with no event. For
                // example, old text "5" and new text "5.0" parse to 5, equal to the stored 5, so
                // nothing is raised.
                SpinControl spinControl = e.EditingElement.GetChild<SpinControl>();

                if (spinControl != null)
                {
                    if (string.CompareOrdinal(spinControl.GridCellOldText, spinControl.Text) != 0)
                    {
                        if (string.IsNullOrEmpty(spinControl.Text.Trim()) == true)
                        {
                            // The value is cleared, and the event raised, only when it was not
                            // already null.
                            if (((ParamPropCellNumeric) spinControl.DataContext).Value != null)
                            {
                                ((ParamPropCellNumeric) spinControl.DataContext).Value = null;
                                this.model.LastEditedColumn = e.Column.DisplayIndex;
                                // Converts the DataGridRow to a table row index through the model,
                                // as the other handlers do.
                                this.model.LastEditedRow = this.model.GetRowIndex(e.Row);
                                this.TriggerNewValueEvent();
                            }
                        }
                        else
                        {
                            double value;
                            if (FormatValue.ConvertToDouble(spinControl.Text, out value) == true)
                            {
                                double? cell = ((ParamPropCellNumeric) spinControl.DataContext).Value;
                                // A null stored value compares unequal to any parsed number, so it
                                // is replaced.
                                if (cell != value)
                                {
                                    ((ParamPropCellNumeric) spinControl.DataContext).Value = value;
                                    this.model.LastEditedColumn = e.Column.DisplayIndex;
                                    this.model.LastEditedRow = this.model.GetRowIndex(e.Row);
                                    this.TriggerNewValueEvent();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // For text cells, a changed text is stored only when it fits MaxLength. With
                    // MaxLength 10, eleven characters leave the cell unchanged and raise nothing.
                    TextBox textBox = e.EditingElement.GetChild<TextBox>();
                    if (textBox != null)
                    {
                        if (textBox.DataContext is ParamPropCellText cell)
                        {
                            if (string.CompareOrdinal(textBox.Text, cell.Text) != 0)
                            {
                                if (textBox.Text.Length <= cell.MaxLength)
                                {
                                    cell.Text = textBox.Text;
                                    this.model.LastEditedColumn = e.Column.DisplayIndex;
                                    this.model.LastEditedRow = this.model.GetRowIndex(e.Row);
                                    this.TriggerNewValueEvent();
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // While editing, losing focus to the TextBox's open context menu leaves both the edit
            // and the selection as they are.
            if (_isEditing == true)
            {
                if (e.OldFocus is TextBox textBox)
                {
                    if (textBox.ContextMenu.IsOpen)
                    {
                        return;
                    }
                }
            }

            // Once focus has left the grid entirely, the predefined-input navigator selects its
            // current item.
            if (IsKeyboardFocusWithin == false)
            {
                PredefinedInputNavigator.SelectCurrentItem(this);
            }

            // Focus outside the scroll viewer commits any pending edit, both on the cell and on
            // the collection view, whether the item is being edited or newly added.
            if (_scrollViewer.IsKeyboardFocusWithin == false)
            {
                IEditableCollectionView iect = this.Items;
                if (iect.IsEditingItem == true)
                {
                    CommitEdit();
                    iect.CommitEdit();
                }
                else if (iect.IsAddingNew == true)
                {
                    CommitEdit();
                    iect.CommitNew();
                }
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);

            // Re-evaluates predefined input each time the grid gets focus, using the current cell
            // when it has a container.
            DataGridCell dataGridCell = GetCurrentDataGridCell();
            DetermineAvailabilityPredefinedInput(dataGridCell);
        }

        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
        {
            base.OnSelectedCellsChanged(e);

            // Only single-cell selections are checked; GetCellContent returns null for rows that
            // have no container.
            if (e.AddedCells.Count == 1)
            {
                DataGridCellInfo cellInfo = e.AddedCells[0];
                FrameworkElement frameworkElement = cellInfo.Column.GetCellContent(cellInfo.Item);
                if (frameworkElement != null)
                {
                    DataGridCell dataGridCell = frameworkElement.Parent as DataGridCell;
                    DetermineAvailabilityPredefinedInput(dataGridCell);
                }
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (mayHandlePreviewMouseLeftButtonDown == true)
            {
                base.OnPreviewMouseLeftButtonUp(e);

                // Widths are stored once per mouse-up that follows a change, so one drag saves
                // once.
                if (this._columnWidthChanged == true)
                {
                    model.StoreGridColumnsWidth(this.Columns);
                    this._columnWidthChanged = false;

                    if (GuiSettings.ProductInfo.IsTestMode)
                    {
                        // In test mode, the first element whose Uid contains "Resizable" names the
                        // recorded action, and the Width.Value of every column is recorded.
                        UIElement element = VisualTreeHelper.FindWithCondition(this, true, el => el.Uid.Contains("Resizable"));
                        if (element != null)
                        {
                            Recorder.Instance.AddColumnsResizeAction(element.Uid, this.Columns.Select(c => c.Width.Value).ToList());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs even for handled events. Over a spin control, or while a popup other than a tooltip
        /// is open, the wheel is marked handled. Otherwise Handled becomes false when the rows
        /// cannot scroll, so an outer container can scroll instead.
        /// </summary>
        private void OnMouseWheel(object sender, RoutedEventArgs e)
        {
            if (((DependencyObject)e.OriginalSource).GetParent<SpinControl>() != null)
            {
                e.Handled = true;
            }
            else if (GuiUtils.Popups.IsPopupOpen && GuiUtils.Popups.IsToolTipOpened() == false)
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = _scrollViewer.ScrollableHeight > 0;
            }
        }

        /// <summary>
        /// Marks wheel events over a spin control handled at the inner presenter, so the
        /// ScrollViewer, which skips handled wheel events, does not scroll the rows.
        /// </summary>
        private void ScrollContentPresenter_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (((DependencyObject)e.OriginalSource).GetParent<SpinControl>() != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Acts only outside edit mode on a focused cell. Editable cells that are not bool,
        /// designation or link cells deselect the navigator item, and all other cells select it.
        /// </summary>
        private void DetermineAvailabilityPredefinedInput(DataGridCell dataGridCell)
        {
            if (_isEditing == false && dataGridCell != null)
            {
                if (dataGridCell.IsKeyboardFocused || dataGridCell.IsKeyboardFocusWithin)
                {
                    if (dataGridCell.DataContext is ParamPropCellBase cell && !(cell is ParamPropCellBool) && !(cell is ParamPropCellDesignation) && !(cell is ParamPropCellLink) && cell.IsReadOnly == false)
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
        /// Returns the container of the current cell, or null when there is no current item or its
        /// row has no container.
        /// </summary>
        private DataGridCell GetCurrentDataGridCell()
        {
            DataGridCell dataGridCell = null;

            if (CurrentItem != null)
            {
                DataGridRow dataGridRow = ItemContainerGenerator.ContainerFromItem(CurrentItem) as DataGridRow;
                if (dataGridRow != null)
                {
                    DataGridCellsPresenter dataGridCellsPresenter = dataGridRow.GetChild<DataGridCellsPresenter>();
                    // Cells are looked up by display index within the row's cells presenter.
                    dataGridCell = dataGridCellsPresenter.ItemContainerGenerator.ContainerFromIndex(CurrentCell.Column.DisplayIndex) as DataGridCell;
                }
            }
            return dataGridCell;
        }

        private void FocusCellEditingControl(ContentPresenter editingElement)
        {
            // The first FrameworkElement found under the editor receives focus.
            FrameworkElement element = editingElement.GetChild<FrameworkElement>();
            element.Focus();
        }

        private static bool IsPrintableChar(Key key)
        {
            // Uses contiguous ranges of the Key enumeration, so every key whose value lies between
            // two bounds counts, plus Back, Space and Delete.
            return (key >= Key.D0 && key <= Key.Z)
                || (key >= Key.NumPad0 && key <= Key.Divide)
                || (key >= Key.Oem1 && key <= Key.ImeProcessed)
                || key == Key.Back
                || key == Key.Space
                || key == Key.Delete;
        }

        private void PParPropertiesGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors Loaded, so a later Loaded does not subscribe a second time.
            this.PreviewMouseLeftButtonDown -= this.PrParDataGrid_PreviewMouseLeftButtonDown;
            this.PreviewMouseRightButtonUp -= this.PParPropertiesGrid_PreviewMouseRightButtonUp;
            this._contextMenu.Closed -= this.ContextMenu_Closed;
            this._contextMenu.CommandExecuted -= this.ContextMenu_CommandExecuted;

            if (_scrollContentPresenter != null)
            {
                this._scrollContentPresenter.MouseWheel -= this.ScrollContentPresenter_MouseWheel;
            }

            if (_mouseWheelHandler != null)
            {
                this.RemoveHandler(MouseWheelEvent, this._mouseWheelHandler);
            }

            // The descriptor keeps every value-changed subscription, so each column's subscription
            // is removed here.
            PropertyDescriptor columnWidthPropertyDescriptor =
                DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));
            foreach (DataGridColumn column in this.Columns)
            {
                columnWidthPropertyDescriptor.RemoveValueChanged(column, this.ColumnWidthPropertyChanged);
            }
        }

        private void PParPropertiesGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (model != null)
            {
                // Widths are restored from the model; height is restored only when the stored
                // value is positive.
                model.RestoreGridColumnsWidth(this.Columns);
                if (model.Height > 0)
                {
                    this.Height = model.Height;
                }
            }

            this.mayHandlePreviewMouseLeftButtonDown = true;
            this.PreviewMouseLeftButtonDown += PrParDataGrid_PreviewMouseLeftButtonDown;
            this.PreviewMouseRightButtonUp += PParPropertiesGrid_PreviewMouseRightButtonUp;

            this._mouseWheelHandler = new RoutedEventHandler(this.OnMouseWheel);
            // handledEventsToo is true, so OnMouseWheel runs even after the inner ScrollViewer has
            // handled the wheel.
            this.AddHandler(MouseWheelEvent, this._mouseWheelHandler, true);

            PropertyDescriptor columnWidthPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));
            foreach (DataGridColumn column in this.Columns)
            {
                columnWidthPropertyDescriptor.AddValueChanged(column, this.ColumnWidthPropertyChanged);
            }
            this._scrollContentPresenter = this.GetChild<ScrollContentPresenter>("PART_ScrollContentPresenter");
            if (this._scrollContentPresenter != null)
            {
                this._scrollContentPresenter.MouseWheel += this.ScrollContentPresenter_MouseWheel;
            }

            this._contextMenu.Closed += this.ContextMenu_Closed;
            this._contextMenu.CommandExecuted += this.ContextMenu_CommandExecuted;

            // Grouping is applied again on each load, once the columns exist.
            GroupData();
        }

        private void ContextMenu_CommandExecuted(CommandParams commandParams)
        {
            this.TriggerToolBarCommandEvent(commandParams);
        }

        private void PParPropertiesGrid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.InputHitTest(Mouse.GetPosition(this)) is FrameworkElement element)
            {
                // Clears the menu on every right-click, so no menu opens unless the model provides
                // items this time.
                this.ContextMenu = null;

                DataGridRow dataGridRow = element.GetParent<DataGridRow>();
                if (dataGridRow != null)
                {
                    // Records only the row; LastEditedColumn keeps the last value set elsewhere.
                    this.model.LastEditedRow = this.model.GetRowIndex(dataGridRow);
                    DataGridCell dataGridCell = element.GetParent<DataGridCell>();
                    if (dataGridCell != null)
                    {
                        bool mayRaiseRequest = true;
                        if (dataGridCell.Content is ContentPresenter)
                        {
                            // A text cell being edited keeps its TextBox's own menu, so no request
                            // is raised for it.
                            mayRaiseRequest = !(((dataGridCell.Content as ContentPresenter).Content is ParamPropCellText) && dataGridCell.IsEditing);
                        }

                        if (mayRaiseRequest)
                        {
                            this.TriggerSelectedIndexChangedEvent();
                            this.TriggerContextMenuRequestEvent();

                            if (this.model.IsContextMenuDisplayed == true && this.model.ContextMenuItems.Count > 0)
                            {
                                if (this._contextMenu != null)
                                {
                                    // Assigned during the preview of the button release, before
                                    // the context menu opens.
                                    this.ContextMenu = this._contextMenu;
                                    this.ContextMenu.ItemsSource = this.model.ContextMenuItems;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A right-click on a row outside any cell only reports the selection.
                        this.TriggerSelectedIndexChangedEvent();
                    }
                }
            }
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Reset so that the next request starts with the menu flag off.
            model.IsContextMenuDisplayed = false;
        }

        private void PrParDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mayHandlePreviewMouseLeftButtonDown == true)
            {
                if (this.InputHitTest(Mouse.GetPosition(this)) is FrameworkElement element)
                {
                    DataGridRow dataGridRow = element.GetParent<DataGridRow>();
                    if (dataGridRow != null)
                    {
                        int rowIndex = this.model.GetRowIndex(dataGridRow);
                        DataGridCell dataGridCell = element.GetParent<DataGridCell>();
                        if (dataGridCell != null)
                        {
                            // Clicks inside an active editor go to the editor. Link cells get no
                            // extra handling, and designation cells only take focus.
                            if (dataGridCell.IsEditing)
                            {
                                e.Handled = false;
                            }
                            else if (dataGridCell.GetChild<LinkCell>() != null)
                            {
                            }
                            else if (dataGridCell.GetChild<DesignationCell>() != null)
                            {
                                dataGridCell.Focus();
                            }
                            else
                            {
                                ParamPropCellBase cell = dataGridCell.DataContext as ParamPropCellBase;

                                if (cell != null)
                                {
                                    if (cell.IsReadOnly == false)
                                    {
                                        // Marking the click handled stops the DataGrid's own click
                                        // handling, so a single click opens the editor.
                                        e.Handled = true;
                                        PropertyComboCell combobox = dataGridCell.GetChild<PropertyComboCell>();
                                        if (combobox != null)
                                        {
                                            ParamPropCellCombo cellCombo = combobox.DataContext as ParamPropCellCombo;
                                            cellCombo.ShowPopup = true;
                                        }

                                        dataGridCell.Focus();
                                        BeginEdit();
                                    }
                                    else
                                    {
                                        // A click on a read-only cell commits any row edit still
                                        // pending.
                                        IEditableCollectionView iect = this.Items;
                                        if (iect.IsEditingItem == true)
                                        {
                                            CommitEdit();
                                            iect.CommitEdit();
                                        }
                                    }
                                }
                            }

                            // Every click on a cell records its column and row and reports the
                            // selection.
                            this.model.LastEditedColumn = dataGridCell.Column.DisplayIndex;
                            this.model.LastEditedRow = rowIndex;
                            this.TriggerSelectedIndexChangedEvent();
                        }
                    }
                }
            }
        }

        private void ColumnWidthPropertyChanged(object sender, EventArgs e)
        {
            // Only sets the flag; OnPreviewMouseLeftButtonUp stores the widths.
            this._columnWidthChanged = true;
        }

        #region ITestResizeProvider

        public void Resize(ResizeInfo resizeInfo)
        {
            // Ignored unless the test player is replaying.
            if (Player.Instance.Playing == false)
            {
                return;
            }

            // An empty width list means a height-only resize.
            if (resizeInfo.NewColumnWidths.Count == 0)
            {
                this.Height = resizeInfo.NewHeight;
                return;
            }

            // A column count different from the recording logs an error and stops the player, and
            // also terminates it unless it runs in slow motion.
            if (this.Columns.Count != resizeInfo.NewColumnWidths.Count)
            {
                ErrorMessage em = new ErrorMessage
                {
                    LogicalElement = this.GetType().Name,
                    ErrorType = "[COLUMNS_COUNT]",
                    ErrorSource = this.Uid,
                    ExpectedValue = "Empty",
                    ActualValue = "Количество столбцов изменилось",
                };
                TestUtil.LogErrors("Ошибки сценария", em);
                Player.Instance.Stop(false);
                if (Player.Instance.IsSlowMotion == false)
                {
                    Player.Instance.Terminate();
                }

                return;
            }

            // Applies widths by column position, then stores them in the model as a user resize
            // would.
            for (int i = 0; i < resizeInfo.NewColumnWidths.Count; ++i)
            {
                this.Columns[i].Width = resizeInfo.NewColumnWidths[i];
            }
            model.StoreGridColumnsWidth(this.Columns);
        }

        #endregion
    }
}
