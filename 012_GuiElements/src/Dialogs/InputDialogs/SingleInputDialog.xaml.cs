/*
 * A WPF dialog body that shows a text box, fills it with a default text when it loads, focuses it,
 * and returns whatever text it holds as the dialog's data. Three attached properties (maximum
 * character count, label and icon symbol) inherit down the element tree, so a value set on this
 * control reaches its descendants. Every button handler returns true without inspecting the input.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.InputDialogs
{
    /// <summary>
    /// Interaction logic for SingleInputDialog.xaml
    /// </summary>
    internal partial class SingleInputDialog : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// Defaults to 128; Inherits passes a value set on an ancestor down to descendants unless
        /// one of them overrides it.
        /// </summary>
        public static readonly DependencyProperty MaxInputCharsCountProperty =
            DependencyProperty.RegisterAttached("MaxInputCharsCount", typeof(int), typeof(SingleInputDialog),
                new FrameworkPropertyMetadata(128, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Null by default; AffectsRender makes WPF re-render when the value changes.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.RegisterAttached("Label", typeof(string), typeof(SingleInputDialog),
                new FrameworkPropertyMetadata((string)null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty IconSymbolProperty =
            DependencyProperty.RegisterAttached("IconSymbol", typeof(string), typeof(SingleInputDialog),
                new FrameworkPropertyMetadata((string)null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Applied only in Dialog_Loaded; it stays null when the parameterless constructor is used.
        /// </summary>
        private string _defaultText;

        public SingleInputDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so InitializeComponent runs before the default text is stored.
        /// </summary>
        public SingleInputDialog(string defaultText) : this()
        {
            _defaultText = defaultText;
        }

        #region properties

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

        #endregion

        #region IBaseDialogControl definition

        /// <summary>
        /// Accepts any text, including an empty box, because nothing is validated.
        /// </summary>
        public bool PositiveButtonClick()
        {
            return true;
        }

        public bool NegativeButtonClick()
        {
            return true;
        }

        public bool AdditionalButtonClick()
        {
            return true;
        }

        public bool CancelButtonClick()
        {
            return true;
        }

        public void HelpButtonClick()
        {
            //ignore
        }

        /// <summary>
        /// Reads the text at call time, so it reflects user edits rather than the default.
        /// </summary>
        public virtual object GetData()
        {
            return _textBox.Text;
        }

        /// <summary>
        /// Returns null; focus is set instead in Dialog_Loaded.
        /// </summary>
        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(nint wParam, nint lParam)
        {
            //not used
        }

        #endregion

        #region events

        private void Dialog_Loaded(object sender, RoutedEventArgs e)
        {
            _textBox.Text = _defaultText;
            // Gives the text box logical focus within this control's focus scope.
            FocusManager.SetFocusedElement(this, _textBox);
        }

        #endregion
    }
}
