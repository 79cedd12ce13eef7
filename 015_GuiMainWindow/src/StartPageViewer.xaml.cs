using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GuiElements.ApplicationModels;
using GuiElements.MessageFeed;

using MenuItem = GuiElements.Common.Models.MenuItem;

namespace GuiMainWindow
{
	/// <summary>
	/// The start page ContextPresenter shows in the viewer edition (ProductInfo.IsViewerVersion).
	/// </summary>
	internal partial class StartPageViewer : UserControl
	{
		public StartPageViewer()
		{
			InitializeComponent();
		}

		internal MessageFeedControl MessageFeed => _messageFeed;

		internal void InitModels(RecentListModel recentDocuments, ObservableCollection<MenuItem> tutorials)
		{
			_recentList.DataContext = recentDocuments.RecentItems;
			_tutorials.ItemsSource = tutorials;
		}

		/// <summary>
		/// Keeps the bottom free while the progress bar window is shown over it.
		/// </summary>
		internal void AdoptProgressBarPlaceholder(Visibility visibility)
		{
			_progressBarPlaceholder.Visibility = visibility;
		}
	}
}
