/*
 * Hosts the customization dialog for a context panel. It offers a context chooser, a searchable
 * sorted command list whose entries can be dragged onto the panel, and undo, redo, save, exit and
 * help buttons. On load the context combo box is filled and preselected, and its SelectionChanged
 * handler then builds CommandsCollection. Search text and filter toggles re-run Filtration over
 * that view. A drag builds a new ContextPanelButtonModel from the item's description and pairs it
 * with the panel model passed to the constructor. The save button's enabled state is set through
 * CommandCanExecuteEvent, and the test drag-drop methods repeat the drag setup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.UIControls;
using GuiElements.UIControls.ComboBoxSearch;
using GuiResources;
using GuiUtils;
using GuiUtils.Test;

namespace GuiElements.ContextPanel
{
    /// <summary>
    /// Interaction logic for CustomizingDlg.xaml
    /// </summary>
    public partial class CustomizingDlg : UserControl, ITestDragDropProvider
    {
        public static readonly DependencyProperty CommandsCollectionProperty = DependencyProperty.Register("CommandsCollection", typeof(CollectionView),
            typeof(CustomizingDlg), new PropertyMetadata(null));
        public static readonly DependencyProperty IsFilterEnabledProperty = DependencyProperty.Register("IsFilterEnabled", typeof(bool),
            typeof(CustomizingDlg), new PropertyMetadata(false));
        /// <summary>
        /// Command descriptions are searched only when both this and IsFilterEnabled are true;
        /// otherwise only headers are matched.
        /// </summary>
        public static readonly DependencyProperty IsCommandDescriptionsSearchProperty = DependencyProperty.Register("IsCommandDescriptionsSearch", typeof(bool),
            typeof(CustomizingDlg), new PropertyMetadata(false));
        /// <summary>
        /// Used only to compute the help offset in HelpButton_Click.
        /// </summary>
        private static readonly int IDD_UI_CUSTOMIZING_CONTEXTPANEL_DLG = 59020;

        /// <summary>
        /// Kept so that OnUnloaded removes the same handler instance that OnLoaded added.
        /// </summary>
        private RoutedEventHandler _commandCanExecuted = null;
        /// <summary>
        /// Target panel model for every drag this dialog creates; while it is null, OnMouseMove
        /// starts no drag.
        /// </summary>
        private ContextPanelModel _сontextPanelModel = null;

        public CollectionView CommandsCollection
        {
            get
            {
                return (CollectionView)GetValue(CommandsCollectionProperty);
            }
            set
            {
                SetValue(CommandsCollectionProperty, value);
            }
        }
        public bool IsFilterEnabled
        {
            get
            {
                return (bool)GetValue(IsFilterEnabledProperty);
            }
            set
            {
                SetValue(IsFilterEnabledProperty, value);
            }
        }
        public bool IsCommandDescriptionsSearch
        {
            get
            {
                return (bool)GetValue(IsCommandDescriptionsSearchProperty);
            }
            set
            {
                SetValue(IsCommandDescriptionsSearchProperty, value);
            }
        }

        internal CustomizingDlg(ContextPanelModel contextPanelModel)
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            _сontextPanelModel = contextPanelModel;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The list box loses mouse capture on every left-button move, even when no drag
            // follows.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _listBox.ReleaseMouseCapture();
                var frameElement = e.OriginalSource as FrameworkElement;
                if (frameElement != null)
                {
                    // Only elements whose DataContext is a command button model can start a drag.
                    if (frameElement?.DataContext as ContextPanelButtonModel != null)
                    {
                        if (FeedbackDrag.DetermineStartDrag(e, frameElement) && _сontextPanelModel != null)
                        {
                            var fromModel = FeedbackDrag.DragElement?.DataContext as ContextPanelButtonModel;
                            if (fromModel != null)
                            {
                                // The panel receives a model built from the item's description,
                                // not the list's own model, and a null result starts no drag.
                                var model = ContextPanelButtonModel.CreateFromDescription(fromModel.ItemDescription);
                                if (model != null)
                                {
                                    FeedbackDrag.DragDropData = new ContextPanelItemDragData(_сontextPanelModel, model);
                                    DragDropDecoupler.Decouple((Window.GetWindow(FeedbackDrag.DragElement) as IWindow)?.WindowLayoutManager, model);
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            FeedbackDrag.Reset();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a single subscription when the dialog is loaded again
            // after an unload.
            _contextsComboBox.SelectionChanged -= ContextsComboBox_SelectionChanged;
            _contextsComboBox.SelectionChanged += ContextsComboBox_SelectionChanged;
            // Must come after the subscription: setting SelectedIndex inside raises
            // SelectionChanged, which builds the command list.
            FillContextsComboBox();

            // All three commands are tagged with the customization scope in SParam.
            // CommandCanExecutedHandler picks out the save button by its WPF_APPLY action.
            var undoFontButton = new FontButtonModel() { Command = new WpfCommandParams((uint)WpfUIActions.WPF_UNDO, 0, "") { SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION } };
            var redoFontButton = new FontButtonModel() { Command = new WpfCommandParams((uint)WpfUIActions.WPF_REDO, 0, "") { SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION } };
            var saveFontButton = new FontButtonModel() { Command = new WpfCommandParams((uint)WpfUIActions.WPF_APPLY, 0, "") { SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION } };
            _undoButton.DataContext = undoFontButton;
            _redoButton.DataContext = redoFontButton;
            _saveButton.DataContext = saveFontButton;

            // OnUnloaded never detaches the button handlers, so remove-then-add keeps repeated
            // loads from stacking them.
            _exitButton.Click -= ExitButton_Click;
            _exitButton.Click += ExitButton_Click;
            _saveButton.Click -= SaveButton_Click;
            _saveButton.Click += SaveButton_Click;
            _helpButton.Click -= HelpButton_Click;
            _helpButton.Click += HelpButton_Click;

            _commandCanExecuted = new RoutedEventHandler(CommandCanExecutedHandler);
            AddHandler(Property.CommandCanExecuteEvent, _commandCanExecuted);
            // Focus is deferred to ContextIdle so that it runs after loading and layout work
            // queued at higher priority.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                new Action(() =>
                {
                    _textBoxSearch.Focus();
                }));
        }
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _contextsComboBox.SelectionChanged -= ContextsComboBox_SelectionChanged;
            if (_commandCanExecuted != null)
            {
                RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecuted);
            }
        }
        /// <summary>
        /// Only WPF-targeted WPF_APPLY models are touched. They are enabled when the panel being
        /// customized reports that applying is allowed, and left unchanged when no panel is being
        /// customized.
        /// </summary>
        private void CommandCanExecutedHandler(object sender, RoutedEventArgs e)
        {
            var model = (e.OriginalSource as FrameworkElement).DataContext as IStateAware;
            if (model != null && model.Command.MessageTargetType == MessageTargetEnum.wpf && model.Command.WParam == (uint)WpfUIActions.WPF_APPLY)
            {
                if (ContextPanel.CustomizingPanel != null)
                {
                    var contextPanel = (ContextPanelModel)ContextPanel.CustomizingPanel.DataContext;
                    model.IsEnabled = contextPanel.IsCustomizingApplyEnabled();
                }
            }
        }
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            ContextPanel.ApplyCustomizing();
        }
        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            ContextPanel.ExitCustomizing();
        }
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            // The handle stays IntPtr.Zero when the host window is not a RoamingWindow, and help
            // is still requested.
            IntPtr parentWindowHandle = IntPtr.Zero;
            var parentWindow = Window.GetWindow(this) as RoamingWindow;
            if (parentWindow != null)
            {
                parentWindowHandle = new WindowInteropHelper(parentWindow).Handle;
            }
            GuiCommands.DialogHelp.Execute(parentWindowHandle, (HelpCommandOffset)(IDD_UI_CUSTOMIZING_CONTEXTPANEL_DLG + 0x20000));
        }
        /// <summary>
        /// Example: with contexts A (empty), B and C, where C relates to the ribbon, the list is B,
        /// C, All and index 1 is selected. If no context relates, the last entry, All, is selected.
        /// If several relate, the last of them wins.
        /// </summary>
        private void FillContextsComboBox()
        {
            // Requires the dialog to sit inside an IWindow whose current data context has a
            // toolbar tray.
            var ribbonID = (Window.GetWindow(this) as IWindow).WindowLayoutManager.CurrentDataContext.ToolBarTrayModel.Id;
            var commandList = ResourcesManager.ResourcesData?.CommandSource?.ContextList;
            // Without loaded command resources the combo box stays empty, so no command list is
            // built.
            if (commandList != null)
            {
                var fontButtonList = new List<FontButtonModel>();
                int toSelect = -1;
                foreach (var context in commandList.Contexts)
                {
                    if (!context.IsEmpty && context.Id != CommandContext.UndefContextId)
                    {
                        fontButtonList.Add(new FontButtonModel()
                        {
                            Command = new WpfCommandParams((uint)WpfUIActions.WPF_CONTEXT_PANEL_CHANGE_CONTEXT, 0, context.Id),
                            Header = Localization.Provider.Utils.LocText(context.Title, context.AppId),
                            IconSymbol = context.Icon,
                            IconFont = Utils.AppFontsFamilyUtil.CreateMonochrome(context.AppId, context.IconFont)
                        });
                        if (context.IsRelatedRibbon(ribbonID))
                        {
                            toSelect = fontButtonList.Count - 1;
                        }
                    }
                }
                // This final entry carries AllContextId, which FillCollection maps to the
                // cumulative context.
                var commandParams = new WpfCommandParams((uint)WpfUIActions.WPF_CONTEXT_PANEL_CHANGE_CONTEXT, 0, CommandContext.AllContextId);
                fontButtonList.Add(new FontButtonModel()
                {
                    Command = commandParams,
                    Header = Localization.Provider.Utils.LocText(CommandContext.AllCommandsLabel, "Braverio")
                });
                _contextsComboBox.ItemsSource = fontButtonList;
                _contextsComboBox.SelectedIndex = (toSelect != -1) ? toSelect : fontButtonList.Count - 1;
            }
        }
        /// <summary>
        /// Collects the available commands of the chosen context that are not system hotkeys,
        /// turning each into a new button model. It then sorts them, publishes them as a view, and
        /// applies the current search.
        /// </summary>
        private void FillCollection(string contextId)
        {
            var commandList = ResourcesManager.ResourcesData?.CommandSource?.ContextList;
            if (commandList != null)
            {
                CommandContext context = null;
                if (contextId == CommandContext.AllContextId)
                {
                    context = commandList.CumulativeContext;
                }
                else
                {
                    context = commandList.GetContext(contextId);
                }
                List<ContextPanelButtonModel> items = new List<ContextPanelButtonModel>();
                foreach (var cd in context.Commands)
                {
                    if (!cd.IsSystemHotKey && cd.IsAvailable)
                    {
                        var itemDescription = new ContextPanelItemDescription(cd.Id, cd.AppId, false);
                        var model = ContextPanelButtonModel.CreateFromDescription(itemDescription);
                        if (model != null)
                        {
                            items.Add(model);
                        }
                    }
                }
                // Sorted by Header, and ties are broken by item id.
                items.Sort(new Comparison<ContextPanelButtonModel>(Comparer));
                // A new list is built on each context change, so the previous view and its filter
                // are dropped and Filtration must run again.
                CommandsCollection = CollectionViewSource.GetDefaultView(items) as CollectionView;
                Filtration();
            }
        }
        /// <summary>
        /// Assigning Filter replaces the previous predicate and refreshes the view. Each evaluated
        /// item also stores the query in Selection. Example: with the query "cop", a button whose
        /// header matches is kept. A button that matches only in its description is kept only when
        /// both IsFilterEnabled and IsCommandDescriptionsSearch are true.
        /// </summary>
        private void Filtration()
        {
            string selection = _textBoxSearch.SearchQuery;
            CommandsCollection.Filter = n =>
            {
                var button = n as ContextPanelButtonModel;
                button.Selection = selection;
                return button.HeaderSearchQuery(selection) || (IsFilterEnabled && IsCommandDescriptionsSearch && button.DescrSearchQuery(selection));
            };
        }
        private int Comparer(ContextPanelButtonModel l, ContextPanelButtonModel r)
        {
            // string.CompareTo compares culture-sensitively. Equal headers fall back to comparing
            // ids, so duplicates still get a fixed order.
            var result = l.Header.CompareTo(r.Header);
            if (result == 0)
            {
                result = l.ItemDescription.Id.CompareTo(r.ItemDescription.Id);
            }
            return result;
        }
        private void ContextsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var fontButton = _contextsComboBox.SelectedItem as FontButtonModel;
            if (fontButton != null)
            {
                // SParam holds the context id set when this entry was built in
                // FillContextsComboBox.
                var contextId = fontButton.Command.SParam;
                FillCollection(contextId);
            }
        }
        /// <summary>
        /// This handler and the two after it all rebuild the filter, so any change of query or
        /// toggle re-evaluates every item.
        /// </summary>
        private void FilterChanged(object sender, RoutedEventArgs e)
        {
            Filtration();
        }
        private void SearchQueryChanged(object sender, string e)
        {
            Filtration();
        }
        private void FilterToggle(object sender, bool e)
        {
            Filtration();
        }
        private void TextBoxSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape moves keyboard focus out of the search box to the enclosing
            // RoamingContentControl.
            if (e.Key == Key.Escape)
            {
                Keyboard.Focus(VisualTreeHelper.GetParent<RoamingContentControl>(this));
            }
        }

        #region ITestDragDropProvider
        /// <summary>
        /// Test hook that mirrors OnMouseMove's drag setup, but takes the drag element from the
        /// control under the mouse instead of confirming a drag start.
        /// </summary>
        public void PrepareTestDragDropData()
        {
            FeedbackDrag.DragElement = GuiUtils.Test.TestUtil.GetControlUnderMouse() as FrameworkElement;
            var fromModel = FeedbackDrag.DragElement?.DataContext as ContextPanelButtonModel;
            if (fromModel != null)
            {
                var model = ContextPanelButtonModel.CreateFromDescription(fromModel.ItemDescription);
                if (model != null)
                {
                    FeedbackDrag.DragDropData = new ContextPanelItemDragData(_сontextPanelModel, model);
                    DragDropDecoupler.Decouple((Window.GetWindow(FeedbackDrag.DragElement) as IWindow)?.WindowLayoutManager, model);
                }
            }
        }
        /// <summary>
        /// Test drags need no extra work while moving or before dropping, so this method and
        /// PreDrop are left empty.
        /// </summary>
        public void DragMoving(Point movingPoint)
        {
        }
        public void PreDrop(Point dropPoint)
        {
        }
        #endregion
    }
}
