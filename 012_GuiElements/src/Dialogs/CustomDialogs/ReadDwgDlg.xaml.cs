/*
 * Hosts the settings for reading a DWG file: source and target paths, a scale, a measure and two
 * flags, all exposed as dependency properties for binding. On Loaded it attaches a range validator
 * and focus handlers to the scale combo box, and on Unloaded it detaches them. The handlers save
 * the combo's text when it gains focus and put it back if the text is empty when focus leaves or
 * the host window deactivates. The positive button accepts only a scale the validator allows, and
 * the target-path button is handed to the host through an event.
 */
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiUtils;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class ReadDwgDlg : UserControl, IBaseDialogControl
    {
        #region Dependency properties

        public static readonly DependencyProperty SourcePathProperty =
            DependencyProperty.Register("SourcePath", typeof(string), typeof(ReadDwgDlg), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty TargetPathProperty =
            DependencyProperty.Register("TargetPath", typeof(string), typeof(ReadDwgDlg), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to NaN rather than zero, so an unset scale is distinct from an entered value.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(ReadDwgDlg), new FrameworkPropertyMetadata(double.NaN));

        public static readonly DependencyProperty MeasureProperty =
            DependencyProperty.Register("Measure", typeof(string), typeof(ReadDwgDlg), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty SewSurfacesProperty =
            DependencyProperty.Register("SewSurfaces", typeof(bool), typeof(ReadDwgDlg), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty CreateComponentsFilesProperty =
            DependencyProperty.Register("CreateComponentsFiles", typeof(bool), typeof(ReadDwgDlg), new FrameworkPropertyMetadata(false));

        #endregion

        #region DependencyProperty wrappers

        public string SourcePath
        {
            get { return (string)GetValue(SourcePathProperty); }
            set { SetValue(SourcePathProperty, value); }
        }

        public string TargetPath
        {
            get { return (string)GetValue(TargetPathProperty); }
            set { SetValue(TargetPathProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public string Measure
        {
            get { return (string)GetValue(MeasureProperty); }
            set { SetValue(MeasureProperty, value); }
        }

        public bool SewSurfaces
        {
            get { return (bool)GetValue(SewSurfacesProperty); }
            set { SetValue(SewSurfacesProperty, value); }
        }

        public bool CreateComponentsFiles
        {
            get { return (bool)GetValue(CreateComponentsFilesProperty); }
            set { SetValue(CreateComponentsFilesProperty, value); }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Read only in the Loaded handler, so changes to this or ScaleMax after loading do not
        /// reach the validator until the control loads again.
        /// </summary>
        public double ScaleMin { get; set; } = 0.00001;

        public double ScaleMax { get; set; } = 100000;

        #endregion

        #region Events and delegates

        /// <summary>
        /// Raised with no arguments by TargetPathButton_Click, so a subscriber has to read or set
        /// TargetPath itself.
        /// </summary>
        public event Action TargetPathButtonClick;

        #endregion

        #region Construction and initialization

        public ReadDwgDlg()
        {
            InitializeComponent();

            // Both collections are created empty here and are not filled anywhere in this class.
            ScaleCollection = new ObservableCollection<double>();
            MeasureCollection = new ObservableCollection<string>();

            Loaded += ReadDwgDlg_Loaded;
            Unloaded += ReadDwgDlg_Unloaded;
        }

        /// <summary>
        /// Undoes each subscription made in ReadDwgDlg_Loaded, so if the control is loaded again
        /// the handlers are not attached twice and the window does not keep referencing this
        /// control.
        /// </summary>
        private void ReadDwgDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_dialogWindow != null)
            {
                _dialogWindow.Deactivated -= DialogWindow_Deactivated;
            }
            _scaleComboBox.GotFocus -= DoubleCombo_GotFocus;
            _scaleComboBox.PreviewLostKeyboardFocus -= DoubleCombo_PreviewLostKeyboardFocus;
        }

        private void ReadDwgDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // A new validator is created on each load from the current ScaleMin and ScaleMax,
            // which by default allow 0.00001 to 100000.
            _scaleComboBox.Validator = new NumericRangeValidator(ScaleMin, ScaleMax);

            // GetWindow returns null when the control is not hosted in a Window, so the
            // Deactivated hook is skipped in that case.
            _dialogWindow = Window.GetWindow(this);
            if (_dialogWindow != null)
            {
                _dialogWindow.Deactivated += DialogWindow_Deactivated;
            }

            _scaleComboBox.GotFocus += DoubleCombo_GotFocus;
            _scaleComboBox.PreviewLostKeyboardFocus += DoubleCombo_PreviewLostKeyboardFocus;
        }

        #endregion

        #region Handlers

        private void DialogWindow_Deactivated(object sender, EventArgs e)
        {
            //при Deactivated окна в DwgNetPlugin бекап не восстанавливается, сохраняя введенное значение, нужно проверить и восстановить бекап
            if (Keyboard.FocusedElement is TextBox textBox)
            {
                // Walks up the visual tree from the focused text box to the DoubleComboBox that
                // contains it, if there is one.
                var combo = GuiUtils.VisualTreeHelper.GetParent<DoubleComboBox>(textBox, null);

                //если это наш комбобокс, то проверяем и восстановим бекап комбика
                if (combo != null && combo == _scaleComboBox)
                {
                    CheckAndRestoreBackUpComboValue(combo);
                }
            }
        }

        private void DoubleCombo_GotFocus(object sender, RoutedEventArgs e)
        {
            //When DoubleComboBox will get focus backup last value.
            //Backup will be restore when DoubleComboBox will lost focus
            _lastValue = (sender as DoubleComboBox).DisplayText;
        }

        private void DoubleCombo_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //при потере фокуса не нужно мгновенно восстанавливать бекап, иначе не работает поиск по комбику
            DoubleComboBox combo = sender as DoubleComboBox;

            ContextMenu contextMenu = e.NewFocus as ContextMenu;
            // Finds the combo's inner text box so the check below can tell whether a context menu
            // opened on it.
            TextBox comboTextBox = GuiUtils.VisualTreeHelper.GetChild<TextBox>(combo, null);

            // Focus moving to a context menu opened on the combo's own text box is not treated as
            // leaving the combo, so the text is kept; any other focus change runs the restore
            // check.
            if (contextMenu is null || contextMenu.PlacementTarget != comboTextBox)
            {
                CheckAndRestoreBackUpComboValue(combo);
            }
        }

        /// <summary>
        /// Restores only empty text and leaves non-empty text unchanged, whether or not it is
        /// valid; for example, if the combo showed "1.5" when it got focus and the user cleared it,
        /// "1.5" is put back. Invalid non-empty text is caught later by PositiveButtonClick.
        /// </summary>
        private void CheckAndRestoreBackUpComboValue(DoubleComboBox cb)
        {
            if (cb is not null && string.IsNullOrEmpty(cb.DisplayText))
            {
                cb.DisplayText = _lastValue;
            }
        }

        private void SourcePath_CopyClick(object sender, RoutedEventArgs e)
        {
            // Copies the current SourcePath to the clipboard through the shared clipboard helper.
            ClipboardUtils.SetDataObject(SourcePath, true);
        }

        private void TargetPathButton_Click(object sender, RoutedEventArgs e)
        {
            TargetPathButtonClick?.Invoke();
        }

        private void TargetPath_CopyClick(object sender, RoutedEventArgs e)
        {
            ClipboardUtils.SetDataObject(TargetPath, true);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returning false keeps the dialog open. Before that, focus goes back to the scale combo,
        /// its text is selected for retyping, and the validator shows its message. If no
        /// NumericRangeValidator is set, any text is accepted.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            var validator = _scaleComboBox.Validator as NumericRangeValidator;
            if (validator is not null && !validator.CheckValue(_scaleComboBox.DisplayText))
            {
                _scaleComboBox.Focus();
                _scaleComboBox.SelectAll();
                validator.ShowMessage();
                return false;
            }

            return true;
        }

        /// <summary>
        /// The negative, cancel and additional buttons accept every time, and this dialog returns
        /// no data and no element to focus.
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

        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }

        #endregion

        #region Private members

        /// <summary>
        /// Kept so the Unloaded handler can unsubscribe from the same window it subscribed to.
        /// </summary>
        private Window _dialogWindow;

        /// <summary>
        /// Shared by the scale combo's focus handlers: set on GotFocus and read when restoring.
        /// </summary>
        private string _lastValue;

        /// <summary>
        /// Created in the constructor and public, so a host or binding can fill the choices.
        /// </summary>
        public ObservableCollection<double> ScaleCollection { get; set; }

        public ObservableCollection<string> MeasureCollection { get; set; }

        #endregion
    }
}
