/*
 * Edits paragraph settings: alignment, line spacing, break line, left and right indents, spacing
 * before and after, and a page flag, each held in a dependency property. Loaded attaches range
 * validators, focus handlers and a window-deactivation handler to the six numeric spin boxes, and
 * Unloaded detaches the same handlers. All six boxes share one text backup, taken when a box gains
 * focus, which refills a box left empty when it loses focus or the window deactivates.
 * PositiveButtonClick checks each box, pushes any Value binding and blocks confirmation at the
 * first invalid one.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.UIControls;
using GuiElements.Utils;

#endregion

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Логика взаимодействия для ParagraphDlg.xaml
    /// </summary>
    public partial class ParagraphDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// Backed by uint, so the members take the values Left 0, Center 1, Right 2 and ByWidth 3.
        /// </summary>
        public enum TextAlignmentEnum : uint
        {
            Left = 0,

            Center,

            Right,

            ByWidth
        };

        /// <summary>
        /// Defaults to true; it only stores the flag and is not read elsewhere in this class.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentIsVisibleProperty = DependencyProperty.Register(
            "TextAlignmentIsVisible", typeof(bool), typeof(ParagraphDlg), new PropertyMetadata(true));

        /// <summary>
        /// Starts at Left, so an unset alignment reads as 0.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
            "TextAlignment", typeof(TextAlignmentEnum), typeof(ParagraphDlg),
            new PropertyMetadata(TextAlignmentEnum.Left));

        /// <summary>
        /// Defaults to 0.0, which lies below LineSpacingMinValue of 0.5; the default is not checked
        /// against that range.
        /// </summary>
        public static readonly DependencyProperty LineSpacingProperty = DependencyProperty.Register(
            "LineSpacing", typeof(double), typeof(ParagraphDlg), new PropertyMetadata(0.0));

        public static readonly DependencyProperty BreakLineProperty = DependencyProperty.Register(
            "BreakLine", typeof(double), typeof(ParagraphDlg), new PropertyMetadata(0.0));

        public static readonly DependencyProperty IdentLeftProperty = DependencyProperty.Register(
            "IdentLeft", typeof(double), typeof(ParagraphDlg), new PropertyMetadata(0.0));

        public static readonly DependencyProperty IdentRightProperty = DependencyProperty.Register(
            "IdentRight", typeof(double), typeof(ParagraphDlg), new PropertyMetadata(0.0));

        public static readonly DependencyProperty IntervalBeforeParagraphProperty = DependencyProperty.Register(
            "IntervalBeforeParagraph", typeof(double), typeof(ParagraphDlg), new PropertyMetadata(0.0));

        public static readonly DependencyProperty IntervalAfterParagraphProperty = DependencyProperty.Register(
            "IntervalAfterParagraph", typeof(double), typeof(ParagraphDlg), new PropertyMetadata(0.0));

        /// <summary>
        /// Defaults to false; like the other properties here it is stored, not acted on, by this
        /// class.
        /// </summary>
        public static readonly DependencyProperty DisposeOnNewPageProperty = DependencyProperty.Register(
            "DisposeOnNewPage", typeof(bool), typeof(ParagraphDlg), new PropertyMetadata(false));

        public static readonly DependencyProperty DisposeOnNewPageVisibleProperty = DependencyProperty.Register(
            "DisposeOnNewPageVisible", typeof(bool), typeof(ParagraphDlg), new PropertyMetadata(true));

        /// <summary>
        /// Backs HasTabs; Loaded also reads it to choose the tabulation button caption.
        /// </summary>
        private bool _hasTabs;

        /// <summary>
        /// One backup shared by all six spin boxes, overwritten whenever any of them gains focus,
        /// so it only ever holds the last focused box's text.
        /// </summary>
        private string _lastValue;

        /// <summary>
        /// Set in Loaded so that Unloaded can unsubscribe from the same window it subscribed to.
        /// </summary>
        private Window _dialogWindow = null;

        /// <summary>
        /// Raised with no arguments by the tabulation button; subscribers open their own tab
        /// editor.
        /// </summary>
        public event Action SetTabulationButtonClick;


        /// <summary>
        /// These limits are read only in Loaded, so changing them after the control has loaded
        /// leaves the existing validators unchanged until the next Loaded.
        /// </summary>
        public double LineSpacingMinValue { get; set; } = 0.5;
        public double LineSpacingMaxValue { get; set; } = 1000.0;
        /// <summary>
        /// Shared by the break line, both indents and both paragraph intervals; only line spacing
        /// has its own range.
        /// </summary>
        public double IdentMinValue { get; set; } = 0.0;
        public double IdentMaxValue { get; set; } = 100.0;

        public bool TextAlignmentIsVisible
        {
            get { return (bool) GetValue(TextAlignmentIsVisibleProperty); }
            set { SetValue(TextAlignmentIsVisibleProperty, value); }
        }

        public TextAlignmentEnum TextAlignment
        {
            get { return (TextAlignmentEnum) GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public double LineSpacing
        {
            get { return (double) GetValue(LineSpacingProperty); }
            set { SetValue(LineSpacingProperty, value); }
        }

        public double BreakLine
        {
            get { return (double) GetValue(BreakLineProperty); }
            set { SetValue(BreakLineProperty, value); }
        }

        public double IdentLeft
        {
            get { return (double) GetValue(IdentLeftProperty); }
            set { SetValue(IdentLeftProperty, value); }
        }

        public double IdentRight
        {
            get { return (double) GetValue(IdentRightProperty); }
            set { SetValue(IdentRightProperty, value); }
        }

        public double IntervalBeforeParagraph
        {
            get { return (double) GetValue(IntervalBeforeParagraphProperty); }
            set { SetValue(IntervalBeforeParagraphProperty, value); }
        }

        public double IntervalAfterParagraph
        {
            get { return (double) GetValue(IntervalAfterParagraphProperty); }
            set { SetValue(IntervalAfterParagraphProperty, value); }
        }

        public bool DisposeOnNewPage
        {
            get { return (bool) GetValue(DisposeOnNewPageProperty); }
            set { SetValue(DisposeOnNewPageProperty, value); }
        }

        public bool DisposeOnNewPageVisible
        {
            get { return (bool) GetValue(DisposeOnNewPageVisibleProperty); }
            set { SetValue(DisposeOnNewPageVisibleProperty, value); }
        }

        /// <summary>
        /// Validators and handlers are attached in Loaded rather than here, and removed in
        /// Unloaded, so repeated load and unload cycles never stack duplicate handlers.
        /// </summary>
        public ParagraphDlg()
        {
            InitializeComponent();

            Loaded += ParagraphDlg_Loaded;
            Unloaded += ParagraphDlg_Unloaded;
        }

        private void ParagraphDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // The control may load outside any window, in which case GetWindow yields null and no
            // deactivation handling is set up.
            _dialogWindow = Window.GetWindow(this);
            if (_dialogWindow != null)
                _dialogWindow.Deactivated += (DialogWindow_Deactivated);

            // With default limits, line spacing accepts 0.5 to 1000 and the other five boxes 0 to
            // 100.
            _lineSpacingBox.Validator = new NumericRangeValidator(LineSpacingMinValue, LineSpacingMaxValue);
            _breakLineBox.Validator = new NumericRangeValidator(IdentMinValue, IdentMaxValue);
            _identLeftBox.Validator = new NumericRangeValidator(IdentMinValue, IdentMaxValue);
            _identRightBox.Validator = new NumericRangeValidator(IdentMinValue, IdentMaxValue);
            _intervalBeforeParagraphBox.Validator = new NumericRangeValidator(IdentMinValue, IdentMaxValue);
            _intervalAfterParagraphBox.Validator = new NumericRangeValidator(IdentMinValue, IdentMaxValue);

            _lineSpacingBox.GotFocus += Spin_GotFocus;
            _breakLineBox.GotFocus += Spin_GotFocus;
            _identLeftBox.GotFocus += Spin_GotFocus;
            _identRightBox.GotFocus += Spin_GotFocus;
            _intervalBeforeParagraphBox.GotFocus += Spin_GotFocus;
            _intervalAfterParagraphBox.GotFocus += Spin_GotFocus;

            _lineSpacingBox.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
            _breakLineBox.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
            _identLeftBox.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
            _identRightBox.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
            _intervalBeforeParagraphBox.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
            _intervalAfterParagraphBox.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;

            // Repeats the HasTabs caption logic because HasTabs may have been set before the
            // control loaded.
            if (_hasTabs)
            {
                _tabulationButton.Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_Edit, "Braverio") + "...";
            }
            else
            {
                _tabulationButton.Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_Set, "Braverio") + "...";
            }
        }

        private void ParagraphDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_dialogWindow != null)
                _dialogWindow.Deactivated -= DialogWindow_Deactivated;

            _lineSpacingBox.GotFocus -= Spin_GotFocus;
            _breakLineBox.GotFocus -= Spin_GotFocus;
            _identLeftBox.GotFocus -= Spin_GotFocus;
            _identRightBox.GotFocus -= Spin_GotFocus;
            _intervalBeforeParagraphBox.GotFocus -= Spin_GotFocus;
            _intervalAfterParagraphBox.GotFocus -= Spin_GotFocus;

            _lineSpacingBox.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            _breakLineBox.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            _identLeftBox.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            _identRightBox.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            _intervalBeforeParagraphBox.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
            _intervalAfterParagraphBox.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
        }

        /// <summary>
        /// When the user switches to another window with an emptied spin box focused, no focus-loss
        /// event reaches that box, so the backup is restored here instead.
        /// </summary>
        void DialogWindow_Deactivated(object sender, EventArgs e)
        {
            TextBox tb = Keyboard.FocusedElement as TextBox;

            if (tb != null)
            {
                // Limits restoring to the six spin boxes; any other focused TextBox is left as it
                // is.
                if (tb == _lineSpacingBox ||
                    tb == _breakLineBox ||
                    tb == _identLeftBox ||
                    tb == _identRightBox ||
                    tb == _intervalBeforeParagraphBox ||
                    tb == _intervalAfterParagraphBox)
                {
                    CheckAndRestoreBackUpValue(tb);
                }
            }
        }

        private void Spin_GotFocus(object sender, RoutedEventArgs e)
        {
            // For example, entering a line spacing box showing "1.5" stores "1.5"; if the user
            // clears it and tabs away, the box gets "1.5" back.
            _lastValue = (sender as TextBox).Text;
        }

        private void Spin_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Opening the box's own context menu moves focus to the menu; restoring then would
            // refill a box the user is still editing, for example right before a paste.
            ContextMenu cm = e.NewFocus as ContextMenu;

            // Focus going to any other element, or to a menu placed on a different target, counts
            // as leaving the box.
            if (cm == null || cm.PlacementTarget != tb)
            {
                CheckAndRestoreBackUpValue(tb);
            }
        }

        private void CheckAndRestoreBackUpValue(TextBox tb)
        {
            // Only empty text is replaced; non-empty but out-of-range text stays for the validator
            // to report.
            if (tb != null && string.IsNullOrEmpty(tb.Text))
            {
                tb.Text = _lastValue;
            }
        }

        private void ToolButton_Checked(object sender, RoutedEventArgs e)
        {
            // Shows the checked tool button's caption as the hint text.
            _hintText.Text = (sender as ToolButton).Header;
        }

        private void SetTabulationButton_Click(object sender, RoutedEventArgs e)
        {
            SetTabulationButtonClick?.Invoke();
        }

        // SpinControl have validator. Clients use down/up buttons -> IsValidValue change value.
        // But client can update value via keyboard and submit a dialog without losting focus

        private bool CheckSpinControlValidation(SpinControl control)
        {
            // A null control counts as failing, which stops PositiveButtonClick at that box.
            if (control != null)
            {
                // Only the focused box can hold typed text not yet pushed to its binding; for it
                // an empty value is refilled from the backup, otherwise the backup is taken from
                // the current text.
                if (control.IsKeyboardFocusWithin)
                {
                    if (string.IsNullOrEmpty(control.Text))
                        control.Text = _lastValue;
                    else
                        _lastValue = control.Text;


                    //forced LostFocus to have binding updated...
                    BindingExpression bindingExpression = BindingOperations.GetBindingExpression(control, SpinControl.ValueProperty);

                    // Pushes the typed value to the bound source as a focus loss would, so the
                    // source holds the value before the dialog closes.
                    if (bindingExpression != null)
                        bindingExpression.UpdateSource();
                }

                // The result comes from the control's IsValidValue after the optional update, so
                // an out-of-range value fails even when the box had no focus.
                if (!control.IsValidValue)
                {
                    // Reports the problem, then refocuses the box and selects its text so the user
                    // can retype at once.
                    control.Validator.ShowMessage();
                    control.Focus();
                    control.SelectAll();
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks boxes in on-screen order and stops at the first failure, so only that box shows a
        /// message and takes focus; returning false keeps the dialog open.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            if (!CheckSpinControlValidation(_lineSpacingBox))
                return false;

            if (!CheckSpinControlValidation(_breakLineBox))
                return false;

            if (!CheckSpinControlValidation(_identLeftBox))
                return false;

            if (!CheckSpinControlValidation(_identRightBox))
                return false;

            if (!CheckSpinControlValidation(_intervalBeforeParagraphBox))
                return false;

            if (!CheckSpinControlValidation(_intervalAfterParagraphBox))
                return false;

            // Reached only when all six boxes passed.
            return true;
        }

        /// <summary>
        /// Negative, cancel and additional actions run no checks and always return true.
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
        /// Returns no data; results are read from the dependency properties instead.
        /// </summary>
        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            // Takes the backup from the bound line spacing value, since the initially focused box
            // is the line spacing box.
            _lastValue = LineSpacing.ToString();
            return _lineSpacingBox;
        }

        /// <summary>
        /// Parent notifications are ignored.
        /// </summary>
        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }

        public bool HasTabs
        {
            get { return _hasTabs; }
            set
            {
                // Updates the caption right away, so changing HasTabs on a visible dialog switches
                // between the edit and set captions.
                _hasTabs = value;
                if (_hasTabs)
                {
                    _tabulationButton.Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_Edit, "Braverio") + "...";
                }
                else
                {
                    _tabulationButton.Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_Set, "Braverio") + "...";
                }
            }
        }
    }
}
