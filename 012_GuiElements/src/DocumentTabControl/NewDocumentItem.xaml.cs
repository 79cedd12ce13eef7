/*
 * Runs the new-document button's dropdown and start-page button. On load it builds the menu in
 * this order: Open, Templates, a recent-files item, a separator and the document types; the
 * Templates entry, separator and document types are left out in viewer versions. The recent-files
 * item is one object that is refilled in place whenever the recent list changes. Routed command
 * handlers pick an action from the fields of the chosen item's command, and every handler added on
 * load is removed on unload.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;

namespace GuiElements.DocumentTabControl
{
    /// <summary>
    /// Component of the interface for creating new document
    /// </summary>
    partial class NewDocumentItem
    {
        /// <summary>
        /// One item whose text and children are rewritten by SyncRecent, so the popup's array keeps
        /// the same reference while its contents change.
        /// </summary>
        private Common.Models.MenuItem _recentItem;
        public static RoutedEvent NewDocumentEvent;

        /// <summary>
        /// Bubbling, so any ancestor of this control can react to the start-page request.
        /// </summary>
        public static RoutedEvent ActivateStartPageEvent = EventManager.RegisterRoutedEvent("ActivateStartPage", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NewDocumentItem));
        public event RoutedEventHandler ActivateStartPage
        {
            add { AddHandler(ActivateStartPageEvent, value); }
            remove { RemoveHandler(ActivateStartPageEvent, value); }
        }

        /// <summary>
        /// False by default.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(NewDocumentItem), new FrameworkPropertyMetadata(false));
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public NewDocumentItem()
        {
            InitializeComponent();

            Loaded += NewDocumentItem_Loaded;
            Unloaded += NewDocumentItem_Unloaded;
        }

        private void RecentListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncRecent();
        }

        /// <summary>
        /// Copies the header and entries of the recent list model into _recentItem, and collapses
        /// the item when there are no entries. It needs _recentItem to exist, which is true only
        /// after Loaded has run.
        /// </summary>
        private void SyncRecent()
        {
            _recentItem.Text = RecentListModel.Model.Header;
            _recentItem.MenuItems.Clear();
            // Set inside the loop, so a source that yields no items leaves the entry collapsed.
            bool hasItems = false;
            foreach (var item in RecentListModel.Model.MenuItems)
            {
                _recentItem.MenuItems.Add(item);
                hasItems = true;
            }
            _recentItem.Visibility = hasItems ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The delegates are kept so that Unloaded removes the same instances that Loaded added.
        /// </summary>
        private RoutedEventHandler _commandExecuted;
        private RoutedEventHandler _commandCanExecute;

        void NewDocumentItem_Unloaded(object sender, RoutedEventArgs e)
        {
            // The null checks cover an unload that happens before any load has assigned the
            // delegates.
            if (_commandCanExecute != null)
                RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecute);
            if (_commandExecuted != null)
                RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
            RecentListModel.Model.RecentItems.CollectionChanged -= RecentListChanged;
        }

        void NewDocumentItem_Loaded(object sender, RoutedEventArgs e)
        {
            List<Common.Models.MenuItem> dropdownMenu = new List<Common.Models.MenuItem>();
			dropdownMenu.Add(new Common.Models.MenuItem() //open
			{
				Text = Localization.Provider.Utils.LocText(Properties.Resources.StartPage_Open, "Braverio"),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(0xE0A8),
				Command = new WmCommandParams(MainWindowCommands.DOCUMENT_OPEN)
			});
			if (!GuiSettings.ProductInfo.IsViewerVersion)
			{
				dropdownMenu.Add(new Common.Models.MenuItem() //templates
				{
					Text = Localization.Provider.Utils.LocText(Properties.Resources.Menu_Templates, "Braverio"),
					CheckStyle = MenuItemStyleEnum.IconDecorated,
					IconSymbol = char.ConvertFromUtf32(0xEC07),
					Command = new WmCommandParams(MainWindowCommands.FILE_NEW_TEMPLATE)
				});
			}

            // A fresh item on each load; SyncRecent fills it right away.
            _recentItem = new Common.Models.MenuItem();
            dropdownMenu.Add(_recentItem);
            SyncRecent();

            // Viewer versions get neither the separator nor the document type entries.
            if (!GuiSettings.ProductInfo.IsViewerVersion)
			{
							dropdownMenu.Add(new GuiElements.Common.Models.Separator());
							dropdownMenu.AddRange(DocumentTypesModel.Model.MenuItems);
            }

            // The popup receives an array snapshot, so entries added to the list later would not
            // appear, though changes inside _recentItem still do.
            _documentTypesPopup.DataContext = dropdownMenu.ToArray();

            _commandExecuted = PopupCommandSelected;
            AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            _commandCanExecute = PopupCommandCanExecute;
            AddHandler(Property.CommandCanExecuteEvent, _commandCanExecute);
            // Subscribed only after _recentItem exists, because the handler writes to it.
            RecentListModel.Model.RecentItems.CollectionChanged += RecentListChanged;
        }

        /// <summary>
        /// Enables any popup menu item by setting IsEnabled on its IStateAware data context, and
        /// marks the query handled.
        /// </summary>
        void PopupCommandCanExecute(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as System.Windows.Controls.MenuItem;
            if (item != null)
            {
                (item.DataContext as IStateAware).IsEnabled = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// OParam is tested first: an item carrying it is treated as a recent file, and its value,
        /// as a string, is raised in a recent-file-open event. Otherwise WParam decides the action.
        /// Unmatched items leave the event unhandled so it keeps routing.
        /// </summary>
        void PopupCommandSelected(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as System.Windows.Controls.MenuItem;
            if (item != null)
            {
                // Unchecking the toggle closes the dropdown before the action runs.
                _newItemButton.IsChecked = false;
                var menuItem = item.DataContext as Common.Models.MenuItem;
                if(menuItem.Command.OParam != null)
                {
                    e.Handled = true;

                    RaiseEvent(new RecentList.RecentFileOpenRoutedEventArgs(UIControls.StartPage.RecentFileOpenTriggeredEvent, menuItem.Command.OParam.ToString()));
                }
                else if (menuItem.Command.WParam == MainWindowCommands.DOCUMENT_OPEN ||
                menuItem.Command.WParam == MainWindowCommands.FILE_NEW_TEMPLATE)
                {
                    e.Handled = true;
                    // Re-raised with the command object as its source; since that source is not a
                    // MenuItem, this handler ignores the event if it reaches this control again.
                    RaiseEvent(new RoutedEventArgs(GuiElements.Property.CommandExecutedEvent, menuItem.Command));
                }
                else if (menuItem.Command.WParam == MainWindowCommands.DOCUMENT_NEW)
                {
                    e.Handled = true;
                    // SParam carries the document type passed to the create-by-type command.
                    GuiCommands.DocByType.Execute(menuItem.Command.SParam);
                }
                else if (menuItem.Command.WParam == MainWindowCommands.RECENT_FILES_CLEAR)
                {
                    e.Handled = true;
                    // The command is executed with an empty string as its parameter.
                    GuiCommands.DeleteRecentDocs.Execute("");
                }
            }
        }

        /// <summary>
        /// Raises the bubbling ActivateStartPage event from this control.
        /// </summary>
        private void _StartPageButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ActivateStartPageEvent));
        }
    }
}
