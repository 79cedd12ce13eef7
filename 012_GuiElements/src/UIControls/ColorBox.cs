using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace GuiElements.UIControls
{
	/// <summary>
	/// Colour field: a toggle button showing SelectedColor; checking it opens a ColorControl in a
	/// popup, and choosing a colour there sets SelectedColor (or IsColorDefault) and closes it.
	/// </summary>
	public class ColorBox : ToggleButton
	{
		public static readonly DependencyProperty SelectedColorProperty =
			DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorBox),
				new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

		public static readonly DependencyProperty DefaultColorProperty =
			DependencyProperty.Register("DefaultColor", typeof(Color), typeof(ColorBox), new FrameworkPropertyMetadata(Colors.Transparent));

		public static readonly DependencyProperty IsColorDefaultProperty =
			DependencyProperty.Register("IsColorDefault", typeof(bool), typeof(ColorBox),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public static readonly DependencyProperty DefaultColorVisibleProperty =
			DependencyProperty.Register("DefaultColorVisible", typeof(bool), typeof(ColorBox), new FrameworkPropertyMetadata(false));

		private readonly Popup _popup;
		private ColorControl _colorControl;

		public ColorBox()
		{
			Background = new SolidColorBrush(SelectedColor);
			_popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
			_popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = this, Mode = BindingMode.TwoWay });
			_popup.Opened += (s, e) => EnsureColorControl();
		}

		public Color SelectedColor
		{
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}

		public Color DefaultColor
		{
			get { return (Color)GetValue(DefaultColorProperty); }
			set { SetValue(DefaultColorProperty, value); }
		}

		public bool IsColorDefault
		{
			get { return (bool)GetValue(IsColorDefaultProperty); }
			set { SetValue(IsColorDefaultProperty, value); }
		}

		public bool DefaultColorVisible
		{
			get { return (bool)GetValue(DefaultColorVisibleProperty); }
			set { SetValue(DefaultColorVisibleProperty, value); }
		}

		private void EnsureColorControl()
		{
			if (_colorControl != null)
			{
				return;
			}
			// Built on first opening, so a closed box costs no palette.
			_colorControl = new ColorControl();
			_colorControl.SetBinding(ColorControl.SelectedColorProperty, new Binding("SelectedColor") { Source = this, Mode = BindingMode.TwoWay });
			_colorControl.SetBinding(ColorControl.DefaultColorProperty, new Binding("DefaultColor") { Source = this });
			_colorControl.SetBinding(ColorControl.IsColorDefaultProperty, new Binding("IsColorDefault") { Source = this, Mode = BindingMode.TwoWay });
			_colorControl.SetBinding(ColorControl.DefaultColorVisibleProperty, new Binding("DefaultColorVisible") { Source = this });
			_colorControl.ColorChanged += c => IsChecked = false;
			_popup.Child = _colorControl;
		}

		private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ColorBox)d).Background = new SolidColorBrush((Color)e.NewValue);
		}
	}
}
