/*
 * Tree view for variables that creates its own item containers, keeps a list of realized
 * containers and scrolls a given node model into view. To do so it expands the node's ancestors
 * and realizes virtualized containers level by level. It tracks its view model through DataContext
 * and reacts to model property changes that request a search reset, focus on the search box, or
 * bringing a node into view. It re-raises search text and scroll changes as bubbling routed
 * events. Template parts supply the search box and scroll viewer. When forced to stretch, the tree
 * sizes its height to fill a stretching ancestor and follows that ancestor's size and visibility
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Events;
using GuiElements.Common.Models;
using GuiElements.Docking;
using GuiElements.Docking.Model;
using GuiElements.Dialogs;
using GuiElements.DocumentTree;
using GuiElements.GuiSettings;
using GuiElements.UIControls.ComboBoxSearch;
using GuiElements.Utils;
using GuiElements.Utils.Events;
using GuiUtils;
using SVarTreeItem = GuiElements.VarTree.VarTreeItem;

namespace GuiElements.VarTree
{
    /// <inheritdoc cref="IUndockable"/>
    internal class VarTree : TreeView, IUndockable
    {
        /// <summary>
        /// Идентификатор события для создания скриптов фильтрации для Auto-теста
        /// </summary>
        public static readonly RoutedEvent FilterChangedEvent = EventManager.RegisterRoutedEvent("FilterChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VarTree));

        /// <summary>
        /// Идентификатор события для горизонтальной прокрутки экспресиий во всех экземплярах для Auto-теста
        /// </summary>
        public static readonly RoutedEvent ScrollChangedEvent = EventManager.RegisterRoutedEvent("ScrollChanged", RoutingStrategy.Bubble, typeof(ScrollChangedExEventHandler), typeof(VarTree));

        /// <summary>
        /// Column visibility flags; each defaults to true, so every column shows until a binding or
        /// setter turns it off.
        /// </summary>
        public static readonly DependencyProperty ShowExprProperty     = DependencyProperty.Register("ShowExpr",      typeof(bool), typeof(VarTree), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty ShowValueProperty    = DependencyProperty.Register("ShowValue",     typeof(bool), typeof(VarTree), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty ShowRecalcProperty   = DependencyProperty.Register("ShowRecalc",    typeof(bool), typeof(VarTree), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty ShowDeviatProperty   = DependencyProperty.Register("ShowDeviat",    typeof(bool), typeof(VarTree), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty ShowParamProperty    = DependencyProperty.Register("ShowParam",     typeof(bool), typeof(VarTree), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty ShowCommentProperty  = DependencyProperty.Register("ShowComment",   typeof(bool), typeof(VarTree), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty CanDeleteUserVarsProperty  = DependencyProperty.Register("CanDeleteUserVars",   typeof(bool), typeof(VarTree), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Column index values, each defaulting to 0; the getters pass the stored value through
        /// Convert.ToInt32.
        /// </summary>
        public static readonly DependencyProperty IndexNameProperty           = DependencyProperty.Register("IndexName",     typeof(int),  typeof(VarTree), new FrameworkPropertyMetadata(0));
        public static readonly DependencyProperty IndexExprProperty           = DependencyProperty.Register("IndexExpr",     typeof(int),  typeof(VarTree), new FrameworkPropertyMetadata(0));
        public static readonly DependencyProperty IndexValueProperty          = DependencyProperty.Register("IndexValue",    typeof(int),  typeof(VarTree), new FrameworkPropertyMetadata(0));
        public static readonly DependencyProperty IndexRecalcProperty         = DependencyProperty.Register("IndexRecalc",   typeof(int),  typeof(VarTree), new FrameworkPropertyMetadata(0));
        public static readonly DependencyProperty IndexDeviatProperty         = DependencyProperty.Register("IndexDeviat",   typeof(int),  typeof(VarTree), new FrameworkPropertyMetadata(0));
        public static readonly DependencyProperty IndexParamProperty          = DependencyProperty.Register("IndexParam",    typeof(int),  typeof(VarTree), new FrameworkPropertyMetadata(0));
        public static readonly DependencyProperty IndexCommentProperty        = DependencyProperty.Register("IndexComment",  typeof(int),  typeof(VarTree), new FrameworkPropertyMetadata(0));
        public static readonly DependencyProperty ColWidth0Property    = DependencyProperty.Register("ColWidth0",     typeof(double),  typeof(VarTree), new FrameworkPropertyMetadata(0.0d));
        public static readonly DependencyProperty ColWidth1Property    = DependencyProperty.Register("ColWidth1",     typeof(double),  typeof(VarTree), new FrameworkPropertyMetadata(0.0d));
        public static readonly DependencyProperty ColWidth2Property    = DependencyProperty.Register("ColWidth2",     typeof(double),  typeof(VarTree), new FrameworkPropertyMetadata(0.0d));
        public static readonly DependencyProperty ColWidth3Property    = DependencyProperty.Register("ColWidth3",     typeof(double),  typeof(VarTree), new FrameworkPropertyMetadata(0.0d));
        public static readonly DependencyProperty ColWidth4Property    = DependencyProperty.Register("ColWidth4",     typeof(double),  typeof(VarTree), new FrameworkPropertyMetadata(0.0d));
        public static readonly DependencyProperty ColWidth5Property    = DependencyProperty.Register("ColWidth5",     typeof(double),  typeof(VarTree), new FrameworkPropertyMetadata(0.0d));
        public static readonly DependencyProperty ColWidth6Property    = DependencyProperty.Register("ColWidth6",     typeof(double),  typeof(VarTree), new FrameworkPropertyMetadata(0.0d));
        
        /// <summary>
        /// Флаг для принудительной установки элемента дерева на всю ширину
        /// </summary>
        public bool ForceVerticalStretch { get; set; }

        /// <summary>
        /// Индекс столбца имени
        /// </summary>
        public int IndexName
        {
            get { return Convert.ToInt32(GetValue(IndexNameProperty)); }
            set { SetValue(IndexNameProperty, value); }
        }

        public int IndexExpr
        {
            get { return Convert.ToInt32(GetValue(IndexExprProperty)); }
            set { SetValue(IndexExprProperty, value);}
        }

        public int IndexValue
        {
            get { return Convert.ToInt32(GetValue(IndexValueProperty));  }
            set { SetValue(IndexValueProperty, value);  }
        }

        public int IndexRecalc
        {
            get { return Convert.ToInt32(GetValue(IndexRecalcProperty)); }
            set { SetValue(IndexRecalcProperty, value); }
        }

        public int IndexDeviat
        {
            get { return Convert.ToInt32(GetValue(IndexDeviatProperty)); }
            set { SetValue(IndexDeviatProperty, value); }
        }

        public int IndexParam
        {
            get { return Convert.ToInt32(GetValue(IndexParamProperty)); }
            set { SetValue(IndexParamProperty, value); }
        }

        public int IndexComment
        {
            get { return Convert.ToInt32(GetValue(IndexCommentProperty)); }
            set { SetValue(IndexCommentProperty, value); }
        }
        /// <summary>
        /// Флаг, указывает о видимости столбца выражения
        /// </summary>
        public bool ShowExpr
        {
            get { return Convert.ToBoolean(GetValue(ShowExprProperty)); }
            set { SetValue(ShowExprProperty, value); }
        }

        /// <summary>
        /// Флаг, указывает о видимости столбца значения
        /// </summary>
        public bool ShowValue
        {
            get { return Convert.ToBoolean(GetValue(ShowValueProperty)); }
            set { SetValue(ShowValueProperty, value); }
        }

        /// <summary>
        /// Флаг, указывает о видимости столбца пересчета
        /// </summary>
        public bool ShowRecalc
        {
            get { return Convert.ToBoolean(GetValue(ShowRecalcProperty)); }
            set { SetValue(ShowRecalcProperty, value); }
        }

        /// <summary>
        /// Флаг, указывает о видимости столбца отклонения
        /// </summary>
        public bool ShowDeviat
        {
            get { return Convert.ToBoolean(GetValue(ShowDeviatProperty)); }
            set { SetValue(ShowDeviatProperty, value); }
        }

        /// <summary>
        /// Флаг, указывает о видимости столбца уставок
        /// </summary>
        public bool ShowParam
        {
            get { return Convert.ToBoolean(GetValue(ShowParamProperty)); }
            set { SetValue(ShowParamProperty, value); }
        }
        
        /// <summary>
        /// Флаг, указывает о видимости столбца комментариев
        /// </summary>
        public bool ShowComment
        {
            get { return Convert.ToBoolean(GetValue(ShowCommentProperty)); }
            set { SetValue(ShowCommentProperty, value); }
        }
        
        public bool CanDeleteUserVars
        {
            get { return Convert.ToBoolean(GetValue(CanDeleteUserVarsProperty)); }
            set { SetValue(CanDeleteUserVarsProperty, value); }
        }
        

        public double ColWidth0
        {
            get { return Convert.ToDouble(GetValue(ColWidth0Property)); }
            set { SetValue(ColWidth0Property, value); }
        }

        public double ColWidth1
        {
            get { return Convert.ToDouble(GetValue(ColWidth1Property)); }
            set { SetValue(ColWidth1Property, value); }
        }

        public double ColWidth2
        {
            get { return Convert.ToDouble(GetValue(ColWidth2Property)); }
            set { SetValue(ColWidth2Property, value); }
        }

        public double ColWidth3
        {
            get { return Convert.ToDouble(GetValue(ColWidth3Property)); }
            set { SetValue(ColWidth3Property, value); }
        }

        public double ColWidth4
        {
            get { return Convert.ToDouble(GetValue(ColWidth4Property)); }
            set { SetValue(ColWidth4Property, value); }
        }

        public double ColWidth5
        {
            get { return Convert.ToDouble(GetValue(ColWidth5Property)); }
            set { SetValue(ColWidth5Property, value); }
        }

        public double ColWidth6
        {
            get { return Convert.ToDouble(GetValue(ColWidth6Property)); }
            set { SetValue(ColWidth6Property, value); }
        }

        /// <summary>
        /// Each read returns the current counter and then increments it, so successive reads give
        /// 0, 1, 2 and so on; reading it only to inspect the value still consumes a number.
        /// </summary>
        public int NextUid
        {
            get { return _nextUid++; }
        }

        /// <summary>
        /// Внутренний счетчик для получения auto id в конструкторе <code>VarTreeItem</code>
        /// Используется для формирования Auto тестов.
        /// </summary>
        private int _nextUid;
        
        /// <summary>
        /// Ссылка на элемент управления для поиска переменных (панель инструментов)
        /// </summary>
        private ComboBoxSearch _locator;

        /// <summary>
        /// Ссылка на модель представления
        /// </summary>
        private VarTreeModel _model;

        /// <summary>
        /// Scroll viewer from the template part; it stays null until OnApplyTemplate finds it, and
        /// BringIntoView and the horizontal viewport calculation use it.
        /// </summary>
        private ScrollViewer _scrollViewer;

        /// <summary>
        /// Stretching ancestor found on Loaded when ForceVerticalStretch applies; its height drives
        /// this tree's Height, and its events are unsubscribed on Unloaded.
        /// </summary>
        private FrameworkElement _container;

        /// <summary>
        /// Realized item containers registered through AddLoadedNode; BringIntoView looks here
        /// first for a container whose DataContext is the requested node.
        /// </summary>
        private List<SVarTreeItem> _loadedNodes;

        static VarTree()
		{
            // Overriding the default style key makes the theme style keyed by VarTree apply
            // instead of the TreeView style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VarTree), new FrameworkPropertyMetadata(typeof(VarTree)));
		}

		public VarTree()
        {
            _loadedNodes = new List<SVarTreeItem>();
        }

        /// <summary>
        /// Add and remove go through the routed event system rather than a delegate field, so
        /// subscribers receive the bubbling ScrollChangedEvent raised in
        /// ScrollViewer_ScrollChanged.
        /// </summary>
        [System.ComponentModel.Category("Action")]
		public event ScrollChangedExEventHandler ScrollChanged
		{
			add { AddHandler(ScrollChangedEvent, value); }
			remove { RemoveHandler(ScrollChangedEvent, value); }
		}
		
		#region IGuiItemContainer
		
        /// <summary>
        /// Создание контейнера для элемента дерева
        /// </summary>
        /// <returns>Контейнер для элемента</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SVarTreeItem();
        }

        /// <summary>
        /// After the base setup, each container gets CalcViewportHorizontalPos as its delegate, so
        /// it can ask where the right edge of the visible area lies in content coordinates.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            /// вызов для установки отступа (Margin) для buton expander
            base.PrepareContainerForItemOverride(element, item);
            (element as SVarTreeItem).ViewportPosDelegate = CalcViewportHorizontalPos;
        }

        #endregion

        /// <summary>
        /// Loaded and Unloaded are hooked once per instance here; those handlers re-subscribe and
        /// release the container and model events each time the tree enters or leaves the visual
        /// tree.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Loaded += VarTree_Loaded;
            Unloaded += VarTree_Unloaded;
        }

        /// <inheritdoc/>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each handler is removed before it is added, so a template applied more than once
            // leaves a single subscription; a missing part leaves the field null and nothing is
            // wired.
            _locator = GetTemplateChild("PART_Locator") as ComboBoxSearch;
            if (_locator != null) {
                _locator.SearchTextChanged -= SearchTextInput;
                _locator.SearchTextChanged += SearchTextInput;
                _locator.EscapePressed -= Locator_EscapePressed;
                _locator.EscapePressed += Locator_EscapePressed;
            }

            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            if(_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
                _scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            }
        }

        internal ScrollViewer Scroll { get { return _scrollViewer; } }

        internal ComboBoxSearch Locator { get { return _locator; } }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged (e);

            // On a new DataContext the old model's handler is detached before the new one is
            // attached, so only the current VarTreeModel drives this tree; a DataContext that is
            // not a model leaves _model null.
            if (e.Property == DataContextProperty)
            {
                if (_model != null) _model.PropertyChanged -= Model_PropertyChanged;
                _model = DataContext as VarTreeModel;
                if (_model != null) _model.PropertyChanged += Model_PropertyChanged;
            }
       }

        private void BringIntoViewNodeExternal()
        {
            // Completion is reported only when scrolling succeeded; otherwise the model keeps the
            // pending node, and VarTree_Loaded tries it again.
            if (_model.BringIntoViewNode != null && BringIntoView(_model.BringIntoViewNode))
            {
                _model.BringIntoViewCompleted();
            }
        }

        /// <summary>
        /// Прокручивает дерево так, будто происходит развертывание узлов, чтобы в итоге выбранный узел стал видимым
        /// </summary>
        /// <param name="nodeModel">Модель узла дерева</param>
        /// <param name="focusOnCell">Признак необходимости переместить фокус на выбранную ячейку</param>
        /// <returns>True - успех операции, иначе false</returns>
        internal bool BringIntoView(BaseTreeItem nodeModel, bool focusOnCell = false)
        {
            // LockBringIntoView is cleared for the duration of the call and set again before
            // returning, on every path.
            bool bRet = true;
            _model.LockBringIntoView = false;
            // Before loading, or with no items, there is nothing to scroll, so the call reports
            // failure.
            if ((!IsLoaded) || (Items.Count <= 0))
            {
                bRet = false;
            }
            else
            {
                // Fast path: a container already realized for this model is scrolled to directly,
                // using a rectangle that covers the item's full height at its left edge.
                SVarTreeItem container = _loadedNodes.FirstOrDefault(n => n.DataContext == nodeModel);
                if (container != null)
                {
                    container.BringIntoView(new Rect(0, 0, 0, container.ActualHeight));
                }
                else if (nodeModel.ParentNode == null)
                {   ///Для корневых узлов используем ScrollToHome, т.к. на Windows 7 BringIntoView иногда не работал
                    _scrollViewer.ScrollToHome();
                }
                else
                {
                    // The walk goes from the node up to the root, expanding each parent and
                    // pushing the node's index in its parent, so the stack pops indexes from the
                    // top level down. For a target at index 3 under a child at index 1 of the
                    // root, the pushes are 3, 1 and then 0 for the root, and the pops are 0, 1, 3.
                    Stack<int> stackIndexes = new Stack<int>();
                    int iIndex = -1;
                    do
                    {
                        if (nodeModel.ParentNode == null)
                        {
                            stackIndexes.Push(0);
                        }
                        else
                        {
                            iIndex = nodeModel.ParentNode.Items.IndexOf(nodeModel);
                            if (iIndex >= 0)
                            {
                                nodeModel.ParentNode.IsExpanded = true;
                                stackIndexes.Push(iIndex);
                            }
                            else
                            {
                                // If a node is not found in its parent's Items, the indexes
                                // collected so far are dropped and only the higher levels remain
                                // on the stack.
                                stackIndexes = new Stack<int>();
                            }
                        }
                        nodeModel = nodeModel.ParentNode;
                    } while (nodeModel != null);

                    ItemsControl result = null;
                    // The horizontal scroll bar is disabled while the levels are realized and
                    // restored to Auto afterwards.
                    _scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    VirtualizingStackPanel vitem = VisualTreeHelper.GetChild<VirtualizingStackPanel>(this);
                    // If the items panel is not generated yet and the tab is in the foreground,
                    // the code waits for a render pass and looks again; in a background tab the
                    // walk is skipped and bRet stays true.
                    if (vitem == null && !_model.IsBackgroundTab)
                    {
                        UIElementUtil.WaitRender(this);
                        vitem = VisualTreeHelper.GetChild<VirtualizingStackPanel>(this);
                    }
                    if (vitem != null)
                    {
                        ItemsControl item = this;
                        int index = -1;
                        // Each step realizes one level: pop the index, have the panel bring it
                        // into view, take its container, then descend into that container's own
                        // panel. The loop ends with result set to the target container, or early
                        // with a null result (failure) or with an intermediate container when a
                        // level has no panel.
                        while (stackIndexes.Count > 0)
                        {
                            index = stackIndexes.Pop();
                            // Asks the panel to realise the index; when the generator yields no
                            // container the walk stops and the request stays pending.
                            vitem.BringIndexIntoViewPublic(index);
                            result = item.ItemContainerGenerator.ContainerFromIndex(index) as ItemsControl;
                            if (result == null)
                            {
                                bRet = false;
                                break;
                            }
                            // The last index has been reached, so result is the target container
                            // and no deeper panel is needed.
                            if (stackIndexes.Count <= 0)
                            {
                                break;
                            }
                            vitem = VisualTreeHelper.GetChild<VirtualizingStackPanel>(result);
                            if (vitem == null)
                            {
                                break;
                            }
                            item = result;
                        }
                    }
                    _scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

                    // This runs only on the walking path, so focusOnCell has no effect for
                    // already-realized containers and root nodes.
                    VarTreeItem varTreeItem = result as VarTreeItem;
                    if (focusOnCell && varTreeItem != null)
                        varTreeItem.FocusOnCell();
                }
            }

            _model.LockBringIntoView = true;

            return bRet;
        }

        public void Undock()
        {
            LateralDecoupler.Decouple(this, Properties.Internal.Error_VarTree_UndockFailed);
        }

        /// <summary>
        /// Adds to the list BringIntoView searches; duplicates are kept, and RemoveLoadedNode takes
        /// out one matching entry per call.
        /// </summary>
        internal void AddLoadedNode(SVarTreeItem node)
        {
            _loadedNodes.Add(node);
        }

        internal void RemoveLoadedNode(SVarTreeItem node)
        {
            _loadedNodes.Remove(node);
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // FilterExecuted is acted on only when true and is reset to false afterwards, so it
            // works as a one-shot request to clear the search box through Search(null).
            switch (e.PropertyName)
            {
                case "FilterExecuted":
                    if (_model.FilterExecuted)
                    {
                        _locator.Search(null);
                        _model.FilterExecuted = false;
                    }
                    break;
                case "FocusSearch":
                    if (_locator != null)
                        Keyboard.Focus(_locator);
                    break;
                // A new pending node triggers an immediate scroll attempt.
                case "BringIntoViewNode":
                    BringIntoViewNodeExternal();
                    break;
            }
        }

        /// <summary>
        /// Brings this tree's tab forward: it finds the enclosing DockingTabControl and expands the
        /// tab whose adapter wraps the same model. Nothing happens for background tabs, or when no
        /// ancestor or adapter matches.
        /// </summary>
        private void SelectDockingTab()
        {
            if (_model != null && !_model.IsBackgroundTab)
            {
                DockingTabControl dockTab = VisualTreeHelper.GetParent<DockingTabControl>(this);
                if (dockTab != null)
                {
                    var model = dockTab.Items.OfType<AdapterModel>().FirstOrDefault(n => n.AdoptedModel == _model);
                    if (model != null)
                        dockTab.ExpandTab(model);
                }
            }
        }
        
        /// <summary>
        /// Releases the container and model subscriptions; VarTree_Loaded sets them up again if the
        /// tree is loaded anew.
        /// </summary>
        private void VarTree_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_container != null)
            {
                _container.SizeChanged -= Container_SizeChanged;
                _container.IsVisibleChanged -= Container_IsVisibleChanged;
            }
            if (_model != null)
                _model.PropertyChanged -= Model_PropertyChanged;
        }

        private void VarTree_Loaded(object sender, RoutedEventArgs e)
        {
            // The stretching ancestor is searched for only when the flag is set and the tree is
            // top-aligned; otherwise _container keeps any earlier value.
            if (ForceVerticalStretch && VerticalAlignment == VerticalAlignment.Top)
                _container = VisualTreeHelper.FindWithCondition(this, false, p => p != this && p is FrameworkElement && ((FrameworkElement)p).VerticalAlignment == VerticalAlignment.Stretch) as FrameworkElement;
            if (_container != null)
            {
                // Height fills the ancestor below the tree's top: for an ancestor 600 tall with
                // the tree's origin at y = 40 inside it, Height becomes 560.
                var point = TransformToAncestor(_container).Transform(new Point(0, 0));
                Height = _container.ActualHeight - point.Y;
                _container.SizeChanged -= Container_SizeChanged;
                _container.SizeChanged += Container_SizeChanged;
                _container.IsVisibleChanged -= Container_IsVisibleChanged;
                _container.IsVisibleChanged += Container_IsVisibleChanged;
            }

            if (_model != null)
            {
                // Any node requested before loading is scrolled to now; then the model handler is
                // attached without duplicating the one added in OnPropertyChanged.
                BringIntoViewNodeExternal();
                _model.PropertyChanged -= Model_PropertyChanged;
                _model.PropertyChanged += Model_PropertyChanged;
            }

            //Меняем значение Uid поля "Найти переменную" для разделиния его на тесте
            if (ProductInfo.IsTestMode && VisualTreeHelper.GetParent<ContentDialog>(this) != null)
            {
                _locator.Uid = _locator.Uid.Insert(0, "|");
            }

            SelectDockingTab();
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The viewer's arguments are wrapped so the scroll reaches listeners as this tree's
            // bubbling ScrollChangedEvent.
            RaiseEvent(new ScrollChangedExEventArgs(e)
            {
                RoutedEvent = ScrollChangedEvent,
                Source = this
            });
        }

        private void Container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only height changes matter, since only Height is derived from the container.
            if (e.HeightChanged)
                SetHeightByContainer();
        }

        private void Container_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Height is recomputed when the container becomes visible; hiding the container leaves
            // Height as it was.
            if (_container != null && _container.IsVisible)
                SetHeightByContainer();
        }

        private void SetHeightByContainer()
        {
            // TransformToAncestor throws when the container is not an ancestor, hence the
            // IsDescendantOf check; a negative remaining height is clamped to 0.
            if (_container != null && IsDescendantOf(_container))
            {
                var visual = TransformToAncestor(_container);
                if (visual != null)
                {
                    var point = visual.Transform(new Point(0, 0));

                    var height = _container.ActualHeight - point.Y;
                    Height = height > 0 ? height : 0;
                }
            }
        }

        private void SearchTextInput(string text)
        {
            // The filter text is broadcast with the model's ID only when the model allows events;
            // with no model, nothing is raised.
            if (_model != null && _model.IsEnableEvent())
                RaiseEvent(new TreeFilterChangedEventArgs(FilterChangedEvent, text, _model.ID));
        }

        private void Locator_EscapePressed()
        {
            // Escape in the search box raises FocusMDIHostEvent from this tree.
            RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
        }

        private double CalcViewportHorizontalPos()
        {
            // Right edge of the visible content: viewport width plus horizontal offset, minus the
            // ScrollBarDefaultSize resource when the vertical bar shows, or minus 1 otherwise.
            // With a 300 viewport, an offset of 50 and a 17 scroll bar the result is 333; without
            // the bar it is 349.
            return Scroll.ViewportWidth + Scroll.HorizontalOffset
                - (Scroll.ComputedVerticalScrollBarVisibility == Visibility.Visible ? (double)Application.Current.Resources["ScrollBarDefaultSize"] : 1);
        }
    }
}
