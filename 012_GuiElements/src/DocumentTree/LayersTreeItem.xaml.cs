/*
 * Implements one row of a layers tree as a WPF TreeViewItem. Each row reads its state from a
 * LayersTreeItemModel in DataContext and turns mouse, keyboard and drag input into bubbling routed
 * events for the owning LayersTree. On Loaded a row finds that tree, registers with it, gets a Uid
 * and calls Subscribe, which fills the mode-selector menus and attaches handlers; Unloaded and
 * container clearing undo this through Unsubscribe. Selection is coordinated through state held on
 * the tree (WithoutShiftSelectedNode, HighlightedNode, AccentedNodes). Dragging has two stages:
 * pointer movement past a threshold raises NodeDragStarted, and a true IsDragPermitted on the
 * model opens a roaming feedback window whose move, drop and interrupt callbacks reach every
 * subscribed row.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Utils;
using GuiThemes;
using GuiUtils;
using GuiUtils.Debug;
using GuiUtils.Test;
using MenuItem = GuiElements.Common.Models.MenuItem;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.DocumentTree
{
    internal partial class LayersTreeItem : TreeViewItem, ITestHintable
    {
        /// <summary>
        /// Bubbling routed events raised by this row and handled further up the visual tree. All
        /// are registered in the static constructor, and all but NodeIconDoubleClickEvent and
        /// DeleteNodeEvent also get a CLR event wrapper below.
        /// </summary>
        public static readonly RoutedEvent NodeSelectedEvent;
        public static readonly RoutedEvent NodePreSelectedEvent;
        public static readonly RoutedEvent NodeDoubleClickEvent;
        public static readonly RoutedEvent ContextMenuInvokedEvent;
        public static readonly RoutedEvent ErrorDescriptionInvokedEvent;
        public static readonly RoutedEvent NodeDragStartedEvent;
        public static readonly RoutedEvent NodeDragOverEvent;
        public static readonly RoutedEvent NodeDroppedEvent;
        public static readonly RoutedEvent NodeHeaderEditedEvent;
        public static readonly RoutedEvent NodeExpandedEvent;
        public static readonly RoutedEvent NodeCollapsedEvent;
        public static readonly RoutedEvent NodeStateCommandEvent;
        public static readonly RoutedEvent NodeIconDoubleClickEvent;

        /// <summary>
        /// Событие для отслеживания функции Delete
        /// </summary>
        public static readonly RoutedEvent DeleteNodeEvent;

        /// <summary>
        /// Plain bool dependency properties registered without metadata, so both default to false.
        /// A change of IsHighlighted is mirrored into the tree's HighlightedNode in
        /// OnPropertyChanged, and the railing is recomputed.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty;
        public static readonly DependencyProperty IsAccentedProperty;

        /// <summary>
        /// Distance from the tree's top or bottom edge inside which hovering over a row during a
        /// drag makes the tree scroll. It is compared with the row's top edge in tree coordinates
        /// in FeedbackDrag_DragMove.
        /// </summary>
        private static readonly double _AUTO_SCROLL_TRESHOLD = 50; // Порог для автоскрола дерева при перетаскивании

        /// <summary>
        /// True from BeginEditHeader until EndEditHeader. While it is set, Escape and Enter end the
        /// edit, right-button release opens no context menu, and double clicks on the header are
        /// ignored.
        /// </summary>
        private bool _isInEditHeaderMode;
        /// <summary>
        /// Cached from DataContext in OnPropertyChanged. Most handlers dereference it without a
        /// check, so they rely on DataContext having been a LayersTreeItemModel by the time input
        /// or drag callbacks arrive.
        /// </summary>
        private LayersTreeItemModel _model;
        /// <summary>
        /// Owning tree, resolved in LayersTreeItem_Loaded and null before that. Subscribe wires its
        /// input handlers only once this is known.
        /// </summary>
        private LayersTree _tree;
        /// <summary>
        /// Template parts are looked up by name in OnApplyTemplate with as-casts, so each one is
        /// null if the applied template lacks that part.
        /// </summary>
        private Border _railing;
        private Grid _attributesGrid;
        private ItemsPresenter _itemsPresenter;
        private ToggleButton _expanderButton;
        private Grid _itemHeader;
        private TextBlock _headerText;
        private TextBlock _headerHeight;
        private UIControls.TextBoxElementary _headerEditor;
        private TextBlock _headerGlyph;
        private ActivitySelector _activitySelector;
        private ProjectionSelector _projectionSelector;
        private VisibilityModeSelector _visibilitySelector;
        private Border _errorIndicator;


        /// <summary>
        /// Read once in the constructor from the "DragTriggerTreshold" resource. It is the per-axis
        /// screen distance the pointer must move before a drag starts.
        /// </summary>
        private readonly double _dragTriggerTreshold;
        /// <summary>
        /// Screen point where drag tracking began, or null when not tracking. The first qualifying
        /// MouseMove sets it, and a mouse-up or a started drag clears it.
        /// </summary>
        private Point? _dragTrigger;
        /// <summary>
        /// Set at the very start of OnMouseLeftButtonDown, so an IsSelected change caused by the
        /// click itself does not raise NodeSelected a second time from OnPropertyChanged. It also
        /// gates drag tracking, and it is cleared on mouse-up and on any IsDragPermitted change.
        /// </summary>
        private bool _isLmbDownOnThisNode;
        /// <summary>
        /// Records that the press already raised NodeSelected, so the matching release does not
        /// raise it again.
        /// </summary>
        private bool _wasSelectedEventOnMouseDown;
        /// <summary>
        /// Set by a double click on the header text so the release after it skips the deferred
        /// selection in OnMouseLeftButtonUp. A single click resets it.
        /// </summary>
        private bool _isDblClicked;

        /// <summary>
        /// Cached handler delegate so that AddHandler and RemoveHandler receive the same instance
        /// and a removal actually matches the earlier addition.
        /// </summary>
        private RoutedEventHandler _commandExecuted;


        /// <summary>
        /// Registers the two dependency properties and every routed event once per type. All events
        /// use RoutingStrategy.Bubble with a plain RoutedEventHandler, although the raised args are
        /// tree-specific subclasses.
        /// </summary>
        static LayersTreeItem()
        {
            IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(LayersTreeItem));
            IsAccentedProperty = DependencyProperty.Register("IsAccented", typeof(bool), typeof(LayersTreeItem));

            NodeSelectedEvent = EventManager.RegisterRoutedEvent("NodeSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));
            NodePreSelectedEvent = EventManager.RegisterRoutedEvent("NodePreSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));
            NodeDoubleClickEvent = EventManager.RegisterRoutedEvent("NodeDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));

            ContextMenuInvokedEvent = EventManager.RegisterRoutedEvent("ContextMenuInvoked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));
            ErrorDescriptionInvokedEvent = EventManager.RegisterRoutedEvent("ErrorDescriptionInvoked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));

            NodeDragStartedEvent = EventManager.RegisterRoutedEvent("NodeDragStarted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));
            NodeDragOverEvent = EventManager.RegisterRoutedEvent("NodeDragOver", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));
            NodeDroppedEvent = EventManager.RegisterRoutedEvent("NodeDropped", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));

            NodeHeaderEditedEvent = EventManager.RegisterRoutedEvent("NodeHeaderEdited", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));

            NodeExpandedEvent = EventManager.RegisterRoutedEvent("NodeExpanded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));
            NodeCollapsedEvent = EventManager.RegisterRoutedEvent("NodeCollapsed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));
            NodeStateCommandEvent = EventManager.RegisterRoutedEvent("NodeStateCommand", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));

            NodeIconDoubleClickEvent = EventManager.RegisterRoutedEvent("NodeIconDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));
            DeleteNodeEvent = EventManager.RegisterRoutedEvent("DeleteNode", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LayersTreeItem));
        }

        /// <summary>
        /// Input and model handlers are not attached here because the owning tree is unknown until
        /// Loaded; only the Loaded and Unloaded hooks are added.
        /// </summary>
        public LayersTreeItem()
        {
            InitializeComponent();
            // FindResource throws when the key is missing, and the unboxing cast requires the
            // resource to be a double, so the template resources must define it.
            _dragTriggerTreshold = (double)FindResource("DragTriggerTreshold");
            Loaded += LayersTreeItem_Loaded;
            Unloaded += LayersTreeItem_Unloaded;
        }

        public bool IsHighlighted
        {
            // GetValue returns a boxed object, and Convert.ToBoolean turns it back into a bool.
            get { return Convert.ToBoolean(GetValue(IsHighlightedProperty)); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        public bool IsAccented
        {
            get { return Convert.ToBoolean(GetValue(IsAccentedProperty)); }
            set { SetValue(IsAccentedProperty, value); }
        }

        public event RoutedEventHandler NodePreSelected
        {
            add { AddHandler(NodePreSelectedEvent, value); }
            remove { RemoveHandler(NodePreSelectedEvent, value); }
        }

        public event RoutedEventHandler NodeSelected
        {
            add { AddHandler(NodeSelectedEvent, value); }
            remove { RemoveHandler(NodeSelectedEvent, value); }
        }

        public event RoutedEventHandler NodeDoubleClick
        {
            add { AddHandler(NodeDoubleClickEvent, value); }
            remove { RemoveHandler(NodeDoubleClickEvent, value); }
        }

        public event RoutedEventHandler ContextMenuInvoked
        {
            add { AddHandler(ContextMenuInvokedEvent, value); }
            remove { RemoveHandler(ContextMenuInvokedEvent, value); }
        }

        public event RoutedEventHandler ErrorDescriptionInvoked
        {
            add { AddHandler(ErrorDescriptionInvokedEvent, value); }
            remove { RemoveHandler(ErrorDescriptionInvokedEvent, value); }
        }

        public event RoutedEventHandler NodeDragStarted
        {
            add { AddHandler(NodeDragStartedEvent, value); }
            remove { RemoveHandler(NodeDragStartedEvent, value); }
        }

        public event RoutedEventHandler NodeDragOver
        {
            add { AddHandler(NodeDragOverEvent, value); }
            remove { RemoveHandler(NodeDragOverEvent, value); }
        }

        public event RoutedEventHandler NodeDropped
        {
            add { AddHandler(NodeDroppedEvent, value); }
            remove { RemoveHandler(NodeDroppedEvent, value); }
        }

        public event RoutedEventHandler NodeHeaderEdited
        {
            add { AddHandler(NodeHeaderEditedEvent, value); }
            remove { RemoveHandler(NodeHeaderEditedEvent, value); }
        }

        public event RoutedEventHandler NodeExpanded
        {
            add { AddHandler(NodeExpandedEvent, value); }
            remove { RemoveHandler(NodeExpandedEvent, value); }
        }

        public event RoutedEventHandler NodeCollapsed
        {
            add { AddHandler(NodeCollapsedEvent, value); }
            remove { RemoveHandler(NodeCollapsedEvent, value); }
        }

        /// <summary>
        /// Вызывается при возникновении событий в подсистемах,
        /// которые необходимо перенаправить на верхний уровень
        /// </summary>
        public event RoutedEventHandler NodeStateCommand
        {
            add { AddHandler(NodeStateCommandEvent, value); }
            remove { RemoveHandler(NodeStateCommandEvent, value); }
        }

        /// <summary>
        /// Height of the PART_HeaderHeight text block as laid out, or 0 before the template is
        /// applied or when the template lacks that part.
        /// </summary>
        internal double HeaderHeight => _headerHeight == null ? 0 : _headerHeight.ActualHeight;

        /// <summary>
        /// Stores the template parts by name for later use. This runs before Loaded, so the parts
        /// are available when LayersTreeItem_Loaded calls Subscribe.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _railing = GetTemplateChild("PART_Railing") as Border;

            _attributesGrid = GetTemplateChild("PART_Attributes") as Grid;
            // Hooked here so that in test mode the attribute selectors learn this row's hint once
            // their grid has loaded.
            _attributesGrid.Loaded += AttributesGrid_Loaded;

            _activitySelector = GetTemplateChild("PART_Activity") as ActivitySelector;
            _projectionSelector = GetTemplateChild("PART_Projection") as ProjectionSelector;
            _visibilitySelector = GetTemplateChild("PART_VisibilityMode") as VisibilityModeSelector;

            _itemsPresenter = GetTemplateChild("PART_ItemsHost") as ItemsPresenter;
            _itemHeader = GetTemplateChild("Header") as Grid;
            _headerEditor = GetTemplateChild("PART_HeaderEditor") as UIControls.TextBoxElementary;
            _headerText = GetTemplateChild("PART_Header") as TextBlock;
            _headerHeight = GetTemplateChild("PART_HeaderHeight") as TextBlock;
            _expanderButton = GetTemplateChild("ExpanderButton") as ToggleButton;

            _headerGlyph = GetTemplateChild("PART_Glyph") as TextBlock;
            _errorIndicator = GetTemplateChild("PART_ErrorIndicator") as Border;
        }

        /// <summary>
        /// Exposes the cached model as its BaseTreeItem base type. It is null while DataContext is
        /// not a LayersTreeItemModel.
        /// </summary>
        public BaseTreeItem Model => _model;

        /// <summary>
        /// In test mode only, gives each ToolButton in the attributes grid whose DataContext is a
        /// ModeSelectorModel this row's header text as its ParentHint. Children of any other type
        /// are skipped.
        /// </summary>
        private void AttributesGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                foreach (var child in _attributesGrid.Children)
                {
                    if (child is UIControls.ToolButton button 
                        && button.DataContext is ModeSelectorModel viewModel)
                        viewModel.ParentHint = GetHint();
                }
            }
        }

        /// <summary>
        /// Child containers are again LayersTreeItem instances, so every nesting level gets the
        /// same input and drag behaviour.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new LayersTreeItem();
        }

        /// <summary>
        /// Called after the base class has attached the item as the container's DataContext, so
        /// Subscribe can see a model. If the child's template or tree is not ready yet, Subscribe
        /// does only part of its work, and the child's own Loaded calls it again.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            (element as LayersTreeItem).Subscribe();
        }

        /// <summary>
        /// Detaches the child's handlers when the generator releases or recycles its container, so
        /// a reused container does not keep reacting for its old item.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            (element as LayersTreeItem).Unsubscribe();
        }

        /// <summary>
        /// Opens the roaming feedback window that follows the cursor during a drag. The shared
        /// FeedbackDrag.Lock flag is checked first, so nothing happens while it is set. The flag is
        /// set here and reset only by the catch block below.
        /// </summary>
        private void Undock()
        {
            if (!FeedbackDrag.Lock)
            {
                try
                {
                    FeedbackDrag.Lock = true;
                    // The dragged payload carries this row's DataContext. DragMove and Drop
                    // handlers on other rows read it back through RoamingWindow.Content.
                    var tag = new DraggedNode
                    {
                        DataContext = DataContext
                    };

                    // A count is shown only for a multi-row drag: with 3 accented nodes
                    // DraggedItemsCount becomes "3", and with 0 or 1 it stays unset.
                    uint accentedNodesCount = (uint)_tree.AccentedNodes.Count;

                    if (accentedNodesCount > 1)
                        tag.DraggedItemsCount = accentedNodesCount.ToString();

                    // The window must implement IWindow. Otherwise the cast yields null, the
                    // dereference throws, and the catch below releases the lock and logs the
                    // failure.
                    var feedback = RoamingTreeNode.CreateExactlyAtCursor(
                        (Window.GetWindow(this) as IWindow).WindowLayoutManager,
                        tag);
                    // Storing the window in FeedbackDrag.RoamingWindow is what lets every row's
                    // FeedbackDrag_DragMove and FeedbackDrag_Drop recognise a drag as one they
                    // should react to.
                    feedback.Show();
                    FeedbackDrag.RoamingWindow = feedback;
                    feedback.IsCaptured = true;

                    // In test mode the start of the drag is recorded against this row.
                    if (GuiSettings.ProductInfo.IsTestMode)
                        Recorder.Instance.AddTreeNodeDragAction(this);
                }
                catch (Exception ex)
                {
                    // On any failure the shared drag state is reset, so a later drag attempt is
                    // not blocked by a lock that was left set.
                    FeedbackDrag.RoamingWindow = null;
                    FeedbackDrag.Lock = false;
                    Logger.Instance.Log(TraceEventType.Error, string.Format(Properties.Internal.Error_Tree_UndockNodeFailed, ex.Message));
                }
            }
        }

        /// <summary>
        /// Runs for every dependency property change. Only DataContext, IsSelected and
        /// IsHighlighted get extra handling after the base class has run.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // BindingOperations.DisconnectedSource is the placeholder DataContext WPF uses for
            // containers detached from their items. For those rows everything is skipped,
            // including the base call.
            if (BindingOperations.DisconnectedSource == DataContext)
                return;

            try
            {
                // If this throws ArgumentOutOfRangeException, the row-specific handling below is
                // skipped for that change as well.
                base.OnPropertyChanged(e);
            }
            catch (ArgumentOutOfRangeException)
            {
                return; //Т.е. был сделан CollectionView.DeferRefresh()
            }

            // Keeps _model in step with DataContext; a non-LayersTreeItemModel context makes it
            // null.
            if (e.Property == DataContextProperty)
                _model = DataContext as LayersTreeItemModel;
            else if (e.Property == IsSelectedProperty)
            {
                // Selection changes are acted on only for loaded rows of a visible, known tree;
                // otherwise even the railing is not recomputed.
                if (IsLoaded && _tree != null && _tree.IsVisible)
                {
                    var model = _tree.DataContext as BaseTreeModel;
                    // The branch keys on the model's IsSelected, so only a change to selected
                    // raises events. Both selecting and deselecting still reach DetermineRailing
                    // below.
                    if (_model.IsSelected && model != null)
                    {
                        //Функция IsItemSlightlyVisible может проверять видимость свойств,
                        //поэтому запоминаем предыдущее значение CurrentlySelectedNode
                        //в предварительно созданном для хранения значении WithoutShiftSelectedNode
                        if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                            _tree.WithoutShiftSelectedNode = _model;

                        // NodeSelected is raised here only for selections that did not come from a
                        // left click on this row, because the mouse handlers raise their own, and
                        // only when the model does not suppress it.
                        if (!_isLmbDownOnThisNode && !_model.SuppressNodeSelectedEvent)
                        {
                            // With Shift held, the range anchor is the tree's
                            // WithoutShiftSelectedNode, falling back to the first root item; for
                            // example a Shift selection with no anchor yet ranges from that first
                            // root item. Without Shift, the previous node comes from the tree
                            // model's PreviouslySelectedNode.
                            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                            {
                                if (_tree.WithoutShiftSelectedNode == null)
                                    _tree.WithoutShiftSelectedNode = model.Items.FirstOrDefault();

                                RaiseEvent(new TreeSelectionEventArgs(
                                        NodeSelectedEvent,
                                        _model,
                                        _tree.WithoutShiftSelectedNode,
                                        Keyboard.Modifiers,
                                        0)
                                );
                            }
                            else RaiseEvent(
                                new TreeSelectionEventArgs(
                                    NodeSelectedEvent,
                                    _model,
                                    model.PreviouslySelectedNode,
                                    Keyboard.Modifiers,
                                    0)
                                );
                        }

                        // If the tree's IsItemSlightlyVisible check returns true for this row, the
                        // tree is asked to bring the model into view.
                        if (_tree.IsItemSlightlyVisible(this))
                            _tree.BringIntoView(_model);
                    }

                    // The true argument lets a deselected row also refresh the currently
                    // highlighted row, whose top border depends on whether its neighbour is
                    // selected.
                    DetermineRailing(true);
                }
            }
            else if (e.Property == IsHighlightedProperty)
            {
                // The tree keeps one HighlightedNode reference: true points it at this row, and
                // false sets it to null.
                if (IsLoaded && _tree != null)
                {
                    if (IsHighlighted)
                        _tree.HighlightedNode = this;
                    else
                        _tree.HighlightedNode = null;

                    // False is passed so that recomputing this row does not trigger another
                    // recomputation of the highlighted row.
                    DetermineRailing(false);
                }
            }
        }

        /// <summary>
        /// Copies the expansion into the model first. NodeExpanded is raised only when the tree's
        /// model reports EventsAllowed, so expansions during bulk updates stay silent.
        /// </summary>
        protected override void OnExpanded(RoutedEventArgs e)
        {
            base.OnExpanded(e);
            if (_model != null)
            {
                _model.IsExpanded = true;
                if (_tree != null)
                {
                    var model = _tree.DataContext as BaseTreeModel;
                    if (model != null)
                        if (model.EventsAllowed)
                            RaiseEvent(new Common.Types.TreeEventArgs(NodeExpandedEvent, _model));
                }
            }
        }

        /// <summary>
        /// Unlike OnExpanded, NodeCollapsed is raised without checking EventsAllowed, as long as a
        /// model is present.
        /// </summary>
        protected override void OnCollapsed(RoutedEventArgs e)
        {
            base.OnCollapsed(e);
            if (_model != null)
            {
                _model.IsExpanded = false;
                RaiseEvent(new Common.Types.TreeEventArgs(NodeCollapsedEvent, _model));
            }
        }

        /// <summary>
        /// Edit keys are passed to the base class first and then consumed only while the header
        /// editor is open. Right, Up, Down, Delete and the keypad plus and minus keys have special
        /// handling.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    base.OnKeyDown(e);
                    // Escape discards the typed text and restores HeaderBeforeEdit.
                    if (_isInEditHeaderMode)
                    {
                        e.Handled = true;
                        EndEditHeader(false);
                    }
                    break;
                case Key.Enter:
                    base.OnKeyDown(e);
                    // Enter commits the trimmed text through EndEditHeader(true).
                    if (_isInEditHeaderMode)
                    {
                        e.Handled = true;
                        EndEditHeader(true);
                    }
                    break;
                case Key.Right:
                    // For a model that reports IsItemsHolder but whose container has no items yet,
                    // the base class is bypassed. The model is expanded and NodeExpanded is raised
                    // directly.
                    if (this._model.IsItemsHolder && !this.HasItems)
                    {
                        e.Handled = true;
                        _model.IsExpanded = true;
                        RaiseEvent(new Common.Types.TreeEventArgs(NodeExpandedEvent, _model));
                    }
                    else base.OnKeyDown(e);
                    break;
                case Key.Up:
                case Key.Down:
                    {
                        // The bring-into-view lock is lifted only for the duration of the base
                        // keyboard navigation, so the newly focused row may scroll into view.
                        // Afterwards it is set to true whatever its earlier value was.
                        this._model.BasisModel.LockBringIntoView = false;
                        base.OnKeyDown(e);
                        this._model.BasisModel.LockBringIntoView = true;
                        break;
                    }
                case Key.Delete: {
                    // NodeDeleteEvent carries the focused row's model; the event is raised after
                    // base handling and marked handled.
                    base.OnKeyDown(e);
                    e.Handled = true;
                    this.RaiseEvent(new Common.Types.TreeEventArgs(DeleteNodeEvent, this._model));
                    break;
                }
                // Keypad plus and minus never reach the base class, so they neither expand nor
                // collapse the row. They are not marked handled either.
                case Key.Add:
                    break;
                case Key.Subtract:
                    break;
                default:
                    base.OnKeyDown(e);
                    break;
            }
        }

        /// <summary>
        /// Decides whether a left press selects immediately (NodeSelected) or only announces itself
        /// (NodePreSelected), leaving the real selection to the release.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _isLmbDownOnThisNode = true;
            base.OnMouseLeftButtonDown(e);

            // A press whose Source is the ItemsPresenter belongs to a nested row, and that row
            // handles it itself. The flag above stays set until the release clears it.
            if (e.Source is ItemsPresenter)
                return;

            // Both the cast and _tree assume the row has loaded into a tree whose DataContext is a
            // BaseTreeModel.
            var model = ((BaseTreeModel) _tree.DataContext);
            if (AllowedSelectEventOnMouseDown())
            {
                // Recorded so OnMouseLeftButtonUp does not raise NodeSelected again for the same
                // click.
                _wasSelectedEventOnMouseDown = true;

                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                {
                    // Shift+click ranges from the current anchor, falling back to the first root
                    // item. The anchor itself is not moved by a Shift+click.
                    if (_tree.WithoutShiftSelectedNode == null)
                        _tree.WithoutShiftSelectedNode = model.Items.FirstOrDefault();

                    RaiseEvent(new TreeSelectionEventArgs(
                            NodeSelectedEvent,
                            _model,
                            _tree.WithoutShiftSelectedNode,
                            Keyboard.Modifiers,
                            0)
                    );
                }
                else
                {
                    RaiseEvent(
                        new TreeSelectionEventArgs(
                            NodeSelectedEvent,
                            _model,
                            model.PreviouslySelectedNode,
                            Keyboard.Modifiers,
                            0)
                    );
                    // A plain click makes this row the anchor for later Shift selections.
                    _tree.WithoutShiftSelectedNode = _model;
                }
            }
            else RaiseEvent(
                    new TreeSelectionEventArgs(
                        NodePreSelectedEvent,
                        _model,
                        model.PreviouslySelectedNode,
                        Keyboard.Modifiers,
                        0)
            );
        }

        /// <summary>
        /// Completes a click: it cancels drag tracking and, when needed, raises the deferred
        /// selection for an accented row.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // Releases routed from nested rows only reset the press flag.
            if (e.Source is ItemsPresenter)
            {
                _isLmbDownOnThisNode = false;
                return;
            }

            _dragTrigger = null;
            // The deferred NodeSelected fires only when the row is accented, the press began on
            // this row, the press did not already select, and no double click intervened. Starting
            // a drag clears the press flag and so cancels it.
            if (_model.IsAccented && _isLmbDownOnThisNode && !_wasSelectedEventOnMouseDown && !_isDblClicked)
            {
                // Unlike the press path, the previous node here is the tree model's
                // CurrentlySelectedNode.
                RaiseEvent(
                    new TreeSelectionEventArgs(
                        NodeSelectedEvent,
                        _model,
                        ((BaseTreeModel) _tree.DataContext).CurrentlySelectedNode,
                        Keyboard.Modifiers,
                        0)
                );
                _tree.WithoutShiftSelectedNode = _model;
            }
            // Per-click flags are reset on every release that is not routed from a nested row.
            _wasSelectedEventOnMouseDown = false;
            _isDblClicked = false;

            _isLmbDownOnThisNode = false;
        }

        /// <summary>
        /// Right-pressing a row that is not accented selects it through the model. An accented row
        /// is left as it is, so the current accented set is kept for the menu.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            if (!(e.Source is ItemsPresenter) && !_model.IsAccented)
                _model.SetIsSelected(true, false);
        }

        /// <summary>
        /// Right release opens the context menu through ContextMenuInvoked, except for releases
        /// routed from nested rows or while the header is being edited.
        /// </summary>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);

            if (e.Source is ItemsPresenter || _isInEditHeaderMode)
                return;

            // Saving the header before the menu opens gives EndEditHeader a value to restore if a
            // later edit is cancelled or left empty.
            _model.HeaderBeforeEdit = _model.Header;
            RaiseEvent(new Common.Types.TreeEventArgs(ContextMenuInvokedEvent, _model));
        }

        /// <summary>
        /// Switches the row into inline rename mode. It is reached from Model_PropertyChanged when
        /// the model raises IsHeaderEditModeStarted.
        /// </summary>
        private void BeginEditHeader()
        {
            // Pulls the current header from the binding source into the editor, so that text left
            // over from an earlier edit is discarded.
            _headerEditor.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            _headerText.Visibility = Visibility.Collapsed;
            _headerEditor.Visibility = Visibility.Visible;

            // SubTree capture sends every mouse press to the editor, so a press anywhere else
            // reaches HeaderEditor_PreviewMouseDown and commits the edit.
            Mouse.Capture(_headerEditor, CaptureMode.SubTree);
            _headerEditor.Focus();
            _headerEditor.SelectAll();

            // The tree, the model and this row all record edit mode in a single assignment chain
            // so they cannot disagree.
            _tree.IsNodeBeingEdited = _model.IsEditMode = _isInEditHeaderMode = true;
        }

        /// <summary>
        /// Leaves rename mode; when several triggers (Enter, focus loss, an outside click) arrive,
        /// only the first one has an effect.
        /// </summary>
        private void EndEditHeader(bool save)
        {
            if (_isInEditHeaderMode)
            {
                // Flags are cleared before capture is released and the editor is hidden, so focus
                // or capture handlers fired by those steps find edit mode already off.
                _tree.IsNodeBeingEdited = _model.IsEditMode = _isInEditHeaderMode = false;
                _headerEditor.ReleaseMouseCapture();
                _headerEditor.Visibility = Visibility.Collapsed;
                _headerText.Visibility = Visibility.Visible;
                // The text is trimmed: "  Roads " is saved as "Roads". An empty or whitespace-only
                // result, or a cancel, restores HeaderBeforeEdit and raises no event.
                string text = _headerEditor.Text.Trim();
                if (save && !string.IsNullOrEmpty(text))
                {
                    _model.Header = text;
                    // NodeHeaderEdited is raised for any non-empty commit, even when the text
                    // equals the old header.
                    RaiseEvent(new Common.Types.TreeEventArgs(NodeHeaderEditedEvent, _model));
                }
                else
                {
                    _model.Header = _model.HeaderBeforeEdit;
                }
            }
        }

        /// <summary>
        /// Sets the railing border of a highlighted row. Top and bottom are 1 by default, but the
        /// top edge is dropped to 0 when the row directly above is drawn as selected. A row that is
        /// not highlighted reverts to the template's thickness.
        /// </summary>
        private void DetermineRailing(bool checkOnHighlighted)
        {
            if (_railing != null)
            {
                if (IsHighlighted)
                {
                    // A highlighted row that is itself selected always keeps both edges.
                    if (_model.IsSelected)
                        _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                    else
                    {
                        BaseTreeModel tree;
                        int index;
                        if (_model.ParentNode == null)
                        {
                            tree = _tree.DataContext as BaseTreeModel;
                            // Root rows compare with the previous root item. An index of 0, or -1
                            // when the model is not in the list, keeps both edges.
                            index = tree.Items.IndexOf(_model);
                            if (index > 0)
                            {
                                if (tree.Items[index - 1].IsSelected)
                                    _railing.BorderThickness = new Thickness(0, 0, 0, 1);
                                else _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                            }
                            else
                            {
                                _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                            }
                        }
                        else
                        {
                            index = _model.ParentNode.Items.IndexOf(_model);
                            if (index > 0)
                            {
                                // && binds tighter than ||. The top edge is dropped when the
                                // previous sibling is selected and collapsed, or when it reports
                                // IsLastChildSelectionVisible. For example, with siblings A and B
                                // where A is selected and collapsed and B is highlighted, B gets
                                // Thickness(0,0,0,1).
                                if (_model.ParentNode.Items[index - 1].IsSelected &&
                                        !_model.ParentNode.Items[index - 1].IsExpanded ||
                                    _model.ParentNode.Items[index - 1].IsLastChildSelectionVisible)
                                    _railing.BorderThickness = new Thickness(0, 0, 0, 1);
                                else _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                            }
                            else
                            {
                                // The first child sits directly under its parent, so a selected
                                // parent removes its top edge.
                                if (_model.ParentNode.IsSelected)
                                    _railing.BorderThickness = new Thickness(0, 0, 0, 1);
                                else _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                            }
                        }
                    }
                }
                else
                {
                    // Clearing the local value lets the template's border thickness apply again.
                    _railing.ClearValue(Control.BorderThicknessProperty);
                    if (checkOnHighlighted)
                    {
                        // With checkOnHighlighted set, a change on this row may alter its
                        // highlighted neighbour's top edge, so that row is recomputed too, with
                        // false to stop the recursion.
                        if (_tree.HighlightedNode != null)
                            _tree.HighlightedNode.DetermineRailing(false);
                    }
                }
            }
        }


        /// <summary>
        /// Fills the selector menus and attaches all handlers. It runs from the parent's
        /// PrepareContainerForItemOverride and again from Loaded. Menus are emptied before they are
        /// refilled, and most handlers are removed before they are added, so a repeated call does
        /// not stack menu entries or those handlers.
        /// </summary>
        internal void Subscribe()
        {
            if (_model == null)
                return;

            // Each selector menu gets four entries whose WpfCommandParams carry 0 to 3. In the
            // activity and visibility menus the first two entries are collapsed; in the projection
            // and edit-mode menus the first entry is plain and the second is collapsed, leaving
            // entries 2 and 3 visible in each menu.
            if (_activitySelector != null)
            {
                var viewModel = _activitySelector.DataContext as ModeSelectorModel;
                viewModel.RemoveItems();
                viewModel.Add(
                    new MenuItem
                    {
                        Visibility = Visibility.Collapsed,
                        CheckStyle = MenuItemStyleEnum.IconDecorated,
                        IconSymbol = char.ConvertFromUtf32(0xEEEE),
                        Command = new WpfCommandParams(0)
                    });
                viewModel.Add(new MenuItem
                {
                    Visibility = Visibility.Collapsed,
                    CheckStyle = MenuItemStyleEnum.IconDecorated,
                    IconSymbol = char.ConvertFromUtf32(0xEB6C),
                    ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.FeatureTree_AttrIndeterminate, "Braverio")),
                    Command = new WpfCommandParams(1)
                });
                viewModel.Add(new MenuItem
                {
                    CheckStyle = MenuItemStyleEnum.IconDecorated,
                    IconSymbol = char.ConvertFromUtf32(0xE84D),
                    ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.FeatureTree_AttrActive, "Braverio")),
                    Command = new WpfCommandParams(2)
                });
                viewModel.Add(new MenuItem
                {
                    CheckStyle = MenuItemStyleEnum.IconDecorated,
                    IconSymbol = char.ConvertFromUtf32(0xE84E),
                    ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.FeatureTree_AttrBackground, "Braverio")),
                    Command = new WpfCommandParams(3)
                });

                // The selector's value is seeded from the model before the TwoWay binding is set,
                // so it shows the right state at once.
                viewModel.EnumValue = _model.Activity;

                // The TwoWay binding writes a selection made in the selector back to the model's
                // Activity property.
                var binding = new Binding("Activity") { Source = DataContext, Mode = BindingMode.TwoWay };
                _activitySelector.SetBinding(ModeSelectorButton.SelectedValueProperty, binding);
            }

            // The edit-mode menu lives on the model itself, so it is filled even when the row has
            // no selector part in its template.
            if (_model.EditMode != null)
            {
                _model.EditMode.RemoveItems();
                _model.EditMode.Add(
                    new MenuItem
                    {
                        Command = new WpfCommandParams(0)
                    });
                _model.EditMode.Add(
                    new MenuItem
                    {
                        CheckStyle = MenuItemStyleEnum.IconDecorated,
                        IconSymbol = char.ConvertFromUtf32(0xEB6F),
                        Command = new WpfCommandParams(1),
                        Visibility = Visibility.Collapsed
                    });
                _model.EditMode.Add(
                    new MenuItem
                    {
                        ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.FeatureTree_AttrEditable, "Braverio")),
                        CheckStyle = MenuItemStyleEnum.IconDecorated,
                        IconSymbol = char.ConvertFromUtf32(0xE57D),
                        Command = new WpfCommandParams(2)
                    });
                _model.EditMode.Add(
                    new MenuItem
                    {
                        ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.FeatureTree_AttrEditableNot, "Braverio")),
                        CheckStyle = MenuItemStyleEnum.IconDecorated,
                        IconSymbol = char.ConvertFromUtf32(0xE57C),
                        Command = new WpfCommandParams(3)
                    });
            }

            if (_projectionSelector != null)
            {
                var viewModel = _projectionSelector.DataContext as ModeSelectorModel;
                viewModel.RemoveItems();
                viewModel.Add(new MenuItem { Command = new WpfCommandParams(0) });
                viewModel.Add(new MenuItem
                {
                    CheckStyle = MenuItemStyleEnum.IconDecorated,
                    IconSymbol = char.ConvertFromUtf32(0xEB6E),
                    Command = new WpfCommandParams(1),
                    Visibility = Visibility.Collapsed
                });
                viewModel.Add(new MenuItem
                {
                    ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.FeatureTree_AttrProjOn, "Braverio")),
                    CheckStyle = MenuItemStyleEnum.IconDecorated,
                    IconSymbol = char.ConvertFromUtf32(0xE577),
                    Command = new WpfCommandParams(2)
                });
                viewModel.Add(new MenuItem
                {
                    ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.FeatureTree_AttrProjOff, "Braverio")),
                    CheckStyle = MenuItemStyleEnum.IconDecorated,
                    IconSymbol = char.ConvertFromUtf32(0xE576),
                    Command = new WpfCommandParams(3)
                });

                // As with Activity, the value is seeded first and then bound TwoWay to
                // ProjectionMode.
                viewModel.EnumValue = _model.ProjectionMode;

                var binding = new Binding("ProjectionMode") { Source = DataContext, Mode = BindingMode.TwoWay };
                _projectionSelector.SetBinding(ModeSelectorButton.SelectedValueProperty, binding);
            }

            if (_visibilitySelector != null)
            {
                var viewModel = _visibilitySelector.DataContext as ModeSelectorModel;
                viewModel.RemoveItems();
                viewModel.Add(new MenuItem
                {
                    Visibility = Visibility.Collapsed,
                    CheckStyle = MenuItemStyleEnum.IconDecorated,
                    IconSymbol = char.ConvertFromUtf32(0xEEEE),
                    Command = new WpfCommandParams(0)
                });
                viewModel.Add(new MenuItem
                {
                    Visibility = Visibility.Collapsed,
                    CheckStyle = MenuItemStyleEnum.IconDecorated,
                    IconSymbol = char.ConvertFromUtf32(0xEB6B),
                    ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.FeatureTree_AttrIndeterminate, "Braverio")),
                    Command = new WpfCommandParams(1)
                });
                viewModel.Add(new MenuItem
                {
                    CheckStyle = MenuItemStyleEnum.IconDecorated,
                    IconSymbol = char.ConvertFromUtf32(0xE866),
                    ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.FeatureTree_AttrVisible, "Braverio")),
                    Command = new WpfCommandParams(2)
                });
                viewModel.Add(new MenuItem
                {
                    CheckStyle = MenuItemStyleEnum.IconDecorated,
                    IconSymbol = char.ConvertFromUtf32(0xE865),
                    ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.FeatureTree_AttrInvisible, "Braverio")),
                    Command = new WpfCommandParams(3)
                });

                // The visibility selector only receives the model's current EnumValue here; no
                // binding to the model is set up in this method.
                viewModel.EnumValue = _model.VisibilityMode.EnumValue;
            }

            // Handlers are attached only once the owning tree is known, because several of them
            // use _tree.
            if (_tree != null)
            {
                RequestBringIntoView -= OnRequestBringIntoView;
                RequestBringIntoView += OnRequestBringIntoView;

                _model.PropertyChanged -= Model_PropertyChanged;
                _model.PropertyChanged += Model_PropertyChanged;

                if (_attributesGrid != null)
                {
                    _attributesGrid.MouseLeftButtonDown -= AttributesGrid_MouseLeftButtonDown;
                    _attributesGrid.MouseLeftButtonDown += AttributesGrid_MouseLeftButtonDown;
                    _attributesGrid.MouseRightButtonDown -= AttributesGrid_MouseRightButtonDown;
                    _attributesGrid.MouseRightButtonDown += AttributesGrid_MouseRightButtonDown;
                    _attributesGrid.MouseRightButtonUp -= AttributesGrid_MouseRightButtonUp;
                    _attributesGrid.MouseRightButtonUp += AttributesGrid_MouseRightButtonUp;
                }
                if (_itemHeader != null)
                {
                    _itemHeader.MouseLeftButtonDown -= Header_MouseLeftButtonDown;
                    _itemHeader.MouseLeftButtonDown += Header_MouseLeftButtonDown;
                    _itemHeader.MouseMove -= ItemHeader_MouseMove;
                    _itemHeader.MouseMove += ItemHeader_MouseMove;
                }
                if (_headerEditor != null)
                {
                    _headerEditor.PreviewMouseDown -= HeaderEditor_PreviewMouseDown;
                    _headerEditor.PreviewMouseDown += HeaderEditor_PreviewMouseDown;
                    _headerEditor.PreviewLostKeyboardFocus -= HeaderEditor_PreviewLostKeyboardFocus;
                    _headerEditor.PreviewLostKeyboardFocus += HeaderEditor_PreviewLostKeyboardFocus;

                    // LostMouseCapture is an attached Mouse event, so it is attached through the
                    // Mouse helper rather than a CLR event.
                    Mouse.AddLostMouseCaptureHandler(_headerEditor, HeaderEditor_LostMouseCapture);
                }

                if (_errorIndicator != null)
                {
                    _errorIndicator.MouseDown -= ErrorIndicator_MouseDown;
                    _errorIndicator.MouseDown += ErrorIndicator_MouseDown;
                }

                // Toggle buttons inside the row raise Property.CommandExecutedEvent;
                // CommandExecuted turns it into NodeStateCommand.
                if (_commandExecuted == null)
                    _commandExecuted = CommandExecuted;
                RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                AddHandler(Property.CommandExecutedEvent, _commandExecuted);

                // FeedbackDrag's events are static, so every subscribed row receives every drag
                // callback until Unsubscribe removes it.
                FeedbackDrag.DragMove -= FeedbackDrag_DragMove;
                FeedbackDrag.DragMove += FeedbackDrag_DragMove;
                FeedbackDrag.Drop -= FeedbackDrag_Drop;
                FeedbackDrag.Drop += FeedbackDrag_Drop;
                FeedbackDrag.DragInterrupted -= FeedbackDrag_DragInterrupted;
                FeedbackDrag.DragInterrupted += FeedbackDrag_DragInterrupted;

                ToolTipOpening -= Node_ToolTipOpening;
                ToolTipOpening += Node_ToolTipOpening;

                // A theme change recomputes the model's icon brush through TargetBrushChanged.
                GuiThemes.ThemesHelper.UnsubscribeOnThemeChanged(TargetBrushChanged);
                GuiThemes.ThemesHelper.SubscribeOnThemeChanged(TargetBrushChanged);
            }
        }

        /// <summary>
        /// Detaches what Subscribe attached. Removing a handler that was never added has no effect,
        /// so this can run even for a row that was never fully subscribed. Menus and bindings are
        /// left in place.
        /// </summary>
        internal void Unsubscribe()
        {
            RequestBringIntoView -= OnRequestBringIntoView;

            if (_model != null)
                _model.PropertyChanged -= Model_PropertyChanged;

            if (_attributesGrid != null)
            {
                _attributesGrid.MouseLeftButtonDown -= AttributesGrid_MouseLeftButtonDown;
                _attributesGrid.MouseRightButtonDown -= AttributesGrid_MouseRightButtonDown;
                _attributesGrid.MouseRightButtonUp -= AttributesGrid_MouseRightButtonUp;
            }

            if (_itemHeader != null)
            {
                _itemHeader.MouseLeftButtonDown -= Header_MouseLeftButtonDown;
                _itemHeader.MouseMove -= ItemHeader_MouseMove;
            }

            if (_headerEditor != null)
            {
                _headerEditor.PreviewMouseDown -= HeaderEditor_PreviewMouseDown;
                _headerEditor.PreviewLostKeyboardFocus -= HeaderEditor_PreviewLostKeyboardFocus;

                Mouse.RemoveLostMouseCaptureHandler(_headerEditor, HeaderEditor_LostMouseCapture);
            }

            if (_errorIndicator != null)
                _errorIndicator.MouseDown -= ErrorIndicator_MouseDown;

            if (_commandExecuted != null)
                RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);

            FeedbackDrag.DragMove -= FeedbackDrag_DragMove;
            FeedbackDrag.Drop -= FeedbackDrag_Drop;
            FeedbackDrag.DragInterrupted -= FeedbackDrag_DragInterrupted;

            ToolTipOpening -= Node_ToolTipOpening;

            GuiThemes.ThemesHelper.UnsubscribeOnThemeChanged(TargetBrushChanged);
        }

        /// <summary>
        /// Once unloaded, the row stops reacting and is dropped from the tree's set of loaded
        /// nodes.
        /// </summary>
        private void LayersTreeItem_Unloaded(object sender, RoutedEventArgs e)
        {
            Unsubscribe();

            if (_tree != null)
                _tree.RemoveLoadedNode(this);
        }

        /// <summary>
        /// Resolves the owning tree, registers with it, gives the row a Uid once, and then
        /// subscribes. Disconnected containers are skipped.
        /// </summary>
        private void LayersTreeItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (BindingOperations.DisconnectedSource == DataContext)
                return;

            // A root row (no ParentNode) searches up the visual tree for the LayersTree. A nested
            // row copies _tree from its nearest parent row; if that parent has no tree yet, this
            // row stays unregistered and Subscribe is not called here.
            if (_model.ParentNode == null)
                _tree = VisualTreeHelper.GetParent<LayersTree>(this, null);
            else
            {
                var test = VisualTreeHelper.GetParent<LayersTreeItem>(this, null);
                if (test != null)
                    _tree = test._tree;
            }

            if (_tree != null)
            {
                _tree.AddLoadedNode(this);
                
                // A row that loads already selected becomes the anchor for Shift selections.
                if (_model.IsSelected)
                    _tree.WithoutShiftSelectedNode = _model;

                //Последующая работа, которая должна выполняться для всех нод, но один раз:
                //считываем из дерева, для которого загружается нода, concatenated uid,
                //сохраняем его для ноды (для того, чтоб высчитать вычислимый уникальный seed)

                if (string.IsNullOrEmpty(Uid))
                {
                    // Uid is assigned only while it is empty, so reloading a row keeps its first
                    // value. For example, if NextItemUid yields 7 and a leading separator is
                    // needed, the Uid is "|TreeItem7|".
                    string separator = string.Empty;
                    if (IsNeedFirstSeparator())
                        separator = "|";

                    string tmpUid = $"{separator}TreeItem{_tree.NextItemUid}|";
                    Uid = tmpUid;
                }
                Subscribe();
            }
            // Runs even when no tree was found, so the icon brush matches the current theme from
            // the start.
            TargetBrushChanged(null, null);
        }

        /// <summary>
        /// A leading "|" is needed when the row is inside a ContentDialog or a RoamingTree, or when
        /// the tree's own Uid already ends with "|".
        /// </summary>
        private bool IsNeedFirstSeparator()
        {
            return VisualTreeHelper.GetParent<Dialogs.ContentDialog>(this, null) != null  ||
                   VisualTreeHelper.GetParent<RoamingTree>(this, null) != null ||
                   _tree.Uid.EndsWith("|");
        }

        /// <summary>
        /// Commits the edit when focus leaves the editor, except while the editor's context menu is
        /// open. With no context menu at all, the lifted comparison null == false is false, so this
        /// path does nothing.
        /// </summary>
        private void HeaderEditor_PreviewLostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            if (_headerEditor?.ContextMenu?.IsOpen == false)
                EndEditHeader(true);
        }

        /// <summary>
        /// Keeps rename mode holding the mouse. Capture is taken back when it is lost while the
        /// pointer is over the editor with its menu closed, or when the loss comes from the
        /// editor's context menu, in which case focus also returns to the editor.
        /// </summary>
        private void HeaderEditor_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (_headerEditor?.ContextMenu?.IsOpen == false && _headerEditor.IsMouseOverThis())
                Mouse.Capture(_headerEditor, CaptureMode.SubTree);
            else if (e.OriginalSource == _headerEditor?.ContextMenu)
            {
                Mouse.Capture(_headerEditor, CaptureMode.SubTree);
                _headerEditor?.Focus();
            }
        }

        /// <summary>
        /// Commits when keyboard focus leaves the whole row, not just the editor. The same
        /// context-menu condition applies, and EndEditHeader does nothing outside edit mode.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (_headerEditor?.ContextMenu?.IsOpen == false && !this.IsKeyboardFocusWithin)
                EndEditHeader(true);
        }

        /// <summary>
        /// Because the editor holds SubTree capture, presses outside it arrive here too, and any
        /// press not over the editor commits the edit.
        /// </summary>
        private void HeaderEditor_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_headerEditor.IsMouseOverThis())
                EndEditHeader(true);
        }

        /// <summary>
        /// Tracks the pointer in screen coordinates while the left button is held after a press on
        /// this row. Movement beyond the threshold on either axis starts a drag. For example, with
        /// a threshold of 4, a start at (100,100) and a move to (103,105) differ by 5 in Y and
        /// raise NodeDragStarted.
        /// </summary>
        private void ItemHeader_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_isLmbDownOnThisNode && e.LeftButton == MouseButtonState.Pressed)
            {
                var position = e.GetPosition(this);
                if (_dragTrigger == null)
                {
                    _dragTrigger = PointToScreen(position);
                }
                else
                {
                    var currPos = PointToScreen(position);
                    if (Math.Abs(_dragTrigger.Value.X - currPos.X) > _dragTriggerTreshold ||
                            Math.Abs(_dragTrigger.Value.Y - currPos.Y) > _dragTriggerTreshold)
                    {
                        _dragTrigger = null;
                        // IsDragPermitted is reset to null before the event, so a listener that
                        // sets it to true produces a change, and Model_PropertyChanged then calls
                        // Undock.
                        _model.IsDragPermitted = null;
                        // This row's model is passed in both model slots, along with the tree's
                        // accented nodes and whether Ctrl is held.
                        RaiseEvent(new TreeDragEventArgs(NodeDragStartedEvent, 
                                                         _model, 
                                                         _model, 
                                                         _tree.AccentedNodes,
                                                         Keyboard.Modifiers.HasFlag(ModifierKeys.Control)));
                    }
                }
            }
        }

        /// <summary>
        /// Lets the header tooltip open only when the header text runs past the tree's right edge,
        /// the pointer is over the row, and the pointer is not over the attribute buttons. For
        /// example, a header ending at x=320 in a 300-wide tree shows its tooltip. If the transform
        /// fails, the tooltip is not blocked.
        /// </summary>
        private void Node_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (_headerText.TransformToAncestor(_tree).TryTransform(new Point(_headerText.ActualWidth, 0), out var nameEndPoint))
            {
                if (nameEndPoint.X <= _tree.ActualWidth || 
                    !((FrameworkElement)sender).IsMouseOverThis() || 
                    _attributesGrid.IsMouseOverThis())
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Marks every CommandExecuted event handled at this row, so it goes no further. Only
        /// events whose original source is a toggle button are forwarded, as NodeStateCommand
        /// carrying the WParam of that button's command.
        /// </summary>
        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (e.OriginalSource is UIControls.ToggleButtonBase senderModel)
                RaiseEvent(
                    new TreeStateEventArgs(
                        NodeStateCommandEvent, _model, ((StateAwareModel)senderModel.DataContext).Command.WParam));
        }

        /// <summary>
        /// The indicator reacts only when the model has an error. Otherwise the press is left
        /// unhandled and continues to the row.
        /// </summary>
        private void ErrorIndicator_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_model.HasError)
            {
                e.Handled = true;
                RaiseEvent(new Common.Types.TreeEventArgs(ErrorDescriptionInvokedEvent, _model));
            }
        }


        #region ******************************************************* Верный цвет заднего фона иконки

        /// <summary>
        /// Called on theme changes and once at the end of Loaded, so the model recomputes its icon
        /// brush.
        /// </summary>
        private void TargetBrushChanged(object sender, EventArgs e)
        {
            _model.UpdateIconBrush();
        }

        #endregion

        #region ******************************************************* Реакция на перетаскивание/kd/ku

        /// <summary>
        /// Runs on every subscribed row for each drag movement. Hidden rows return without touching
        /// their state. Every reason to ignore the move resets the row's backgrounds and sets
        /// DropPermission to Undefined, so a later entry starts negotiation afresh.
        /// </summary>
        private void FeedbackDrag_DragMove(Point cursorScreenCoordinates)
        {
            if (!IsVisible)
                return;
            // No roaming window means the drag was not started through Undock.
            if (FeedbackDrag.RoamingWindow == null)
            {
                _expanderButton.ClearValue(Control.BackgroundProperty);
                _itemHeader.ClearValue(Control.BackgroundProperty);
                _errorIndicator.ClearValue(Control.BackgroundProperty);
                _model.DropPermission = DropPermissionEnum.Undefined;
                return; //Свое перетаскивание, т.е. FeedbackDrag.DragMove не оповещалась
            }
            
            // Rows in a different window from the roaming window's layout manager do not take part
            // in the drop.
            if ((Window.GetWindow(this) as IWindow).WindowLayoutManager.Id != FeedbackDrag.RoamingWindow.WindowLayoutManager.Id)
            {
                _expanderButton.ClearValue(Control.BackgroundProperty);
                _itemHeader.ClearValue(Control.BackgroundProperty);
                _errorIndicator.ClearValue(Control.BackgroundProperty);
                _model.DropPermission = DropPermissionEnum.Undefined;
                return; //Перетаскиваение в другое окно 
            }
            
            var tag = FeedbackDrag.RoamingWindow.Content as DraggedNode;
            if (tag == null)
            {
                _expanderButton.ClearValue(Control.BackgroundProperty);
                _itemHeader.ClearValue(Control.BackgroundProperty);
                _errorIndicator.ClearValue(Control.BackgroundProperty);
                _model.DropPermission = DropPermissionEnum.Undefined;
                return; //Что-то незнакомое перетаскивается, т.е. FeedbackDrag.DragMove не оповещалась
            }

            if (BindingOperations.DisconnectedSource == DataContext)
            {
                _expanderButton.ClearValue(Control.BackgroundProperty);
                _itemHeader.ClearValue(Control.BackgroundProperty);
                _errorIndicator.ClearValue(Control.BackgroundProperty);
                _model.DropPermission = DropPermissionEnum.Undefined;
                return; //Нода еще не была инициализирована
            }

            // Only the row's own header band counts as a hit: the cursor must be within the row's
            // width and between y=1 and the row height minus its children's height. For example,
            // with a height of 120 and children taking 96, y must lie between 1 and 24.
            var pt = this.PointFromScreen(new Point(cursorScreenCoordinates.X, cursorScreenCoordinates.Y));
            if (pt.X >= 0 && pt.X <= ActualWidth 
                    && pt.Y >= 1 && pt.Y <= ActualHeight - _itemsPresenter.ActualHeight)
            {
                // The row's top-left corner in tree coordinates decides auto-scrolling. A top
                // within 50 of the tree's top calls ScrollDown, and one within 50 of its bottom
                // calls ScrollUp.
                var treePoint = TransformToAncestor(_tree).Transform(new Point(0, 0));
                if (treePoint.Y < _AUTO_SCROLL_TRESHOLD)
                     _tree.ScrollDown();
                else if (treePoint.Y > _tree.ActualHeight - _AUTO_SCROLL_TRESHOLD)
                     _tree.ScrollUp();

                // The first move over the header sets DropPermission to Expected and raises
                // NodeDragOver once. Later moves show whatever permission the model holds by then.
                if (_model.DropPermission == DropPermissionEnum.Undefined)
                {
                    _model.DropPermission = DropPermissionEnum.Expected;
                    RaiseEvent(new TreeDragEventArgs(
                                    NodeDragOverEvent, 
                                    _model, 
                                    tag.DataContext as ExplorerTreeItemModel,
                                    null,
                                    Keyboard.Modifiers.HasFlag(ModifierKeys.Control)));
                    return; //Приготовились отображать индикатор
                }

                // Forbidden paints the error brush and clears the payload's Tag. The error
                // indicator keeps its own background when the model already has an error.
                if (_model.DropPermission == DropPermissionEnum.Forbidden)
                {
                    var brush = this.FindResource("PopupErrorBckgndBrush") as Brush;
                    if (!_model.HasError) _errorIndicator.Background = brush;
                    _expanderButton.Background = _itemHeader.Background = brush; //Перетащить в данную ноду нельзя
                    tag.Tag = null;
                }
                else if (_model.DropPermission == DropPermissionEnum.Into)
                {
                    // Into paints the allowed brush and leaves the payload's Tag as it is.
                    var brush = this.FindResource("TreeDropAllowedBrush") as Brush;
                    if (!_model.HasError) _errorIndicator.Background = brush;
                    _expanderButton.Background = _itemHeader.Background = brush; //Перетаскивание в данную ноду возможно
                }
                else
                {
                    // Any other permission, Expected included, clears the Tag and the
                    // highlighting.
                    tag.Tag = null;
                    _expanderButton.ClearValue(Control.BackgroundProperty);
                    _itemHeader.ClearValue(Control.BackgroundProperty);
                    _errorIndicator.ClearValue(Control.BackgroundProperty);
                }
            }
            else
            {
                // Leaving the header band resets the row, so coming back raises NodeDragOver
                // again.
                _expanderButton.ClearValue(Control.BackgroundProperty);
                _itemHeader.ClearValue(Control.BackgroundProperty);
                _errorIndicator.ClearValue(Control.BackgroundProperty);
                _model.DropPermission = DropPermissionEnum.Undefined; 
            }
        }

        /// <summary>
        /// Runs on every subscribed row when the dragged window is dropped. The permission is reset
        /// even for hidden rows, but only the visible row whose header band lies under the cursor
        /// closes the window and raises NodeDropped.
        /// </summary>
        private void FeedbackDrag_Drop(Point cursorScreenCoordinates)
        {
            _model.DropPermission = DropPermissionEnum.Undefined;
            if (!IsVisible)
                return;
            if (FeedbackDrag.RoamingWindow != null
                && (Window.GetWindow(this) as IWindow).WindowLayoutManager.Id == FeedbackDrag.RoamingWindow.WindowLayoutManager.Id)
            {
                var dragged = FeedbackDrag.RoamingWindow.Content as DraggedNode;
                // Disconnected containers are skipped here in the same way as in
                // FeedbackDrag_DragMove.
                if (dragged != null && BindingOperations.DisconnectedSource != DataContext)
                {
                    var pt = PointFromScreen(new Point(cursorScreenCoordinates.X, cursorScreenCoordinates.Y));
                    if (pt.X >= 0 && pt.X <= ActualWidth 
                            && pt.Y >= 1 && pt.Y <= ActualHeight - _itemsPresenter.ActualHeight)
                    {
                        if (GuiSettings.ProductInfo.IsTestMode)
                        {
                            // In test mode the drop is recorded once the roaming window has
                            // actually closed.
                            FeedbackDrag.RoamingWindow.Closed += (sen, eArg) => { Recorder.Instance.AddTreeNodeDropAction(this); };
                        }
                        // The window is closed before NodeDropped is raised. The event carries
                        // this row's model as the target and the dragged DataContext as the
                        // source.
                        FeedbackDrag.CloseRoamingWindow(_tree);
                        RaiseEvent(new TreeDragEventArgs(NodeDroppedEvent,
                                                         _model, 
                                                         dragged.DataContext as BaseTreeItem,
                                                         null));

                    }
                }
            }

            // Drop highlighting is cleared on every visible row, whether it received the drop or
            // not.
            _expanderButton.ClearValue(Control.BackgroundProperty);
            _itemHeader.ClearValue(Control.BackgroundProperty);
            _errorIndicator.ClearValue(Control.BackgroundProperty);
        }

        /// <summary>
        /// A cancelled drag resets permission and highlighting on every subscribed row, hidden ones
        /// included.
        /// </summary>
        private void FeedbackDrag_DragInterrupted()
        {
            _model.DropPermission = DropPermissionEnum.Undefined;
            _expanderButton.ClearValue(Control.BackgroundProperty);
            _itemHeader.ClearValue(Control.BackgroundProperty);
            _errorIndicator.ClearValue(Control.BackgroundProperty);
        }

        #endregion

        #region ******************************************************* Атрибуты

        /// <summary>
        /// The three attribute-grid handlers mark the mouse events from the selector buttons as
        /// handled. Handlers further up that ignore handled events therefore do not treat a
        /// selector click as a row selection or as a context-menu request.
        /// </summary>
        private void AttributesGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void AttributesGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void AttributesGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        #endregion

        #region ******************************************************* Заголовок

        /// <summary>
        /// ClickCount above 1 counts as a double click, so triple clicks do too. A double click on
        /// the glyph raises NodeIconDoubleClick. Anywhere else on the header it raises
        /// NodeDoubleClick and sets _isDblClicked so the following release does not select. Double
        /// clicks are ignored during rename.
        /// </summary>
        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1 && !_isInEditHeaderMode)
            {
                if (_headerGlyph.IsMouseOver)
                {
                    RaiseEvent(new Common.Types.TreeEventArgs(NodeIconDoubleClickEvent, _model));
                    e.Handled = true;
                }
                else if (_itemHeader.IsMouseOver)
                {
                    RaiseEvent(new Common.Types.TreeEventArgs(NodeDoubleClickEvent, _model));
                    _isDblClicked = true;
                    e.Handled = true;
                }
            }
            else
            {
                // Any single press clears a double-click mark left over from an earlier click.
                _isDblClicked = false;
            }
        }

        #endregion

        #region ******************************************************* События модели

        /// <summary>
        /// Reacts to requests placed on the model by outside listeners: a drag decision, the start
        /// of a rename, and a bad-selection notice.
        /// </summary>
        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (string.CompareOrdinal(e.PropertyName, "IsDragPermitted") == 0)
            {
                if (_tree != null && _tree.IsVisible)
                {
                    _isLmbDownOnThisNode = false;   // Нет необходимости посылать запрос
                                                    // на выделение ноды всем нодам дерева
                    if (_model.IsDragPermitted == true)
                        Undock();
                    _model.IsDragPermitted = null;
                }
            }
            else if (string.CompareOrdinal(e.PropertyName, "IsHeaderEditModeStarted") == 0)
            {
                // Rename starts only while the tree is visible.
                if (_tree != null && _tree.IsVisible)
                    BeginEditHeader();
            }
            else if (string.CompareOrdinal(e.PropertyName, "NotifyBadSelection") == 0)
            {
                // The notice is set back to false as soon as it is seen true.
                if (_model.NotifyBadSelection)
                    _model.NotifyBadSelection = false;
            }
        }

        #endregion

        /// <summary>
        /// While the tree model's LockBringIntoView is set, bring-into-view requests from this row
        /// are cancelled. OnKeyDown lifts the lock around Up and Down navigation.
        /// </summary>
        private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            if (((BaseTreeModel)_tree.DataContext).LockBringIntoView)
                e.Handled = true;
        }

        /// <summary>
        /// False only for an accented row pressed without Shift. For example, a plain click on an
        /// accented row defers its selection, while a Shift+click on the same row selects at once.
        /// </summary>
        private bool AllowedSelectEventOnMouseDown()
        {
            if (_model.IsAccented && !Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                return false;

            return true;
        }

        /// <summary>
        /// Hint for test tooling; it is also used as the ParentHint of the attribute selectors.
        /// </summary>
        public string GetHint()
        {
            return Header.ToString();
        }
    }
}
