/*
 * Backs the recent-files list. A single click on an entry, or the open items of the context menu,
 * raise routed open events carrying the entry's path. The other menu items open the entry's
 * folder, copy its path or run DeleteRecentDocs. The menu's contents are rebuilt each time it
 * opens and bound to the entry under the cursor. Item clicks arrive through the CommandExecuted
 * routed event, attached on Loaded and removed on Unloaded. Each menu item carries WmCommandParams
 * whose WParam is a RecentListCommands value, and ContextMenuItem_Click switches on that value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GuiElements.ApplicationModels;
using GuiElements.UIControls;
using System.Windows.Input;
using GuiElements.ApplicationCommands;
using System.IO;
using GuiElements.Common.Models;
using GuiElements.Localization;
using GuiElements.Properties;
using GuiUtils;

namespace GuiElements.RecentList
{
    public partial class RecentFilesList
    {
        #region Properties
        /// <summary>
        /// These values become the WParam of each menu item's command and are matched back in
        /// ContextMenuItem_Click, so they must stay distinct.
        /// </summary>
        private enum RecentListCommands
        {
            OpenDocument = 1,
            OpenAndRecoverDocument = 2,
            ShowDocumentFolder = 3,
            CopyDocumentPath = 4,
            DeleteDocument = 5,
            ClearRecentList = 6,
        }

        public static readonly DependencyProperty HeaderProperty;
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// The same delegate instance is added on load and removed on unload.
        /// </summary>
        private RoutedEventHandler  _menuExecutedHandler;
        /// <summary>
        /// One menu control is reused for every entry; only its DataContext and ItemsSource change
        /// each time it opens.
        /// </summary>
        private ContextMenuControl  _contextMenu = new ContextMenuControl();

        #endregion

        #region Public construction

        public RecentFilesList()
        {
            InitializeComponent();
            _menuExecutedHandler = new RoutedEventHandler(ContextMenuItem_Click);
            Loaded += RecentFilesList_Loaded;
            Unloaded += RecentFilesList_Unloaded;
        }

        private void RecentFilesList_Loaded(object sender, RoutedEventArgs e)
        {
            _contextMenu.AddHandler(Property.CommandExecutedEvent, _menuExecutedHandler);
            // Assigned after the handler is attached, so clicks in the menu reach
            // ContextMenuItem_Click.
            ContextMenu = _contextMenu;
        }

        private void RecentFilesList_Unloaded(object sender, RoutedEventArgs e)
        {
            _contextMenu.RemoveHandler(Property.CommandExecutedEvent, _menuExecutedHandler);
        }

        static RecentFilesList()
        {
            HeaderProperty = DependencyProperty.Register(
                "Header",
                typeof(string),
                typeof(RecentFilesList)
                );
        }

        #endregion

        #region Private processing

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            // DisconnectedSource marks a container whose item has left the collection; such clicks
            // are ignored.
            if (fe.DataContext != BindingOperations.DisconnectedSource)
            {
                RecentListItemModel model = (RecentListItemModel)fe.DataContext;

                // Only the first click of a sequence opens the file, so a double-click does not
                // open it twice.
                if (e.ClickCount == 1)
                    RaiseEvent(new RecentFileOpenRoutedEventArgs(StartPage.RecentFileOpenTriggeredEvent, model.PathName));
            }
        }
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            bool            allowOpen = false;
            base.OnContextMenuOpening(e);

            // The right-clicked element's DataContext decides which entry the menu acts on.
            // Outside an entry, allowOpen stays false.
            FrameworkElement fe = e.OriginalSource as FrameworkElement;
            if (fe != null)
            {
                RecentListItemModel model = fe.DataContext as RecentListItemModel;
                if (model != null)
                {
                    _contextMenu.DataContext = model;
                    allowOpen = true;
                    // Headers are looked up through LocText each time the menu opens.
                    _contextMenu.ItemsSource = new[] { new Common.Models.MenuItem() {Header = Localization.Provider.Utils.LocText(Properties.Resources.String_Open, @"Braverio"),
                                                                                     Command = new Commands.WmCommandParams((uint)RecentListCommands.OpenDocument),
                                                                                     },
                                                       new Common.Models.MenuItem() {Header = Localization.Provider.Utils.LocText(Properties.Resources.String_OpenRecover, @"Braverio"),
                                                                                     Command = new Commands.WmCommandParams((uint)RecentListCommands.OpenAndRecoverDocument) },
                                                       new Common.Models.MenuItem() {Header = Localization.Provider.Utils.LocText(Properties.Resources.String_OpenFolderWithFile, @"Braverio"),
                                                                                     Command = new Commands.WmCommandParams((uint)RecentListCommands.ShowDocumentFolder) },
                                                       new Common.Models.MenuItem() {Header = Localization.Provider.Utils.LocText(Properties.Resources.String_CopyFullPath, @"Braverio"),
                                                                                     Command = new Commands.WmCommandParams((uint)RecentListCommands.CopyDocumentPath) },
                                                       new Common.Models.Separator(),
                                                       new Common.Models.MenuItem() {Header = Localization.Provider.Utils.LocText(Properties.Resources.String_DeleteFromRecent, @"Braverio"),
                                                                                     Command = new Commands.WmCommandParams((uint)RecentListCommands.DeleteDocument) },
                                                       new Common.Models.MenuItem() {Header = Localization.Provider.Utils.LocText(Properties.Resources.String_ClearRecentList, @"Braverio"),
                                                                                     Command = new Commands.WmCommandParams((uint)RecentListCommands.ClearRecentList) }
                                                     };

                    // In test mode each item gets an automation id built from its command's string
                    // form.
                    if (GuiSettings.ProductInfo.IsTestMode)
                    {
                        foreach (Common.Models.MenuItem i in (Common.Models.MenuItem[])_contextMenu.ItemsSource)
                        {
                            i.ItemUid = $@"RecentListContextMenu_{i.Command}";
                        }
                    }
                }
            }

            // Marking the event handled cancels opening, so no menu appears over empty space.
            e.Handled = !allowOpen;
        }
        /// <summary>
        /// Deletes the clicked entry's path through DeleteRecentDocs, skipping disconnected
        /// containers.
        /// </summary>
        private void DeleteFromRecent_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe.DataContext != BindingOperations.DisconnectedSource)
            {
                RecentListItemModel model = (RecentListItemModel)fe.DataContext;
                GuiCommands.DeleteRecentDocs.Execute(model.PathName);
            }
        }

        private void ContextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            // sender is the context menu, whose DataContext is the entry set in
            // OnContextMenuOpening. OriginalSource is the clicked menu entry, whose DataContext is
            // a Common.Models.MenuItem.
            FrameworkElement cmi = e.OriginalSource as FrameworkElement;

            if (fe.DataContext != BindingOperations.DisconnectedSource &&
                cmi.DataContext != BindingOperations.DisconnectedSource)
            {
                RecentListItemModel     model = (RecentListItemModel)fe.DataContext;

                // Example: the fourth menu entry carries WParam 4 (CopyDocumentPath), so the
                // entry's path is copied to the clipboard.
                switch (((Common.Models.MenuItem)cmi.DataContext).Command.WParam)
                {
                    case (uint)RecentListCommands.OpenDocument:
                        RaiseEvent(new RecentFileOpenRoutedEventArgs(StartPage.RecentFileOpenTriggeredEvent, model.PathName));
                        break;

                    case (uint)RecentListCommands.OpenAndRecoverDocument:
                        RaiseEvent(new RecentFileOpenRoutedEventArgs(StartPage.RecentFileOpenRecoverTriggeredEvent, model.PathName));
                        break;

                    case (uint)RecentListCommands.ShowDocumentFolder:
                        // The containing folder is opened only if the path is non-empty and the
                        // folder exists.
                        if (!String.IsNullOrEmpty(model.PathName) && Directory.Exists(Path.GetDirectoryName(model.PathName)))
                            System.Diagnostics.Process.Start(Path.GetDirectoryName(model.PathName));
                        break;

                    case (uint)RecentListCommands.CopyDocumentPath:
                        if (!String.IsNullOrEmpty(model.PathName))
                            ClipboardUtils.SetDataObject(model.PathName, true);
                        break;

                    case (uint)RecentListCommands.DeleteDocument:
                        GuiCommands.DeleteRecentDocs.Execute(model.PathName);
                        break;

                    case (uint)RecentListCommands.ClearRecentList:
                        // ClearRecentList passes an empty string where DeleteDocument passes the
                        // entry's path.
                        GuiCommands.DeleteRecentDocs.Execute(string.Empty);
                        break;
                }
            }
        }
        #endregion       
    }

    /// <summary>
    /// Carries the recent entry's path with the open or open-and-recover routed event.
    /// </summary>
    class RecentFileOpenRoutedEventArgs : RoutedEventArgs
    {
        #region Properties

        private readonly string _pathName;
        public string PathName
        {
            get { return _pathName; }
        }

        #endregion       

        #region Public construction

        public RecentFileOpenRoutedEventArgs(RoutedEvent routedEvent, string pathName)
            : base(routedEvent)
        {
            _pathName = pathName;
        }
        #endregion
    }
}
