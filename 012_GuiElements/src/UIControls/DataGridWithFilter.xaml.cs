/*
 * Extends the WPF DataGrid so that each column gets a DataGridColumnFilter control, and typed text
 * narrows the rows of a DataView source. When the items source changes, the filter controls and
 * stored filters are rebuilt. Each column's ActualWidth is then watched so that a filter control
 * keeps the width of its column. OnFilterChanged records one escaped prefix per column name in
 * _filters, and UpdateGridFilter joins them into a DataView RowFilter of ANDed LIKE clauses. In
 * test mode, filter controls and cells get sequential Uids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using GuiElements.GuiSettings;
using GuiUtils;

namespace GuiElements.UIControls
{
    public class DataGridWithFilter : DataGrid
    {
        /// <summary>
        /// The default is null; the instance constructor assigns a fresh collection so that
        /// instances don't share one.
        /// </summary>
        public static readonly DependencyProperty FilterControlsProperty = DependencyProperty.Register("FilterControls", typeof(ObservableCollection<DataGridColumnFilter>), typeof(DataGridWithFilter), new UIPropertyMetadata(null));

        /// <summary>
        /// Pairs of column name and escaped filter text, at most one per column; list order is the
        /// order of the AND clauses.
        /// </summary>
        private List<Tuple<string, string>> _filters;

        /// <summary>
        /// Raised after the filter controls have been rebuilt for a new source.
        /// </summary>
        public event Action ItemsSourceChanged;

        public ObservableCollection<DataGridColumnFilter> FilterControls
        {
            get
            {
                return (ObservableCollection<DataGridColumnFilter>)GetValue(FilterControlsProperty);
            }
            set
            {
                SetValue(FilterControlsProperty, value);
            }
        }

        static DataGridWithFilter()
        {
            // Makes the control look up a style keyed on this type rather than the plain DataGrid
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridWithFilter), new FrameworkPropertyMetadata(typeof(DataGridWithFilter)));
        }

        public DataGridWithFilter()
        {
            FilterControls = new ObservableCollection<DataGridColumnFilter>();
            _filters = new List<Tuple<string, string>>();
            LoadingRow += DataGridWithFilter_LoadingRow;
        }

        private void DataGridWithFilter_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Rows can be loaded again when recycled, so detaching first keeps a single RowLoaded
            // handler per row.
            e.Row.Loaded -= RowLoaded;
            e.Row.Loaded += RowLoaded;
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            FilterControls.Clear();
            _filters.Clear();
            // The base call may replace the columns, so width listeners are detached from the old
            // set before it and attached to the new set after it.
            PropertyDescriptor pd = DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));
            foreach (DataGridColumn column in Columns)
            {
                pd.RemoveValueChanged(column, OnColumnWidthPropertyChanged);
            }

            base.OnItemsSourceChanged(oldValue, newValue);

            foreach (DataGridColumn column in Columns)
            {
                // Width listeners from the previous source are removed, and one listener is added
                // for every column each time the source changes.
                pd.AddValueChanged(column, OnColumnWidthPropertyChanged);
            }

            // Filter i is bound to Columns[i].
            for (int i = 0; i < Columns.Count; i++)
            {
                var newControl = new DataGridColumnFilter();
                newControl.DataGrid = this;
                newControl.ColumnOwner = Columns[i];
                if (ProductInfo.IsTestMode)
                {
                    newControl.Uid = $"|ColumnFilter{i}";
                }

                FilterControls.Add(newControl);
            }

            if (ItemsSourceChanged != null)
            {
                ItemsSourceChanged();
            }
        }

        private void RowLoaded(object sender, EventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                int number = 0;
                // Every row load renumbers all cells the helper returns, starting at zero, so Uids
                // follow the current order rather than accumulating.
                foreach (DataGridCell cell in VisualTreeHelper.GetChildren<DataGridCell>(this, null))
                {
                    cell.Uid = $"|DataGridCell{number++}";
                }
            }
        }

        private void OnColumnWidthPropertyChanged(object sender, EventArgs e)
        {
            // The filter at the column's display position takes that column's ActualWidth.
            FilterControls[(sender as DataGridColumn).DisplayIndex].Width = (sender as DataGridColumn).ActualWidth;
        }

        /// <summary>
        /// ItemsSource must be a DataView, and columnIndex indexes its table's columns. The whole
        /// filter is rebuilt from _filters, then the first remaining row is selected if any rows
        /// survive.
        /// </summary>
        public void OnFilterChanged(int columnIndex, string filterString)
        {
            if (ItemsSource != null)
            {
                SetColumnFilter((ItemsSource as DataView).Table.Columns[columnIndex], filterString);
                UpdateGridFilter();

                if ((ItemsSource as DataView).Count > 0)
                {
                    SelectedIndex = 0;
                }
            }
        }

        private void SetColumnFilter(DataColumn column, string filter)
        {
            // A null or empty filter removes the column's entry; otherwise it replaces the
            // existing entry or is appended. For example, setting Name to "ab" then "abc" leaves
            // one entry ("Name","abc"), and setting it to "" removes it.
            bool found = false;
            bool emptyFilter = string.IsNullOrEmpty(filter);
            if (!emptyFilter)
            {
                filter = CorrectFilterString(filter, column.DataType);
            }

            for (int i = 0; i < _filters.Count; i++)
            {
                if (string.Equals(_filters[i].Item1, column.ColumnName))
                {
                    if (emptyFilter)
                    {
                        _filters.RemoveAt(i);
                    }
                    else
                    {
                        _filters[i] = new Tuple<string, string>(column.ColumnName, filter);
                    }

                    found = true;
                    break;
                }
            }

            if (!found && !emptyFilter)
            {
                _filters.Add(new Tuple<string, string>(column.ColumnName, filter));
            }
        }

        private void UpdateGridFilter()
        {
            string rowFilter = string.Empty;
            // For example, ("Name","ab") and ("Code","1.5") yield Convert ([Name],
            // 'System.String') LIKE 'ab*' AND Convert ([Code], 'System.String') LIKE '1.5*'; an
            // empty list leaves an empty string, which clears RowFilter.
            if (_filters.Count > 0)
            {
                // typeof(string) prints as System.String and the doubled braces survive
                // interpolation, so every clause is a prefix match on the text form of the column,
                // whatever its type.
                string filterTemplate = $"Convert ([{{0}}], '{typeof(string)}') LIKE '{{1}}*'";
                rowFilter = string.Format(filterTemplate, _filters[0].Item1, _filters[0].Item2);
                for (int i = 1; i < _filters.Count; i++)
                {
                    rowFilter += $" AND {string.Format(filterTemplate, _filters[i].Item1, _filters[i].Item2)}";
                }
            }

            (ItemsSource as DataView).RowFilter = rowFilter;
        }

        // ReSharper disable once CyclomaticComplexity
        private string CorrectFilterString(string str, Type dataType)
        {
            var sb = new System.Text.StringBuilder();

            // Escapes the text one character at a time for use inside a RowFilter LIKE literal.
            for (int i = 0; i < str.Length; i++)
            {
                switch (str[i])
                {
                    // Wildcards and brackets are wrapped in brackets so that LIKE matches them
                    // literally: "50%" becomes "50[%]".
                    case '%':
                    case '[':
                    case ']':
                    case '*':
                        sb.Append("[").Append(str[i]).Append("]");
                        break;
                    // Doubling the quote keeps it from ending the string literal.
                    case '\'':
                        sb.Append("''");
                        break;
                    // Cyrillic look-alike letters, in lower or upper case, become the Latin
                    // capitals M, K and X.
                    case 'м':
                    case 'М':
                        sb.Append("M");
                        break;
                    case 'к':
                    case 'К':
                        sb.Append("K");
                        break;
                    case 'х':
                    case 'Х':
                        sb.Append("X");
                        break;
                    // Double columns get the current culture's decimal separator and other columns
                    // get a period, so "1,5" becomes "1.5" for a non-Double column.
                    case ',':
                    case '.':
                        sb.Append(dataType.Name == "Double" ? NumberFormatInfo.CurrentInfo.NumberDecimalSeparator : ".");
                        break;
                    default:
                        sb.Append(str[i]);
                        break;
                }
            }

            return sb.ToString();
        }
    }
}
