/*
 * Extends ComboBox by taking the editable text box and popup from its template and wiring them up.
 * The text box's text changes are passed on through TextChanged. Its MaxLength is bound to this
 * control's MaxLength, and keyboard focus is handed to it when the box is editable. In read-only
 * mode, Space or a left click toggles the drop-down and Left/Right are swallowed. If the template
 * parts were not found yet, Loaded applies the template early. In test mode, opening the popup
 * assigns Uids to its border and items.
 */
using GuiElements.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.UIControls
{
	internal class ComboBoxControl : ComboBox
	{
		#region EventHandlers
		/// <summary>
		/// Raised with the inner text box as sender, and only after OnApplyTemplate has found
		/// PART_EditableTextBox.
		/// </summary>
		public event TextChangedEventHandler TextChanged;
		#endregion
		#region Dependency properties
		/// <summary>
		/// No default is given, so it starts at the int default of 0; the bound TextBox treats 0 as
		/// no length limit.
		/// </summary>
		public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(ComboBoxControl));
		public static readonly DependencyProperty IsTextTrimmingEnabledProperty = DependencyProperty.Register("IsTextTrimmingEnabled", typeof(bool), typeof(ComboBoxControl), new PropertyMetadata(false));
		#endregion
		#region Properties
		public int MaxLength
		{
			get => Convert.ToInt32(GetValue(MaxLengthProperty));
			set => SetValue(MaxLengthProperty, value);
		}
		public bool IsTextTrimmingEnabled
		{
			get => Convert.ToBoolean(GetValue(IsTextTrimmingEnabledProperty));
			set => SetValue(IsTextTrimmingEnabledProperty, value);
		}
		#endregion

		#region Переменные
		/// <summary>
		/// Stays null if PART_Popup is missing or is not a PopupEmbedded, and then no Opened
		/// handler is attached.
		/// </summary>
		private PopupEmbedded _popup;
		/// <summary>
		/// Null until the template is applied; OnGotFocus and Loaded check it before use.
		/// </summary>
		private TextBox _textBoxElement;
		#endregion

		#region Методы
		/// <summary>
		/// Makes WPF look up a default style keyed on this type instead of inheriting ComboBox's
		/// style.
		/// </summary>
		static ComboBoxControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBoxControl), new FrameworkPropertyMetadata(typeof(ComboBoxControl)));
		}

		public ComboBoxControl()
		{
			Loaded += ComboBoxControl_Loaded;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_textBoxElement = GetTemplateChild("PART_EditableTextBox") as TextBox;
			_popup = GetTemplateChild("PART_Popup") as PopupEmbedded;
			if (null != _popup)
				_popup.Opened += Popup_Opened;

			if (null != _textBoxElement)
			{
				_textBoxElement.TextChanged += TextBoxElement_TextChanged;
				// Keeps the inner TextBox.MaxLength in step with this control's property; for
				// example, MaxLength = 10 stops typing after 10 characters.
				_textBoxElement.SetBinding(TextBox.MaxLengthProperty, new Binding(nameof(MaxLength)) { Source = this });
			}
		}

		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);
			// In editable mode, logical focus in this scope is moved to the text box so typing
			// goes straight into it; read-only mode leaves focus on the combo itself.
			if (!IsReadOnly && null != _textBoxElement)
			{
				FocusManager.SetFocusedElement(this, _textBoxElement);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// IsRepeat is checked so holding Space toggles once instead of flickering open and
			// closed.
			if (e.Key == Key.Space && !e.IsRepeat)
			{
				if (IsReadOnly)
					PopupOpenClose();
			}
		}

		/// <summary>
		/// Gives derived classes the template text box; it returns null before the template has
		/// been applied.
		/// </summary>
		protected TextBox TextBoxElement()
		{
			return _textBoxElement;
		}

		/// <summary>
		/// Forces the template in if the text box has not been fetched yet, so code running after
		/// Loaded can use it.
		/// </summary>
		private void ComboBoxControl_Loaded(object sender, RoutedEventArgs e)
		{
			//Грузится PART_EditableTextBox только после первой загрузки контрола. А иногда надо его раньше менять.
			//По этому в начале очень редко возникал NullReferenceException - будем грузить шаблон временно заранее в коде
			if (null == _textBoxElement)
				ApplyTemplate();
		}

		#region Events
		/// <summary>
		/// Handling Left/Right at the preview stage in read-only mode keeps base ComboBox key
		/// handling from changing the selection.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			//Переключение выбранного в ридонли, если нету фокуса большое зло, лучше вовсе запретить выбор в выпадашке
			if (e.Key == Key.Left ||
				e.Key == Key.Right)
			{
				//Если нету фокуса выбираем - запрещаем смену значения
				if (IsReadOnly)
					e.Handled = true;
			}
		}

		/// <summary>
		/// Test mode only: finds the popup's root visual among the enumerated popups by matching
		/// its Parent (the last match wins), tags its first Border, then numbers items from 0 on
		/// each opening, e.g. "|ComboBoxItem0".."|ComboBoxItem2" for three items.
		/// </summary>
		private void Popup_Opened(object sender, EventArgs e)
		{
			if (GuiSettings.ProductInfo.IsTestMode)
			{
				UIElement elem = null;
				var popup = _popup as System.Windows.Controls.Primitives.Popup;

				foreach (var popElem in GuiUtils.Test.TestUtil.EnumeratePopups(true))
				{
					if ((popElem as FrameworkElement).Parent == popup)
					{
						elem = popElem;
					}
				}

				var popupBody = VisualTreeHelper.GetChild<Border>(elem);
				if (null != popupBody)
					popupBody.Uid = "Popup|";

				int i = 0;
				foreach (var item in VisualTreeHelper.GetChildren<ComboBoxItem>(elem))
					item.Uid = "|ComboBoxItem" + i++;
			}
		}

		private void TextBoxElement_TextChanged(object sender, TextChangedEventArgs e) =>
			TextChanged?.Invoke(sender, e);

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonDown(e);
			// The toggle is skipped only when this control holds mouse capture and IsMouseOverThis
			// reports the pointer is not over it.
			if (IsReadOnly && Items.Count > 0)
			{
				//Если мышь не захвачена комбо или наведена на него, то ОК.
				if (Mouse.Captured != this || FrameworkElementEx.IsMouseOverThis(this))
					PopupOpenClose();
			}
		}
		#endregion
		/// <summary>
		/// Flips IsDropDownOpen at ApplicationIdle priority, so it runs after pending input and
		/// layout work, and it reads the state as it is at that moment.
		/// </summary>
		private void PopupOpenClose()
		{
			Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
				new Action(() =>
				{
					IsDropDownOpen = !IsDropDownOpen;
				}));
		}
		#endregion
	}
}
