/*
 * Template-based dialog content holding one combo box whose text is the dialog's result. The
 * template parts are looked up when the template is applied. On Loaded the default text is put in,
 * the box is focused, and text changes are hooked so that each edit runs the overridable
 * IsNameValid. Its return value sets the flag the positive button returns, and its message,
 * independently, drives the warning text and icon. The three attached properties inherit down the
 * tree, so values set on the dialog reach the elements inside its template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;

namespace GuiElements.Dialogs.InputDialogs
{
    class SingleComboDialog : ItemsControl, IBaseDialogControl
    {
        public static readonly DependencyProperty MaxInputCharsCountProperty;
        public static readonly DependencyProperty LabelProperty;
        public static readonly DependencyProperty IconSymbolProperty;

        // ReSharper disable once InconsistentNaming
        protected ComboBoxControl comboBox;
        private string _defaultText;
        private TextBlock _warningText;
        private TextBlock _warningIcon;
        /// <summary>
        /// Stays false until validation first runs, so the positive button is refused until then.
        /// </summary>
        private bool _isNameAcceptable;

        static SingleComboDialog()
        {
            // Makes the dialog take its template from the style keyed by this type, which must
            // provide the PART_ elements read in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SingleComboDialog), new FrameworkPropertyMetadata(typeof(SingleComboDialog)));
            // Defaults to int.MaxValue, meaning no practical limit unless a caller sets one.
            MaxInputCharsCountProperty =
                DependencyProperty.RegisterAttached("MaxInputCharsCount", typeof(int), typeof(SingleComboDialog),
                    new FrameworkPropertyMetadata(int.MaxValue, FrameworkPropertyMetadataOptions.Inherits));
            LabelProperty =
               DependencyProperty.RegisterAttached("Label", typeof(string), typeof(SingleComboDialog),
                   new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender
                       | FrameworkPropertyMetadataOptions.Inherits));
            IconSymbolProperty =
                 DependencyProperty.RegisterAttached("IconSymbol", typeof(string), typeof(SingleComboDialog),
                     new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender
                         | FrameworkPropertyMetadataOptions.Inherits));

        }

        public SingleComboDialog()
        {
            Loaded += Dialog_Loaded;
        }

        public SingleComboDialog(string defaultText)
            : this()
        {
            _defaultText = defaultText;
        }

        public static int GetMaxInputCharsCount(DependencyObject target)
        {
            return (int)target.GetValue(MaxInputCharsCountProperty);
        }

        public static void SetMaxInputCharsCount(DependencyObject target, int value)
        {
            target.SetValue(MaxInputCharsCountProperty, value);
        }

        public static string GetLabel(DependencyObject target)
        {
            return (string)target.GetValue(LabelProperty);
        }

        public static void SetLabel(DependencyObject target, string value)
        {
            target.SetValue(LabelProperty, value);
        }

        public static string GetIconSymbol(DependencyObject target)
        {
            return (string)target.GetValue(IconSymbolProperty);
        }

        public static void SetIconSymbol(DependencyObject target, string value)
        {
            target.SetValue(IconSymbolProperty, value);
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing or differently typed part leaves the field null, which the Loaded handler
            // checks before use.
            comboBox = GetTemplateChild("PART_ComboBox") as ComboBoxControl;
            _warningText = GetTemplateChild("PART_Warning") as TextBlock;
            _warningIcon = GetTemplateChild("PART_WarningIcon") as TextBlock;
        }

        /// <summary>
        /// Only this button can be refused; the negative, cancel and additional buttons always
        /// return true.
        /// </summary>
        public bool PositiveButtonClick()
        {
            return _isNameAcceptable;
        }

        public bool NegativeButtonClick()
        {
            return true;
        }

        public bool CancelButtonClick()
        {
            return true;
        }

        public bool AdditionalButtonClick()
        {
            return true;
        }

        public void HelpButtonClick()
        {

        }

        public virtual object GetData()
        {
            // Returns the raw, untrimmed text.
            return comboBox.Text;
        }

        public virtual UIElement GetElementToFocus()
        {
            // Returns null; focus is given to the combo box in the Loaded handler instead.
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {

        }

        protected virtual bool IsNameValid(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        private void Dialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (comboBox != null)
            {
                // The text is set before TextChanged is hooked, so this assignment raises no
                // validation; the explicit call below does the first check.
                comboBox.Text = _defaultText;
                FocusManager.SetFocusedElement(this, comboBox);
                comboBox.TextChanged += TextBox_TextChanged;
            }

            // TextBox_TextChanged writes to both warning parts without null checks, so the first
            // validation runs only when both exist.
            if (_warningText != null && _warningIcon != null)
            {
                TextBox_TextChanged(this, null);
            }
        }

        /// <summary>
        /// The event arguments go unused, which lets the Loaded handler call this with null.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string errorMessage;
            if (IsNameValid(out errorMessage))
            {
                _isNameAcceptable = true;
            }
            else
            {
                _isNameAcceptable = false;
            }

            // The message is shown whether or not the name was accepted, so a valid name can still
            // display a warning.
            if (string.IsNullOrEmpty(errorMessage))
            {
                // ClearValue drops the local text so the template or style value applies again,
                // rather than setting an empty string.
                _warningText.ClearValue(TextBlock.TextProperty);
                _warningIcon.Visibility = Visibility.Collapsed;
            }
            else
            {
                _warningText.Text = errorMessage;
                _warningIcon.Visibility = Visibility.Visible;
            }
        }
    }
}
