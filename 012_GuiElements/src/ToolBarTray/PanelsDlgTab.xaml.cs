/*
 * Code-behind for a customization tab where the user picks a ribbon, or every ribbon at once, from
 * a combo box, browses that ribbon's toolbar sets and toolbars in a searchable tree, sees a
 * preview of the selected entry's toolbars, and renames non-system entries with undo support. On
 * load, the combo box is filled first, and its selection drives FillCollection, which rebuilds
 * TreeItems and the tree's collection view. Synchronize later reconciles TreeItems with the
 * current resources data without a full rebuild. Tree selection feeds SelectedItemChanged, which
 * updates the description, the title editor and the preview. While loaded, the tab is published as
 * ResourcesManager.PanelsDlgTab and cleared on unload.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.ToolBarTray.Model;
using GuiElements.UIControls;
using GuiResources;
using GuiUtils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using GuiElements.Commands;
using GuiElements.Utils;

namespace GuiElements.ToolBarTray
{
    internal partial class PanelsDlgTab
    {
        /// <summary>
        /// Help context id; HelpButton_Click adds USER_HELP_MASK to it before casting to
        /// HelpCommandOffset.
        /// </summary>
        private static readonly int IDD_UI_CUSTOMIZING_DLG = 59019;
        /// <summary>
        /// Sentinel SParam of the last combo entry. When FillCollection or Synchronize sees it,
        /// they walk every ribbon in the combo box instead of one tray.
        /// </summary>
        public static readonly string AllPanelsId = "AllPanelsId";

        public static readonly DependencyProperty ComboBoxItemsProperty =
            DependencyProperty.Register("ComboBoxItems", typeof(List<FontButtonModel>), typeof(PanelsDlgTab), new PropertyMetadata());

        public static readonly DependencyProperty TreeCollectionViewProperty =
            DependencyProperty.Register("TreeCollectionView", typeof(CollectionView), typeof(PanelsDlgTab), new PropertyMetadata());

        /// <summary>
        /// FillPreview edits this collection in place, reusing, hiding and inserting segments
        /// rather than replacing it.
        /// </summary>
        public static readonly DependencyProperty PreviewListProperty =
            DependencyProperty.Register("PreviewList", typeof(ObservableCollection<ToolBarSegmentModel>), typeof(PanelsDlgTab),
                new PropertyMetadata(new ObservableCollection<ToolBarSegmentModel>()));

        public PanelsDlgTab()
        {
            // Init touches named elements such as _undoButton, so it has to run after
            // InitializeComponent has created them.
            InitializeComponent();
            Init();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public List<FontButtonModel> ComboBoxItems
        {
            get { return (List<FontButtonModel>)GetValue(ComboBoxItemsProperty); }
            set { SetValue(ComboBoxItemsProperty, value); }
        }

        public CollectionView TreeCollectionView
        {
            get { return (CollectionView)GetValue(TreeCollectionViewProperty); }
            set { SetValue(TreeCollectionViewProperty, value); }
        }

        public ObservableCollection<ToolBarSegmentModel> PreviewList
        {
            get { return (ObservableCollection<ToolBarSegmentModel>)GetValue(PreviewListProperty); }
            set { SetValue(PreviewListProperty, value); }
        }

        /// <summary>
        /// Backing store of the tree. FillCollection rebuilds it with notifications suspended,
        /// while Synchronize adds and removes entries in place so existing models and their
        /// selection survive.
        /// </summary>
        private ObservableItemsCollection<ToolBarSetTreeItemModel> TreeItems { get; set; } = new ObservableItemsCollection<ToolBarSetTreeItemModel>();

        private void Init()
        {
            // Every customization button carries a WpfCommandParams with the CMUN_UI_CUSTOMIZATION
            // SParam. The first integer argument is what tells the actions apart.
            FontButtonModel undoModel = new FontButtonModel
            {
                Command = new WpfCommandParams(3, 0, String.Empty) { SParam = ApplicationCommands.UILayerCommands.CMUN_UI_CUSTOMIZATION }
            };

            FontButtonModel redoModel = new FontButtonModel
            {
                Command = new WpfCommandParams(4, 0, String.Empty) { SParam = ApplicationCommands.UILayerCommands.CMUN_UI_CUSTOMIZATION }
            };

            FontButtonModel ribbonBasementModel = new FontButtonModel
            {
                Command = new WpfCommandParams(8, 0, String.Empty) { SParam = ApplicationCommands.UILayerCommands.CMUN_UI_CUSTOMIZATION }
            };

            _undoButton.DataContext = undoModel;
            _redoButton.DataContext = redoModel;

            _basementSwitchButton.DataContext = ribbonBasementModel;
            // The toggle starts in step with the current ribbon basement state rather than a fixed
            // default.
            _basementSwitchButton.IsChecked = UICustomization.UICustomization.IsRibbonBasementExpanded;

            // Exit and save take the command through the attached CommandProperty, while undo,
            // redo and basement get theirs through a FontButtonModel DataContext.
            _exitButton.SetValue(Property.CommandProperty, new WpfCommandParams(1, 0, String.Empty) { SParam = ApplicationCommands.UILayerCommands.CMUN_UI_CUSTOMIZATION });
            _saveButton.SetValue(Property.CommandProperty, new WpfCommandParams(2, 0, String.Empty) { SParam = ApplicationCommands.UILayerCommands.CMUN_UI_CUSTOMIZATION });
            _helpButton.Click += HelpButton_Click;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The combo box is filled before Synchronize, because Synchronize reads the combo's
            // selected ribbon to decide what to reconcile.
            FillRibbonsComboBox();
            Synchronize();

            GuiResources.ResourcesManager.PanelsDlgTab = this;

            // Focus is deferred to ContextIdle so it lands after loading and layout have finished,
            // instead of being taken away again by them.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                _textBoxSearch.Focus();
            }));
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            GuiResources.ResourcesManager.PanelsDlgTab = null;
        }
        
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            // The handle stays IntPtr.Zero when the hosting window is not a RoamingWindow, and
            // help is still executed with that zero handle.
            IntPtr mainWindowHandle = IntPtr.Zero;

            if (Window.GetWindow(this) is RoamingWindow mainWindow)
            {
                mainWindowHandle = new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle;
            }
            ApplicationCommands.GuiCommands.DialogHelp.Execute(mainWindowHandle, (ApplicationCommands.HelpCommandOffset)(IDD_UI_CUSTOMIZING_DLG + ApplicationCommands.HelpCommandOffset.USER_HELP_MASK));
        }

        private void SearchQueryChanged(object sender, string searchQuery)
        {
            // The selection is captured before the filter changes, because refiltering can drop
            // the selected container; RestoreSelectedItem reselects it afterwards.
            PanelsDlgTreeItemModel selectedItemModel = _tree.SelectedItem as PanelsDlgTreeItemModel;

            // The filter works on the tree's collection view and leaves all matching to each
            // model's TitleSearchQuery. Every item in the view is treated as a
            // PanelsDlgTreeItemModel.
            TreeCollectionView.Filter = (n) =>
            {
                return (n as PanelsDlgTreeItemModel).TitleSearchQuery(searchQuery);
            };

            RestoreSelectedItem(selectedItemModel);
        }

        private void TextBoxSearch_PreviewKeyDown (object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape leaves the search box by moving focus to the enclosing
                // RoamingContentControl.
                Keyboard.Focus(VisualTreeHelper.GetParent<RoamingContentControl>(this));
            }
        }

        private void FillRibbonsComboBox()
        {
            // The combo box is built only once. A later Loaded event keeps the existing list and
            // selection.
            if (_ribbonsComboBox.HasItems)
                return;

            // Hard cast: the hosting window must implement IWindow, because the active ribbon id
            // is read from its layout manager.
            IWindow window = (IWindow)Window.GetWindow(this);
            var activeRibbonId = window.WindowLayoutManager.CurrentDataContext.ToolBarTrayModel.Id;
            
            // Collects distinct ribbon ids from all contexts in first-seen order. For example,
            // contexts with [A, B] and [B, C] give A, B, C.
            var ids = new List<string>();
            foreach (var context in ResourcesManager.ResourcesData.CommandSource.ContextList.Contexts)
            {
                foreach (string relatedId in context.RelatedRibbonsIds)
                {
                    if (!ids.Contains(relatedId))
                        ids.Add(relatedId);
                }
            }

            var items = new List<FontButtonModel>();
            foreach (string relatedRibbon in ids)
            {
                ToolBarTrayDescription relatedRibbonDescription = ResourcesManager.ResourcesData.GetToolBarTray(relatedRibbon);
                // Ids without a tray description are skipped, so the combo box can hold fewer
                // entries than ids.
                if (relatedRibbonDescription != null)
                {
                    var item = new FontButtonModel
                    {
                        Header = relatedRibbonDescription.Title.LocText("Braverio"),
                        IconSymbol = relatedRibbonDescription.Icon,
                        Command = new WpfCommandParams(0, 0, relatedRibbonDescription.Id)
                    };

                    string appName = relatedRibbonDescription.AppId;
                    // Ribbons from another app with their own icon font get that app's monochrome
                    // font family. Braverio ribbons keep the default font.
                    if (appName != "Braverio" && !String.IsNullOrEmpty(relatedRibbonDescription.IconFont))
                    {
                        var fontUtil = new AppFontsFamilyUtil(appName, relatedRibbonDescription.IconFont);
                        item.IconFont = fontUtil.MonochromeFontFamily;
                    }

                    items.Add(item);
                }
            }

            // Sorting happens before the all-panels entry is appended, so that entry always stays
            // last, whatever its localized header.
            items.Sort((v1, v2) => { return v1.Header.CompareTo(v2.Header); });

            var allPanelsModel = new FontButtonModel
            {
                Header = Properties.Resources.String_AllPanels.LocText("Braverio"),
                Command = new WpfCommandParams(0, 0, AllPanelsId)
            };

            items.Add(allPanelsModel);

            // FindIndex returns -1 when the active ribbon is not listed, and the fallback then
            // selects the last entry, all panels. With three ribbons and no match, index 3 is
            // selected.
            int contextRibbonIndex = items.FindIndex(n => n.Command.SParam == activeRibbonId);

            _ribbonsComboBox.ItemsSource = items;
            _ribbonsComboBox.SelectedIndex = contextRibbonIndex != -1 ? contextRibbonIndex : items.Count - 1;
        }

        private void RibbonsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a FontButtonModel selection rebuilds the tree, so a cleared selection leaves
            // TreeItems as it is.
            if (_ribbonsComboBox.SelectedItem is FontButtonModel ribbonModel)
            {
                FillCollection(ribbonModel.Command.SParam);
            }
        }

        /// <summary>
        /// Reconciles the tree with the current resources data in place: new sets are added,
        /// existing ones updated, and vanished sets or panels removed, so the user's selection and
        /// scroll state can be restored afterwards.
        /// </summary>
        public void Synchronize()
        {
            PanelsDlgTreeItemModel selectedItemModel = _tree.SelectedItem as PanelsDlgTreeItemModel;

            if (_ribbonsComboBox.SelectedItem is FontButtonModel ribbonModel)
            {
                string ribbonId = ribbonModel.Command.SParam;
                if (ribbonId == AllPanelsId)
                {
                    // In all-panels mode, new sets are pulled from every ribbon in the combo box.
                    // Sets are then pruned only when their own description is gone, not by tray
                    // membership.
                    foreach (FontButtonModel model in _ribbonsComboBox.ItemsSource)
                    {
                        SyncNewItems(model.Command.SParam);
                    }
                    // Both loops run backwards so that removing an element does not shift the
                    // indexes still to be visited.
                    for (int i = TreeItems.Count - 1; i >= 0; i--)
                    {
                        var setModel = TreeItems[i];
                        var setDescription = ResourcesManager.ResourcesData.GetToolBarSet(setModel.Id);
                        if (setDescription != null)
                        {
                            for (int j = setModel.Items.Count - 1; j >= 0; j--)
                            {
                                var panelModel = setModel.Items[j];
                                if (!setDescription.Contains(panelModel.Id))
                                    setModel.Items.Remove(panelModel);
                            }
                        }
                        else
                            TreeItems.Remove(setModel);
                    }
                }
                else
                {
                    // In single-ribbon mode, a set also goes when the tray no longer lists it, and
                    // every set goes when the tray description itself is missing.
                    SyncNewItems(ribbonId);

                    var trayDescription = ResourcesManager.ResourcesData.GetToolBarTray(ribbonId);
                    for (int i = TreeItems.Count - 1; i >= 0; i--)
                    {
                        var setModel = TreeItems[i];
                        if (trayDescription == null || !trayDescription.Contains(setModel.Id))
                            TreeItems.Remove(setModel);
                        else
                        {
                            var setDescription = ResourcesManager.ResourcesData.GetToolBarSet(setModel.Id);
                            if (setDescription != null)
                            {
                                for (int j = setModel.Items.Count - 1; j >= 0; j--)
                                {
                                    var panelModel = setModel.Items[j];
                                    if (!setDescription.Contains(panelModel.Id))
                                        setModel.Items.Remove(panelModel);
                                }
                            }
                        }
                    }
                }
            }

            // Refreshes the description, title editor and preview for whatever is selected after
            // the edits above.
            SelectedItemChanged();
            
            // With an active query the filter is reapplied so new items are filtered too, and
            // SearchQueryChanged restores the selection itself. Restoring happens directly only
            // when there is no query.
            if (!String.IsNullOrEmpty(_textBoxSearch.SearchQuery))
                SearchQueryChanged(this, _textBoxSearch.SearchQuery);
            else
                RestoreSelectedItem(selectedItemModel);
            
        }

        private void RestoreSelectedItem(PanelsDlgTreeItemModel selectedItemModel)
        {
            if (selectedItemModel != null)
            {
                // Deferred to Background priority so the tree has generated containers for the
                // changed items before they are looked up.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    selectedItemModel.IsSelected = true;
                    // ContainerFromItem only finds top-level containers. The loop below searches
                    // one level of children, so an item nested deeper is selected but not scrolled
                    // to.
                    var item = _tree.ItemContainerGenerator.ContainerFromItem(selectedItemModel) as TreeViewItem;

                    if (item == null)
                    {
                        foreach (PanelsDlgTreeItemModel child in _tree.Items)
                        {
                            TreeViewItem childItem = _tree.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
                            if (childItem != null)
                            {
                                item = childItem.ItemContainerGenerator.ContainerFromItem(selectedItemModel) as TreeViewItem;
                                if (item != null)
                                    break;
                            }
                        }
                    }
                    if (item != null)
                        item.BringIntoView(new Rect(0, 0, 0, item.ActualHeight));
                }));
            }
        }

        /// <summary>
        /// Adds models for sets of the ribbon that the tree lacks, and calls Update on existing
        /// ones whose set description still exists. A null result from Create is skipped.
        /// </summary>
        private void SyncNewItems(string ribbonId)
        {
            var ribbonDescription = ResourcesManager.ResourcesData.GetToolBarTray(ribbonId);
            if (ribbonDescription != null)
            {
                foreach (string setId in ribbonDescription.Items)
                {
                    ToolBarSetTreeItemModel setTreeModel = TreeItems.FirstOrDefault((n) => n.Id == setId);

                    if (setTreeModel == null)
                    {
                        ToolBarSetTreeItemModel setItemModel = ToolBarSetTreeItemModel.Create(ribbonId, setId);
                        if (setItemModel != null)
                            TreeItems.Add(setItemModel);
                    }
                    else if (ResourcesManager.ResourcesData.GetToolBarSet(setId) != null)
                        setTreeModel.Update();
                }
            }
        }

        private void FillCollection(string ribbonId)
        {
            // Notifications are suspended before Clear, so the tree gets one change notification
            // after the rebuild instead of one per item.
            TreeItems.SuspendNotifications();
            TreeItems.Clear();

            // All-panels mode merges the sets of every ribbon in the combo box, deduplicated by
            // set id with the first occurrence winning. Each model is created with AllPanelsId as
            // its ribbon id.
            if (ribbonId == AllPanelsId)
            {
                foreach (FontButtonModel model in _ribbonsComboBox.ItemsSource)
                {
                    var trayDescription = ResourcesManager.ResourcesData.GetToolBarTray(model.Command.SParam);
                    if(trayDescription != null)
                    {
                        foreach (string setId in trayDescription.Items)
                        {
                            if (TreeItems.FirstOrDefault((n) => n.Id == setId) == null)
                            {
                                var setDescription = ResourcesManager.ResourcesData.GetToolBarSet(setId);

                                if (setDescription != null)
                                {
                                    ToolBarSetTreeItemModel setItemModel = ToolBarSetTreeItemModel.Create(ribbonId, setDescription.Id);
                                    if (setItemModel != null)
                                        TreeItems.Add(setItemModel);
                                }
                            }
                        }
                    }
                }

                // GetDefaultView returns the same view for the same collection, so the sort added
                // here stays on that view until the single-ribbon branch clears it.
                TreeCollectionView = CollectionViewSource.GetDefaultView(TreeItems) as CollectionView;
                TreeCollectionView.SortDescriptions.Add(new SortDescription("Title", ListSortDirection.Ascending));
            }
            else
            {
                // In single-ribbon mode, the tray's own set order is kept and the sort
                // descriptions are cleared. This branch expects the tray description to exist.
                var user = ResourcesManager.ResourcesData.GetToolBarTray(ribbonId);
                foreach (string setId in user.Items)
                {
                    ToolBarSetTreeItemModel setItemModel = ToolBarSetTreeItemModel.Create(ribbonId, setId);
                    if (setItemModel != null)
                        TreeItems.Add(setItemModel);
                }
                TreeCollectionView = CollectionViewSource.GetDefaultView(TreeItems) as CollectionView;
                TreeCollectionView.SortDescriptions.Clear();
            }

            TreeItems.ResumeNotifications();
            TreeItems.NotifyCollectionChanged();

            // Selects the first item in the view's order, which in all-panels mode is the
            // alphabetically first title, so the preview is never empty after a rebuild with
            // items.
            if (TreeCollectionView.Count > 0)
            {
                var enumerator = ((System.Collections.IEnumerable)TreeCollectionView).GetEnumerator();
                enumerator.MoveNext();
                if (enumerator.Current is ToolBarSetTreeItemModel setModel)
                {
                    setModel.IsSelected = true;
                }
            }
        }

        private void FillPreview(PanelsDlgTreeItemModel selectedItem)
        {
            // A set expands to one segment per toolbar, and a toolbar gives a single segment. A
            // null result from CreateToolBarModel is skipped.
            var newModelItems = new List<ToolBarSegmentModel>();

            if (selectedItem is ToolBarSetTreeItemModel)
            {
                ToolBarSetDescription setDescription = ResourcesManager.ResourcesData.GetToolBarSet(selectedItem.Id);
                foreach (string id in setDescription.Items)
                {
                    var model = ResourcesManager.CreateToolBarModel(ResourcesManager.ResourcesData.GetToolBar(id), -1);
                    if (model != null)
                        newModelItems.Add(model);
                }
            }
            else if (selectedItem is ToolBarTreeItemModel)
            {
                var model = ResourcesManager.CreateToolBarModel(ResourcesManager.ResourcesData.GetToolBar(selectedItem.Id), -1);
                if (model != null)
                    newModelItems.Add(model);
            }

            // Segments that contain controls are removed outright rather than reused. The
            // remaining segments form the pool of free segments for reuse.
            for (int i = PreviewList.Count - 1; i >= 0; i--)
            {
                if (PreviewList[i].IsContainsControl)
                    PreviewList.Remove(PreviewList[i]);
            }
            var itemsFree = PreviewList.ToList();

            // A plain new model takes over a free segment via ReplaceModel. A model with controls,
            // or one with no free segment left, gets a new segment inserted at its position in
            // newModelItems. If that position is past PreviewList.Count, the new segment is not
            // inserted.
            foreach (var newItemModel in newModelItems)
            {
                ToolBarSegmentModel freeItemModel = null;

                if (!newItemModel.IsContainsControl)
                {
                    freeItemModel = itemsFree.FirstOrDefault();
                }
                if (freeItemModel != null)
                {
                    freeItemModel.Visibility = Visibility.Visible;
                    freeItemModel.ReplaceModel(newItemModel);
                    itemsFree.Remove(freeItemModel);
                }
                else
                {
                    var itemModel = new ToolBarSegmentModel(newItemModel);

                    var index = newModelItems.IndexOf(newItemModel);

                    // Example: two free segments and three plain models, where the first two reuse
                    // the pool and the third, at index 2, is inserted at 2 because PreviewList
                    // then holds 2.
                    if (index >= 0 && index <= PreviewList.Count)
                        PreviewList.Insert(index, itemModel);
                }
            }

            // Unused pooled segments are only collapsed and cached, so a later selection can reuse
            // them.
            foreach (var freeItemModel in itemsFree)
            {
                freeItemModel.Visibility = Visibility.Collapsed;
                freeItemModel.CacheElements(0, true);
            }

            // After layout, the widest visible segment (width plus left margin) plus the scrollbar
            // width becomes the wrap panel's MinWidth. For example, 180 + 4 with a 17 px scrollbar
            // gives 201.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
            {
                double itemMaxWidth = 0;
                foreach (var item in _itemsControl.Items)
                {
                    var itemControl = _itemsControl.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
                    PreviewSegment child = VisualTreeHelper.GetChild<PreviewSegment>(itemControl);
                    if (child != null && child.Visibility == Visibility.Visible)
                    {
                        double width = child.Width + child.Margin.Left;
                        if (width > itemMaxWidth)
                            itemMaxWidth = width;
                    }
                }

                var scrollBar = VisualTreeHelper.GetChild<System.Windows.Controls.Primitives.ScrollBar>(_itemsControl);
                var panel = VisualTreeHelper.GetChild<WrapPanel>(_itemsControl);
                if (panel != null && scrollBar != null && itemMaxWidth > 0)
                    panel.MinWidth = itemMaxWidth + scrollBar.Width;
            }));
        }

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItemChanged();
        }

        /// <summary>
        /// With a selection, the description and title editor are shown, the editor is disabled for
        /// system items, and the preview is rebuilt. Without one, everything is hidden and preview
        /// segments are collapsed, not removed.
        /// </summary>
        private void SelectedItemChanged()
        {
            if (_tree.SelectedItem is PanelsDlgTreeItemModel model)
            {
                _description.Text = model.Description;
                _description.Visibility = Visibility.Visible;

                _titleEdit.Visibility = Visibility.Visible;
                _titleEdit.Text = model.Title;
                _titleEdit.IsEnabled = !model.IsSystem;
                FillPreview(model);
            }
            else
            {
                _description.Text = String.Empty;
                _description.Visibility = Visibility.Collapsed;
                _titleEdit.Visibility = Visibility.Collapsed;
                foreach(var item in PreviewList.ToList())
                {
                    item.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void TitleEdit_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (_tree.SelectedItem is PanelsDlgTreeItemModel model)
            {
                // The title is trimmed, and an empty or unchanged result is ignored. The model is
                // updated before the change is applied to the set or toolbar resources.
                string title = _titleEdit.Text.Trim();
                if (!String.IsNullOrEmpty(title) && !model.Title.Equals(title))
                {
                    model.Title = title;
                    if (_tree.SelectedItem is ToolBarSetTreeItemModel)
                        ApplyToolBarSetTitle(model);
                    else if (_tree.SelectedItem is ToolBarTreeItemModel)
                        ApplyToolBarTitle(model);
                }
            }
        }

        private void TitleEdit_KeyDown(object sender, KeyEventArgs e)
        {
            // Return and Escape both just move focus away, which raises LostKeyboardFocus. Since
            // the text is not reverted, Escape commits the edit the same way Return does.
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(VisualTreeHelper.GetParent<RoamingContentControl>(this));
            }
            else if (e.Key == Key.Escape)
            {
                Keyboard.Focus(VisualTreeHelper.GetParent<RoamingContentControl>(this));
            }
        }

        private void ApplyToolBarTitle(PanelsDlgTreeItemModel itemModel)
        {
            IWindow window = Window.GetWindow(this) as IWindow;

            // The operation is pushed, AddUndo records the state before the change, the header is
            // changed, and AddRedo records it after. With no toolbar description, the redo state
            // is recorded without any change.
            var operation = new UICustomization.ToolBarChangedOperation(itemModel.Id, window.WindowLayoutManager);
            UICustomization.UndoStack.Add(operation);
            operation.AddUndo();

            ToolBarDescription toolBarDescription = ResourcesManager.ResourcesData.GetToolBar(itemModel.Id);

            if (toolBarDescription != null)
            {
                toolBarDescription.Header = itemModel.Title;
                ResourcesManager.UpdateUI();
            }
            operation.AddRedo();
        }

        private void ApplyToolBarSetTitle(PanelsDlgTreeItemModel itemModel)
        {
            IWindow window = Window.GetWindow(this) as IWindow;

            // Same undo pattern as ApplyToolBarTitle, with the header change carried out by
            // Customizing_ToolBarSetChangeHeader between AddUndo and AddRedo.
            var operation = new UICustomization.ToolBarSetHeaderChangedOperation(itemModel.Id, window.WindowLayoutManager);
            UICustomization.UndoStack.Add(operation);
            operation.AddUndo();
            ResourcesManager.Customizing_ToolBarSetChangeHeader(itemModel.Id, itemModel.Title);
            operation.AddRedo();
        }
    }
}
