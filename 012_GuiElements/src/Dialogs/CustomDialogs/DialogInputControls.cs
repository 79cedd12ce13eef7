using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.Panels;
using GuiElements.UIControls;
using GuiElements.Utils;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Spin box for an angle (ToleranceDlg): its validator is a range validator, Units is the
    /// angle unit the host shows, and a change of Units is reported by UnitsChanged.
    /// </summary>
    internal class AngleControl : SpinControl
    {
        public static readonly DependencyProperty UnitsProperty = DependencyProperty.Register("Units", typeof(AngleUnitsEnum), typeof(AngleControl),
            new PropertyMetadata(AngleUnitsEnum.Denary, (d, e) => ((AngleControl)d).UnitsChanged?.Invoke((AngleUnitsEnum)e.NewValue)));

        public event Action<AngleUnitsEnum> UnitsChanged;

        public AngleUnitsEnum Units
        {
            get { return (AngleUnitsEnum)GetValue(UnitsProperty); }
            set { SetValue(UnitsProperty, value); }
        }

        public new NumericRangeValidator Validator
        {
            get { return base.Validator as NumericRangeValidator; }
            set { base.Validator = value; }
        }

        public string GetText()
        {
            return Text;
        }
    }

    /// <summary>
    /// Spin box for the hatch angle of MCCParamsDlg; it takes an AngleValidator.
    /// </summary>
    internal class AngleComboControl : SpinControl
    {
    }

    /// <summary>
    /// Two-state switch button (tolerance kind, centre of mass / inertia moments).
    /// </summary>
    public class SwitcherControl : ToggleButton
    {
    }

    /// <summary>
    /// Search box of the tolerance field: reports text changes, Return, Escape and clearing, and
    /// checks the text against a list validator. Typing lists the tokens of its DataContext (an
    /// ISearchEngine) whose text contains the typed text; choosing one puts its text in the box and
    /// executes its command, as a name typed in full does.
    /// </summary>
    public class ValidatedSearchBox : TextBoxControl
    {
        private readonly Popup _popup;
        private readonly ListBox _resultsList;

        public ValidatedSearchBox()
        {
            _resultsList = new ListBox { DisplayMemberPath = "Text", Focusable = false, MaxHeight = 200 };
            _resultsList.PreviewMouseLeftButtonDown += ResultsList_PreviewMouseLeftButtonDown;
            _popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false, Child = _resultsList };
        }

        public event Action<string> SearchTextChanged;
        public event Action ReturnPressed;
        public event Action EscapePressed;
        public event Action ClearButtonClicked;

        public new ListValidator Validator
        {
            get { return base.Validator as ListValidator; }
            set { base.Validator = value; }
        }

        /// <summary>
        /// While set, no list of found values is offered.
        /// </summary>
        public bool PopupForbidden { get; set; }

        public bool IsValidationError => Validator != null && !Validator.IsValid;

        public bool IsPopupOpen()
        {
            return _popup.IsOpen;
        }

        private void ChooseResult(GuiElements.Common.SearchToken token)
        {
            _popup.IsOpen = false;
            bool forbidden = PopupForbidden;
            PopupForbidden = true;
            Text = token.Text;
            CaretIndex = Text.Length;
            PopupForbidden = forbidden;
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, token.Command));
        }

        private void ResultsList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var container = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(e.OriginalSource as DependencyObject);
            if (container?.DataContext is GuiElements.Common.SearchToken token)
            {
                e.Handled = true;
                ChooseResult(token);
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            _popup.IsOpen = false;
        }

        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!PopupForbidden && IsKeyboardFocusWithin && !string.IsNullOrEmpty(Text) && DataContext is GuiElements.Common.ISearchEngine engine)
            {
                var found = (engine.Items ?? Enumerable.Empty<GuiElements.Common.SearchToken>())
                    .Where(t => t.Text != null && t.Text.IndexOf(Text, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
                _resultsList.ItemsSource = found;
                _popup.MinWidth = ActualWidth;
                _popup.IsOpen = found.Count > 0;
            }
            else
            {
                _popup.IsOpen = false;
            }
            if (string.IsNullOrEmpty(Text))
            {
                ClearButtonClicked?.Invoke();
            }
            SearchTextChanged?.Invoke(Text);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (_popup.IsOpen)
            {
                // While the results are open, the arrows move in them, Return chooses and Escape
                // only closes them.
                if (e.Key == Key.Down || e.Key == Key.Up)
                {
                    int index = _resultsList.SelectedIndex + (e.Key == Key.Down ? 1 : -1);
                    _resultsList.SelectedIndex = Math.Max(0, Math.Min(index, _resultsList.Items.Count - 1));
                    _resultsList.ScrollIntoView(_resultsList.SelectedItem);
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Return && _resultsList.SelectedItem is GuiElements.Common.SearchToken token)
                {
                    e.Handled = true;
                    ChooseResult(token);
                    return;
                }
                if (e.Key == Key.Escape)
                {
                    _popup.IsOpen = false;
                    e.Handled = true;
                    return;
                }
            }
            if (e.Key == Key.Return)
            {
                ReturnPressed?.Invoke();
            }
            else if (e.Key == Key.Escape)
            {
                EscapePressed?.Invoke();
            }
        }
    }
}
