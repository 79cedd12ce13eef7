/*
 * An editable combo box whose text goes through a template RegExTextBox, raising a plain
 * TextChanged event with each new Text value. OnApplyTemplate caches the text box, popup list and
 * border parts, and moves a Validator that was assigned before the template existed onto the text
 * box. The Loaded handler adds the ValidatorReplaced handler, the test-mode popup hook and the
 * text-box GotFocus handler, and Unloaded removes the first and last of these. While the list is
 * closed, Up and Down step the selection, and in test mode each popup opening gives Uids to the
 * popup border and its items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.Utils;
using GuiUtils;
using GuiUtils.Test;

namespace GuiElements.UIControls
{
    internal class RegExComboBox : ComboBox
    {
        /// <summary>
        /// Registered without metadata; the getter reads the stored value through Convert.ToInt32.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(
            "MaxLength", typeof (int), typeof (RegExComboBox));

        public int MaxLength
        {
            get {  return Convert.ToInt32(GetValue(MaxLengthProperty)); }
            set {SetValue(MaxLengthProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(RegExComboBox),
            new UIPropertyMetadata(string.Empty));

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        static RegExComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RegExComboBox),
                new FrameworkPropertyMetadata(typeof(RegExComboBox))
                );
        }

        public RegExComboBox()
        {
            Loaded += RegExComboBox_Loaded;
            Unloaded += RegExComboBox_Unloaded;
        }

        public event Action<string> TextChanged;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == TextProperty)
            {
                // Fires for every Text change, including one caused by picking an item. The
                // argument is null if the new value is not a string.
                TextChanged?.Invoke(e.NewValue as string);
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Focus on the combo box is passed to the inner text box so that typing goes there.
            System.Windows.Input.FocusManager.SetFocusedElement(this, _textBoxElement);
        }

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // While closed, Up and Down step the selection within bounds. Example: with 3 items,
            // Down at index 2 stays at 2, and with no selection (-1) either key goes to 0.
            if (!IsDropDownOpen)
            {
                switch (e.Key)
                {
                    case System.Windows.Input.Key.Up:
                        SelectedIndex = SelectedIndex - 1 < 0 ? 0 : SelectedIndex - 1;
                        break;
                    case System.Windows.Input.Key.Down:
                        SelectedIndex = SelectedIndex + 1 >= Items.Count ? Items.Count - 1 : SelectedIndex + 1;
                        break;
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _textBoxElement = GetTemplateChild("PART_EditableTextBox") as RegExTextBox;
            _popupList = GetTemplateChild("PART_PopupList") as ListBoxControl;
            _mainBorder = GetTemplateChild("PART_ComboBoxBorder") as Border;

            // A validator that was buffered before the template existed is now moved onto the text
            // box.
            if (_postLoadValidator != null)
            {
                Validator = _postLoadValidator;
                _postLoadValidator = null;
            }
        }

        private void RegExComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_validatorReplacedEvent != null)
                RemoveHandler(TextBoxControl.ValidatorReplacedEvent, _validatorReplacedEvent);

            if (_textBoxElement != null)
                _textBoxElement.GotFocus -= TextBoxElement_GotFocus;
        }

        private void RegExComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The delegate is stored so that Unloaded removes the same handler instance.
            _validatorReplacedEvent = OnValidatorReplaced;
            AddHandler(TextBoxControl.ValidatorReplacedEvent, _validatorReplacedEvent);

            if (GuiSettings.ProductInfo.IsTestMode)
            {
                _innerPopup = GetInnerPopup();
                if (_innerPopup != null)
                    _innerPopup.Opened += Popup_Opened;
            }

            // Loaded can run before the template has been applied, so ApplyTemplate is forced here
            // to make _textBoxElement available.
            if (_textBoxElement == null) ApplyTemplate();
            _textBoxElement.GotFocus += TextBoxElement_GotFocus;
        }

        /// <summary>
        /// Focusing the text box closes an open drop-down.
        /// </summary>
        private void TextBoxElement_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsDropDownOpen)
                IsDropDownOpen = false;
        }

        private Popup _innerPopup;

        private Popup GetInnerPopup()
        {
            // Looks up PART_Popup in the template as a PopupEmbedded, then the Popup with the same
            // name inside its content. Returns null if either one is missing.
            var popupEmbedded = Template.FindName("PART_Popup", this) as PopupEmbedded;
            if (popupEmbedded != null)
            {
                var popup = (popupEmbedded.Content as FrameworkElement)?.FindName("PART_Popup");
                return popup as Popup;
            }

            return null;
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                UIElement popupContent = null;

                // Keeps the last enumerated element whose Parent is this control's inner popup.
                foreach (UIElement element in TestUtil.EnumeratePopups(true))
                    if ((element as FrameworkElement).Parent == _innerPopup)
                        popupContent = element;

                Border popupBorder = VisualTreeHelper.GetChild<Border>(popupContent);
                
                if (popupBorder != null)
                    popupBorder.Uid = "Popup|";
            
                // Numbering restarts at zero on each opening: |ComboBoxItem0, |ComboBoxItem1, and
                // so on.
                int itemUid = 0;
                foreach (var item in VisualTreeHelper.GetChildren<ComboBoxItem>(popupContent))
                {
                    string itemUidPrefix = "|ComboBoxItem";
                    item.Uid = itemUidPrefix + itemUid++;
                }
            }
        }

        #region IsValidValue

        /// <summary>
        /// When the text box replaces its validator, the new one is pointed at this combo box, and
        /// the event is handled so it stops bubbling here.
        /// </summary>
        private void OnValidatorReplaced(object sender, RoutedEventArgs e)
        {
            Validator validator = _textBoxElement.Validator;
            if (validator != null)
                validator.UIElement = this;

            e.Handled = true;
        }

        private Validator _postLoadValidator;

        /// <summary>
        /// Before the template exists, the validator is held and moved onto the text box in
        /// OnApplyTemplate. Setting null removes the validator.
        /// </summary>
        public Validator Validator
        {
            get
            {
                if (_textBoxElement == null)
                {
                    if (_postLoadValidator == null)
                        return null;
                    return _postLoadValidator;
                }
                return _textBoxElement.Validator;
            }
            set
            {
                if (_textBoxElement != null)
                {
                    _textBoxElement.Validator = value;
                    if (_textBoxElement.Validator != null)
                        _textBoxElement.Validator.UIElement = this;
                }
                else
                {
                    _postLoadValidator = value;
                }
            }
        }

        public bool IsValidValue
        {
            // Without a validator, every value counts as valid.
            get { return Validator == null || Validator.IsValid; }
        }

        #endregion

        RoutedEventHandler _validatorReplacedEvent;
        RegExTextBox _textBoxElement;
        ListBoxControl _popupList;
        Border _mainBorder;
    }
}
