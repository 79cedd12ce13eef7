/*
 * An ItemsControl for a roaming segment that, once loaded, binds its IsMonochrome to the
 * ShrinkableTray found in the application's main window.
 */
using System.Windows;
using System.Windows.Controls;
using GuiElements.ToolBarTray.Model;
using GuiElements.UIControls;
using GuiUtils;

namespace GuiElements.ToolBarTray
{
	internal partial class RoamingSegment : ItemsControl
	{
		public RoamingSegment()
		{
			InitializeComponent();
			Loaded += RoamingSegment_Loaded;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
		}

		private void BindOnIconType()
		{
			// Looks in Application.Current.MainWindow, not in the segment's own window as
			// LateralSegment does.
			var st = (VisualTreeHelper.GetChild<ShrinkableTray>(Application.Current.MainWindow));

			System.Windows.Data.Binding iconSizeBinding = new System.Windows.Data.Binding();
			iconSizeBinding.Source = st;
			iconSizeBinding.Path = new PropertyPath(ShrinkableTray.IsMonochromeProperty);
			SetBinding(ShrinkableTray.IsMonochromeProperty, iconSizeBinding);
		}

		private void RoamingSegment_Loaded(object sender, RoutedEventArgs e)
		{
			BindOnIconType();
		}
	}
}
