using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GuiElements.ApplicationModels;
using GuiElements.MessageFeed;
using MenuItem = GuiElements.Common.Models.MenuItem;

namespace GuiElements.UIControls
{
    /// <summary>
    /// The start page that the main window shows before a document is open. Its recent-files list
    /// raises RecentFileOpenTriggeredEvent and RecentFileOpenRecoverTriggeredEvent, which the main
    /// window handles.
    /// </summary>
    public partial class StartPage : UserControl
    {
        public static readonly RoutedEvent RecentFileOpenTriggeredEvent = EventManager.RegisterRoutedEvent(
            "RecentFileOpenTriggered", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StartPage));

        public static readonly RoutedEvent RecentFileOpenRecoverTriggeredEvent = EventManager.RegisterRoutedEvent(
            "RecentFileOpenRecoverTriggered", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StartPage));

        public StartPage()
        {
            InitializeComponent();
        }

        public MessageFeedControl MessageFeed => _messageFeed;

        public void InitModels(RecentListModel recentDocuments, DocumentTypesModel documentTypes, ObservableCollection<MenuItem> tutorials)
        {
            _recentList.Header = recentDocuments?.Header;
            _recentList.DataContext = recentDocuments?.RecentItems;
            _documentTypes.ItemsSource = documentTypes?.MenuItems;
            _tutorials.ItemsSource = tutorials;
        }

        /// <summary>
        /// Keeps the bottom free while the progress bar window is shown over it.
        /// </summary>
        public void AdoptProgressBarPlaceholder(Visibility visibility)
        {
            _progressBarPlaceholder.Visibility = visibility;
        }
    }
}
