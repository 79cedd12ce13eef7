/*
 * Defines a radio button that takes its look from a style keyed to this type and adds bindable
 * properties for a header text, three glyph strings and two flags. The glyph properties default to
 * single characters built from code points. ManualToggle decides whether a click may change the
 * checked state at all; when it is cleared, IsChecked changes only from code or bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    public class RadioButtonControl : RadioButton
    {
        #region Variables
        public static readonly DependencyProperty HeaderProperty;
        public static readonly DependencyProperty BackSignProperty;
        public static readonly DependencyProperty CheckSignProperty;
        public static readonly DependencyProperty UncheckSignProperty;
        public static readonly DependencyProperty ManualToggleProperty;
        public static readonly DependencyProperty CheckedDisplayProperty;
        #endregion

        #region Constructors
        static RadioButtonControl()
        {
            // Overriding the default style key makes WPF look up a theme style for
            // RadioButtonControl instead of RadioButton's, so the template has to come from a
            // style keyed to this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButtonControl), new FrameworkPropertyMetadata(typeof(RadioButtonControl)));
            HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(RadioButtonControl), new FrameworkPropertyMetadata(string.Empty));
            BackSignProperty = DependencyProperty.Register("BackSign", typeof(string), typeof(RadioButtonControl), new FrameworkPropertyMetadata(char.ConvertFromUtf32(0xF731)));
            CheckSignProperty = DependencyProperty.Register("CheckSign", typeof(string), typeof(RadioButtonControl), new FrameworkPropertyMetadata(char.ConvertFromUtf32(0xF6CD)));
            UncheckSignProperty = DependencyProperty.Register("UncheckSign", typeof(string), typeof(RadioButtonControl), new FrameworkPropertyMetadata(char.ConvertFromUtf32(0xF6CE)));
            // Defaults to true, so the control behaves like an ordinary radio button until the
            // flag is switched off.
            ManualToggleProperty = DependencyProperty.Register("ManualToggle", typeof(bool), typeof(RadioButtonControl), new FrameworkPropertyMetadata(true));
            CheckedDisplayProperty = DependencyProperty.Register("CheckedDisplay", typeof(bool), typeof(RadioButtonControl), new FrameworkPropertyMetadata(false));
        }
        #endregion

        #region Template Functions
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
        #endregion

        #region Interface
        public string Header
        {
            set { SetValue(HeaderProperty, value); }
            get { return (string)GetValue(HeaderProperty); }
        }
        public bool ManualToggle
        {
            set { SetValue(ManualToggleProperty, value); }
            get { return (bool)GetValue(ManualToggleProperty); }
        }
        public string BackSign
        {
            set { SetValue(BackSignProperty, value); }
            get { return (string)GetValue(BackSignProperty); }
        }
        public string CheckSign
        {
            set { SetValue(CheckSignProperty, value); }
            get { return (string)GetValue(CheckSignProperty); }
        }
        public string UncheckSign
        {
            set { SetValue(UncheckSignProperty, value); }
            get { return (string)GetValue(UncheckSignProperty); }
        }
        public bool CheckedDisplay
        {
            set { SetValue(CheckedDisplayProperty, value); }
            get { return (bool)GetValue(CheckedDisplayProperty); }
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// RadioButton's OnToggle only ever checks the button and never unchecks it. Skipping that
        /// call when ManualToggle is false means a user click still raises Click but leaves
        /// IsChecked unchanged, so the checked state can be driven entirely from outside.
        /// </summary>
        protected override void OnToggle()
        {
            if (ManualToggle)
                base.OnToggle();
        }
        #endregion
    }
}
