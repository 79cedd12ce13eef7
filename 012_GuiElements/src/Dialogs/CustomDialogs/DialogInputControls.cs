using System;
using System.Windows;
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
    /// checks the text against a list validator.
    /// </summary>
    public class ValidatedSearchBox : TextBoxControl
    {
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
            return false;
        }

        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (string.IsNullOrEmpty(Text))
            {
                ClearButtonClicked?.Invoke();
            }
            SearchTextChanged?.Invoke(Text);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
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
