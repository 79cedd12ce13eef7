/*
 * A WPF panel for choosing how text or a cell is sized horizontally and vertically, exposing its
 * choices as dependency properties and reporting a library button press as a bubbling routed
 * event. On load it installs numeric range validators on the width and height boxes, hooks focus
 * handlers and the host window's Deactivated event, then enables or disables radio buttons and
 * boxes from the current format, cell-mode, single-line, multi-select, fixed-geometry and
 * extended-style flags. After loading, changes to the horizontal or vertical format re-run the
 * same enabling logic. One remembered text value refills whichever size box is left empty, and the
 * positive button succeeds only when each visible box holds a valid value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Utils;
using Keyboard = System.Windows.Input.Keyboard;

// ReSharper disable once CheckNamespace
namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Interaction logic for TextAndCellFormatDlg.xaml
    /// </summary>
    public partial class TextAndCellFormatDlg : IBaseDialogControl
    {
        #region Events + Dependency Properties

        /// <summary>
        /// Registers the routed event and every dependency property once per type. Defaults:
        /// horizontal VarWFactor, vertical VarStep, HWidth and VHeight 0.0, StyleName empty, all
        /// flags false.
        /// </summary>
        static TextAndCellFormatDlg()
        {
            // Bubbling, so a handler on any ancestor, such as the hosting dialog, can catch the
            // press raised by LibraryButton_Click.
            LibraryButtonClickEvent = EventManager.RegisterRoutedEvent(
                "LibraryButtonClick", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(DimVarDialog));

            IsCellFormatProperty = DependencyProperty.Register(nameof(IsCellFormat),
                typeof(bool), typeof(TextAndCellFormatDlg), new PropertyMetadata(false));
            HorizontalFormatProperty = DependencyProperty.Register(nameof(HorizontalFormat),
                typeof(HorizontalFormatEnum), typeof(TextAndCellFormatDlg),
                new PropertyMetadata(HorizontalFormatEnum.VarWFactor));
            VerticalFormatProperty = DependencyProperty.Register(nameof(VerticalFormat),
                typeof(VerticalFormatEnum), typeof(TextAndCellFormatDlg),
                new PropertyMetadata(VerticalFormatEnum.VarStep));
            HWidthProperty = DependencyProperty.Register(nameof(HWidth),
                typeof(double), typeof(TextAndCellFormatDlg), new PropertyMetadata(0.0));
            VHeightProperty = DependencyProperty.Register(nameof(VHeight),
                typeof(double), typeof(TextAndCellFormatDlg), new PropertyMetadata(0.0));
            StyleNameProperty = DependencyProperty.Register(nameof(StyleName),
                typeof(string), typeof(TextAndCellFormatDlg), new PropertyMetadata(string.Empty));
            FixGeometryProperty = DependencyProperty.Register(nameof(FixGeometry),
                typeof(bool), typeof(TextAndCellFormatDlg), new PropertyMetadata(false));
            MultiSelectProperty = DependencyProperty.Register(nameof(MultiSelect),
                typeof(bool), typeof(TextAndCellFormatDlg), new PropertyMetadata(false));
            SingleLineProperty = DependencyProperty.Register(nameof(SingleLine),
                typeof(bool), typeof(TextAndCellFormatDlg), new PropertyMetadata(false));
            ExtendedTextStyleProperty = DependencyProperty.Register(nameof(ExtendedTextStyle),
                typeof(bool), typeof(TextAndCellFormatDlg), new PropertyMetadata(false));
        }

        public static readonly RoutedEvent LibraryButtonClickEvent;

        /// <summary>
        /// Handlers are stored in the element's routed-event table rather than in a delegate field.
        /// </summary>
        public event RoutedEventHandler LibraryButtonClick
        {
            add => AddHandler(LibraryButtonClickEvent, value);
            remove => RemoveHandler(LibraryButtonClickEvent, value);
        }

        /// <summary>
        /// When true the panel runs in cell mode: a lower minimum for the size boxes (1 instead of
        /// 2.5) and the extra enabling rules in the Loaded handler and in OnW1 through OnH2.
        /// </summary>
        public static readonly DependencyProperty IsCellFormatProperty;

        public bool IsCellFormat
        {
            get => (bool) GetValue(IsCellFormatProperty);
            set => SetValue(IsCellFormatProperty, value);
        }

        /// <summary>
        /// FloatRight disables the width box, VarWFactor and FormatStr enable it, subject to the
        /// cell-mode guard in OnW1 through OnW3.
        /// </summary>
        public static readonly DependencyProperty HorizontalFormatProperty;

        public HorizontalFormatEnum HorizontalFormat
        {
            get => (HorizontalFormatEnum)GetValue(HorizontalFormatProperty);
            set => SetValue(HorizontalFormatProperty, value);
        }

        /// <summary>
        /// FloatBottom disables the height box and VarStep enables it, subject to the same
        /// cell-mode guard.
        /// </summary>
        public static readonly DependencyProperty VerticalFormatProperty;

        public VerticalFormatEnum VerticalFormat
        {
            get => (VerticalFormatEnum)GetValue(VerticalFormatProperty);
            set => SetValue(VerticalFormatProperty, value);
        }

        public static readonly DependencyProperty HWidthProperty;

        public double HWidth
        {
            get => (double)GetValue(HWidthProperty);
            set => SetValue(HWidthProperty, value);
        }

        public static readonly DependencyProperty VHeightProperty;

        public double VHeight
        {
            get => (double)GetValue(VHeightProperty);
            set => SetValue(VHeightProperty, value);
        }

        public static readonly DependencyProperty StyleNameProperty;

        public string StyleName
        {
            get => (string)GetValue(StyleNameProperty);
            set => SetValue(StyleNameProperty, value);
        }

        /// <summary>
        /// In cell mode, disables both size boxes and the FloatRight and FloatBottom radios on
        /// load, and stops format changes from altering the boxes' enabled state.
        /// </summary>
        public static readonly DependencyProperty FixGeometryProperty;

        public bool FixGeometry
        {
            get => (bool) GetValue(FixGeometryProperty);
            set => SetValue(FixGeometryProperty, value);
        }

        /// <summary>
        /// In cell mode, disables both size boxes on load if they are still enabled, and like
        /// FixGeometry stops format changes from re-enabling them.
        /// </summary>
        public static readonly DependencyProperty MultiSelectProperty;

        public bool MultiSelect
        {
            get => (bool) GetValue(MultiSelectProperty);
            set => SetValue(MultiSelectProperty, value);
        }

        /// <summary>
        /// In cell mode, removes the FormatStr width choice and both vertical choices; see
        /// OnSingleline.
        /// </summary>
        public static readonly DependencyProperty SingleLineProperty;

        public bool SingleLine
        {
            get => (bool) GetValue(SingleLineProperty);
            set => SetValue(SingleLineProperty, value);
        }

        /// <summary>
        /// When true, FormatStr is not offered and a FormatStr selection falls back to VarWFactor;
        /// see CorrectForExtendedStyle.
        /// </summary>
        public static readonly DependencyProperty ExtendedTextStyleProperty;

        public bool ExtendedTextStyle
        {
            get => (bool) GetValue(ExtendedTextStyleProperty);
            set => SetValue(ExtendedTextStyleProperty, value);
        }

        #endregion

        #region Contractors

        /// <summary>
        /// Focus and window handlers are attached on Loaded instead, because Window.GetWindow can
        /// only find the host once the panel sits in a window's tree.
        /// </summary>
        public TextAndCellFormatDlg()
        {

            InitializeComponent();

            LibraryButton.Click += LibraryButton_Click;

            Loaded += TextAndCellFormatDlg_Loaded;
            Unloaded += TextAndCellFormatDlg_Unloaded;
        }

        #endregion

        #region Dialog

        /// <summary>
        /// Captured on Loaded so Unloaded can detach the same Deactivated handler; null when the
        /// panel is not inside a Window.
        /// </summary>
        private Window _dialogWindow;

        #endregion

        #region Protected Event Methods

        /// <summary>
        /// Only the two format properties are handled, and only after loading; before that the
        /// Loaded handler applies the initial state. Changes to the flags after load are not
        /// re-applied here. The switches mirror those in the Loaded handler, so picking a new
        /// format gives the same enabling as on open.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (IsLoaded)
            {
                if (e.Property == HorizontalFormatProperty)
                {
                    UpdateHWidthTextBoxPosition();

                    switch (HorizontalFormat)
                    {
                        case HorizontalFormatEnum.FloatRight:
                            OnW1();
                            break;
                        case HorizontalFormatEnum.VarWFactor:
                            OnW2();
                            break;
                        case HorizontalFormatEnum.FormatStr:
                            OnW3();
                            break;
                    }
                }
                else if (e.Property == VerticalFormatProperty)
                {
                    switch (VerticalFormat)
                    {
                        case VerticalFormatEnum.FloatBottom:
                            OnH1();
                            break;
                        case VerticalFormatEnum.VarStep:
                            OnH2();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses each subscription made in TextAndCellFormatDlg_Loaded, so a later reload does
        /// not add duplicate handlers and the host window's event no longer references this panel.
        /// </summary>
        private void TextAndCellFormatDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_dialogWindow != null)
                _dialogWindow.Deactivated -= DialogWindow_Deactivated;

            hWidthBox.GotFocus -= Spin_GotFocus;
            vHeightBox.GotFocus -= Spin_GotFocus;

            hWidthBox.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            vHeightBox.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
        }

        private void TextAndCellFormatDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Minimum 1 in cell mode and 2.5 otherwise, maximum 1000; IsCellFormat is read once
            // here, so later changes to it do not alter the range.
            hWidthBox.Validator = new NumericRangeValidator(IsCellFormat ? 1 : 2.5, 1000);
            vHeightBox.Validator = new NumericRangeValidator(IsCellFormat ? 1 : 2.5, 1000);

            _dialogWindow = Window.GetWindow(this);
            if (_dialogWindow != null)
                _dialogWindow.Deactivated += DialogWindow_Deactivated;

            hWidthBox.GotFocus += Spin_GotFocus;
            vHeightBox.GotFocus += Spin_GotFocus;

            hWidthBox.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
            vHeightBox.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;

            UpdateHWidthTextBoxPosition();

            switch (HorizontalFormat)
            {
                case HorizontalFormatEnum.FloatRight:
                    OnW1();
                    break;
                case HorizontalFormatEnum.VarWFactor:
                    OnW2();
                    break;
                case HorizontalFormatEnum.FormatStr:
                    OnW3();
                    break;
            }

            switch (VerticalFormat)
            {
                case VerticalFormatEnum.FloatBottom:
                    OnH1();
                    break;
                case VerticalFormatEnum.VarStep:
                    OnH2();
                    break;
            }

            // Cell-mode rules run after the format-based enabling so they override it; for example
            // with MultiSelect true, a width box that VarWFactor just enabled is disabled again.
            if (IsCellFormat)
            {
                if (vHeightBox.IsEnabled)
                    vHeightBox.IsEnabled = !MultiSelect;
                if (hWidthBox.IsEnabled)
                    hWidthBox.IsEnabled = !MultiSelect;

                // CorrectForExtendedStyle may switch FormatStr to VarWFactor and re-enable or
                // disable this radio, so the enabled check repeats before SingleLine is applied.
                if (rbW_FormatStr.IsEnabled)
                {
                    CorrectForExtendedStyle();
                    if (rbW_FormatStr.IsEnabled)
                        rbW_FormatStr.IsEnabled = !SingleLine;
                }

                if (rbH_FloatBottom.IsEnabled)
                    rbH_FloatBottom.IsEnabled = SingleLine;
                if (rbH_VarStep.IsEnabled)
                    rbH_VarStep.IsEnabled = SingleLine;

                // Fixed geometry overrides format and multi-select: both boxes and both float
                // radios end disabled regardless of earlier steps.
                if (FixGeometry)
                {
                    hWidthBox.IsEnabled = false;
                    vHeightBox.IsEnabled = false;
                    rbW_FloatRight.IsEnabled = false;
                    rbH_FloatBottom.IsEnabled = false;
                }

                // Last pass; its result replaces the enabled state of the vertical radios and the
                // FormatStr radio set above. Example: SingleLine false and FixGeometry true leave
                // FloatBottom disabled and VarStep enabled, and FormatStr enabled unless
                // ExtendedTextStyle disables it.
                OnSingleline();
            }
        }

        /// <summary>
        /// Covers leaving the dialog window while a size box has focus: if that box is empty, its
        /// text returns to the value it had when it got focus.
        /// </summary>
        private void DialogWindow_Deactivated(object sender, EventArgs e)
        {
            if (Keyboard.FocusedElement is TextBox tb && (tb == hWidthBox || tb == vHeightBox))
                CheckAndRestoreBackUpValue(tb);
        }

        #endregion

        #region Gui Controls

        /// <summary>
        /// Shared by both size boxes; holds the text of whichever box most recently got focus or
        /// passed CheckSpinControlValidation, and is the fallback for an emptied box.
        /// </summary>
        private string _lastValue;

        private void Spin_GotFocus(object sender, RoutedEventArgs e)
        {
            _lastValue = (sender as TextBox).Text;
        }

        /// <summary>
        /// Focus moving to this box's own context menu does not count as leaving the box, so the
        /// text is not restored while the menu is open.
        /// </summary>
        private void Spin_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The situation with the context menu
            TextBox tb = sender as TextBox;
            if (!(e.NewFocus is ContextMenu cm && cm.PlacementTarget == tb))
                CheckAndRestoreBackUpValue(tb);
        }

        /// <summary>
        /// Only empty text is replaced; any non-empty text, valid or not, is left for validation to
        /// judge.
        /// </summary>
        private void CheckAndRestoreBackUpValue(TextBox tb)
        {
            if (tb != null && string.IsNullOrEmpty(tb.Text))
                tb.Text = _lastValue;
        }

        #endregion

        #region Button Events

        /// <summary>
        /// Re-raised as LibraryButtonClickEvent with this panel as source, so listeners see the
        /// panel rather than the inner button.
        /// </summary>
        protected void LibraryButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(LibraryButtonClickEvent, this));
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// FloatRight has no case, so for that choice the width box's grid stays in whatever row it
        /// last had.
        /// </summary>
        private void UpdateHWidthTextBoxPosition()
        {
            switch (HorizontalFormat)
            {
                case HorizontalFormatEnum.VarWFactor:
                    Grid.SetRow(hWidthGrid, Grid.GetRow(rbW_VarWFactor));
                    break;
                case HorizontalFormatEnum.FormatStr:
                    Grid.SetRow(hWidthGrid, Grid.GetRow(rbW_FormatStr));
                    break;
            }
        }

        /// <summary>
        /// Also returns the FormatStr radio to enabled when ExtendedTextStyle is false, even if an
        /// earlier step disabled it.
        /// </summary>
        private void CorrectForExtendedStyle()
        {
            if (ExtendedTextStyle)
            {
                if (HorizontalFormat == HorizontalFormatEnum.FormatStr)
                    HorizontalFormat = HorizontalFormatEnum.VarWFactor;
                rbW_FormatStr.IsEnabled = false;
            }
            else
                rbW_FormatStr.IsEnabled = true;
        }

        /// <summary>
        /// SingleLine true: FormatStr falls back to VarWFactor, with OnW2 enabling the width box,
        /// and FormatStr and both vertical radios are disabled. False: the vertical radios come
        /// back except FloatBottom under FixGeometry, and FormatStr returns unless extended style
        /// removes it.
        /// </summary>
        private void OnSingleline()
        {
            if (SingleLine)
            {
                if (HorizontalFormat == HorizontalFormatEnum.FormatStr)
                {
                    HorizontalFormat = HorizontalFormatEnum.VarWFactor;
                    OnW2();
                }

                rbH_FloatBottom.IsEnabled = false;
                rbH_VarStep.IsEnabled = false;
                rbW_FormatStr.IsEnabled = false;
            }
            else
            {
                rbH_FloatBottom.IsEnabled = !FixGeometry;
                rbH_VarStep.IsEnabled = true;
                rbW_FormatStr.IsEnabled = true;

                CorrectForExtendedStyle();
            }
        }

        /// <summary>
        /// The guard reduces to !IsCellFormat || (!FixGeometry &amp;&amp; !MultiSelect): outside
        /// cell mode it always acts; in cell mode with fixed geometry or multi-select the box keeps
        /// the state the Loaded handler gave it. The other four methods use the same guard.
        /// </summary>
        private void OnH1()
        {
            if (!IsCellFormat || IsCellFormat && !FixGeometry && !MultiSelect)
                vHeightBox.IsEnabled = false;
        }

        private void OnH2()
        {
            if (!IsCellFormat || IsCellFormat && !FixGeometry && !MultiSelect)
                vHeightBox.IsEnabled = true;
        }

        private void OnW1()
        {
            if (!IsCellFormat || IsCellFormat && !FixGeometry && !MultiSelect)
                hWidthBox.IsEnabled = false;
        }

        /// <summary>
        /// OnW2 and OnW3 have the same body, so VarWFactor and FormatStr both enable the width box.
        /// </summary>
        private void OnW2()
        {
            if (!IsCellFormat || IsCellFormat && !FixGeometry && !MultiSelect)
                hWidthBox.IsEnabled = true;
        }

        private void OnW3()
        {
            if (!IsCellFormat || IsCellFormat && !FixGeometry && !MultiSelect)
                hWidthBox.IsEnabled = true;
        }

        /// <summary>
        /// Returns false for a null control or an invalid value; for an invalid value it also shows
        /// the validator's message, focuses the control and selects its text for retyping.
        /// </summary>
        private bool CheckSpinControlValidation(UIControls.SpinControl control)
        {
            if (control == null)
                return false;

            // While the control still has focus its lost-focus handling has not run, so the
            // empty-text restore and remembering happen here, and the Value binding is written to
            // its source at once so the source holds the current entry before validity is read.
            if (control.IsKeyboardFocusWithin)
            {
                if (string.IsNullOrEmpty(control.Text))
                    control.Text = _lastValue;
                else
                    _lastValue = control.Text;
                var bindingExpression = BindingOperations.GetBindingExpression(control, UIControls.SpinControl.ValueProperty);
                bindingExpression?.UpdateSource();
            }

            if (!control.IsValidValue)
            {
                control.Validator.ShowMessage();
                control.Focus();
                control.SelectAll();
                return false;
            }

            return true;
        }

        #endregion

        #region Public Methods, NOT Handled Events

        /// <summary>
        /// Checks the width box before the height box and stops at the first failure, so only one
        /// message appears; boxes that are not visible are skipped.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            if (hWidthBox.IsVisible && !CheckSpinControlValidation(hWidthBox))
                return false;
            if (vHeightBox.IsVisible && !CheckSpinControlValidation(vHeightBox))
                return false;

            return true;
        }

        /// <summary>
        /// The remaining interface members accept every button, do nothing on help and supply no
        /// data or focus target.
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
    }
}
