/*
 * An editable combo box for a double Value that keeps Value, DisplayText and the selected item in
 * step. OnPropertyChanged, OnSelectionChanged and the LostFocus handler each set _changeSource
 * before updating the other two and reset it to None afterward. The updates they trigger therefore
 * see a non-None source and do not start another round. Typed text is limited by a regex mask
 * built from DecimalPlaces and parsed with ConvertToDouble, and Value is shown through
 * FormatDouble with StringFormat. The template's RegExTextBox holds the Validator, which is
 * buffered until the template exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.Utils;
using GuiUtils;
using GuiUtils.Test;

namespace GuiElements.UIControls
{
    internal class DoubleComboBox : ComboBox
    {
        /// <summary>
        /// Assigned in the static constructor as a bubbling event.
        /// </summary>
        public static RoutedEvent ValueChangedEvent;

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// NaN is the "no value" state, and UpdateTextByValue shows it as empty text.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof (double), typeof (DoubleComboBox),
            new UIPropertyMetadata(Double.NaN));

        /// <summary>
        /// Defaults to 6. It is read only by UpdateMask at Loaded, so a later change does not
        /// update an existing mask.
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesProperty = DependencyProperty.Register(
            "DecimalPlaces", typeof (int), typeof (DoubleComboBox),
            new UIPropertyMetadata(6));

        public double Value
        {
            get { return (double) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The format string passed to FormatDouble when Value is turned into DisplayText.
        /// </summary>
        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register(
            "StringFormat", typeof (string), typeof (DoubleComboBox),
            new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register(
            "DisplayText", typeof (string), typeof (DoubleComboBox),
            new UIPropertyMetadata(string.Empty));

        public string DisplayText
        {
            get { return (string) GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        public int DecimalPlaces
        {
            get { return (int) GetValue(DecimalPlacesProperty); }
            set { SetValue(DecimalPlacesProperty, value); }
        }

        public string StringFormat
        {
            get { return (string) GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }

        static DoubleComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (DoubleComboBox),
                new FrameworkPropertyMetadata(typeof (DoubleComboBox))
                );
            ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof (RoutedEventHandler), typeof (DoubleComboBox)); 
        }

        public DoubleComboBox()
        {
            Loaded += DoubleComboBox_Loaded;
            Unloaded += DoubleComboBox_Unloaded;
            LostFocus += DoubleComboBox_LostFocus;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ValueProperty)
            {
                // An outside assignment to Value rewrites the text and reselects the matching item
                // while the Set guard is held.
                if (_changeSource == ValueChangeSource.None)
                {
                    _changeSource = ValueChangeSource.Set;
                    UpdateTextByValue();
                    UpdateSelection();
                    _changeSource = ValueChangeSource.None;
                }
                // Raised for every change to Value once the control has loaded, whether it came
                // from outside, from text or from the selection.
                if (IsLoaded)
                    RaiseEvent(new RoutedEventArgs(ValueChangedEvent, false));
            }
            else if (e.Property == DisplayTextProperty)
            {
                // An edit to the text is parsed into Value. The resulting Value change arrives
                // here with source Text, so it only raises ValueChanged.
                if (_changeSource == ValueChangeSource.None)
                {
                    _changeSource = ValueChangeSource.Text;
                    UpdateValueByText();
                    UpdateSelection();
                    _changeSource = ValueChangeSource.None;
                }
            }
            else if (e.Property == ItemsSourceProperty)
            {
                // A new items list is searched again for the current Value.
                if (_changeSource == ValueChangeSource.None)
                {
                    _changeSource = ValueChangeSource.Set;
                    UpdateSelection();
                    _changeSource = ValueChangeSource.None;
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _textBoxElement = GetTemplateChild("PART_EditableTextBox") as RegExTextBox;
            _popupList = GetTemplateChild("PART_PopupList") as ListBoxControl;
            _mainBorder = GetTemplateChild("PART_ComboBoxBorder") as Border;

            // A validator assigned before the template existed is now moved onto the text box.
            if (_postLoadValidator != null)
            {
                Validator = _postLoadValidator;
                _postLoadValidator = null;
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Focus on the combo box is passed to the inner text box so that typing goes there.
            FocusManager.SetFocusedElement(this, _textBoxElement);
        }

        private void DoubleComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // On leaving, the text is rewritten from the current Value, so the box shows Value in
            // its StringFormat form.
            if (_changeSource == ValueChangeSource.None)
            {
                _changeSource = ValueChangeSource.Set;
                UpdateTextByValue();
                _changeSource = ValueChangeSource.None;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // While closed, Up and Down step the selection within bounds. Example: with 5 items,
            // Up at index 0 stays at 0, Down at 4 stays at 4, and with no selection (-1) either
            // key goes to 0.
            if (!IsDropDownOpen)
            {
                switch (e.Key)
                {
                    case Key.Up:
                        SelectedIndex = SelectedIndex - 1 < 0 ? 0 : SelectedIndex - 1;
                        break;
                    case Key.Down:
                        SelectedIndex = SelectedIndex + 1 >= Items.Count ? Items.Count - 1 : SelectedIndex + 1;
                        break;
                }
            }
        }

        #region Change source managment - Selection, Text, Set, None

        /// <summary>
        /// Records which path started the current sync; None means no update is running.
        /// </summary>
        private enum ValueChangeSource
        {
            None,
            Set,
            Text,
            Selection
        }

        private ValueChangeSource _changeSource = ValueChangeSource.None;

        #endregion

        #region Dependency properties methods

        /// <summary>
        /// The cast assumes every item is a boxed double. A cleared selection (null SelectedItem)
        /// keeps Value, as a Value not in the list does.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // The guard skips selection changes made by UpdateSelection.
            if ((_changeSource == ValueChangeSource.None) && (SelectedItem != null))
            {
                _changeSource = ValueChangeSource.Selection; 
                // Setting Value re-enters OnPropertyChanged with source Selection, so only
                // ValueChanged fires there; the text is refreshed explicitly on the next line.
                Value = (double)SelectedItem;
                UpdateTextByValue();
                _changeSource = ValueChangeSource.None;
            }
        }

        private void DoubleComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can run before the template has been applied, so ApplyTemplate is forced here
            // to make _textBoxElement available.
            if (_textBoxElement == null) ApplyTemplate();
            _textBoxElement.GotFocus += TextBoxElement_GotFocus;
            // The delegate is stored so that Unloaded removes the same handler instance.
            _validatorReplacedEvent = OnValidatorReplaced;
            AddHandler(TextBoxControl.ValidatorReplacedEvent, _validatorReplacedEvent);

            if (GuiSettings.ProductInfo.IsTestMode)
            {
                _innerPopup = GetInnerPopup();
                if (_innerPopup != null)
                    _innerPopup.Opened += Popup_Opened;
            }

            UpdateMask();
        }

        private void DoubleComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_validatorReplacedEvent != null)
                RemoveHandler(TextBoxControl.ValidatorReplacedEvent, _validatorReplacedEvent);

            if (_textBoxElement != null)
                _textBoxElement.GotFocus -= TextBoxElement_GotFocus;
        }

        private void TextBoxElement_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsDropDownOpen)
                IsDropDownOpen = false;
        }

        private Popup _innerPopup;

        /// <summary>
        /// Looks up PART_Popup in the template as a PopupEmbedded, then the Popup with the same
        /// name inside its content. Returns null if either one is missing.
        /// </summary>
        private Popup GetInnerPopup()
        {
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

        private void UpdateMask()
        {
            if (_textBoxElement != null)
            {
                if (DecimalPlaces > 0)
                {
                    // Example: with DecimalPlaces 2 the pattern is (\-)?\d*(\.|,)?\d{0,2}, which
                    // allows an optional minus, digits, a dot or comma, and up to two decimals.
                    _textBoxElement.RegExMask = @"(\-)?\d*(\.|,)?\d{0," + DecimalPlaces + @"}";
                }
                else
                {
                    // With zero or fewer decimal places, the pattern allows only an optional minus
                    // followed by digits.
                    _textBoxElement.RegExMask = string.Format(@"(\-)?\d*", DecimalPlaces);
                }
            }
        }

        private void UpdateSelection()
        {
            // IndexOf returns -1 when Value is not among the items, and that clears the selection.
            SelectedIndex = Items.IndexOf(Value);
        }

        private void UpdateTextByValue()
        {
            // NaN is not formatted and becomes empty text.
            if (Double.IsNaN(Value))
            {
                DisplayText = string.Empty;
                return;
            }

            DisplayText = Value.FormatDouble(StringFormat);
        }

        private void UpdateValueByText()
        {
            Double value = DisplayText.ConvertToDouble();

            // Value is assigned only when IsDifferent reports a change, which avoids a redundant
            // ValueChanged.
            if (value.IsDifferent(Value))
                Value = value;
        }

        public void SelectAll()
        {
            if (_textBoxElement != null)
                _textBoxElement.SelectAll();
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

        #endregion

        RoutedEventHandler _validatorReplacedEvent;
        RegExTextBox _textBoxElement;
        ListBoxControl _popupList;
        Border _mainBorder;
    }
}
