/*
 * A list box of check-box items shown in a drop-down popup, with an editable text box beside it.
 * Template parts are fetched in OnApplyTemplate; events are wired on Loaded, applying the template
 * first if needed, and unwired on Unloaded. Items can be toggled two ways, by keyboard in
 * OnPreviewKeyDown or by a click that bubbles up to one shared handler, and both raise
 * ItemCheckedChanged with the item header and its new state. Typed text is committed to Text by
 * UpdateText on Enter or on focus loss, checked by an optional Validator, and a rejected value
 * falls back to the last accepted one.
 */
using GuiUtils;
using GuiElements.Utils;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.GuiSettings;
using ButtonBase = System.Windows.Controls.Primitives.ButtonBase;
using System.Windows.Input;
using GuiElements.UIControls;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

namespace GuiElements.UIControls
{
	internal class ComboCheckBox : ListBox
	{
	    public static readonly DependencyProperty IsDropDownOpenProperty;
		public static readonly DependencyProperty TextProperty;
		public static readonly DependencyProperty RegExMaskProperty;
		public static readonly DependencyProperty ValidatorProperty;

	    /// <summary>
	    /// Template parts: they are null until OnApplyTemplate runs and stay null if the template
	    /// lacks the named part.
	    /// </summary>
	    private RegExTextBox _textBoxElement;
		private ToggleButtonBase _toggleBtn;
		private PopupEmbedded _popup;


		/// <summary>
		/// Last text accepted by UpdateText; it starts empty and is written back into Text when
		/// validation fails.
		/// </summary>
		private string _validValue;

		private RoutedEventHandler _clickEventHandler;

		public event Action<string, bool> ItemCheckedChanged;
		/// <summary>
		/// Raised only when changed text passes validation while the control is loaded.
		/// </summary>
		public event Action<string> TextChanged;
		
		public bool IsDropDownOpen
		{
			get { return (bool) GetValue(IsDropDownOpenProperty); }
			set { SetValue(IsDropDownOpenProperty, value); }
		}

		public string Text
		{
			get { return (string) GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public string RegExMask
		{
			get { return (string) GetValue(RegExMaskProperty); }
			set { SetValue(RegExMaskProperty, value); }
		}

		public Validator Validator
		{
			get { return (Validator) GetValue(ValidatorProperty); }
			set { SetValue(ValidatorProperty, value); }
		}

		static ComboCheckBox()
		{
			// Makes the theme style keyed by this type supply the template that holds the PART_
			// elements.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboCheckBox), new FrameworkPropertyMetadata(typeof(ComboCheckBox)));

			IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(ComboCheckBox),
				new PropertyMetadata(false));

			TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ComboCheckBox),
				new PropertyMetadata(String.Empty));

		    RegExMaskProperty =
		        DependencyProperty.Register("RegExMask", typeof (string), typeof (ComboCheckBox),
		                                    new PropertyMetadata(String.Empty));

		    // There is no default value, so Validator is null until set, and UpdateText then
		    // accepts any text.
		    ValidatorProperty = DependencyProperty.Register("Validator", typeof (Validator), typeof (ComboCheckBox));
		}

		public ComboCheckBox()
		{
			_validValue = string.Empty;

			Loaded += ComboCheckBox_Loaded;
			Unloaded += ComboCheckBox_Unloaded;

			_clickEventHandler = ComboCheckBox_ItemClicked;
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// Opening while the text box has focus moves focus onto the control for list
			// navigation. Closing resets SelectedIndex to -1, so the next Down press starts from
			// the first item.
			if (e.Property == IsDropDownOpenProperty)
			{
				if (IsDropDownOpen)
				{
					if (_textBoxElement.IsKeyboardFocusWithin)
						Focus();
				}
				else
				{
					SelectedIndex = -1;
				}
			}
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			// The base handler is not called. With the popup closed, focus is passed on to the
			// text box unless it sits on the toggle button.
			if (!IsDropDownOpen && Keyboard.FocusedElement != _toggleBtn)
				Keyboard.Focus(_textBoxElement);
		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			base.OnLostFocus(e);
			// The popup closes only when focus has gone outside both the popup and the toggle
			// button; the toggle button is excluded so its own click decides the state.
			if (IsDropDownOpen && !_popup.IsKeyboardFocusWithin && Keyboard.FocusedElement != _toggleBtn)
				IsDropDownOpen = false;
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			switch (e.Key)
			{
				case Key.Escape:
					if (IsDropDownOpen)
					{
						IsDropDownOpen = false;
						Focus();
						e.Handled = true;
					}
					break;
				case Key.Up:
					if (IsDropDownOpen && Items.Count > 0)
					{
						// Up stops at the first item and does nothing with no selection. With 3
						// items: 2 becomes 1, then 0, and stays 0.
						if (SelectedIndex > 0)
							SelectedIndex--;
						e.Handled = true;
					}
					break;
				case Key.Down:
					if (IsDropDownOpen && Items.Count > 0)
					{
						// Down from no selection picks the first item, then steps until the last.
						// With 3 items: -1 becomes 0, then 1, then 2, and stays 2.
						if (SelectedIndex < 0)
							SelectedIndex = 0;
						else if (SelectedIndex < Items.Count - 1)
							SelectedIndex++;
						e.Handled = true;
					}
					break;
				case Key.Return:
					// A selected row's check box is found by its template part name and toggled.
					// With no selection, Enter in the text box commits the typed text, and the key
					// is left unhandled.
					if (IsDropDownOpen && SelectedIndex >= 0)
					{
						var item = this.ItemContainerGenerator.ContainerFromIndex(SelectedIndex);
						var checkbox = VisualTreeHelper.GetChild<CheckBoxControl>(item, "PART_CheckBoxItem");
						if (checkbox != null)
						{
							checkbox.IsChecked = !checkbox.IsChecked.GetValueOrDefault();
							ItemCheckedChanged?.Invoke((string)checkbox.Header, checkbox.IsChecked.GetValueOrDefault());
						}
						e.Handled = true;
					}
					else if (_textBoxElement.IsKeyboardFocusWithin)
					{
						UpdateText();
					}
					break;
				case Key.Space:
					// While open, Space toggles the selected row or closes the popup if no row is
					// selected. While closed, it opens the popup unless the text box has focus, so
					// spaces can still be typed.
					if (IsDropDownOpen)
					{
						if (SelectedIndex >= 0)
						{
							var item = this.ItemContainerGenerator.ContainerFromIndex(SelectedIndex);
							var checkbox = VisualTreeHelper.GetChild<CheckBoxControl>(item, "PART_CheckBoxItem");
							if (checkbox != null)
							{
								checkbox.IsChecked = !checkbox.IsChecked.GetValueOrDefault();
								ItemCheckedChanged?.Invoke((string)checkbox.Header, checkbox.IsChecked.GetValueOrDefault());
							}
						}
						else
						{
							IsDropDownOpen = false;
						}
						e.Handled = true;
					}
					else if (!_textBoxElement.IsKeyboardFocusWithin)
					{
						IsDropDownOpen = true;
						e.Handled = true;
					}
					break;
				case Key.Tab:
					if (IsDropDownOpen)
					{
						IsDropDownOpen = false;
						// Focus is moved here and the key is marked handled, so the Tab press does
						// not move focus a second time.
						MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
						e.Handled = true;
					}
					break;
				case Key.F2:
					if (IsDropDownOpen)
					{
						IsDropDownOpen = false;
					}
					// F2 always moves focus to the text box. Focusing it would also close the
					// popup through TextBoxElement_GotKeyboardFocus.
					_textBoxElement.Focus();
					e.Handled = true;
					break;
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

		    _textBoxElement = GetTemplateChild("PART_EditableTextBox") as RegExTextBox;
		    _toggleBtn = GetTemplateChild("PART_ToggleBtn") as ToggleButtonBase;
		    _popup = GetTemplateChild("PART_Popup") as PopupEmbedded;
		}
        
		private void ComboCheckBox_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire before the template has been applied; applying it now lets the parts
			// be found before handlers are attached.
			if (_toggleBtn == null)
				ApplyTemplate();

			if (_toggleBtn != null)
				_toggleBtn.Click += ToggleBtn_Click;

			if (_textBoxElement != null)
			{
			    _textBoxElement.PassValidatorReplacedEvent = true;
                _textBoxElement.LostKeyboardFocus += TextBoxElement_LostKeyboardFocus;
                _textBoxElement.GotKeyboardFocus += TextBoxElement_GotKeyboardFocus;
			    _textBoxElement.ValidatorReplaced += TextBoxElement_ValidatorReplaced;
			}

			// A single handler on the control catches Click events bubbling up from every item
			// check box.
			AddHandler(ButtonBase.ClickEvent, _clickEventHandler);

            if (ProductInfo.IsTestMode)
            {
                // In test mode, items get index-based Uids. These are renumbered on collection
                // changes only when the source is an ObservableCollection of
                // ComboCheckBoxItemModel.
                NameItemsUids();
                var collection = Items.SourceCollection as ObservableCollection<ComboCheckBoxItemModel>;
                if (collection != null)
                    collection.CollectionChanged += Collection_CollectionChanged;
            }
		}

		private void ComboCheckBox_Unloaded(object sender, RoutedEventArgs e)
		{
			if (_toggleBtn != null)
				_toggleBtn.Click -= ToggleBtn_Click;

			if (_textBoxElement != null)
			{
				_textBoxElement.LostKeyboardFocus -= TextBoxElement_LostKeyboardFocus;
                _textBoxElement.GotKeyboardFocus -= TextBoxElement_GotKeyboardFocus;
                _textBoxElement.ValidatorReplaced -= TextBoxElement_ValidatorReplaced;
			}
			
			// Unloaded mirrors Loaded, so a control that is loaded again does not end up with
			// handlers attached twice.
			RemoveHandler(ButtonBase.ClickEvent, _clickEventHandler);

            if (ProductInfo.IsTestMode)
            {
                var collection = Items.SourceCollection as ObservableCollection<ComboCheckBoxItemModel>;
                if (collection != null)
                    collection.CollectionChanged -= Collection_CollectionChanged;
            }

		}

        private void ToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the toggle button gives the control focus if it lacked it, so a later focus
            // loss can close the popup through OnLostFocus.
            if (!IsKeyboardFocusWithin)
                Focus();
        }

		private void TextBoxElement_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			UpdateText();
		}

	    private void TextBoxElement_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
	    {
	        if (IsDropDownOpen)
	            IsDropDownOpen = false;
	    }

		private void TextBoxElement_ValidatorReplaced(object sender, RoutedEventArgs e)
		{
			// When the text box's validator is replaced, the Validator's UIElement is pointed at
			// this control rather than at the text box.
			if (Validator != null)
				Validator.UIElement = this;
		}
		private void ComboCheckBox_ItemClicked(object sender, RoutedEventArgs e)
		{
			var checkBox = e.OriginalSource as CheckBoxControl;
			if (checkBox != null)
			{
				// Only check boxes named as the item template part count; clicks from other
				// buttons pass through untouched.
				if (string.CompareOrdinal(checkBox.Name, "PART_CheckBoxItem") == 0)
				{
					// Selecting the clicked item's model keeps the keyboard selection in step with
					// the mouse, and focusing its ListBoxItem keeps arrow keys working from there.
					SelectedItem = checkBox.DataContext as ComboCheckBoxItemModel;
					ItemCheckedChanged?.Invoke((string)checkBox.Header, checkBox.IsChecked.GetValueOrDefault());

					GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(checkBox)?.Focus();
				}
			}
		}

        private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NameItemsUids();
        }
        
		private void UpdateText()
		{
			// Text that has not changed is ignored. For example, with accepted Text "a" and typed
			// "b" that the Validator rejects, Text stays "a" (the value from _validValue).
			if (string.CompareOrdinal(_textBoxElement.Text, Text) != 0)
			{
				if (Validator == null || Validator.Validate(_textBoxElement.Text, false))
				{
					Text = _textBoxElement.Text;
					_validValue = Text;
                    
					if (IsLoaded)
						TextChanged?.Invoke(Text);
				}
				else
					Text = _validValue;
			}
		}

		private void NameItemsUids()
		{
			for (var itemIndex = 0; itemIndex < Items.Count; itemIndex++)
			{
				var item = Items[itemIndex] as ComboCheckBoxItemModel;
				if (item != null)
					item.Uid = string.Format("|{0}_{1}", "ComboCheckBoxItem", itemIndex);
			}
		}

		public bool IsValidValue
		{
			// This is true when there is no Validator; otherwise it reports the Validator's own
			// IsValid.
			get { return Validator == null || Validator.IsValid; }
		}
	}
}
