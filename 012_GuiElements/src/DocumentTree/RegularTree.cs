/*
 * A WPF TreeView subclass that takes a FeatureTreeModel from its DataContext, creates
 * RegularTreeItem containers, keeps a list of the loaded ones and scrolls model nodes into view by
 * walking the virtualizing panels one level at a time. For rollback trees it places a splitter
 * (the fin) and a ghost border from a container's offset inside the scroll viewer, and raises
 * routed events when the user sets a new fin. It also connects a search locator and filter from
 * its template, and sends toolbar button commands either into tree-level routed events or into a
 * global command. Overlay trees animate their background. SubscribeEvents always unsubscribes
 * first, so calls from both OnApplyTemplate and Loaded leave one subscription each, and Unloaded
 * removes them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Docking;
using GuiElements.Docking.Model;
using GuiElements.GuiSettings;
using GuiElements.UIControls.ComboBoxSearch;
using GuiElements.Utils.Events;
using GuiThemes;
using GuiUtils.Test;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Hosts the feature tree. Its static attached flags are inheritable, so item templates can
    /// read the tree's feature switches from any descendant element.
    /// </summary>
    internal class RegularTree: TreeView
    {
        #region routed commands

        /// <summary>
        /// All of these events bubble, so a handler on any ancestor of the tree receives them. They
        /// are raised from key handling, fin interaction and toolbar command routing further down.
        /// </summary>
        public static readonly RoutedEvent ToolBarCommandEvent = EventManager.RegisterRoutedEvent("ToolBarCommand", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTree));
        public static readonly RoutedEvent ToolBarCommandCanExecEvent = EventManager.RegisterRoutedEvent("ToolBarCommandCanExec", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTree));
        public static readonly RoutedEvent TreeCompositionChangedEvent = EventManager.RegisterRoutedEvent("TreeCompositionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTree));
        /// <summary>
        /// This event is registered under the routed name FinSet and is exposed through the FinSet
        /// CLR event below.
        /// </summary>
        public static readonly RoutedEvent RollbackFinStepEvent = EventManager.RegisterRoutedEvent("FinSet", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTree));
        public static readonly RoutedEvent RollbackFinSetEvent = EventManager.RegisterRoutedEvent("RollbackFinSet", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTree));
        public static readonly RoutedEvent NodeHeaderEditRequestEvent = EventManager.RegisterRoutedEvent("NodeHeaderEditRequest", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTree));

        public event RoutedEventHandler TreeCompositionChanged
        {
            add { AddHandler(TreeCompositionChangedEvent, value); }
            remove { RemoveHandler(TreeCompositionChangedEvent, value); }
        }

        public event RoutedEventHandler ToolBarCommand
        {
            add { AddHandler(ToolBarCommandEvent, value); }
            remove { RemoveHandler(ToolBarCommandEvent, value); }
        }

        public event RoutedEventHandler ToolBarCommandCanExec
        {
            add { AddHandler(ToolBarCommandCanExecEvent, value); }
            remove { RemoveHandler(ToolBarCommandCanExecEvent, value); }
        }

        public event RoutedEventHandler FinSet
        {
            add { AddHandler(RollbackFinStepEvent, value); }
            remove { RemoveHandler(RollbackFinStepEvent, value); }
        }

        public event RoutedEventHandler RollbackFinSet
        {
            add { AddHandler(RollbackFinSetEvent, value); }
            remove { RemoveHandler(RollbackFinSetEvent, value); }
        }

        public event RoutedEventHandler NodeHeaderEditRequest
        {
            add { AddHandler(NodeHeaderEditRequestEvent, value); }
            remove { RemoveHandler(NodeHeaderEditRequestEvent, value); }
        }

        #endregion


        #region ctr

        /// <summary>
        /// Setting the default style key makes the theme style for RegularTree apply instead of the
        /// TreeView style. Every attached flag is registered with Inherits, so a value set on the
        /// tree reaches all of its item containers, and with AffectsRender, so a change redraws
        /// them. The defaults are true for the feature toggles and op numbers, and false for the
        /// PLM flags, IsOverlay and AttributesVisible.
        /// </summary>
        static RegularTree()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RegularTree), new FrameworkPropertyMetadata(typeof(RegularTree)));
            IsFinLegitProperty = DependencyProperty.RegisterAttached("IsFinLegit", typeof(bool), typeof(RegularTree),
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            IsLoadTypeEnabledProperty = DependencyProperty.RegisterAttached("IsLoadTypeEnabled", typeof(bool), typeof(RegularTree),
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            IsVisibilityModeEnabledProperty = DependencyProperty.RegisterAttached("IsVisibilityModeEnabled", typeof(bool), typeof(RegularTree),
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            IsEditModeEnabledProperty = DependencyProperty.RegisterAttached("IsEditModeEnabled", typeof(bool), typeof(RegularTree),
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            IsProjectionEnabledProperty = DependencyProperty.RegisterAttached("IsProjectionEnabled", typeof(bool), typeof(RegularTree),
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            IsCalcEnabledProperty = DependencyProperty.RegisterAttached("IsCalcEnabled", typeof(bool), typeof(RegularTree),
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            IsPLMChangesEnabledProperty = DependencyProperty.RegisterAttached("IsPLMChangesEnabled", typeof(bool), typeof(RegularTree),
                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            IsPLMStatusEnabledProperty = DependencyProperty.RegisterAttached("IsPLMStatusEnabled", typeof(bool), typeof(RegularTree),
                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            IsPLMSCompositionEnabledProperty = DependencyProperty.RegisterAttached("IsPLMCompositionEnabled", typeof(bool), typeof(RegularTree),
                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            IsOpNumberEnabledProperty = DependencyProperty.RegisterAttached("IsOpNumberEnabled", typeof(bool), typeof(RegularTree), 
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            IsOverlayProperty = DependencyProperty.RegisterAttached("IsOverlay", typeof(bool), typeof(RegularTree),
                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            // ToolBarItems and IsToolBarEmpty are ordinary properties of the tree itself. They are
            // not attached and do not inherit, unlike the flags above.
            ToolBarItemsProperty = DependencyProperty.Register("ToolBarItems", typeof(ObservableItemsCollection<StateAwareModel>), typeof(RegularTree), new FrameworkPropertyMetadata(null));
            IsToolBarEmptyProperty = DependencyProperty.Register("IsToolBarEmpty", typeof(bool), typeof(RegularTree), new FrameworkPropertyMetadata(default(bool)));
            OpNumberActualWidthProperty = DependencyProperty.RegisterAttached("OpNumberActualWidth", typeof(double), typeof(RegularTree),
                    new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            AttributesVisibleProperty = DependencyProperty.RegisterAttached("AttributesVisible", typeof(bool), typeof(RegularTree),
                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
        }

        /// <summary>
        /// The two command handlers are created once and kept in fields, so RemoveHandler in
        /// UnsubscribeEvents receives the same delegate instances that AddHandler registered.
        /// </summary>
        public RegularTree()
        {
            // The tree starts with a local MaxHeight of zero. OnRenderSizeChanged clears that
            // local value on the first render-size change.
            MaxHeight = 0;
            _loadedNodes = new List<RegularTreeItem>();
            _commandExecutedHandler = new RoutedEventHandler(CommandExecuted);
            _commandCanExecuteHandler = new RoutedEventHandler(CommandCanExecute);
            Loaded += new RoutedEventHandler(RegularTree_Loaded);
            Unloaded += new RoutedEventHandler(RegularTree_Unloaded);
        }

        #endregion


        #region dp

        public static readonly DependencyProperty IsFinLegitProperty;
        public static readonly DependencyProperty IsLoadTypeEnabledProperty;
        public static readonly DependencyProperty IsVisibilityModeEnabledProperty;
        public static readonly DependencyProperty IsEditModeEnabledProperty;
        public static readonly DependencyProperty IsProjectionEnabledProperty;
        public static readonly DependencyProperty IsCalcEnabledProperty;
        public static readonly DependencyProperty IsPLMChangesEnabledProperty;
        public static readonly DependencyProperty IsPLMStatusEnabledProperty;
        public static readonly DependencyProperty IsPLMSCompositionEnabledProperty;
        public static readonly DependencyProperty IsOpNumberEnabledProperty;
        public static readonly DependencyProperty IsOverlayProperty;
        public static readonly DependencyProperty ToolBarItemsProperty;
        public static readonly DependencyProperty IsToolBarEmptyProperty;
        public static readonly DependencyProperty OpNumberActualWidthProperty;
        public static readonly DependencyProperty AttributesVisibleProperty;

        #endregion


        #region fields

        private ColorAnimationUsingKeyFrames _mouseEnterTreeAnimation;
        private ColorAnimation _mouseLeaveTreeAnimation;
        /// <summary>
        /// HighlightedNode is only declared here.
        /// </summary>
        internal RegularTreeItem HighlightedNode;
        /// <summary>
        /// While this is true, OnPreviewKeyDown and OnKeyDown skip the base TreeView handling
        /// completely, so keys reach the header editor untouched.
        /// </summary>
        internal bool IsNodeBeingEdited;
        /// <summary>
        /// BringIntoView sets this during its container walk. SetFinSplitter does nothing while it
        /// is set, so ScrollChanged events raised by the walk do not move the fin.
        /// </summary>
        internal bool IsGenerating;
        private RoutedEventHandler _commandExecutedHandler;
        private RoutedEventHandler _commandCanExecuteHandler;
        private FeatureTreeModel _model;
        /// <summary>
        /// Template parts and the two nodes that anchor the fin splitter and the fin ghost. Each
        /// node is kept together with the height that SetFinSplitter and SetFinGhost add to its top
        /// offset.
        /// </summary>
        private Border _finGhost;
        private RegularTreeItem _ghostNode;
        private double _ghostNodeHeight;
        private GridSplitter _finSplitter;
        /// <summary>
        /// The FinHeight application resource, read on Loaded. Half of it is subtracted from a
        /// margin so the splitter or ghost is centred on the node's lower edge.
        /// </summary>
        private double _finSize;
        private RegularTreeItem _finiteNode;
        private double _finiteNodeHeight;
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Counter handed out by NextItemUid and reset to zero by OnTestReset.
        /// </summary>
        private int _itemUid;
        private ComboBoxSearch _locator;
        private SearchFilter _filter;
        /// <summary>
        /// Containers registered through AddLoadedNode and RemoveLoadedNode. BringIntoView and
        /// SetKeyboardFocusOnSelectedItem search this list to map a model node to its realized
        /// container.
        /// </summary>
        private List<RegularTreeItem> _loadedNodes;
        private BaseTreeItem _withoutShiftSelectedNode;

        #endregion


        #region props

        public static bool GetIsFinLegit(DependencyObject target) { return Convert.ToBoolean(target.GetValue(IsFinLegitProperty)); }
        public static void SetIsFinLegit(DependencyObject target, bool value) { target.SetValue(IsFinLegitProperty, value); }
        public static bool GetIsLoadTypeEnabled(DependencyObject target) { return Convert.ToBoolean(target.GetValue(IsLoadTypeEnabledProperty)); }
        public static void SetIsLoadTypeEnabled(DependencyObject target, bool value) { target.SetValue(IsLoadTypeEnabledProperty, value); }
        public static bool GetIsVisibilityModeEnabled(DependencyObject target) { return Convert.ToBoolean(target.GetValue(IsVisibilityModeEnabledProperty)); }
        public static void SetIsVisibilityModeEnabled(DependencyObject target, bool value) { target.SetValue(IsVisibilityModeEnabledProperty, value); }
        public static bool GetIsEditModeEnabled(DependencyObject target) { return Convert.ToBoolean(target.GetValue(IsEditModeEnabledProperty)); }
        public static void SetIsEditModeEnabled(DependencyObject target, bool value) { target.SetValue(IsEditModeEnabledProperty, value); }
        public static bool GetIsProjectionEnabled(DependencyObject target) { return Convert.ToBoolean(target.GetValue(IsProjectionEnabledProperty)); }
        public static void SetIsProjectionEnabled(DependencyObject target, bool value) { target.SetValue(IsProjectionEnabledProperty, value); }
        public static bool GetIsCalcEnabled(DependencyObject target) { return Convert.ToBoolean(target.GetValue(IsCalcEnabledProperty)); }
        public static void SetIsCalcEnabled(DependencyObject target, bool value) { target.SetValue(IsCalcEnabledProperty, value); }
        public static bool GetIsPLMChangesEnabled(DependencyObject target) { return Convert.ToBoolean(target.GetValue(IsPLMChangesEnabledProperty)); }
        public static void SetIsPLMChangesEnabled(DependencyObject target, bool value) { target.SetValue(IsPLMChangesEnabledProperty, value); }
        public static bool GetIsPLMStatusEnabled(DependencyObject target) { return Convert.ToBoolean(target.GetValue(IsPLMStatusEnabledProperty)); }
        public static void SetIsPLMStatusEnabled(DependencyObject target, bool value) { target.SetValue(IsPLMStatusEnabledProperty, value); }
        public static bool GetIsPLMCompositionEnabled(DependencyObject target) { return Convert.ToBoolean(target.GetValue(IsPLMSCompositionEnabledProperty)); }
        public static void SetIsPLMCompositionEnabled(DependencyObject target, bool value) { target.SetValue(IsPLMSCompositionEnabledProperty, value); }
        public static bool GetIsOpNumberEnabled(DependencyObject target) { return Convert.ToBoolean(target.GetValue(IsOpNumberEnabledProperty)); }
        public static void SetIsOpNumberEnabled(DependencyObject target, bool value) { target.SetValue(IsOpNumberEnabledProperty, value); }
        public static bool GetIsOverlay(DependencyObject target) { return Convert.ToBoolean(target.GetValue(IsOverlayProperty)); }
        public static void SetIsOverlay(DependencyObject target, bool value) { target.SetValue(IsOverlayProperty, value); }

        public ObservableItemsCollection<StateAwareModel> ToolBarItems
        {
            get { return GetValue(ToolBarItemsProperty) as ObservableItemsCollection<StateAwareModel>; }
            set { SetValue(ToolBarItemsProperty, value); }
        }

        public bool IsToolBarEmpty
        {
            get { return Convert.ToBoolean(GetValue(IsToolBarEmptyProperty)); }
            set { SetValue(IsToolBarEmptyProperty, value); }
        }

        public static double GetOpNumberActualWidth(DependencyObject target) { return Convert.ToDouble(target.GetValue(OpNumberActualWidthProperty)); }
        public static void SetOpNumberActualWidth(DependencyObject target, double value) { target.SetValue(OpNumberActualWidthProperty, value); }

        public bool AttributesVisible
        {
            get { return Convert.ToBoolean(GetValue(AttributesVisibleProperty)); }
            set { SetValue(AttributesVisibleProperty, value); }
        }

        /// <summary>
        /// Post-increment returns the current value and then advances it, so successive reads give
        /// 0, 1, 2 and so on until OnTestReset.
        /// </summary>
        public int NextItemUid { get { return _itemUid++; } }
        /// <summary>
        /// Only stored and returned here.
        /// </summary>
        public BaseTreeItem WithoutShiftSelectedNode
        {
            get { return _withoutShiftSelectedNode; }
            set { _withoutShiftSelectedNode = value; }
        }

        #endregion


        #region misc

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Removes the local zero set in the constructor on every render-size change, so a
            // style value or the default maximum applies again.
            ClearValue(MaxHeightProperty);
            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every item container is a RegularTreeItem. The casts in
            // PrepareContainerForItemOverride and ClearContainerForItemOverride rely on this.
            return new RegularTreeItem();
        }

        /// <summary>
        /// Looks up the named template parts. A missing part leaves its field null, and
        /// SubscribeEvents checks each one. SetupTree runs here only if a model is already
        /// assigned, because the DataContext can arrive before or after the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            _finSplitter = GetTemplateChild("PART_FinSplitter") as GridSplitter;
            _finGhost = GetTemplateChild("PART_FinGhost") as Border;
            _locator = GetTemplateChild("PART_Locator") as ComboBoxSearch;
            _filter = GetTemplateChild("PART_Filter") as SearchFilter;
            SubscribeEvents();
            if (_model != null)
            {
                SetupTree();
            }
        }

        /// <summary>
        /// Each container subscribes when it is prepared for an item and unsubscribes when it is
        /// cleared. Under virtualization a container can be cleared and then reused for another
        /// item.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            (element as RegularTreeItem).Subscribe();
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            (element as RegularTreeItem).Unsubscribe();
        }

        /// <summary>
        /// When the DataContext changes, the old model's search source is cleared and its handler
        /// removed before the new model is taken. Any DataContext that is not a FeatureTreeModel
        /// leaves _model null.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                if (_model != null)
                {
                    _model.SearchSource.Clear();
                    _model.PropertyChanged -= Model_PropertyChanged;
                }
                _model = (DataContext as FeatureTreeModel);
                if (_model != null)
                {
                    _model.PropertyChanged += Model_PropertyChanged;
                    if(_locator != null)
                    {
                        _locator.DataContext = _model.SearchSource;
                    }
                    if (_model != null)
                    {
                        UpdateDependenciesTreeAttributes();
                    }
                    // If the tree is not loaded yet, SetupTree is left to OnApplyTemplate, which
                    // runs it once the template parts exist.
                    if (IsLoaded)
                    {
                        SetupTree();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the master-detail pair whose master is this tree's model. Inside a
        /// DockingTabControl it checks every AdapterModel tab and updates each matching pair.
        /// Otherwise it falls back to an enclosing RoamingMasterDetail and updates it only if its
        /// master matches. With neither ancestor nothing is updated.
        /// </summary>
        private void UpdateDependenciesTreeAttributes()
        {
            DockingTabControl dockingTabControl = GuiUtils.VisualTreeHelper.GetParent<DockingTabControl>(this);
            if (dockingTabControl != null)
            {
                IEnumerable<AdapterModel> serviceAdapters = dockingTabControl.Items.OfType<AdapterModel>();
                foreach (AdapterModel serviceAdapter in serviceAdapters)
                {
                    MasterDetailModel masterDetail = serviceAdapter.AdoptedModel as MasterDetailModel;
                    if (masterDetail == null || masterDetail.MasterModel != _model) continue;
                    UpdateBasementAttributesVisibility(masterDetail);
                }
            }
            else
            {
                RoamingMasterDetail roamingMasterDetail = GuiUtils.VisualTreeHelper.GetParent<RoamingMasterDetail>(this);
                if (roamingMasterDetail != null)
                {
                    MasterDetailModel adaptedModel = roamingMasterDetail.DataContext as MasterDetailModel;
                    if (adaptedModel != null && adaptedModel.MasterModel == _model)
                    {
                        UpdateBasementAttributesVisibility(adaptedModel);
                    }
                }
            }
        }

        /// <summary>
        /// Only a ComplexBasementModel detail is handled, and its first DependenciesTreeModel is
        /// used. For each menu item the handler is removed, the mode is applied, and the handler is
        /// added again. Because removing a handler that is not attached does nothing, repeated
        /// calls leave exactly one subscription per item.
        /// </summary>
        private void UpdateBasementAttributesVisibility(MasterDetailModel masterDetail)
        {
            ComplexBasementModel complexModel = masterDetail.DetailModel as ComplexBasementModel;
            if (complexModel != null)
            {
                DependenciesTreeModel dependenciesTree = complexModel.Models.OfType<DependenciesTreeModel>().FirstOrDefault();
                foreach (Common.Models.MenuItem attributeModeItem in _model.MenuItems)
                {
                    attributeModeItem.PropertyChanged -= dependenciesTree.AttributeMode_PropertyChanged;
                    dependenciesTree.UpdateAttrubuteMode(attributeModeItem);
                    attributeModeItem.PropertyChanged += dependenciesTree.AttributeMode_PropertyChanged;
                }
            }
        }

        #region fin splitter & ghost

        internal GridSplitter FinSplitter
        {
            get { return _finSplitter; }
        }

        /// <summary>
        /// Arguments, when given, replace the remembered finite node and its height. A call with no
        /// arguments repositions the splitter using the last remembered node. The splitter is
        /// hidden for rollback trees whenever the remembered node is not the model's current finite
        /// node, is a disconnected container, or is outside the scroll viewer. Non-rollback trees,
        /// overlays and calls during generation leave it unchanged.
        /// </summary>
        internal void SetFinSplitter(RegularTreeItem finiteNode = null, double finiteNodeHeight = 0)
        {
            if (finiteNode != null)
            {
                _finiteNode = finiteNode;
                _finiteNodeHeight = finiteNodeHeight;
            }
            try
            {
                if (!IsGenerating && _model != null && _model.IsRollbackTree && !GetIsOverlay(this))
                {
                    if (_finiteNode != null && _finiteNode.DataContext == _model.CurrentFiniteNode)
                    {
                        // A container that has been removed from the tree carries the
                        // disconnected-source sentinel as its DataContext, so it cannot anchor the
                        // splitter.
                        if (BindingOperations.DisconnectedSource != _finiteNode.DataContext)
                        {
                            // TransformToAncestor throws when the scroll viewer is not an
                            // ancestor, so this check must come first.
                            if (_finiteNode.IsDescendantOf(_scrollViewer))
                            {
                                var offset = _finiteNode.TransformToAncestor(_scrollViewer).Transform(new Point(0, 0));
                                // Example: a container 120 px below the viewer's top, a height of
                                // 20 and a FinHeight of 8 give a top margin of 120 + 20 - 4 = 136.
                                _finSplitter.Margin = new Thickness(0, offset.Y + _finiteNodeHeight - _finSize / 2.0, 0, 0);
                                // A zero or negative top means the node has scrolled above the
                                // viewport, so the splitter is hidden even though its margin was
                                // updated.
                                IsFinVisibile = _finiteNode.IsVisible && _model.IsRollbackTree && _finSplitter.Margin.Top > 0;
                                return;
                            }
                        }
                    }
                    IsFinVisibile = false;
                }
            }
            catch 
            {
                // Any failure while measuring, such as a transform on a container that is being
                // torn down, just hides the splitter.
                IsFinVisibile = false;
            }
        }

        internal Border FinGhost
        {
            get { return _finGhost; }
        }

        /// <summary>
        /// Only rollback trees that are not overlays show the ghost. A non-null node replaces the
        /// remembered ghost and makes the border visible. A null node keeps the last ghost and only
        /// moves it, using the same margin formula as SetFinSplitter.
        /// </summary>
        internal void SetFinGhost(RegularTreeItem ghostNode, double ghostNodeHeight = 0)
        {
            if (_model.IsRollbackTree && !GetIsOverlay(this))
            {
                if (ghostNode != null)
                {
                    _ghostNode = ghostNode;
                    _ghostNodeHeight = ghostNodeHeight;
                    if (_finGhost.Visibility != Visibility.Visible)
                    {
                        _finGhost.Visibility = Visibility.Visible;
                    }
                }
                if (_ghostNode != null )
                {
                    Point offset = _ghostNode.TransformToAncestor(_scrollViewer).Transform(new Point(0, 0));
                    _finGhost.Margin = new Thickness(0, offset.Y + _ghostNodeHeight - _finSize / 2.0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Collapsed removes the ghost without keeping layout space. The next SetFinGhost call with
        /// a node shows it again.
        /// </summary>
        internal void HideFinGhost()
        {
            _finGhost.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reads and writes the splitter's Visibility directly. False collapses it rather than
        /// hiding it.
        /// </summary>
        internal bool IsFinVisibile
        {
            get { return _finSplitter.Visibility == Visibility.Visible; }
            set
            {
                if (value) _finSplitter.Visibility = Visibility.Visible;
                else _finSplitter.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        internal void ScrollDown()
        {
            _scrollViewer.LineUp();
        }

        internal void ScrollUp()
        {
            _scrollViewer.LineDown();
        }

        internal void AddLoadedNode(RegularTreeItem node)
        {
            _loadedNodes.Add(node);
        }

        internal void RemoveLoadedNode(RegularTreeItem node)
        {
            _loadedNodes.Remove(node);
        }

        /// <summary>
        /// Runs later at Render priority, after selection and container changes have been applied.
        /// It focuses the first loaded container that is selected, and does nothing if none is
        /// loaded.
        /// </summary>
        internal void SetKeyboardFocusOnSelectedItem()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                {
                    var node = _loadedNodes.FirstOrDefault(n => n.IsSelected);
                    if (node != null)
                    {
                        Keyboard.Focus(node);
                    }
                }));
        }

        /// <summary>
        /// Tests the header's top-left and bottom-left corners against the viewport. It returns
        /// true only when exactly one of them is inside, meaning the header is cut off at an edge.
        /// Example: viewport height 300, header top at 290, header height 20, so the top is inside
        /// and the bottom (310) is outside, giving true. A fully visible or fully hidden header
        /// gives false. An invisible item is always false.
        /// </summary>
        internal bool IsItemSlightlyVisible(RegularTreeItem treeItem)
        {
            if (!treeItem.IsVisible) return false;
            var scrollViewer = _scrollViewer;
            var itemTransform = treeItem.TransformToAncestor(scrollViewer).TransformBounds(new Rect(0, 0, 0, treeItem.HeaderHeight));
            var rect = new Rect(0, 0, scrollViewer.ActualWidth, scrollViewer.ActualHeight);
            var isTopSlightlyVisible = rect.Contains(itemTransform.TopLeft);
            var isBottomSlightlyVisible = rect.Contains(itemTransform.BottomLeft);
            return (isTopSlightlyVisible && !isBottomSlightlyVisible) || (!isTopSlightlyVisible && isBottomSlightlyVisible);
        }

        /// <summary>
        /// While a header is being edited the base preview handling is skipped entirely, so the key
        /// keeps tunnelling to the editor.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!IsNodeBeingEdited)
            {
                if (e.Key == Key.F2)
                {
                    // F2 still goes through the base handling, then is marked handled. The current
                    // header is saved in HeaderBeforeEdit before the edit request is raised, so an
                    // edit can be rolled back to it. Nothing is raised if no node is selected.
                    base.OnPreviewKeyDown(e);
                    e.Handled = true;
                    if (_model.CurrentlySelectedNode != null)
                    {
                        _model.CurrentlySelectedNode.HeaderBeforeEdit = _model.CurrentlySelectedNode.Header;
                        RaiseEvent(new Common.Types.TreeEventArgs(NodeHeaderEditRequestEvent, _model.CurrentlySelectedNode));
                    }
                }
                else base.OnPreviewKeyDown(e);
            }
        }

        /// <summary>
        /// Arrow keys use the normal TreeView navigation but are marked handled so they do not
        /// bubble to ancestors. Home and End bypass the base class and select the model's top
        /// visible or last node. They scroll it into view and raise NodeSelectedEvent with no
        /// modifier keys, so listeners treat the move like a plain click.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!IsNodeBeingEdited)
            {
                switch (e.Key)
                {
                    case Key.Left:
                    case Key.Up:
                    case Key.Right:
                    case Key.Down:
                        {
                            base.OnKeyDown(e);
                            e.Handled = true;
                            break;
                        }
                    case Key.Home:
                        {
                            e.Handled = true;
                            var firstItemModel = _model.GetTopVisibleNode();
                            if (firstItemModel != null)
                            {
                                BringIntoView(firstItemModel);
                                firstItemModel.SetIsSelected(true, true);
                                this.RaiseEvent(new TreeSelectionEventArgs(RegularTreeItem.NodeSelectedEvent, firstItemModel,
                                    _model.PreviouslySelectedNode, ModifierKeys.None, 0));
                            }
                            break;
                        }
                    case Key.End:
                        {
                            e.Handled = true;
                            var lastItemModel = _model.GetLastNode();
                            if (lastItemModel != null)
                            {
                                BringIntoView(lastItemModel);
                                lastItemModel.SetIsSelected(true, true);
                                this.RaiseEvent(new TreeSelectionEventArgs(RegularTreeItem.NodeSelectedEvent, lastItemModel,
                                    _model.PreviouslySelectedNode, ModifierKeys.None, 0));
                            }
                            break;
                        }
                    default: base.OnKeyDown(e); break;
                }
            }
        }
        
        /// <summary>
        /// Builds a new list on every read from all of the model's items whose IsAccented is set,
        /// casting each item to ExplorerTreeItemModel.
        /// </summary>
        public List<BaseTreeItem> AccentedNodes
        {
            get
            {
                return _model.GetAllItems().Where(x => (x as ExplorerTreeItemModel).IsAccented).ToList();
            }
        }

        /// <summary>
        /// Scrolls to the node the model asks for through BringIntoViewNode. It runs on Loaded and
        /// whenever that property changes.
        /// </summary>
        private void BringIntoViewNodeExternal()
        {
            if(_model.BringIntoViewNode != null)
            {
                BringIntoView(_model.BringIntoViewNode);
            }
        }

        /// <summary>
        /// The model's LockBringIntoView is false during the call and true on exit. The result is
        /// false only when the tree is not loaded or has no items. Otherwise it is true even if the
        /// walk cannot reach the node. A realized container is scrolled by its header rectangle
        /// only, so expanded children do not drive the scroll.
        /// </summary>
        internal bool BringIntoView(BaseTreeItem nodeModel)
        {
            bool success = true;
            _model.LockBringIntoView = false;
            
            if (!IsLoaded || Items.Count <= 0)
            {
                success = false;
            }
            else
            {
                var node = _loadedNodes.FirstOrDefault(n => n.DataContext == nodeModel);
                if (node != null)
                {
                    node.BringIntoView(new Rect(0,0,0,node.HeaderHeight));
                }
                else
                {
                    // A root node with no realized container just scrolls to the top.
                    if (nodeModel.ParentNode == null)
                    {
                        if (_scrollViewer != null)
                            _scrollViewer.ScrollToHome();
                    }
                    else
                    {
                        // Builds the index path from the root down. Each level pushes the node's
                        // index in its parent and expands that parent. A node without a parent
                        // pushes its index among the tree's own items. For example, a grandchild
                        // at index 5 under a child at index 2 of the first root pushes 5, 2, 0,
                        // and is popped as 0, 2, 5.
                        Stack<int> offsets = new Stack<int>();
                        int offset = -1;
                        do
                        {
                            if (nodeModel.ParentNode == null)
                            {
                                int rootOffset = Items.IndexOf(nodeModel);
                                // A root that is not among the tree's items falls back to index 0.
                                offsets.Push(rootOffset >= 0 ? rootOffset : 0);
                            }
                            else
                            {
                                offset = nodeModel.ParentNode.Items.IndexOf(nodeModel);
                                if (offset >= 0)
                                {
                                    // Expanding the parent makes its children available for
                                    // container generation when the path is walked below.
                                    nodeModel.ParentNode.IsExpanded = true;
                                    offsets.Push(offset);
                                }
                                else
                                {
                                    // A node missing from its parent's items drops every deeper
                                    // index collected so far. The walk then goes no further than
                                    // that parent.
                                    offsets = new Stack<int>();
                                }
                            }
                            nodeModel = nodeModel.ParentNode;
                        } while (nodeModel != null);

                        // Suppresses SetFinSplitter during the walk, because each
                        // BringIndexIntoViewPublic call can scroll and raise ScrollChanged.
                        IsGenerating = true;
                        // Starts from the tree's own virtualizing panel. After each level it moves
                        // to the panel inside the container that was just generated.
                        VirtualizingStackPanel virtualizingPanel = GuiUtils.VisualTreeHelper.GetChild<VirtualizingStackPanel>(this);
                        if (virtualizingPanel != null)
                        {
                            ItemsControl currentItemControl = this;
                            int curOffset = -1;
                            ItemsControl currentTreeViewItem = null;
                            try
                            {
                                while (offsets.Count > 0)
                                {
                                    curOffset = offsets.Pop();

                                    // Each level's container only exists after its index has been
                                    // brought into view. If the generator does not return it, the
                                    // walk stops at this level.
                                    virtualizingPanel.BringIndexIntoViewPublic(curOffset);
                                    currentTreeViewItem = currentItemControl.ItemContainerGenerator.ContainerFromIndex(curOffset) as
                                        ItemsControl;
                                    if (currentTreeViewItem == null)
                                    {
                                        break;
                                    }

                                    // The last index has been realized, so there is no deeper
                                    // panel to look up.
                                    if (offsets.Count <= 0)
                                    {
                                        break;
                                    }
                                    // Get virtualizing panel to listen for future item containers to generate/get 
                                    // "materialized", bring into view.
                                    virtualizingPanel = GuiUtils.VisualTreeHelper.GetChild<VirtualizingStackPanel>(currentTreeViewItem);

                                    if (virtualizingPanel == null)
                                    {
                                        break;
                                    }
                                    currentItemControl = currentTreeViewItem;
                                }
                            }
                            catch (InvalidOperationException)
                            { }
                            finally
                            {
                                IsGenerating = false;
                                _model.LockBringIntoView = true;
                            }
                        }
                        IsGenerating = false; 
                        // The walk may have scrolled, so the splitter is placed again now that
                        // IsGenerating is false.
                        SetFinSplitter();
                    }
                }
            }
            _model.LockBringIntoView = true;
            return success;
        }

        /// <summary>
        /// Rollback trees that are not overlays start with a zero splitter margin, and the real
        /// position comes later from SetFinSplitter. All other trees hide the splitter.
        /// </summary>
        private void SetupFin()
        {
            if (_model.IsRollbackTree && !GetIsOverlay(this))
            {
                _finSplitter.Margin = new Thickness(0);
            }
            else
            {
                IsFinVisibile = false;
            }
        }

        /// <summary>
        /// Restores the model's saved vertical offset, which ScrollViewer_ScrollChanged records.
        /// The viewer goes home first, then moves to the saved value. Nothing runs without a scroll
        /// viewer.
        /// </summary>
        private void SetupTree()
        {
            if (_scrollViewer != null)
            {
                SetupFin();
                double verticalOffset = _model.VerticalScrollOffset;
                _scrollViewer.ScrollToHome(); 
                _scrollViewer.ScrollToVerticalOffset(verticalOffset);
                if (_model.IsRollbackTree)
                {
                    if (_model.CurrentFiniteNode != null && _model.CurrentFiniteNode.IsFinite)
                    {
                        // Setting IsFinite to false and back to true makes any change handling for
                        // the current finite node run again, and the value is unchanged at the
                        // end.
                        _model.CurrentFiniteNode.IsFinite = false;
                        _model.CurrentFiniteNode.IsFinite = true;
                    }
                }
                if(_model.IsOpNumberEnabled) SetupOpNumberWidth();
            }
        }

        private void RegularTree_Unloaded(object sender, RoutedEventArgs e)
        {
            // Tells the model that any pending bring-into-view request is finished before the
            // handlers are removed. It is skipped when there is no model.
            _model?.BringIntoViewCompleted();
            UnsubscribeEvents();
        }

        private void RegularTree_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded reads the fin size that SetFinSplitter and SetFinGhost use in their margin
            // formula.
            _finSize = (double)Application.Current.Resources[@"FinHeight"];
            SubscribeEvents();
            if(_locator != null && _locator.SearchPopup != null)
            {
                // StaysOpen keeps the popup from closing on outside clicks. Closing goes through
                // CloseSearchPopup instead, which checks where the mouse is.
                _locator.SearchPopup.CloseHandler = new Action(CloseSearchPopup);
                _locator.SearchPopup.StaysOpen = true;
            }

            if(_model != null)
            {
                BringIntoViewNodeExternal();
            }

            // Only overlay trees build the background animations. OnMouseEnter and OnMouseLeave
            // use them only for overlays.
            if(GetIsOverlay(this))
            {
                _mouseEnterTreeAnimation = new ColorAnimationUsingKeyFrames();
                _mouseEnterTreeAnimation.Duration = TimeSpan.FromSeconds(0.6);
                SetNewAnimationFrames();
                _mouseLeaveTreeAnimation = new ColorAnimation(Colors.Transparent, TimeSpan.FromSeconds(0.2));
            }
        }

        /// <summary>
        /// Unsubscribing first keeps repeated calls from OnApplyTemplate and Loaded from doubling
        /// any handler, because removing a handler that is not attached does nothing. Parts that
        /// are null are skipped. The test reset handler is attached only if the player is playing
        /// at the time of the call.
        /// </summary>
        private void SubscribeEvents()
        {
            UnsubscribeEvents();
            AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            AddHandler(Property.CommandCanExecuteEvent, _commandCanExecuteHandler);
            if (_model != null)
            {
                _model.PropertyChanged += Model_PropertyChanged;
            }
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            }
            if (_filter != null)
            {
                _filter.FilterChecked += Filter_Checked;
                _filter.FilterToggle += Filter_Toggle;
                _filter.SizeChanged += Filter_SizeChanged;
            }
            if (_finSplitter != null)
            {
                _finSplitter.DragCompleted += FinSplitter_DragCompleted;
            }
            if (_finGhost != null)
            {
                _finGhost.MouseLeave += FinGhost_MouseLeave;
                _finGhost.MouseDown += FinGhost_MouseDown;
            }
            if (_locator != null)
            {
                _locator.SearchTextChanged += SearchTextInput;
                _locator.EscapePressed += Locator_EscapePressed;
                _locator.IsKeyboardFocusWithinChanged += Locator_IsKeyboardFocusWithinChanged;
                if (_locator.SearchPopup != null)
                {
                    _locator.SearchPopup.Opened += SearchPopup_Opened;
                    _locator.SearchPopup.Closed += SearchPopup_Closed;
                }
            }
            ThemesHelper.SubscribeOnThemeChanged(OnThemeChanged);
            if(Player.Instance.Playing)
            {
                Player.Instance.ResetEvent += OnTestReset;
            }
        }

        /// <summary>
        /// Mirrors SubscribeEvents step by step. The player handler is removed only when the player
        /// is playing at the time of this call.
        /// </summary>
        private void UnsubscribeEvents()
        {
            RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecuteHandler);
            if (_model != null)
            {
                _model.PropertyChanged -= Model_PropertyChanged;
            }
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            }
            if (_filter != null)
            {
                _filter.FilterChecked -= Filter_Checked;
                _filter.FilterToggle -= Filter_Toggle;
                _filter.SizeChanged -= Filter_SizeChanged;
            }
            if (_finSplitter != null)
            {
                _finSplitter.DragCompleted -= FinSplitter_DragCompleted;
            }
            if (_finGhost != null)
            {
                _finGhost.MouseLeave -= FinGhost_MouseLeave;
                _finGhost.MouseDown -= FinGhost_MouseDown;
            }
            if (_locator != null)
            {
                _locator.SearchTextChanged -= SearchTextInput;
                _locator.EscapePressed -= Locator_EscapePressed;
                _locator.IsKeyboardFocusWithinChanged -= Locator_IsKeyboardFocusWithinChanged;
                if (_locator.SearchPopup != null)
                {
                    _locator.SearchPopup.Opened -= SearchPopup_Opened;
                    _locator.SearchPopup.Closed -= SearchPopup_Closed;
                }
            }
            ThemesHelper.UnsubscribeOnThemeChanged(OnThemeChanged);
            if (Player.Instance.Playing)
            {
                Player.Instance.ResetEvent -= OnTestReset;
            }
        }

        /// <summary>
        /// Rebuilds the overlay key frames from the new theme's brushes.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs e)
        {
            if(GetIsOverlay(this))
            {
                SetNewAnimationFrames();
            }
        }

        /// <summary>
        /// The enter animation runs 0.6 s. It reaches the
        /// AnimationTransparentRegularTreeBackgroundBrush colour at 0.2 s and the
        /// TransparentRegularTreeBackgroundBrush colour at 0.6 s. The key frames are cleared first
        /// so theme changes do not add to them.
        /// </summary>
        private void SetNewAnimationFrames()
        {
            _mouseEnterTreeAnimation.KeyFrames.Clear();
            var trans = (this.TryFindResource("AnimationTransparentRegularTreeBackgroundBrush") as SolidColorBrush).Color;
            LinearColorKeyFrame frame1 = new LinearColorKeyFrame(trans, TimeSpan.FromSeconds(0.2));
            _mouseEnterTreeAnimation.KeyFrames.Add(frame1);
            LinearColorKeyFrame frame2 = new LinearColorKeyFrame((this.TryFindResource("TransparentRegularTreeBackgroundBrush") as SolidColorBrush).Color, TimeSpan.FromSeconds(0.6));
            _mouseEnterTreeAnimation.KeyFrames.Add(frame2);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if(GetIsOverlay(this) && _model != null && _model.ShowBackground)
            {
                // A new local brush is assigned each time, so the animation runs on a brush owned
                // by this tree rather than one shared from a style or resource.
                Background = new SolidColorBrush();
                Background.BeginAnimation(SolidColorBrush.ColorProperty, _mouseEnterTreeAnimation);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (GetIsOverlay(this) && _model != null && _model.ShowBackground)
            {
                Background = new SolidColorBrush();
                // The leave animation fades the new brush to transparent over 0.2 s.
                Background.BeginAnimation(SolidColorBrush.ColorProperty, _mouseLeaveTreeAnimation);
            }
        }

        private void SearchPopup_Opened(object sender, EventArgs e)
        {
            // While the popup is open, the global close-popup command calls CloseSearchPopup.
            // SearchPopup_Closed removes that binding again.
            GuiCommands.BindOnClosePopup(CloseSearchPopup);
            _locator.SearchPopup.ReleaseMouseCapture();
        }

        private void SearchPopup_Closed(object sender, EventArgs e)
        {
            GuiCommands.UnbindOnClosePopup(CloseSearchPopup);
        }

        private void CloseSearchPopup()
        {
            // Closes the popup only if the mouse is over none of the filter, the locator or the
            // popup, so clicks inside the search area leave it open.
            if (!_filter.IsMouseOver && !_locator.IsMouseOver && !_locator.SearchPopup.IsMouseOver)
            {
                _locator.SearchPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// When the filter is enabled while the popup is open, the keyboard focus adornment is
        /// turned off. The popup's MaxHeight is reduced by the rounded-up filter height plus the
        /// popup offset. Example: 23.4 + 2 gives 25.4, so 26 is subtracted. Then, if the model
        /// allows events, the TreeFilterOnOff command runs with the model ID.
        /// </summary>
        private void Filter_Toggle(object sender, bool e)
        {
            if (_filter != null && _filter.IsFilterEnable && _locator != null && _locator.SearchPopup != null && _locator.IsPopupOpen())
            {
                _locator.SetValue(Property.AdornKbdFocusProperty, false);
                _locator.SearchPopup.MaxHeight -= Math.Ceiling(_filter.DesiredSize.Height + _locator.SearchPopup.VerticalOffset);
            }

            if (_model != null && _model.IsEnableEvent())
                GuiCommands.TreeFilterOnOff.Execute(_model.ID);
        }

        private void Filter_Checked()
        {
            // Allows the popup again and runs the search once more with the current text.
            _locator.PopupForbidden = false;
            SearchTextInput(_locator.SearchText);
        }

        /// <summary>
        /// Turns the keyboard focus adornment back on. Changing the open popup's VerticalOffset by
        /// -1 and back forces it to reposition after the filter resizes, because setting the same
        /// value would not count as a change.
        /// </summary>
        private void Filter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_locator != null)
            {
                _locator.SetValue(Property.AdornKbdFocusProperty, true);
                if (_locator.SearchPopup != null && _locator.SearchPopup.IsOpen)
                {
                    double tmp = _locator.SearchPopup.VerticalOffset;
                    _locator.SearchPopup.VerticalOffset = tmp - 1;
                    _locator.SearchPopup.VerticalOffset = tmp;
                }
            }
        }

        /// <summary>
        /// Only buttons whose StateAwareModel command has the tree-toolbar SParam are handled here,
        /// and they raise ToolBarCommandCanExec. Other command states are left unhandled so they
        /// keep bubbling.
        /// </summary>
        private void CommandCanExecute(object sender, RoutedEventArgs e)
        {
            var button = e.OriginalSource as ButtonBase;
            if (button != null)
            {
                var state = button.DataContext as StateAwareModel;
                if (state.Command.SParam == UILayerCommands.CMUN_TREE_TOOLBAR)
                {
                    e.Handled = true;
                    this.RaiseEvent(new TranspTreeToolBarCanExecEventArgs(ToolBarCommandCanExecEvent, state));
                }
            }
        }

        /// <summary>
        /// Every button command that reaches the tree is marked handled, and nothing is done when
        /// its state is disabled. The selected node is passed only if it is still selected,
        /// otherwise null.
        /// </summary>
        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            var button = e.OriginalSource as ButtonBase;
            if (button != null)
            {
                e.Handled = true;
                var model = DataContext as FeatureTreeModel;
                var state = button.DataContext as StateAwareModel;
                if (state.IsEnabled)
                {
                    if (state.Command.SParam != UILayerCommands.CMUN_TREE_TOOLBAR)
                    {
                        // Other commands become a ToolBarCommand routed event carrying the WParam
                        // and the model ID. The locator popup is then forbidden, so it does not
                        // reopen while the command runs.
                        this.RaiseEvent(new TreeToolBarEventArgs(ToolBarCommandEvent, state.Command.WParam, model.CurrentlySelectedNode != null && model.CurrentlySelectedNode.IsSelected ? model.CurrentlySelectedNode : null, model.ID));
                        _locator.PopupForbidden = true;
                    }
                    else
                    {
                        // Tree-toolbar commands go to the global TransparentTreeCmd command
                        // instead of a routed event.
                        GuiCommands.TransparentTreeCmd.Execute(new TransparentTreeToolBarEventArgs(state.Command.WParam, model.CurrentlySelectedNode != null && model.CurrentlySelectedNode.IsSelected ? model.CurrentlySelectedNode : null, model.ID));
                    }
                }
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_model != null)
            {
                // The saved offset is what SetupTree restores when the template is applied again
                // or the DataContext changes.
                _model.VerticalScrollOffset = e.VerticalOffset;
                if (_model.IsRollbackTree)
                {
                    // In a rollback tree any scroll hides the ghost and moves the splitter to
                    // follow its node.
                    HideFinGhost();
                    SetFinSplitter();
                }
            }
        }

        /// <summary>
        /// Makes the ghost's node the new fin. The current finite node first gives up its role
        /// through MakePreviousFinite, then the ghost's TreeItem is marked finite and
        /// RollbackFinSet is raised. If the ghost is not on a TreeItem, the method stops after the
        /// previous node has already changed. Test mode also records the ghost container's Uid.
        /// </summary>
        private void FinGhost_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_model.IsRollbackTree)
            {
                if (_model.CurrentFiniteNode != null)
                {
                    _model.CurrentFiniteNode.MakePreviousFinite();
                }
                var node = _ghostNode.DataContext as TreeItem;
                if (node == null)
                {
                    return;
                }
                node.IsFinite = true;
                RaiseEvent(new Common.Types.TreeEventArgs(RollbackFinSetEvent, node));
                if (ProductInfo.IsTestMode)
                {
                    Recorder.Instance.AddSetFinSplitterAction(_ghostNode.Uid);
                }
            }
        }

        private void FinGhost_MouseLeave(object sender, MouseEventArgs e)
        {
            _ghostNode.IsFinGhostVisible = false;
        }

        /// <summary>
        /// Raises RollbackFinSet for the node the splitter was last anchored to.
        /// </summary>
        private void FinSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_model.IsRollbackTree && _finiteNode != null)
            {
                RaiseEvent(new Common.Types.TreeEventArgs(RollbackFinSetEvent, _finiteNode.DataContext as BaseTreeItem));
            }
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Compares the property names ordinally. FilterExecuted triggers an empty search on
            // non-overlay trees and is then reset to false, so the next time it is set to true a
            // new notification is raised.
            if (string.CompareOrdinal(e.PropertyName, @"FilterExecuted") == 0)
            {
                if (!GetIsOverlay(this) && _model.FilterExecuted && _locator != null)
                {
                    _locator.Search(null);
                    _model.FilterExecuted = false;
                }
            }
            else if (string.CompareOrdinal(e.PropertyName, @"BringIntoViewNode") == 0)
            {
                BringIntoViewNodeExternal();
            }
            else if (string.CompareOrdinal(e.PropertyName, @"FocusSearch") == 0)
            {
                if (!GetIsOverlay(this) && _locator != null)
                {
                    Keyboard.Focus(_locator);
                }
            }
            else if (string.CompareOrdinal(e.PropertyName, @"OpNumberWidth") == 0 || string.CompareOrdinal(e.PropertyName, @"IsOpNumberEnabled") == 0)
            {
                if(_model.IsOpNumberEnabled)
                    SetupOpNumberWidth();
            }
        }

        private void SearchTextInput(string text)
        {
            // Raises the filter-changed event of DraftExplorerControl with the search text and the
            // model ID, unless the model has events disabled.
            if (_model != null && _model.IsEnableEvent())
                RaiseEvent(new TreeFilterChangedEventArgs(DraftExplorerControl.FilterChangedEvent, text, _model.ID));
        }

        private void Locator_EscapePressed()
        {
            // Escape in the locator asks the hosting MDI area to take the focus.
            this.RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
        }

        private void Locator_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The popup is forbidden whenever keyboard focus leaves the locator, and allowed again
            // when focus returns.
            _locator.PopupForbidden = !(bool)e.NewValue;
        }

        /// <summary>
        /// Measures a run of the digit 9 in the tree's own font and stores the width on the model.
        /// The width is cast to int, so an OpNumberWidth of 4.7 measures "9999".
        /// </summary>
        private void SetupOpNumberWidth()
        {
            FormattedText ft = new FormattedText(new string('9', (int)_model.OpNumberWidth), 
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight, 
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Black);
            _model.OpNumberActualWidth = ft.Width;
        }

        /// <summary>
        /// Restarts the Uid counter, so the next NextItemUid returns 0 after a test reset.
        /// </summary>
        public void OnTestReset()
        {
            _itemUid = 0;
        }

        #endregion
    }
}
