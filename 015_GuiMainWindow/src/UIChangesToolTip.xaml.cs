using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace GuiMainWindow
{
	/// <summary>
	/// Content of the UI changes popup. ChromeWindow fills Bundles from the UI changes file and sets
	/// HideUIChanges, which the hide button calls.
	/// </summary>
	public partial class UIChangesToolTip : UserControl
	{
		public UIChangesToolTip()
		{
			InitializeComponent();
			_bundles.ItemsSource = Bundles;
			_hideButton.Click += HideButton_Click;
		}

		public ObservableCollection<UIChangesBundleModel> Bundles { get; } = new ObservableCollection<UIChangesBundleModel>();

		public Action HideUIChanges { get; set; }

		private void HideButton_Click(object sender, RoutedEventArgs e)
		{
			HideUIChanges?.Invoke();
		}
	}
}
