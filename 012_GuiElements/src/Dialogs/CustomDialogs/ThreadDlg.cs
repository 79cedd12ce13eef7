/*
 * Lets the user choose a thread pattern and a row of thread dimensions from a database. The combo
 * box holds pattern names, and the grid shows the selected pattern's table. Callers set
 * FullPathToDataBase, IsConic, PatternName, Diam and Step before the control loads. On load, the
 * reader opens the database, fills the pattern list and preselects PatternName. Each pattern
 * change reloads the grid and selects the row that matches Diam and Step, or else the nearest
 * diameter. Selecting a grid row writes its diameter and pitch back to Diam and Step and shows the
 * positive button. Enter or a double-click on a row confirms the dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using GuiUtils.ThreadDataBaseReader;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class ThreadDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// These values are read during loading, so they must be set before the control is loaded.
        /// Afterwards, PatternName, Diam and Step track the user's choice.
        /// </summary>
        private string _patternName = string.Empty;
        private double _diam = 0;
        private double _step = 0;
        private bool _isConic = false;
        private string _fullPathToDataBase = string.Empty;

        private ThreadDBReader _dbReader;
        private ComboBoxControl _patternsBox;
        private DataGridWithFilter _patternDataGrid;
        private ContentDialog _dialog;
        /// <summary>
        /// Maps raw column names (Item1) to display header text (Item2), and is used when renaming
        /// grid columns.
        /// </summary>
        private List<Tuple<string, string>> _patternsParamDescription;


        public ThreadDlg()
        {
            InitializeComponent();

            Loaded += ThreadDlg_Loaded;
            Unloaded += ThreadDlg_Unloaded;
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both parts are cast with "as". A missing combo box skips all database loading in the
            // Loaded handler.
            _patternsBox = GetTemplateChild("PART_ThreadPatterns") as ComboBoxControl;
            _patternDataGrid = GetTemplateChild("PART_PatternDataGrid") as DataGridWithFilter;
        }

        private void ThreadDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Used only to toggle the positive button. It is null when the hosting window is not a
            // ContentDialog.
            _dialog = Window.GetWindow(this) as ContentDialog;

            if (_patternDataGrid != null)
            {
                _patternDataGrid.Loaded += PatternDataGrid_Loaded;
                _patternDataGrid.ItemsSourceChanged += PatternDataGrid_ItemsSourceChanged;
                _patternDataGrid.SelectionChanged += PatternDataGrid_SelectionChanged;
                _patternDataGrid.PreviewKeyDown += PatternDataGrid_PreviewKeyDown;
                _patternDataGrid.MouseDoubleClick += PatternDataGrid_MouseDoubleClick;
            }

            if (_patternsBox != null)
            {
                _patternsBox.SelectionChanged += PatternsBox_SelectionChanged;

                // The reader is created here, not in the constructor, so it uses whatever path was
                // set before loading.
                _dbReader = new ThreadDBReader(_fullPathToDataBase);
                _patternsParamDescription = _dbReader.GetPatternsParamDescription();

                // Only patterns matching the conic flag are offered.
                var patterns = _dbReader.GetPatternsNames(IsConic);
                _patternsBox.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<string>(patterns);

                // The pattern named by PatternName is preferred when the list contains it with
                // exact, case-sensitive equality. Otherwise the first pattern is chosen. Either
                // selection raises SelectionChanged, which loads the grid.
                if (_patternsBox.Items.Count > 0)
                {
                    var matchSelected = false;
                    if (!string.IsNullOrEmpty(PatternName))
                    {
                        var name = (_patternsBox.ItemsSource as System.Collections.ObjectModel.ObservableCollection<string>).Where(n => string.Equals(n, PatternName)).FirstOrDefault();
                        if (name != null)
                        {
                            _patternsBox.SelectedItem = name;
                            matchSelected = true;
                        }
                    }

                    if (!matchSelected)
                        _patternsBox.SelectedIndex = 0;
                }
                else
                {
                    // With no patterns available, nothing is selected, so the grid is never
                    // filled.
                    _patternsBox.SelectedIndex = -1;
                    _patternDataGrid.SelectedItem = -1;
                }
            }
        }

        private void ThreadDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_patternsBox != null)
                _patternsBox.SelectionChanged -= PatternsBox_SelectionChanged;

            if (_patternDataGrid != null)
            {
                _patternDataGrid.Loaded -= PatternDataGrid_Loaded;
                _patternDataGrid.ItemsSourceChanged -= PatternDataGrid_ItemsSourceChanged;
                _patternDataGrid.SelectionChanged -= PatternDataGrid_SelectionChanged;
                _patternDataGrid.PreviewKeyDown -= PatternDataGrid_PreviewKeyDown;
                _patternDataGrid.MouseDoubleClick -= PatternDataGrid_MouseDoubleClick;
            }
        }

        private void PatternsBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 (no selection) is ignored, so the PatternName, Diam and Step values are
            // kept. The grid is reloaded before row matching because the matching reads the newly
            // assigned view.
            if (_patternsBox.SelectedIndex != -1)
            {
                PatternName = _patternsBox.SelectedItem.ToString();
                UpdateDataGrid();
                SelectPatternItemByDiamAndStep();
            }
        }

        /// <summary>
        /// Headers are converted both when the grid loads and when its source changes, because
        /// either can happen first.
        /// </summary>
        private void PatternDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            ConvertDataGridColumnHeaderText();
        }

        private void PatternDataGrid_ItemsSourceChanged()
        {
            ConvertDataGridColumnHeaderText();

            // The first three columns are right-aligned and the rest left-aligned. For example,
            // columns 0, 1 and 2 align right, while column 3 onward aligns left.
            for (int i = 0; i < _patternDataGrid.Columns.Count; ++i)
                SetDataGridColumnTextAlignment(_patternDataGrid.Columns[i] as DataGridTextColumn, i > 2 ? TextAlignment.Left : TextAlignment.Right);

            // Marks the first displayed column with the ascending sort indicator.
            _patternDataGrid.ColumnFromDisplayIndex(0).SortDirection = System.ComponentModel.ListSortDirection.Ascending;
        }

        /// <summary>
        /// Requires the table to have columns "d" and "p" holding doubles, because the cast throws
        /// for any other type. Deselecting the row hides the positive button but keeps the last
        /// Diam and Step.
        /// </summary>
        private void PatternDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_patternDataGrid.SelectedItem != null)
            {
                Diam = (double)(_patternDataGrid.SelectedItem as DataRowView)["d"];
                Step = (double)(_patternDataGrid.SelectedItem as DataRowView)["p"];
                _dialog?.ButtonBar.SetButtonVisibility(Buttons.Positive, true);
            }
            else
            {
                _dialog?.ButtonBar.SetButtonVisibility(Buttons.Positive, false);
            }
        }

        /// <summary>
        /// Enter confirms the dialog by raising the affirmative command as a routed event from this
        /// control. Marking the key as handled keeps the grid from acting on Enter itself.
        /// </summary>
        private void PatternDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Affirmative));
            }
        }

        private void PatternDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks count only when they start inside a data row, so clicks on headers or
            // empty space do nothing.
            if (GuiUtils.VisualTreeHelper.GetParent<DataGridRow>(e.OriginalSource as DependencyObject) != null)
                RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Affirmative));
        }


        /// <summary>
        /// A null table from the reader leaves the previous rows displayed.
        /// </summary>
        private void UpdateDataGrid()
        {
            DataTable dataTable = _dbReader.GetTableByPatternName(_patternsBox.SelectedItem.ToString());
            if (dataTable != null)
            {
                _patternDataGrid.BeginEdit();
                _patternDataGrid.ItemsSource = dataTable.DefaultView;
                _patternDataGrid.CommitEdit();
            }
        }

        /// <summary>
        /// Each column header that equals a raw name in the description list is replaced by its
        /// display text. Headers already converted, or with no match, stay unchanged.
        /// </summary>
        private void ConvertDataGridColumnHeaderText()
        {
            foreach (var column in _patternDataGrid.Columns)
            {
                for (int i = 0; i < _patternsParamDescription.Count; ++i)
                {
                    if (Equals(column.Header, _patternsParamDescription[i].Item1))
                    {
                        column.Header = _patternsParamDescription[i].Item2;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A new style is built for each column, setting a 4-by-2 margin and the requested
        /// alignment on the cell text.
        /// </summary>
        private void SetDataGridColumnTextAlignment(DataGridTextColumn column, TextAlignment alignment)
        {
            var style = new Style();
            style.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(4, 2, 4, 2)));
            style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, alignment));
            column.ElementStyle = style;
        }

        /// <summary>
        /// Uses an exact match on both diameter and pitch when one exists. Otherwise it picks the
        /// row with the nearest diameter. For example, with Diam 10.5 and rows with d 8, 10 and 12,
        /// the distances are 2.5, 0.5 and 1.5, so the row with d 10 is chosen. Because the
        /// comparison is strict, the first of equally close rows wins in diameter order.
        /// </summary>
        private void SelectPatternItemByDiamAndStep()
        {
            var view = _patternDataGrid.ItemsSource as DataView;
            if (view == null)
                return;

            // FindRows searches by the current sort keys, so the view must be sorted on d then p
            // before the lookup.
            view.Sort = $"d, p";
            DataRowView[] foundItems = view.FindRows(new object[] { Diam, Step });
            if (foundItems.Length > 0)
            {
                _patternDataGrid.SelectedItem = foundItems[0];
            }
            else
            {
                view.Sort = $"d";

                int rowIndex = -1;
                var dmin = double.MaxValue;
                // The loop stops early on an exact diameter. An empty view leaves rowIndex at -1,
                // which clears the selection.
                for (int i = 0, count = view.Count; i < count; ++i)
                {
                    var d = Math.Abs(Diam - (double)view[i]["d"]);
                    if (d < dmin)
                    {
                        dmin = d;
                        rowIndex = i;
                    }

                    if (dmin == 0)
                        break;
                }

                _patternDataGrid.SelectedIndex = rowIndex;
            }

            // The temporary sort is removed so the view returns to its unsorted order.
            view.Sort = string.Empty;

            if (_patternDataGrid.SelectedItem != null)
                _patternDataGrid.ScrollIntoView(_patternDataGrid.SelectedItem);
        }


        public virtual bool PositiveButtonClick()
        {
            return true;
        }

        public virtual bool NegativeButtonClick()
        {
            return true;
        }

        public virtual bool CancelButtonClick()
        {
            return true;
        }

        public virtual bool AdditionalButtonClick()
        {
            return true;
        }

        public virtual void HelpButtonClick() { }

        public virtual object GetData()
        {
            return null;
        }

        /// <summary>
        /// Keyboard focus starts on the pattern combo box.
        /// </summary>
        public virtual UIElement GetElementToFocus()
        {
            return _patternsBox;
        }

        public void OnParentNotify(nint wParam, nint lParam)
        {
        }


        public string PatternName
        {
            get => _patternName;
            set => _patternName = value;
        }

        /// <summary>
        /// These are plain fields with no change notification. After a row is selected, they hold
        /// that row's d and p values.
        /// </summary>
        public double Diam
        {
            get => _diam;
            set => _diam = value;
        }

        public double Step
        {
            get => _step;
            set => _step = value;
        }

        public bool IsConic
        {
            get => _isConic;
            set => _isConic = value;
        }

        public string FullPathToDataBase
        {
            get => _fullPathToDataBase;
            set => _fullPathToDataBase = value;
        }
    }
}
