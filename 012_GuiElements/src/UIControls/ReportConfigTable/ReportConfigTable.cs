/*
 * Hosts the report configuration table and keeps its rows and columns scroll viewers at the same
 * vertical offset. It also hands out increasing cell numbers for test ids and runs the validators
 * that the cells collect in its model. The scroll handlers are attached in Loaded and removed in
 * Unloaded, using the viewers found in OnApplyTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls.ReportConfigTable
{

    public class ReportConfigTable : Control
    {
        private ScrollViewer _rowsScrollViewer;
        private ScrollViewer _columnsScrollViewer;

        #region Синхронизация скрола
        static ReportConfigTable()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ReportConfigTable), 
                new FrameworkPropertyMetadata(typeof(ReportConfigTable)));
        }

        public ReportConfigTable()
        {
            Loaded += ReportConfigTable_Loaded;
            Unloaded += ReportConfigTable_Unloaded;
        }

        /// <summary>
        /// Counter behind NextCellIndex, which returns the current value and then increments it, so
        /// three reads give "0", "1" and "2".
        /// </summary>
        private int _cellIndex;
        public string NextCellIndex { get { return _cellIndex++.ToString(); } }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Either viewer may be absent from the template, which is why Loaded and Unloaded
            // check each one for null.
            _rowsScrollViewer = GetTemplateChild("PART_RowsScroll") as ScrollViewer;
            _columnsScrollViewer = GetTemplateChild("PART_ColumnsScroll") as ScrollViewer;
        }

        void ReportConfigTable_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_rowsScrollViewer != null)
            {
                _rowsScrollViewer.ScrollChanged -= RowsScrollViewer_ScrollChanged;
            }
            if (_columnsScrollViewer != null)
            {
                _columnsScrollViewer.ScrollChanged -= ColumnsScrollViewer_ScrollChanged;
            }
        }

        void ReportConfigTable_Loaded(object sender, RoutedEventArgs e)
        {
            if (_rowsScrollViewer != null)
            {
                _rowsScrollViewer.ScrollChanged += RowsScrollViewer_ScrollChanged;
            }
            if (_columnsScrollViewer != null)
            {
                _columnsScrollViewer.ScrollChanged += ColumnsScrollViewer_ScrollChanged;
            }
        }

        private void RowsScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Copies the rows viewer's vertical offset to the columns viewer.
            _columnsScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
        }

        private void ColumnsScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged is a bubbling routed event, so it also arrives from scroll viewers
            // nested inside the columns area. Only scrolling of the columns viewer itself is
            // passed on to the rows viewer.
            if (e.OriginalSource == _columnsScrollViewer)
            {
                _rowsScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
            }
        }
        #endregion Синхронизация скрола

        #region Валидация
        /// <summary>
        /// Проверка на корректное введение данных
        /// Возвращает признак ковректности введенных данных
        /// При некорректности - сообщает пользователю
        /// </summary>
        /// <returns>Корректны ли данные?</returns>
        public bool Validate()
        {
            ReportConfigTableModel model = this.DataContext as ReportConfigTableModel;
            if (model != null)
            {
                // Validators are checked in the order the cells added them. The first invalid one
                // shows its message and moves focus to its cell, then the check stops, so at most
                // one message appears per call.
                foreach (var validator in model.Validators)
                {
                    if (!validator.IsValid)
                    {
                        validator.ShowMessage();
                        validator.UIElement.Focus();//фокусируем элемент на форме, который получил "некорректное" значение
                        return false;
                    }
                }
            }

            // With no model, an empty list or no failing validator, the data counts as valid.
            return true;
        }
        #endregion Валидация
    }
}
