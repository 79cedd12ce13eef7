/*
 * Shows the commands and command groups of one context in a searchable, filterable list inside the
 * customization dialog, and lets the user drag commands out of it. OnLoaded wires the toolbar
 * buttons and fills the context combo box. Changing the context selection runs FillCollection,
 * which builds, sorts and wraps the items in a CollectionView and then calls Filtration.
 * Filtration installs a predicate from the two type toggles, the search text and the two boolean
 * dependency properties, and every filter or search change handler calls it again. Mouse moves
 * start a drag through FeedbackDrag, and a left button release resets it; the test interfaces
 * reproduce drag and resize during playback.
 */
#pragma warning disable 1591

namespace GuiElements.ToolBarTray
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using GuiElements.Common;
    using GuiElements.Common.Models;
    using GuiElements.Commands;
    using GuiElements.ToolBarTray.Model;
    using GuiElements.UIControls;

    internal partial class CommandsDlgTab : UserControl, GuiUtils.Test.ITestDragDropProvider, GuiUtils.Test.ITestResizeProvider
    {
        /// <summary>
        /// Holds the view the list binds to; it stays null until FillCollection runs, and
        /// Filtration sets its Filter, so Filtration needs it to be set first.
        /// </summary>
        public System.Windows.Data.CollectionView CommandsCollection
        {
            get
            { return (System.Windows.Data.CollectionView)GetValue(CommandsCollectionProperty); }
            set
            { SetValue(CommandsCollectionProperty, value); }
        }

        /// <summary>
        /// When false, the filter ignores both type toggles and description search, and matches
        /// commands and groups by header only.
        /// </summary>
        public bool IsFilterEnabled
        {
            get
            { return (bool)GetValue(IsFilterEnabledProperty); }
            set
            { SetValue(IsFilterEnabledProperty, value); }
        }

        /// <summary>
        /// Lets the filter also match the search text against item descriptions, but only while
        /// IsFilterEnabled is true.
        /// </summary>
        public bool IsCommandDescriptionsSearch
        {
            get { return (bool)GetValue(IsCommandDescriptionsSearchProperty); }
            set { SetValue(IsCommandDescriptionsSearchProperty, value); }
        }

        public CommandsDlgTab()
        {
            this.InitializeComponent();
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Releasing the list box capture lets a drag begin from an item without the list box
            // holding the mouse.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _listBox.ReleaseMouseCapture();

                var originalSource = e.OriginalSource as FrameworkElement;
                if (originalSource != null)
                {
                    // Only rows backed by a ToolBarSplitCommandModel can be dragged, and only once
                    // FeedbackDrag.DetermineStartDrag reports that the drag has begun.
                    if ((originalSource.DataContext is ToolBarSplitCommandModel) &&
                        FeedbackDrag.DetermineStartDrag(e, originalSource))
                    {
                        ToolBarSplitCommandModel templateForDrag = FeedbackDrag.DragElement?.DataContext as ToolBarSplitCommandModel;
                        if (templateForDrag != null)
                        {
                            // The dropped model is built by passing the dragged row's model to
                            // CreateToolBarItem as a template; the list item itself is not handed
                            // over.
                            ToolBarSplitCommandModel toolBarModel = GuiResources.ResourcesManager.CreateToolBarItem(templateForDrag, -1) as ToolBarSplitCommandModel;
                            if (toolBarModel != null)
                            {
                                FeedbackDrag.DragDropData = new ToolButtonDragData();

                                Window win = Window.GetWindow(FeedbackDrag.DragElement);
                                var mainWindow = win as IWindow;
                                // If the host window is not an IWindow, the layout manager passed
                                // here is null.
                                DragDropDecoupler.Decouple(mainWindow?.WindowLayoutManager, toolBarModel);
                            }
                        }
                    }
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Clears the drag state so that a later mouse move with the button pressed does not
            // carry on a finished drag.
            FeedbackDrag.Reset();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _basementSwitchButton.IsChecked = UICustomization.UICustomization.IsRibbonBasementExpanded;
            // Removing the handler before adding it keeps a single subscription when Loaded fires
            // more than once. Subscribing before FillContextsComboBox matters, because setting
            // SelectedIndex there raises SelectionChanged and so loads the first list.
            _contextsComboBox.SelectionChanged -= ContextsComboBox_SelectionChanged;
            _contextsComboBox.SelectionChanged += ContextsComboBox_SelectionChanged;
            // The context list is built only once per control instance; on a later load the
            // existing selection and list are kept.
            if (!_contextsComboBox.HasItems)
            {
                FillContextsComboBox();
            }

            // The undo, redo and basement buttons get their commands through a model set as
            // DataContext, while exit and save get theirs through the attached CommandProperty
            // below.
            FontButtonModel undoButtonModel = new FontButtonModel
            {
                Command = new WpfCommandParams((uint)GuiElements.ApplicationCommands.GuiCommands.UndoLastCustomizationMenuCmd, 0, "")
                {
                    SParam = GuiElements.ApplicationCommands.UILayerCommands.CMUN_UI_CUSTOMIZATION
                }
            };

            FontButtonModel redoButtonModel = new FontButtonModel
            {
                Command = new WpfCommandParams((uint)GuiElements.ApplicationCommands.GuiCommands.RedoLastCustomizationMenuCmd, 0, "")
                {
                    SParam = GuiElements.ApplicationCommands.UILayerCommands.CMUN_UI_CUSTOMIZATION
                }
            };

            FontButtonModel basementButtonModel = new FontButtonModel
            {
                Command = new WpfCommandParams((uint)GuiElements.ApplicationCommands.GuiCommands.SetRibbonBasementModeMenuCmd, 0, "")
                {
                    SParam = GuiElements.ApplicationCommands.UILayerCommands.CMUN_UI_CUSTOMIZATION
                }
            };

            _undoButton.DataContext = undoButtonModel;
            _redoButton.DataContext = redoButtonModel;
            _basementSwitchButton.DataContext = basementButtonModel;

            _exitButton.SetValue(GuiElements.Property.CommandProperty, new WpfCommandParams((uint)GuiElements.ApplicationCommands.GuiCommands.EscapeCustomizationMenuCmd, 0, "")
            {
                SParam = GuiElements.ApplicationCommands.UILayerCommands.CMUN_UI_CUSTOMIZATION
            });

            _saveButton.SetValue(GuiElements.Property.CommandProperty, new WpfCommandParams((uint)GuiElements.ApplicationCommands.GuiCommands.ApplyCustomizationMenuCmd, 0, "")
            {
                SParam = GuiElements.ApplicationCommands.UILayerCommands.CMUN_UI_CUSTOMIZATION
            });

            _helpButton.Click -= HelpButton_Click;
            _helpButton.Click += HelpButton_Click;

            // Focusing at ContextIdle priority defers the call until the dispatcher has finished
            // higher-priority work such as layout, so the search box can take focus once the tab
            // is shown.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)(() => _textBoxSearch.Focus()));
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here means selection changes are not handled while unloaded; OnLoaded
            // attaches the handler again.
            _contextsComboBox.SelectionChanged -= ContextsComboBox_SelectionChanged;
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            // The handle stays IntPtr.Zero when the control is not hosted in a RoamingWindow.
            IntPtr hwnd = IntPtr.Zero;
            var win = Window.GetWindow(this) as RoamingWindow;
            if (win != null)
            {
                hwnd = new System.Windows.Interop.WindowInteropHelper(win).Handle;
            }

            // The help offset is the dialog id plus a fixed constant.
            GuiElements.ApplicationCommands.GuiCommands.DialogHelp.Execute(hwnd, (GuiElements.ApplicationCommands.HelpCommandOffset)(IDD_UI_CUSTOMIZING_DLG + 131072));
        }

        /// <summary>
        /// Заполнить комбобокс поиска
        /// </summary>
        private void FillContextsComboBox()
        {
            // Requires the control to be hosted in a window that implements IWindow and has a
            // current data context, since the cast and property chain are not null-checked.
            string dataContextId = ((IWindow)Window.GetWindow(this)).WindowLayoutManager.CurrentDataContext.ToolBarTrayModel.Id;

            var contexts = GuiResources.ResourcesManager.ResourcesData?.CommandSource?.ContextList;
            if (contexts != null)
            {
                List<FontButtonModel> models = new List<FontButtonModel>();
                int selectedIndex = -1;

                foreach (var context in contexts.Contexts)
                {
                    // Empty contexts and the undefined context get no entry in the combo box.
                    if (context.IsEmpty || context.Id == GuiResources.CommandContext.UndefContextId)
                    {
                        continue;
                    }
                    // The context id travels in the command's SParam, which
                    // ContextsComboBox_SelectionChanged reads back to choose the list to build.
                    models.Add(new FontButtonModel()
                    {
                        Command = new WpfCommandParams(0, 0, context.Id),
                        Header = GuiElements.Localization.Provider.Utils.LocText(context.Title, context.AppId),
                        IconSymbol = context.Icon,
                        IconFont = GuiElements.Utils.AppFontsFamilyUtil.CreateMonochrome(context.AppId, context.IconFont)
                    });

                    if (context.IsRelatedRibbon(dataContextId))
                    {
                        // Each match overwrites the index, so the last related context wins.
                        selectedIndex = models.Count - 1;
                    }
                }

                // The entry for all commands is always appended last, and it is the fallback
                // selection. Example: contexts A (empty), B, C (related) give [B, C, All] and
                // select index 1; with no related context, index 2 (All) is selected.
                models.Add(new FontButtonModel()
                {
                    Command = new WpfCommandParams(0, 0, GuiResources.CommandContext.AllContextId),
                    Header = GuiElements.Localization.Provider.Utils.LocText(GuiResources.CommandContext.AllCommandsLabel, "Braverio"),
                });

                _contextsComboBox.ItemsSource = models;
                _contextsComboBox.SelectedIndex = selectedIndex != -1 ? selectedIndex : models.Count - 1;
            }
        }

        private void FillCollection(string contextId)
        {
            var contexts = GuiResources.ResourcesManager.ResourcesData?.CommandSource?.ContextList;
            if (contexts != null)
            {
                // The all-commands id maps to the cumulative context; any other id is looked up by
                // GetContext.
                var context = (contextId == GuiResources.CommandContext.AllContextId)
                    ? contexts.CumulativeContext
                    : contexts.GetContext(contextId);

                List<ToolBarItemModel> items = new List<ToolBarItemModel>();

                foreach (var command in context.Commands)
                {
                    // Commands with no header or that are not available are left out; groups below
                    // get no such check.
                    if (string.IsNullOrEmpty(command.Header) || !command.IsAvailable)
                        continue;

                    var model = GuiResources.ResourcesManager.CreateToolBarItem(new GuiResources.ToolBarCommandDescription(command.Id, command.AppId), -1);
                    if (model != null)
                    {
                        // Items for which CreateToolBarItem returns null are dropped.
                        items.Add(model);
                    }
                }

                foreach (var group in context.Groups)
                {
                    var model = GuiResources.ResourcesManager.CreateToolBarItem(new GuiResources.ToolBarGroupDescription(group.Id, group.AppId), -1);
                    if (model != null)
                    {
                        items.Add(model);
                    }
                }

    			items.Sort(Comparer);

                // A fresh list and default view are made for each context, so the filter has to be
                // installed again, which is why Filtration follows.
                CommandsCollection = System.Windows.Data.CollectionViewSource.GetDefaultView(items) as CollectionView;

                Filtration();
            }
        }

        private void Filtration()
        {
            // Reading .Value assumes both toggle buttons have a non-null IsChecked, since Value
            // throws on null.
            bool isCommandsFilter = _commandsFilterButton.IsChecked.Value;
            bool isGroupsFilter = _groupsFilterButton.IsChecked.Value;
            // The query is captured when the predicate is built, so each change to the search text
            // needs a new Filtration call, which SearchQueryChanged makes.
            string query = _textBoxSearch.SearchQuery;

            //Фильтр
            if (IsFilterEnabled && isCommandsFilter && !isGroupsFilter)
            {
                // Assigning Filter refreshes the view. Each item that is tested also gets its
                // Selection set to the query as a side effect, whether or not it passes.
                CommandsCollection.Filter = (n) =>
                {
                    (n as ToolBarItemModel).Selection = query;
                    return (n as ToolBarItemModel).ItemType == GuiResources.ToolBarItemTypeEnum.Command &&
                        ((n as ToolBarItemModel).HeaderSearchQuery(query) ||
                        (IsCommandDescriptionsSearch && (n as ToolBarItemModel).DescrSearchQuery(query)));
                };
            }
            else if (IsFilterEnabled && !isCommandsFilter && isGroupsFilter)
            {
                // Mirrors the command branch: with only the groups toggle on, only command groups
                // can pass.
                CommandsCollection.Filter = (n) =>
                {
                    (n as ToolBarItemModel).Selection = query;
                    return (n as ToolBarItemModel).ItemType == GuiResources.ToolBarItemTypeEnum.CommandGroup &&
                        ((n as ToolBarItemModel).HeaderSearchQuery(query) ||
                        (IsCommandDescriptionsSearch && (n as ToolBarItemModel).DescrSearchQuery(query)));
                };
            }
            else
            {
                // Used when filtering is off or both toggles share a state. Both item types pass
                // on a header match, and description matching applies only while IsFilterEnabled
                // is true.
                CommandsCollection.Filter = (n) =>
                {
                    (n as ToolBarItemModel).Selection = query;
                    return ((n as ToolBarItemModel).ItemType == GuiResources.ToolBarItemTypeEnum.Command ||
                        (n as ToolBarItemModel).ItemType == GuiResources.ToolBarItemTypeEnum.CommandGroup) &&
                        ((n as ToolBarItemModel).HeaderSearchQuery(query) ||
                        (IsFilterEnabled && IsCommandDescriptionsSearch && (n as ToolBarItemModel).DescrSearchQuery(query)));
                };
            }
        }

        /// <summary>
        /// Sorts by header, and for equal headers puts a group before a command. Example: a command
        /// and a group both titled "Copy" give 1 with the command on the left, so the group comes
        /// first. Items of the same type with equal headers are ordered by ResourceId.
        /// </summary>
        private int Comparer(ToolBarItemModel l, ToolBarItemModel r)
        {
            var result = l.Header.CompareTo(r.Header);
            if (result == 0)
            {
                if (l.ItemType != r.ItemType)
                    result = (l.ItemType == GuiResources.ToolBarItemTypeEnum.Command && r.ItemType == GuiResources.ToolBarItemTypeEnum.CommandGroup) ? 1 : -1;
                else
                    result = l.ResourceId.CompareTo(r.ResourceId);
            }
            return result;
        }

        private void ContextsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The pattern check skips the event when nothing is selected or the item is not a
            // FontButtonModel.
            if (_contextsComboBox.SelectedItem is FontButtonModel model)
            {
                string id = model.Command.SParam;
                FillCollection(id);
            }
        }

        /// <summary>
        /// Обработчик для переключения свойств Checked у объектов типа CheckBoxControl по щелчку на области строки
        /// </summary>
        private void ListBoxItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CheckBoxControl cmdGroupToggle;
            var obj = sender as DependencyObject;
            // Finds the group toggle by its template part name inside the clicked row, so a click
            // anywhere on the row toggles it.
            cmdGroupToggle = GuiUtils.VisualTreeHelper.GetChild<CheckBoxControl>(obj, "PART_ToggleCommandGroup");
            if (cmdGroupToggle != null && cmdGroupToggle.IsVisible)
            {
                // An indeterminate (null) state stays null, while true and false swap.
                cmdGroupToggle.IsChecked = (cmdGroupToggle.IsChecked == null) ? default(Nullable<bool>) : !cmdGroupToggle.IsChecked.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Фильтрует коллекцию
        /// </summary>
        private void FilterChanged(object sender, RoutedEventArgs e)
        {
            Filtration();
        }

        /// <summary>
        /// Фильтрует коллекцию при вводе в строку поиска
        /// </summary>
        private void SearchQueryChanged(object sender, string e)
        {
            Filtration();
        }

        /// <summary>
        /// Фильтрует коллекцию при нажатии на кнопку фильтра
        /// </summary>
        private void FilterToggle(object sender, bool e)
        {
            Filtration();
        }

        private void TextBoxSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape moves keyboard focus from the search box to the enclosing
                // RoamingContentControl.
                Keyboard.Focus(GuiUtils.VisualTreeHelper.GetParent<RoamingContentControl>(this, null));
            }
        }

        /// <summary>
        /// Подготавливает данные для drag'n'drop-а в тестовом режиме
        /// </summary>
        public void PrepareTestDragDropData()
        {
            // Assumes a framework element is under the mouse, since DragElement is used below
            // without a null check.
            FeedbackDrag.DragElement = GuiUtils.Test.TestUtil.GetControlUnderMouse() as FrameworkElement;
            FeedbackDrag.DragDropData = new ToolButtonDragData();

            var model = FeedbackDrag.DragElement.DataContext as ToolBarSplitCommandModel;
            // The test drag shows a RoamingWindow placed at the cursor, whose content carries the
            // dragged model.
            FeedbackDrag.RoamingWindow = RoamingWindow.CreateExactlyAtCursor((Window.GetWindow(this) as IWindow)?.WindowLayoutManager, new DragDropContent() { DataContext = model }, false);
        }

        public void DragMoving(Point movingPoint)
        {
        }

        public void PreDrop(Point dropPoint)
        {
        }

        /// <summary>
        /// Cкорректировать данные о положении и размерах окна
        /// </summary>
        /// <param name="resizeInfo">Данные о размерах и положении окна c управлением</param>
        public void Resize(GuiUtils.Test.ResizeInfo resizeInfo)
        {
            // Only has an effect during test playback.
            if (!GuiUtils.Test.Player.Instance.Playing)
                return;

            var crc = GuiUtils.VisualTreeHelper.GetParent<RoamingContentControl>(this, null);
            if (crc != null)
            {
                // The host window is moved to the new top-left corner, while the size is applied
                // to the RoamingContentControl ancestor rather than to the window itself. Nothing
                // changes if no such ancestor exists.
                Window.GetWindow(this).Top = resizeInfo.NewTopLeft.Y;
                Window.GetWindow(this).Left = resizeInfo.NewTopLeft.X;
                crc.Width = resizeInfo.NewWidth;
                crc.Height = resizeInfo.NewHeight;
            }
        }

        #region Dependency Properties

        /// <summary>
        /// Defaults to null, which FillCollection replaces with a view over the built items.
        /// </summary>
        public static readonly DependencyProperty CommandsCollectionProperty =
            DependencyProperty.Register("CommandsCollection", typeof(System.Windows.Data.CollectionView), typeof(CommandsDlgTab), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false, so until it is set the filter ignores the type toggles and
        /// description search.
        /// </summary>
        public static readonly DependencyProperty IsFilterEnabledProperty =
            DependencyProperty.Register("IsFilterEnabled", typeof(bool), typeof(CommandsDlgTab), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to false, so only headers are searched until it is set.
        /// </summary>
        public static readonly DependencyProperty IsCommandDescriptionsSearchProperty =
            DependencyProperty.Register("IsCommandDescriptionsSearch", typeof(bool), typeof(CommandsDlgTab), new PropertyMetadata(false));

        #endregion

        /// <summary>
        /// Dialog id that HelpButton_Click combines with a fixed offset to choose the help topic.
        /// </summary>
        private static readonly int IDD_UI_CUSTOMIZING_DLG = 59019;
    }
}
