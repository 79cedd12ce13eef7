/*
 * Edits an angle in degrees through three text fields for degrees, minutes and seconds, keeping
 * them in step with one double value. Text changes routed to TextChanged recombine the fields into
 * the value. Setting Value, spinning or losing focus splits the value back into the fields. The
 * _lockCalcAngleValue flag is set while the fields are rewritten, so the rewrite is not read back
 * as input. An optional NumericRangeValidator checks each new value, and the mouse wheel and
 * Up/Down keys step the degree part.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.Panels;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.UIControls {
    /// <summary>
    /// Interaction logic for GmsAngleControl.xaml
    /// </summary>
    public partial class GmsAngleControl : UserControl {
        /// <summary>
        /// Angle in decimal degrees; NaN means no angle and is shown as three empty fields.
        /// </summary>
        private Double _value;
        private NumericRangeValidator _validator;
        /// <summary>
        /// True only while UpdateTextByValue writes the fields, so UpdateValueByText ignores the
        /// text changes this causes.
        /// </summary>
        private Boolean _lockCalcAngleValue;

        public double Value {
            get => _value;
            set {
                // Only a changed value is validated and written back to the fields.
                if ( _value.IsDifferent( value ) ) {
                    _value = value;
                    _validator?.Validate( _value.ConvertToString() );
                    UpdateTextByValue();
                }
            }
        }

        public NumericRangeValidator Validator {
            get => _validator;
            set {
                // Clears the old validator's error state so it stops reporting an error once it is
                // detached.
                if ( _validator != null )
                    _validator.ErrorType = ValidationErrorTypeEnum.No;
                _validator = value;
                RaiseEvent( new RoutedEventArgs( TextBoxControl.ValidatorReplacedEvent ) );
                _validator?.Validate( _value.ConvertToString() );
            }
        }

        public Boolean AllowPositiveSignValue { get; set; }

        /// <summary>
        /// With no validator every value, NaN included, counts as valid.
        /// </summary>
        public Boolean IsValidValue => _validator == null || _validator.IsValid;

        #region Construction

        public GmsAngleControl() {
            InitializeComponent();
            // Starts with no angle; the fields are not filled here.
            _value = Double.NaN;
        }

        public void StartPredefinedInput( Char nChar ) {
            PART_Grad.StartPredefinedInput( nChar );
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Announces the validator and validates the current value again. It also gives the three
        /// fields this control's context menu.
        /// </summary>
        private void OnLoaded( Object sender, RoutedEventArgs e ) {
            RaiseEvent( new RoutedEventArgs( TextBoxControl.ValidatorReplacedEvent ) );
            _validator?.Validate( _value.ConvertToString() );
            PART_Sec.ContextMenu = ContextMenu;
            PART_Min.ContextMenu = ContextMenu;
            PART_Grad.ContextMenu = ContextMenu;
            // Removing before adding keeps exactly one subscription if Loaded is raised more than
            // once.
            PART_Grad.SelectionChanged -= PART_Grad_SelectionChanged;
            PART_Grad.SelectionChanged += PART_Grad_SelectionChanged;
        }

        /// <summary>
        /// With Shift held, Up or Down spin the degrees instead of extending the selection, so the
        /// selection is collapsed. The handler is detached meanwhile so its own change does not
        /// re-enter it.
        /// </summary>
        private void PART_Grad_SelectionChanged( Object sender, RoutedEventArgs e ) {
            if ( Keyboard.IsKeyDown( Key.LeftShift ) || Keyboard.IsKeyDown( Key.RightShift ) ) {
                if ( Keyboard.IsKeyDown( Key.Up ) || Keyboard.IsKeyDown( Key.Down ) ) {
                    PART_Grad.SelectionChanged -= PART_Grad_SelectionChanged;
                    PART_Grad.SelectionLength = 0;
                    e.Handled = true;
                    PART_Grad.SelectionChanged += PART_Grad_SelectionChanged;
                }
            }
        }

        private void Grad_MouseWheel( Object sender, MouseWheelEventArgs e ) {
            if ( !IsKeyboardFocusWithin || PART_Grad.IsReadOnly )
                return;
            // One step per wheel event, whatever the size of Delta.
            ApplyGradSpinValue( e.Delta > 0 ? 1 : -1 );
        }

        private void Grad_PreviewKeyDown( Object sender, KeyEventArgs e ) {
            if ( e.Key == Key.Down && !PART_Grad.IsReadOnly ) {
                ApplyGradSpinValue( -1 );
                return;
            }
            if ( e.Key == Key.Up && !PART_Grad.IsReadOnly ) {
                ApplyGradSpinValue( 1 );
            }
        }

        private void TextChanged( Object sender, TextChangedEventArgs e ) {
            UpdateValueByText();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Writes _value directly rather than through the setter, so the text being typed is not
        /// reformatted under the cursor.
        /// </summary>
        private void UpdateValueByText() {
            if ( _lockCalcAngleValue )
                return;
            Double valueByExt = CalcValueByEditFields();
            _validator?.Validate( valueByExt.ConvertToString() );
            _value = valueByExt;
            RaiseEvent( new RoutedEventArgs( SpinControl.SpinValueChangedEvent ) );
        }

        private Double CalcValueByEditFields() {
            Double val = _value;
            Double valGrad = PART_Grad.Text.ConvertToDouble();
            Double valMin = PART_Min.Text.ConvertToDouble();
            Double valSec = PART_Sec.Text.ConvertToDouble();

            // Only all three fields empty or unparsable gives NaN; otherwise a missing part counts
            // as zero.
            if ( Double.IsNaN( valGrad ) && Double.IsNaN( valMin ) && Double.IsNaN( valSec ) ) {
                val = Double.NaN;
            }
            else {
                if ( Double.IsNaN( valGrad ) )
                    valGrad = 0;
                if ( Double.IsNaN( valMin ) )
                    valMin = 0;
                if ( Double.IsNaN( valSec ) )
                    valSec = 0;
                // The sign comes only from a '-' in the degree text. For example "-12", "30", "36"
                // gives 12 + 0.5 + 0.01 = 12.51, then -12.51.
                val = Math.Abs( valGrad ) + valMin / 60 + valSec / 3600;
                if ( PART_Grad.Text.Contains("-") )
                    val = -val;
            }
            return val;
        }

        private void UpdateTextByValue() {
            _lockCalcAngleValue = true;

            if ( !Double.IsNaN( _value ) ) {
                // Values outside the Int32 range leave the fields unchanged.
                if ( _value >= Int32.MinValue && _value <= Int32.MaxValue ) {
                    // Truncation keeps all three parts with the sign of the value. For example,
                    // -12.51 gives -12 degrees, -30 minutes and about -36 seconds.
                    Int32 iGrad = (Int32) Math.Truncate( _value );
                    Double tmp = (_value - iGrad) * 60;
                    Int32 iMin = (Int32) Math.Truncate( tmp );
                    Double dSec = (tmp - iMin) * 60;

                    Double CalcPrecision = 0.001;
                    if ( Math.Abs( dSec ) <= CalcPrecision )
                        dSec = 0;
                    // Seconds within 0.001 of 60 are carried into the minutes, and a resulting 60
                    // minutes into the degrees. This avoids output such as 59' 60".
                    if ( Math.Abs( 60 - Math.Abs( dSec ) ) <= CalcPrecision ) {
                        if ( dSec > 0 )
                            iMin++;
                        else
                            iMin--;
                        dSec = 0;
                    }
                    if ( Math.Abs( 60 - Math.Abs( iMin ) ) <= CalcPrecision ) {
                        if ( iMin > 0 )
                            iGrad++;
                        else
                            iGrad--;
                        iMin = 0;
                    }
                    // A negative value under one degree would show degree 0 and lose its sign, so
                    // "-0" is written. For example, -0.5 becomes "-0", "30", "0".
                    if ( _value < 0 && iGrad == 0 )
                        PART_Grad.UndoText = PART_Grad.Text = "-" + iGrad;
                    else if ( _value > 0 && AllowPositiveSignValue )
                        PART_Grad.UndoText = PART_Grad.Text = "+" + iGrad;
                    else
                        PART_Grad.UndoText = PART_Grad.Text = iGrad.ToString();
                    // Minutes and seconds are shown unsigned; the degree text carries the sign.
                    PART_Min.UndoText = PART_Min.Text = Math.Abs( iMin ).ToString();
                    // Seconds keep at most three decimals, with '.' as separator whatever the
                    // current culture.
                    PART_Sec.UndoText = PART_Sec.Text = Math.Abs( dSec ).ToString( "0.###", CultureInfo.InvariantCulture );
                }
            }
            else {
                PART_Grad.UndoText = PART_Grad.Text = String.Empty;
                PART_Min.UndoText = PART_Min.Text = String.Empty;
                PART_Sec.UndoText = PART_Sec.Text = String.Empty;
            }
            _lockCalcAngleValue = false;
        }

        private void ApplyGradSpinValue( Int32 spin ) {
            // The multiplier applies only when Shift or Ctrl is the sole modifier held.
            if ( Keyboard.Modifiers == ModifierKeys.Shift )
                spin *= (Int32) Constants.MultiplierShiftSpin;
            else if ( Keyboard.Modifiers == ModifierKeys.Control )
                spin *= (Int32) Constants.MultiplierCtrlSpin;

            Double valGrad = PART_Grad.Text.ConvertToDouble();
            Double valMin = PART_Min.Text.ConvertToDouble();
            Double valSec = PART_Sec.Text.ConvertToDouble();

            valGrad += spin;
            Double newVal;
            // The minutes and seconds follow the sign of the new degree value; at zero they keep
            // the sign the degrees had before the step.
            if ( valGrad > 0 || ( valGrad == 0 && spin < 0 ) )
                newVal = valGrad + valMin / 60 + valSec / 3600;
            else
                newVal = valGrad - ( valMin / 60 + valSec / 3600 );
            if ( _value.IsDifferent( newVal ) ) {
                // The setter validates the new value and rewrites the fields.
                // SpinValueChangedEvent is raised only here and in UpdateValueByText.
                Value = newVal;
                UpdateTextByValue();
                RaiseEvent( new RoutedEventArgs( SpinControl.SpinValueChangedEvent ) );
            }
        }


        private void OnLostKeyboardFocus( Object sender, KeyboardFocusChangedEventArgs e ) {
            // Reformats the user's text into normal form, for example "0", "90", "0" into "1",
            // "30", "0". An invalid entry is left as typed so it can be corrected.
            if ( IsValidValue )
                UpdateTextByValue();
        }
        #endregion

        /// <summary>
        /// Selects only the degree field.
        /// </summary>
        public void SelectAll() {
            PART_Grad.SelectAll();
        }
    }
}
