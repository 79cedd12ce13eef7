using GuiElements.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace GuiElements.UIControls
{
	/// <summary>
	/// В датагриде есть автоматическое открытие выпадающего списка внутри ячейки на MouseDown. В этом есть необходимость для комбобокса, находящегося в
	/// <see cref="ComboPopupButton"/>. Всеравно в датагриде нельзя стандартными средствами проконтролировать выбор в нём сразу при одном щелчке мыши, а мы
	/// закрываем комбо при щелчке. Поэтому я не поддаюсь на эту удочку, и перехватываю PreviewMouseDown элемента и устанавливаю на нём фокус.
	/// Флаг Handled в данном случае не пригоден, пробросятся на уровень выше все эти PreviewMouseDown, включая фокусировку самого датагрида, либо его ячейки.
	/// </summary>
	internal class ComboPopupButton : ToggleButton
	{
		#region Dependance Properties
		/// <summary>Кисть переднего плана при нажатой кнопке или открытом списке</summary>
		public static readonly DependencyProperty PressedForegroundBrushProperty = DependencyProperty.Register("PressedForegroundBrush", typeof(Brush), typeof(ComboPopupButton));
		#endregion

		#region Properties
		/// <summary>Кисть переднего плана при нажатой кнопке или открытом списке</summary>
		public Brush PressedForegroundBrush
		{
			get => GetValue(PressedForegroundBrushProperty) as Brush;
			set => SetValue(PressedForegroundBrushProperty, value);
		}
		/// <summary>
		/// Флаг, установленный по умолчанию, разрешающий самостоятельно изменять состояние кнопки в биндинге <see cref="ToggleButton.IsChecked"/>, нужно обработать это в обработчике события <see cref="ToggleButton.Checked"/>.
		/// Если флаг установить в false, то при разрешающем биндинге срабатывает событие при открытии и закрытии. Т.к. флаг меняется лишь на уровне класса, в XAML этого не задать, значит нужно устанавлить в коде.
		/// </summary>
		public bool ManualToggle { get; set; } = true;
		#endregion

		/// <summary>
		/// Points the default style lookup at this type, so the theme style for ComboPopupButton is
		/// used instead of the ToggleButton one.
		/// </summary>
		static ComboPopupButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboPopupButton), new FrameworkPropertyMetadata(typeof(ComboPopupButton)));
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			Loaded += ComboPopupButton_Loaded;
			Unloaded += ComboPopupButton_Unloaded;
		}

		private void ComboPopupButton_Unloaded(object sender, RoutedEventArgs e)
		{
			PreviewMouseDown -= ComboPopupButton_PreviewMouseDown;
			Click -= ComboPopupButton_Click;
		}

		/// <summary>
		/// Handlers are added on Loaded and removed on Unloaded, so a control that is unloaded and
		/// loaded again keeps exactly one subscription each.
		/// </summary>
		private void ComboPopupButton_Loaded(object sender, RoutedEventArgs e)
		{
			PreviewMouseDown += ComboPopupButton_PreviewMouseDown;
			Click += ComboPopupButton_Click;
		}

		/// <summary>
		/// Takes keyboard focus on the press. As the class summary says, setting Handled would not
		/// stop the data grid or its cell from acting on it.
		/// </summary>
		private void ComboPopupButton_PreviewMouseDown(object sender, MouseButtonEventArgs e) =>
			Keyboard.Focus(this);

		/// <summary>
		/// Marks Click handled so it does not bubble up to the containers.
		/// </summary>
		private void ComboPopupButton_Click(object sender, RoutedEventArgs e) =>
			e.Handled = true;

		/// <summary>
		/// With ManualToggle off, the button never changes its own state, and IsChecked follows
		/// only what is set from outside. With it on, the toggle is deferred to idle priority. If
		/// the base toggle left the value unchanged, it is flipped directly: true becomes false,
		/// false becomes true, and null stays null.
		/// </summary>
		protected override void OnToggle()
		{
			if (ManualToggle)
				Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => { bool? isChecked = IsChecked; base.OnToggle(); if (isChecked == IsChecked) { isChecked = IsChecked; IsChecked = isChecked.HasValue ? !isChecked : null; } }));
		}
	}
}
