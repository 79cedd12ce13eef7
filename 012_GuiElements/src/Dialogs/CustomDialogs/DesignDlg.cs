/*
 * Hosts a dialog page of table design settings (header visibility, header and cell row heights,
 * row order, row and column numbering with a format and start number, and page breaking with rows
 * per page), each exposed as a dependency property for binding. Four numeric fields are spin
 * controls found as template parts in OnApplyTemplate. The Loaded handler gives each of them a
 * range validator and focus handlers, and Unloaded removes the handlers again. The spin handlers
 * share one backup string, _lastValue, which is captured on focus and written back whenever a
 * field is left empty. PositiveButtonClick checks the four spin fields in turn and refuses to
 * close on the first invalid one.
 */
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using GuiElements.Utils;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class DesignDlg : UserControl, IBaseDialogControl
    {
        #region PROPERTIES

        #region SHOW HEADER

        public static DependencyProperty ShowHeaderProperty =
            DependencyProperty.Register("ShowHeader", typeof(Boolean), typeof(DesignDlg), new PropertyMetadata(false));

        public Boolean ShowHeader
        {
            get { return (Boolean)GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, value); }
        }

        #endregion

        #region TABLE HEADER ROW HEIGHT

        public static DependencyProperty TableHeaderRowHeightProperty =
            DependencyProperty.Register("TableHeaderRowHeight", typeof(int), typeof(DesignDlg), new PropertyMetadata(0));

        public int TableHeaderRowHeight
        {
            get { return (int)GetValue(TableHeaderRowHeightProperty); }
            set { SetValue(TableHeaderRowHeightProperty, value); }
        }

        #endregion

        #region SPIN TABLE HEADER CONTROL

        /// <summary>
        /// Holds the template part PART_TableHeaderRowHeight. It stays null when the template lacks
        /// that part or the part is not a SpinControl, so every use checks for null first.
        /// </summary>
        private SpinControl _tableHeaderRowHeight = null;

        #endregion

        #region TABLE ORDER INFO

        #region ROWS_IS_TOP_DOWN

        public static DependencyProperty RowsIsTopDownProperty =
            DependencyProperty.Register("RowsIsTopDown", typeof(bool), typeof(DesignDlg), new PropertyMetadata(false));

        public bool RowsIsTopDown
        {
            get { return (bool)GetValue(RowsIsTopDownProperty); }
            set { SetValue(RowsIsTopDownProperty, value); }
        }

        #endregion

        #region TABLE_CELL_ROW_HEIGHT

        public static DependencyProperty TableCellRowHeightProperty =
                    DependencyProperty.Register("TableCellRowHeight", typeof(int), typeof(DesignDlg),
                                            new PropertyMetadata(0));

        public int TableCellRowHeight
        {
            get { return (int)GetValue(TableCellRowHeightProperty); }
            set { SetValue(TableCellRowHeightProperty, value); }
        }

        #endregion

        #region SPIN CELL HEIGHT CONTROL

        private SpinControl _tableCellRowHeight = null;

        #endregion

        #endregion

        #region NUMBERING OPTIONS

        #region ROWS_NUMBERING

        public static DependencyProperty RowsNumberingProperty =
                            DependencyProperty.Register("RowsNumbering", typeof(bool), typeof(DesignDlg), new PropertyMetadata(false));

        public bool RowsNumbering
        {
            get { return (bool)GetValue(RowsNumberingProperty); }
            set { SetValue(RowsNumberingProperty, value); }
        }

        #endregion

        #region ONE_LEVEL_NUMBERING - сквозная нумерация

        public static DependencyProperty OneLevelNumberingProperty =
                            DependencyProperty.Register("OneLevelNumbering", typeof(bool), typeof(DesignDlg), new PropertyMetadata(false));

        public bool OneLevelNumbering
        {
            get { return (bool)GetValue(OneLevelNumberingProperty); }
            set { SetValue(OneLevelNumberingProperty, value); }
        }

        #endregion

        #region COLUMNS_NUMBERING

        public static DependencyProperty ColumnsNumberingProperty =
                            DependencyProperty.Register("ColumnsNumbering", typeof(bool), typeof(DesignDlg), new PropertyMetadata(false));

        public bool ColumnsNumbering
        {
            get { return (bool)GetValue(ColumnsNumberingProperty); }
            set { SetValue(ColumnsNumberingProperty, value); }
        }

        #endregion

        #region NUMBER_FORMAT

        /// <summary>
        /// Defaults to an empty string rather than null, so code reading the format gets a string
        /// even before anything is bound.
        /// </summary>
        public static DependencyProperty NumberFormatProperty =
                                    DependencyProperty.Register("NumberFormat", typeof(string), typeof(DesignDlg), new PropertyMetadata(string.Empty));

        public string NumberFormat
        {
            get { return (string)GetValue(NumberFormatProperty); }
            set { SetValue(NumberFormatProperty, value); }
        }

        #endregion

        #region NUMBER_BEGINING

        public static DependencyProperty NumberBeginingProperty =
                                    DependencyProperty.Register("NumberBegining", typeof(int), typeof(DesignDlg), new PropertyMetadata(0));

        public int NumberBegining
        {
            get { return (int)GetValue(NumberBeginingProperty); }
            set { SetValue(NumberBeginingProperty, value); }
        }

        #endregion

        #region SPIN NUMBER BEGINING CONTROL

        private SpinControl _numberBegining = null;

        #endregion

        #endregion

        #region PAGE BREAK OPTIONS

        #region BREAK_TO_PAGES

        public static DependencyProperty BreakToPagesProperty =
                                    DependencyProperty.Register("BreakToPages", typeof(bool), typeof(DesignDlg), new PropertyMetadata(false));

        public bool BreakToPages
        {
            get { return (bool)GetValue(BreakToPagesProperty); }
            set { SetValue(BreakToPagesProperty, value); }
        }

        #endregion

        #region ROWS_PER_PAGE

        public static DependencyProperty RowsPerPageProperty =
                                    DependencyProperty.Register("RowsPerPage", typeof(int), typeof(DesignDlg), new PropertyMetadata(0));

        public int RowsPerPage
        {
            get { return (int)GetValue(RowsPerPageProperty); }
            set { SetValue(RowsPerPageProperty, value); }
        }

        #endregion

        #region SPIN ROWS PER PAGE CONTROL

        private SpinControl _rowsPerPage = null;

        #endregion

        #region LEAVE_EMPTY_ROWS

        public static DependencyProperty LeaveEmptyRowsProperty =
                                    DependencyProperty.Register("LeaveEmptyRows", typeof(bool), typeof(DesignDlg), new PropertyMetadata(false));

        public bool LeaveEmptyRows
        {
            get { return (bool)GetValue(LeaveEmptyRowsProperty); }
            set { SetValue(LeaveEmptyRowsProperty, value); }
        }

        #endregion

        #endregion

        #region NUMBER FORMATS LIST

        /// <summary>
        /// Created empty in the constructor. The setter is private, so outside code changes the
        /// list's items instead of replacing the list.
        /// </summary>
        public ObservableCollection<String> NumberFormatCollection { get; private set; }

        #endregion

        #region DIALOG WINDOW

        /// <summary>
        /// Holds the window that hosts this control. It is found in the Loaded handler, and the
        /// Deactivated subscription made there is removed again on Unload.
        /// </summary>
        private Window _dialogWindow = null;

        #endregion

        #endregion

        #region COMMON

        static DesignDlg()
        {
            // Makes WPF look up the default style keyed by DesignDlg instead of the base
            // UserControl one, so the style for this type supplies its template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignDlg), new FrameworkPropertyMetadata(typeof(DesignDlg)));
        }

        public DesignDlg()
        {
            InitializeComponent();
            this.NumberFormatCollection = new ObservableCollection<string>();

            // Handlers are attached in Loaded and detached in Unloaded rather than here. A control
            // can be loaded and unloaded more than once, and pairing the two keeps the spins from
            // collecting duplicate subscriptions.
            Loaded += DesignDlg_Loaded;
            Unloaded += DesignDlg_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each lookup uses as, so a missing part, or one of another type, leaves the field
            // null. The Loaded handler and the validation code rely on these fields having been
            // set by the time the control loads.
            _tableHeaderRowHeight = GetTemplateChild("PART_TableHeaderRowHeight") as SpinControl;
            _tableCellRowHeight = GetTemplateChild("PART_TableCellRowHeight") as SpinControl;
            _numberBegining = GetTemplateChild("PART_NumberBegining") as SpinControl;
            _rowsPerPage = GetTemplateChild("PART_RowsPerPage") as SpinControl;
        }

        #region EVENT HANDLERS

        /// <summary>
        /// Mirrors DesignDlg_Loaded handler for handler, so a later Loaded does not add a second
        /// subscription to any event.
        /// </summary>
        private void DesignDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_dialogWindow != null)
            {
                _dialogWindow.Deactivated -= DialogWindow_Deactivated;
            }

            if (_tableHeaderRowHeight != null)
            {
                _tableHeaderRowHeight.GotFocus -= Spin_GotFocus;
                _tableHeaderRowHeight.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            }

            if (_tableCellRowHeight != null)
            {
                _tableCellRowHeight.GotFocus -= Spin_GotFocus;
                _tableCellRowHeight.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            }

            if (_numberBegining != null)
            {
                _numberBegining.GotFocus -= Spin_GotFocus;
                _numberBegining.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            }

            if (_rowsPerPage != null)
            {
                _rowsPerPage.GotFocus -= Spin_GotFocus;
                _rowsPerPage.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            }
        }

        private void DesignDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if (_tableHeaderRowHeight != null)
            {
                // Header and cell row heights get the range 5 to 1000, while the start number and
                // rows per page below get 1 to 1000. The validators are replaced on each load.
                _tableHeaderRowHeight.Validator = new NumericRangeValidator(5, 1000);
                _tableHeaderRowHeight.GotFocus += Spin_GotFocus;
                _tableHeaderRowHeight.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
            }

            if (_tableCellRowHeight != null)
            {
                _tableCellRowHeight.Validator = new NumericRangeValidator(5, 1000);
                _tableCellRowHeight.GotFocus += Spin_GotFocus;
                _tableCellRowHeight.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
            }

            if (_numberBegining != null)
            {
                _numberBegining.Validator = new NumericRangeValidator(1, 1000);
                _numberBegining.GotFocus += Spin_GotFocus;
                _numberBegining.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
            }

            if (_rowsPerPage != null)
            {
                _rowsPerPage.Validator = new NumericRangeValidator(1, 1000);
                _rowsPerPage.GotFocus += Spin_GotFocus;
                _rowsPerPage.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
            }

            // Looked up here because the host window is only reachable once the control is in a
            // visual tree.
            _dialogWindow = Window.GetWindow(this);
            _dialogWindow.Deactivated += DialogWindow_Deactivated;
        }

        private void DialogWindow_Deactivated(object sender, EventArgs e)
        {
            // В случае щелчка мыши на диалоге Word (чтобы "дернуть" шаблон) диалог деактивируется, но фокус ввода клавиатуры остается
            // на "потерянном" поле
            var fe = Keyboard.FocusedElement as TextBox;
            if (fe != null)
            {
                // This is a reference comparison. Only the four spin fields get their backup
                // restored; any other focused text box is left as typed.
                if (fe == _tableHeaderRowHeight || fe == _tableCellRowHeight ||
                    fe == _numberBegining || fe == _rowsPerPage)
                {
                    CheckAndRestoreBackUpValue(fe);
                }
            }
        }

        
        #region SPIN CONTROLS EVENT HANDLERS

        /// <summary>
        /// One backup is shared by all four spin fields. It holds the text of whichever field
        /// gained focus last, so it only matches the field currently being edited.
        /// </summary>
        private String _lastValue;

        /// <summary>
        /// Example: entering the rows-per-page field while it shows "40" stores "40" here.
        /// </summary>
        private void Spin_GotFocus(object sender, RoutedEventArgs e)
        {
            _lastValue = (sender as TextBox).Text;
        }

        /// <summary>
        /// Restores the backup when focus leaves the field. The exception is when focus moves to
        /// the context menu opened on this same field, so that cutting or pasting through that menu
        /// does not bring back the old text. Example: clearing "40" and tabbing away puts "40"
        /// back.
        /// </summary>
        private void Spin_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var tb = sender as TextBox;

            var ctxMenu = e.NewFocus as ContextMenu;
            if (ctxMenu == null || ctxMenu.PlacementTarget != tb)
            {
                CheckAndRestoreBackUpValue(tb);
            }
        }

        /// <summary>
        /// Only empty text is replaced. A non-empty but out-of-range value is left for
        /// CheckSpinControlValidation to reject.
        /// </summary>
        private void CheckAndRestoreBackUpValue(TextBox tb)
        {
            if (tb != null && string.IsNullOrEmpty(tb.Text))
            {
                tb.Text = _lastValue;
            }
        }

        /// <summary>
        /// Returns false for a null control, so a missing template part also blocks the positive
        /// button. If the field still has keyboard focus, empty text is restored from the backup
        /// and non-empty text becomes the new backup. The Value binding is then pushed so that
        /// IsValidValue reflects what was typed.
        /// </summary>
        private bool CheckSpinControlValidation(SpinControl control)
        {
            bool retVal = false;
            if (control != null)
            {
                if (control.IsKeyboardFocusWithin)
                {
                    if (String.IsNullOrEmpty(control.Text))
                    {
                        control.Text = _lastValue;
                    }
                    else
                    {
                        _lastValue = control.Text;
                    }

                    // В этот момент не происходит ещё синхронизации Text и Value, поэтому вызываем принудительно, 
                    // чтобы можно было потом проверить на корректность IsValidValue - чтобы Value было актуальным
                    var be = BindingOperations.GetBindingExpression(control, SpinControl.ValueProperty);
                    if (be != null)
                    {
                        be.UpdateSource();
                    }
                }

                if(!control.IsValidValue)
                {
                    // Shows the validator's own message, then focuses the field and selects its
                    // text so the rejected value can be retyped at once.
                    control.Validator.ShowMessage();
                                        
                    control.Focus();
                    control.SelectAll();
                }
                else
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        #endregion

        #endregion

        #endregion

        #region IBaseDialogControl INTERFACE IMPLEMENTATION

        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure. Only one message
        /// appears, focus lands on the first invalid field, and returning false keeps the dialog
        /// open.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            if (!CheckSpinControlValidation(_tableHeaderRowHeight))
                return false;
            if (!CheckSpinControlValidation(_tableCellRowHeight))
                return false;
            if (!CheckSpinControlValidation(_numberBegining))
                return false;
            if (!CheckSpinControlValidation(_rowsPerPage))
                return false;

            return true;
        }

        /// <summary>
        /// The negative, cancel and additional buttons always allow closing, and no field values
        /// are checked for them.
        /// </summary>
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

        public virtual void HelpButtonClick()
        {

        }

        /// <summary>
        /// Returns null; the chosen settings are held in this control's dependency properties
        /// instead.
        /// </summary>
        public virtual Object GetData()
        {
            return null;
        }

        /// <summary>
        /// Returns null, so no element is named for initial focus.
        /// </summary>
        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {

        }

        #endregion
    }
}
