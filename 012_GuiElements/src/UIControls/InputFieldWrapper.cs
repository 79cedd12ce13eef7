using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace GuiElements.UIControls
{
	/// <summary>
	/// Frame around an input field (its Content): the fix button (PART_FixButton, bound to the
	/// model's FixButtonState, FixButtonEnable and NeedFixButton) and the drop-down of earlier
	/// values (PART_ValuesListButton opens PART_Popup with the model's ValuesListMenuItems; a
	/// chosen value sends its command).
	/// </summary>
	public class InputFieldWrapper : ContentControl
	{
		private ToggleButton _fixButton;
		private Popup _popup;
		private ListBox _valuesList;

		public InputFieldWrapper()
		{
			Template = CreateTemplate();
			Focusable = false;
		}

		/// <summary>
		/// The fix button of the template; never null.
		/// </summary>
		public ButtonBase FixButton
		{
			get
			{
				ApplyTemplate();
				return _fixButton ?? (_fixButton = new ToggleButton());
			}
		}

		public bool IsPopupOpened()
		{
			return _popup != null && _popup.IsOpen;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_fixButton = GetTemplateChild("PART_FixButton") as ToggleButton;
			_popup = GetTemplateChild("PART_Popup") as Popup;
			if (_valuesList != null)
			{
				_valuesList.SelectionChanged -= ValuesList_SelectionChanged;
			}
			_valuesList = GetTemplateChild("PART_ValuesList") as ListBox;
			if (_valuesList != null)
			{
				_valuesList.SelectionChanged += ValuesList_SelectionChanged;
			}
		}

		private void ValuesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var item = _valuesList.SelectedItem as Common.Models.MenuItem;
			if (item == null)
			{
				return;
			}
			_popup.IsOpen = false;
			_valuesList.SelectedItem = null;
			if (item.Command != null)
			{
				RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, item.Command));
			}
		}

		private static ControlTemplate CreateTemplate()
		{
			var dock = new FrameworkElementFactory(typeof(DockPanel));

			var fixButton = new FrameworkElementFactory(typeof(ToggleButton), "PART_FixButton");
			fixButton.SetValue(DockPanel.DockProperty, Dock.Right);
			fixButton.SetValue(ContentProperty, "\u2713");
			fixButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding("FixButtonState") { Mode = BindingMode.TwoWay, FallbackValue = false });
			fixButton.SetBinding(IsEnabledProperty, new Binding("FixButtonEnable") { FallbackValue = false });
			fixButton.SetBinding(VisibilityProperty, new Binding("NeedFixButton") { Converter = new BooleanToVisibilityConverter(), FallbackValue = Visibility.Collapsed });
			dock.AppendChild(fixButton);

			var listButton = new FrameworkElementFactory(typeof(ToggleButton), "PART_ValuesListButton");
			listButton.SetValue(DockPanel.DockProperty, Dock.Right);
			listButton.SetValue(ContentProperty, "\u25BE");
			listButton.SetBinding(VisibilityProperty, new Binding("ValuesListSize") { Converter = new ValuesListVisibilityConverter(), FallbackValue = Visibility.Collapsed });
			listButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsOpen") { ElementName = "PART_Popup", Mode = BindingMode.TwoWay });
			dock.AppendChild(listButton);

			var popup = new FrameworkElementFactory(typeof(Popup), "PART_Popup");
			popup.SetValue(Popup.StaysOpenProperty, false);
			popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
			popup.SetBinding(Popup.PlacementTargetProperty, new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
			var list = new FrameworkElementFactory(typeof(ListBox), "PART_ValuesList");
			list.SetValue(ItemsControl.DisplayMemberPathProperty, "Header");
			list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ValuesListMenuItems"));
			popup.AppendChild(list);
			dock.AppendChild(popup);

			var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
			dock.AppendChild(presenter);

			return new ControlTemplate(typeof(InputFieldWrapper)) { VisualTree = dock };
		}

		/// <summary>
		/// The drop-down shows when there is more than one earlier value.
		/// </summary>
		private class ValuesListVisibilityConverter : IValueConverter
		{
			public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				return value is int && (int)value > 1 ? Visibility.Visible : Visibility.Collapsed;
			}

			public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				return Binding.DoNothing;
			}
		}
	}
}
