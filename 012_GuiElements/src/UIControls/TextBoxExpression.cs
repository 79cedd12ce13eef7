/*
 * A TextBox with an optional Validator, an error indicator and a TextBlock overlay drawn over the
 * text, all taken as named parts of its template. Assigning a Validator clears the previous one's
 * error, attaches this box (or an adorner target) and the indicator to it, and validates the
 * current text; OnApplyTemplate repeats the attachment once the parts exist. The overlay mirrors
 * Text, and while a selection exists it splits the text into runs with the selected run struck
 * through in the selection brush; its scroll viewer follows the content host's offsets. Padding
 * and the indicator margin change as the vertical scroll bar and the indicator appear. Selection
 * and scroll offsets captured on right mouse up are restored when the context menu opens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GuiElements.ApplicationModels;
using GuiElements.Dialogs;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiUtils.Test;
using GuiElements.GuiSettings;

namespace GuiElements.UIControls
{
    public class TextBoxExpression : TextBox
    {
        /// <summary>
        /// Changing this property clears the old validator's error, reattaches, and validates Text
        /// in OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ValidatorProperty =
            DependencyProperty.Register("Validator", typeof(Validator), typeof(TextBoxExpression));

        /// <summary>
        /// When false, SetValidator does nothing, so the validator gets neither a UI element nor
        /// the indicator. Defaults to true.
        /// </summary>
        public static readonly DependencyProperty IndicateErrorProperty =
            DependencyProperty.Register("IndicateError", typeof(bool), typeof(TextBoxExpression),
                new UIPropertyMetadata(true));

        /// <summary>
        /// When true, the validator's UI element is searched for with Property.GetAdornKbdFocus
        /// instead of being this box. Defaults to false.
        /// </summary>
        public static readonly DependencyProperty FindErrorAdornerTargetProperty =
            DependencyProperty.Register("FindErrorAdornerTarget", typeof(bool), typeof(TextBoxExpression),
                new UIPropertyMetadata(false));

        #region Elements in xaml

        /// <summary>
        /// Template parts stay null until OnApplyTemplate runs, or if the template does not define
        /// them.
        /// </summary>
        private ErrorIndicator _errorIndicator;

        private ScrollViewer _scroll;

        private ScrollViewer _textScroll;

        private TextBlock _textOverlay;

        #endregion

        /// <summary>
        /// Points the default style key at this type, so the template comes from a style keyed by
        /// TextBoxExpression rather than from the TextBox style.
        /// </summary>
        static TextBoxExpression()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxExpression),
                new FrameworkPropertyMetadata(typeof(TextBoxExpression)));
        }

        /// <summary>
        /// FindResource throws when a key cannot be resolved, so the three Thickness resources must
        /// be reachable from this element at construction time. Handlers on template parts are
        /// attached on Loaded and detached on Unloaded.
        /// </summary>
        public TextBoxExpression()
        {
            Loaded += TextBoxExpression_Loaded;
            Unloaded += TextBoxExpression_Unloaded;
            _errorIndicatorIdent = (Thickness)FindResource("ExpressionTextBoxErrorIndicatorIdent");
            _defaultPadding = (Thickness)FindResource("ExpressionTextBoxDefaultPadding");
            _errorPadding = (Thickness)FindResource("ExpressionTextBoxErrorPadding");
        }

        public Validator Validator
        {
            get { return (Validator)GetValue(ValidatorProperty); }
            set { SetValue(ValidatorProperty, value); }
        }

        public bool IndicateError
        {
            get { return (bool)GetValue(IndicateErrorProperty); }
            set { SetValue(IndicateErrorProperty, value); }
        }

        public bool FindErrorAdornerTarget
        {
            get { return (bool)GetValue(FindErrorAdornerTargetProperty); }
            set { SetValue(FindErrorAdornerTargetProperty, value); }
        }

        /// <summary>
        /// The old validator's error is reset before the new one is attached, so the old indicator
        /// does not keep showing. Then the current Text is checked at once.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ValidatorProperty)
            {
                ((Validator)e.OldValue)?.ResetError();
                SetValidator();

                Validate(Text);
            }
        }

        /// <summary>
        /// Outside a DialogWindow and when editable, this fetches the box's
        /// PredefinedInputNavigator and deselects its current item; the navigator is kept for
        /// reselection on focus loss.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (!(Window.GetWindow(this) is DialogWindow))
            {
                if (!IsReadOnly)
                {
                    _predefinedInputNavigator = PredefinedInputNavigator.GetPredefinedInputNavigator(this);
                    _predefinedInputNavigator?.DeselectCurrentItem();
                }
            }

            // All text is selected on focus unless focus returns from an item of this box's own
            // context menu, which keeps the selection the menu command works on.
            if (!(e.OldFocus is MenuItem) || ContextMenu == null || !ContextMenu.Items.Contains(e.OldFocus))
            {
                SelectAll();
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // While the context menu is open the scroll position is kept. Otherwise a scrolled box
            // returns to its start, and any exception from ScrollToHome is ignored.
            if (ContextMenu == null || !ContextMenu.IsOpen)
            {
                if (HorizontalOffset > 0 || VerticalOffset > 0)
                {
                    try
                    {
                        ScrollToHome();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // When focus goes to nothing, the focus scope's remembered element is cleared too.
            if (e.NewFocus == null)
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), null);
            }

            // The navigator item is reselected unless focus moved into a context menu.
            if (!(Keyboard.FocusedElement is ContextMenu))
            {
                _predefinedInputNavigator?.SelectCurrentItem();
            }
        }

        /// <summary>
        /// Right-clicking can move the selection. The selection and offsets captured on the
        /// preceding right mouse button up are put back, so the menu works on the earlier
        /// selection.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            if (SelectionStart != _beforeContextMenuSelectionStart ||
                SelectionLength != _beforeContextMenuSelectionLength)
            {
                SelectionStart = _beforeContextMenuSelectionStart;
                SelectionLength = _beforeContextMenuSelectionLength;
                if (_scroll != null)
                {
                    _scroll.ScrollToHorizontalOffset(_offsetH);
                    _scroll.ScrollToVerticalOffset(_offsetV);
                }
            }

            if (ProductInfo.IsTestMode)
            {
                Recorder.Instance.MouseListen(ContextMenu);
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            SynchronizeTextOverlay();
        }

        /// <summary>
        /// With a non-empty selection, the overlay is rebuilt as up to three runs: before, selected
        /// and after. For example, Text "a+bc" with SelectionStart 2 and SelectionLength 1 gives
        /// "a+", "b" and "c", and only "b" gets the strikethrough, drawn with a clone of
        /// SelectionBrush and a pen FontSize + 5 pixels thick. The pen offset is 0.6 at scale_150
        /// and 0.7 otherwise. Without a selection, the overlay returns to plain Text.
        /// </summary>
        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (_textOverlay != null)
            {
                if (!String.IsNullOrEmpty(Text) && !String.IsNullOrEmpty(SelectedText))
                {
                    _textOverlay.Text = String.Empty;
                    var selColor = SelectionBrush.Clone();
                    var decoration = new TextDecoration
                    {
                        Location = TextDecorationLocation.Strikethrough,
                        PenThicknessUnit = TextDecorationUnit.Pixel,
                        PenOffset = GuiSettings.Settings.Scale == GuiThemes.ScaleModeEnum.scale_150 ? 0.6 : 0.7,
                        Pen = new Pen(selColor, _textOverlay.FontSize + 5)
                    };
                    _textOverlay.Inlines.Clear();
                    if (SelectionStart > 0)
                    {
                        _textOverlay.Inlines.Add(new Run(Text.Substring(0, SelectionStart)));
                    }

                    var selRun = new Run(Text.Substring(SelectionStart, SelectionLength));
                    selRun.TextDecorations.Add(decoration);
                    _textOverlay.Inlines.Add(selRun);
                    if (SelectionStart + SelectionLength < Text.Length)
                    {
                        _textOverlay.Inlines.Add(new Run(Text.Substring(SelectionStart + SelectionLength)));
                    }
                }
                else
                {
                    SynchronizeTextOverlay();
                }
            }
        }

        /// <summary>
        /// Parts are fetched before SetValidator because it hands _errorIndicator to the validator.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _errorIndicator = GetTemplateChild("PART_ErrorIndicator") as ErrorIndicator;
            _scroll = GetTemplateChild("PART_ContentHost") as ScrollViewer;
            _textScroll = GetTemplateChild("PART_TextOverlayScroll") as ScrollViewer;
            _textOverlay = GetTemplateChild("PART_TextOverlay") as TextBlock;
            SetValidator();
        }

        /// <summary>
        /// Subscriptions made here are removed in the Unloaded handler, so a box that is unloaded
        /// and loaded again holds exactly one of each.
        /// </summary>
        private void TextBoxExpression_Loaded(object sender, RoutedEventArgs e)
        {
            PreviewMouseRightButtonUp += TextBoxExpression_PreviewMouseRightButtonUp;
            if (ContextMenu != null)
            {
                ContextMenu.PreviewMouseMove += ContextMenu_PreviewMouseMove;
            }

            if (_scroll != null)
            {
                _scroll.ScrollChanged += Scroll_ScrollChanged;
            }

            if (_errorIndicator != null)
            {
                _errorIndicator.IsVisibleChanged += ErrorIndicator_IsVisibleChanged;
            }
        }

        private void TextBoxExpression_Unloaded(object sender, RoutedEventArgs e)
        {
            PreviewMouseRightButtonUp -= TextBoxExpression_PreviewMouseRightButtonUp;
            if (ContextMenu != null)
            {
                ContextMenu.PreviewMouseMove -= ContextMenu_PreviewMouseMove;
            }

            if (_scroll != null)
            {
                _scroll.ScrollChanged -= Scroll_ScrollChanged;
            }

            if (_errorIndicator != null)
            {
                _errorIndicator.IsVisibleChanged -= ErrorIndicator_IsVisibleChanged;
            }
        }

        /// <summary>
        /// Test mode only. Reports the Uid of the nearest named element under the mouse (empty if
        /// none) and the pointer position relative to the main window.
        /// </summary>
        private void ContextMenu_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                var elem = TestUtil.FindNearNamedElementByMouse();
                var uid = string.Empty;
                if (elem != null)
                {
                    uid = elem.ConstructFullUid();
                }

                var pom = e.GetPosition(System.Windows.Application.Current.MainWindow);
                TestUtil.ViewUidInfoCallback(string.Format("{0} X:{1}  Y:{2}", uid, pom.X, pom.Y));
            }
        }

        #region Автоматическое выставление отступов справа при наличии вертикальной прокрутки и появления индикатора ошибки ввода

        private Thickness _errorIndicatorIdent;
        private Thickness _defaultPadding;
        private Thickness _errorPadding;

        /// <summary>
        /// The indicator's right margin becomes the ident while the vertical scroll bar is visible
        /// and the margin is zero, and goes back to 0 when the bar hides and the margin still
        /// equals the ident. In both cases, Padding switches to error padding while the indicator
        /// is visible and back to default when it is hidden, but only when Padding currently holds
        /// the other of the two values, so any other Padding is left alone.
        /// </summary>
        private void UpdateIdents()
        {
            if (_errorIndicator != null)
            {
                if (_scroll.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                {
                    if (Math.Abs(_errorIndicator.Margin.Right) < Double.Epsilon)
                    {
                        _errorIndicator.Margin = _errorIndicatorIdent;
                    }

                    if (_errorIndicator.IsVisible)
                    {
                        if (Padding == _defaultPadding)
                        {
                            Padding = _errorPadding;
                        }
                    }
                    else
                    {
                        if (Padding == _errorPadding)
                        {
                            Padding = _defaultPadding;
                        }
                    }
                }
                else
                {
                    if (_errorIndicator.Margin == _errorIndicatorIdent)
                    {
                        _errorIndicator.Margin = new Thickness(0);
                    }

                    if (_errorIndicator.IsVisible)
                    {
                        if (Padding == _defaultPadding)
                        {
                            Padding = _errorPadding;
                        }
                    }
                    else
                    {
                        if (Padding == _errorPadding)
                        {
                            Padding = _defaultPadding;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Copies the content host's offsets to the overlay scroll viewer, which keeps the overlay
        /// text aligned with the editable text.
        /// </summary>
        private void Scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateIdents();
            if (_textScroll != null)
            {
                _textScroll.ScrollToVerticalOffset(e.VerticalOffset);
                _textScroll.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        #region Сохранение прокрутки при открытии контекстного меню

        private int _beforeContextMenuSelectionStart;
        private int _beforeContextMenuSelectionLength;
        private double _offsetH;
        private double _offsetV;

        /// <summary>
        /// Runs before the context menu opens. If _scroll is null, the offsets keep their previous
        /// values.
        /// </summary>
        private void TextBoxExpression_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            _beforeContextMenuSelectionStart = SelectionStart;
            _beforeContextMenuSelectionLength = SelectionLength;
            if (_scroll != null)
            {
                _offsetH = _scroll.HorizontalOffset;
                _offsetV = _scroll.VerticalOffset;
            }
        }

        #endregion

        private void ErrorIndicator_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateIdents();
        }

        /// <summary>
        /// Removes any runs left by OnSelectionChanged before assigning Text, so the overlay again
        /// holds one plain string.
        /// </summary>
        private void SynchronizeTextOverlay()
        {
            //total clear
            if (_textOverlay != null)
            {
                if (_textOverlay.Inlines.Count > 0)
                {
                    _textOverlay.Inlines.Clear();
                }

                _textOverlay.Text = Text;
            }
        }

        /// <summary>
        /// Очищает выделение текста и ставить курсор в указанную позицию
        /// </summary>
        /// <param name="caretIndex">Позиция курсора. По умолчанию - 0</param>
        public void ClearSelectText(int caretIndex = 0)
        {
            // The overlay is reset here directly as well, whether or not Select raises
            // SelectionChanged.
            Select(caretIndex, 0);
            SynchronizeTextOverlay();
        }

        #region Validation

        /// <summary>
        /// Checks the current Text rather than the value argument, passing false to the validator.
        /// Derived classes can override this.
        /// </summary>
        protected virtual void Validate(string value)
        {
            if (Validator != null)
            {
                Validator.Validate(Text, false);
            }
        }

        /// <summary>
        /// Only acts when IndicateError is true. A validator with an external UI element keeps its
        /// own target. If the validator is set before the template is applied, the indicator
        /// is assigned again when the template is applied.
        /// </summary>
        private void SetValidator()
        {
            if (Validator != null && IndicateError)
            {
                if (!Validator.IsExternalUiElement)
                {
                    // If the search finds no matching control, this box is used instead.
                    if (FindErrorAdornerTarget)
                    {
                        var target = GuiUtils.VisualTreeHelper.FindWithCondition(this, false,
                            control => Property.GetAdornKbdFocus(control));
                        Validator.UIElement = target ?? this;
                    }
                    else
                    {
                        Validator.UIElement = this;
                    }
                }

                // The indicator is assigned even when the validator has an external UI element. It
                // is null if the template has not been applied yet.
                Validator.ErrorIndicator = _errorIndicator;
            }
        }

        #endregion

        /// <summary>
        /// True when no validator is set; otherwise this is the validator's current IsValid state.
        /// </summary>
        public bool IsValidValue => Validator == null || Validator.IsValid;

        /// <summary>
        /// Set on keyboard focus in an editable box outside dialogs and never cleared, so it keeps
        /// the last navigator obtained.
        /// </summary>
        private PredefinedInputNavigator _predefinedInputNavigator;
    }
}
