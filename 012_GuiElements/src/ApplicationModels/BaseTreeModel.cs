/*
 * Holds the state behind a tree panel. The abstract tree model keeps the root items, the selected
 * and scrolled-to nodes, and menu items whose first check state is remembered per command
 * parameter. It also keeps toolbar items filled from resources by id, a flat list of search
 * tokens, and layout-panel properties such as panel id, availability and background. Its traversal
 * helpers walk the roots depth-first to find the top visible node, a range between two nodes, or
 * every node. The second class groups several models and keeps a toolbar collection for each model
 * whose toolbar id yields at least one item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Serialization;
using GuiElements.DocumentTree;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Derived trees must supply IsFinLegit and the roaming control; the rest is shared state and
    /// helpers, most of which raise property-change notifications by name when a value actually
    /// changes.
    /// </summary>
    public abstract class BaseTreeModel : BaseModel, IMenuProvider, ISwappable, ILayoutObjectLateral, ILayoutObject, ISuspendableEvent
    {
        #region Fields

        /// <summary>
        /// A public field rather than a property, so assigning it raises no change notification;
        /// the constructor starts it as true.
        /// </summary>
        public bool AllowsSelection;
        internal BaseTreeItem PreviouslySelectedNode;
        private BaseTreeItem _currentlySelectedNode;
        private double _verticalScrollOffset;
        private readonly ObservableItemsCollection<BaseTreeItem> _items;
        private string _header;
        protected readonly ObservableCollection<MenuItem> _menuItems;
        /// <summary>
        /// Check state of each menu item when it was first added, keyed by its command's WParam;
        /// RestoreDefaultSettings writes these back. Only the first item seen for a given WParam is
        /// recorded.
        /// </summary>
        private readonly Dictionary<uint, bool> _defaultSettings;
        protected readonly ObservableItemsCollection<StateAwareModel> _toolBarItems;
        private BaseTreeItem _nodeBroughtIntoView;
        private bool _isTreeSeparatorVisible;
        private bool _isToolBarEmpty;
        [NonSerialized]
        private readonly SearchEngineSource _searchEngineSource;
        private bool _filterExecuted;
        private bool _enableSearch;
        /// <summary>
        /// When nonzero, LayoutObjectID appends this number to layoutObjectID after a colon.
        /// </summary>
        private uint _panelID;
        protected string layoutObjectID;
        protected LayoutParameters customLayoutParameters;
        protected LayoutParameters defaultLayoutParameters;
        private bool _isBackgroundTab;
        private LayoutObjectAdoptionEnum _adoption;
        private readonly TreeKindEnum _treeKind;
        private TreeID _id;
        protected bool isAvailable;
        private bool _isFocused;
        private bool _disableSendEvent;
        private bool _showBackgroundColor;
        private string _icon;
        private FontFamily _iconFont;
        /// <summary>
        /// Set to true while RestoreDefaultSettings and UpdateSettingsFromModel rewrite menu
        /// states; it is protected so derived classes can read it during those loops.
        /// </summary>
        protected bool _lockSettingChangedNotification;
        private bool _scrollOverlay;

        #endregion

        #region Constructors
        /// <summary>
        /// The search flag field is first set to true, then EnableSearch = false changes it and
        /// raises an EnableSearch notification, so a new tree starts with search disabled.
        /// IsAvailable and IsBackgroundTab go through their setters, so their notifications and
        /// side effects also run here.
        /// </summary>
        protected BaseTreeModel(TreeKindEnum treeKind)
        {
            _treeKind = treeKind;
            _header = string.Empty;
            _isTreeSeparatorVisible = true;
            AllowsSelection = true;
            _items = new ObservableItemsCollection<BaseTreeItem>();
            _searchEngineSource = new SearchEngineSource();
            _enableSearch = true;
            _menuItems = new ObservableCollection<MenuItem>();
            _defaultSettings = new Dictionary<uint, bool>();
            _toolBarItems = new ObservableItemsCollection<StateAwareModel>();
            IsAvailable = true;
            IsCustomAvailability = false;
            IsBackgroundTab = true;
            FilterModel = new TreeFilterModel();
            EnableSearch = false;
            _disableSendEvent = false;
            // The default glyph is the single code point passed here, turned into a string and
            // drawn with the font looked up on the next line.
            Icon = Char.ConvertFromUtf32(60244);
            // Needs a running WPF Application; if the resource is missing or is not a FontFamily,
            // the as-cast leaves IconFont null.
            IconFont = Application.Current.Resources["GlyphDefaultFont"] as FontFamily;
            _lockSettingChangedNotification = false;
        }
        #endregion

        #region Properties
        public abstract bool IsFinLegit { get; set; }

        public abstract FrameworkElement ProvideRoamingControl();

        public string Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                NotifyPropertyChanged("Icon");
            }
        }

        public FontFamily IconFont
        {
            get
            {
                return _iconFont;
            }
            set
            {
                _iconFont = value;
                NotifyPropertyChanged("IconFont");
            }
        }

        public ObservableItemsCollection<BaseTreeItem> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Gets the root node.
        /// </summary>
        /// <returns>Root node on the tree</returns>
        public BaseTreeItem GetRoot()
        {
            // Returns the first root, or null when the tree has no roots.
            return _items.Count > 0 ? _items[0] : null;
        }

        public BaseTreeItem GetRoot(int index)
        {
            // An out-of-range index returns null instead of throwing.
            return index >= 0 && index < _items.Count ? _items[index] : null;
        }

        /// <summary>
        /// Pre-order search over the roots that returns the first node whose header is visible. It
        /// descends only into expanded nodes that have children, so a node with a hidden header
        /// acts as a see-through container. Example: a hidden-header root, expanded, with children
        /// A (hidden header, collapsed, with children) and B (visible). A's children are skipped
        /// and B is returned.
        /// </summary>
        public BaseTreeItem GetTopVisibleNode()
        {
            if (_items.Count > 0)
            {
                BaseTreeItem topNode = null;
                for (var i = 0; i < _items.Count; i++)
                {
                    if (_items[i].IsHeaderVisible)
                        return _items[i];
                    if ( (_items[i].Items.Count > 0) && (_items[i].IsExpanded))
                    {
                        topNode = GetTopVisibleChild(_items[i]);
                        if (topNode != null)
                            return topNode;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the same rule as GetTopVisibleNode one level down, recursing through expanded
        /// children until a visible header is found; it returns null if none is.
        /// </summary>
        private BaseTreeItem GetTopVisibleChild(BaseTreeItem node)
        {
            BaseTreeItem topNode = null;
            for (var i = 0; i < node.Items.Count; i++)
            {
                if (node.Items[i].IsHeaderVisible)
                    return node.Items[i];
                if ((node.Items[i].Items.Count > 0) && (node.Items[i].IsExpanded))
                {
                    topNode = GetTopVisibleChild(node.Items[i]);
                    if (topNode != null)
                        return topNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the last visible node on the tree
        /// </summary>
        /// <returns>Last visible node</returns>
        public BaseTreeItem GetLastNode()
        {
            // Delegates to the last root's GetLastChild, so the answer comes from that root's
            // subtree alone; null when there are no roots.
            return _items.Count > 0 ? _items[_items.Count - 1].GetLastChild() : null;
        }

        /// <summary>
        /// Forwards the call to every root; each item decides for itself what to detach.
        /// </summary>
        internal void DetachCollapsedItems()
        {
            foreach (var item in _items)
            {
                item.DetachCollapsedItems();
            }
        }



        #region Tree Properties
        public TreeKindEnum TreeKind
        {
            get { return _treeKind; }
        }

        public TreeID ID
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                }
            }
        }

        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                if (value != _header)
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        /// <summary>
        /// Stored without any change notification, so a view that binds to it is not told when it
        /// changes.
        /// </summary>
        public double VerticalScrollOffset
        {
            get { return _verticalScrollOffset; }
            set
            {
                _verticalScrollOffset = value;
            }
        }

        public bool IsTreeSeparatorVisible
        {
            get { return _isTreeSeparatorVisible; }
            set
            {
                if (_isTreeSeparatorVisible != value)
                {
                    _isTreeSeparatorVisible = value;
                    NotifyPropertyChanged("IsTreeSeparatorVisible");
                }
            }
        } 
        /// <summary>
        /// Toolbar empty flag
        /// </summary>
        public bool IsToolBarEmpty
        {
            get
            {
                return _isToolBarEmpty;
            }
            set
            {
                if (_isToolBarEmpty != value)
                {
                    _isToolBarEmpty = value;
                    NotifyPropertyChanged("IsToolBarEmpty");
                }    
            }
        }

        /// <summary>
        /// Only stores the reference and notifies; it does not change the IsSelected state of the
        /// old or new node.
        /// </summary>
        public BaseTreeItem CurrentlySelectedNode
        {
            get { return _currentlySelectedNode; }
            set
            {
                if (value == _currentlySelectedNode) return;

                _currentlySelectedNode = value;
                NotifyPropertyChanged("CurrentlySelectedNode");
            }
        }


        public bool ShowBackground
        {
            get { return _showBackgroundColor; }
            set
            {
                if (_showBackgroundColor != value)
                {
                    _showBackgroundColor = value;
                    NotifyPropertyChanged("ShowBackground");
                }
            }
        }

        public TreeFilterModel FilterModel
        {
            get;
            set;
        }

        public SearchEngineSource SearchSource
        {
            get { return _searchEngineSource; }            
        }

        public ObservableItemsCollection<StateAwareModel> ToolBarItems
        {
            get { return _toolBarItems; }
        }
        #endregion

        #region IMenuProvider Members

        /// <summary>
        /// Each read builds a new read-only wrapper over the same live collection, so later
        /// additions show through but callers cannot modify it.
        /// </summary>
        public ReadOnlyObservableCollection<MenuItem> MenuItems
        {
            get
            {
                return new ReadOnlyObservableCollection<MenuItem>(_menuItems);
            }
        }

        /// <summary>
        /// Unlike AddMenuItem, this records no default check state, so RestoreDefaultSettings only
        /// resets these items if their WParam was recorded by another item.
        /// </summary>
        public void AddMenuItems(ObservableCollection<MenuItem> menuItems)
        {
            foreach (var item in menuItems)
            {
                _menuItems.Add(item);
            }
        }

        /// <summary>
        /// The item is always added; its IsChecked is stored as the default only when its WParam
        /// has not been recorded yet, so a second item with the same WParam keeps no default of its
        /// own.
        /// </summary>
        public void AddMenuItem(MenuItem item)
        {
            _menuItems.Add(item);
            if (!_defaultSettings.ContainsKey(item.Command.WParam))
            {
                _defaultSettings.Add(item.Command.WParam, item.IsChecked);
            }
        }

        public void InsertMenuItem(int index, MenuItem item)
        {
            // Index may equal Count to append at the end; any other out-of-range index is ignored,
            // and nothing is added or recorded.
            if (index >= 0 && index <= _menuItems.Count)
            {
                _menuItems.Insert(index, item);
                if (!_defaultSettings.ContainsKey(item.Command.WParam))
                {
                    _defaultSettings.Add(item.Command.WParam, item.IsChecked);
                }
            }
        }
        #endregion IMenuProvider Members

        /// <summary>
        /// The resource manager resolves the toolbar id and puts its items into this tree's own
        /// toolbar collection.
        /// </summary>
        public void FillToolBar(string toolBarId)
        {
            GuiResources.ResourcesManager.FillToolBarItems(toolBarId, _toolBarItems);
        }

        /// <summary>
        /// Builds a token from the node and appends it to the flat search list; it does not check
        /// for an existing token.
        /// </summary>
        public void AddSearchToken(BaseTreeItem locatableNode)
        {
            var token = CreateSearchToken(locatableNode);

            AddSearchToken(token);
        }

        public void AddSearchToken(SearchTreeToken token)
        {
            _searchEngineSource.Add(token);
        }

        /// <summary>
        /// The token first copies data from the node. When this model is a FeatureTreeModel with op
        /// numbers enabled and the node is a TreeItem with OpNumber &gt;= 0, that number as text
        /// becomes the ExtraHeader. Example: OpNumber 12 gives ExtraHeader "12"; OpNumber -1 leaves
        /// it unset.
        /// </summary>
        public SearchTreeToken CreateSearchToken(BaseTreeItem locatableNode)
        {
            var token = new SearchTreeToken();
            token.UpdateFromTreeItem(locatableNode);

            var asSoldTree = this as FeatureTreeModel;
            if (null != asSoldTree && asSoldTree.IsOpNumberEnabled &&
                locatableNode as TreeItem != null)
            {
                var curNode = locatableNode as TreeItem;

                if (curNode != null && curNode.OpNumber >= 0)
                {
                    token.ExtraHeader = curNode.OpNumber.ToString();
                }
            }

            return token;
        }


        /// <summary>
        /// Only sets FilterExecuted to true; because that setter ignores repeated values, a
        /// notification fires again only after someone resets it to false.
        /// </summary>
        public void RunFilter()
        {
            FilterExecuted = true;
        }

        public BaseButtonModel AddFilterType(TreeObjAvatar type, string typeName, string icon)
        {
            return FilterModel.AddFilterType(type, typeName, icon);
        }

        #region IFilterable Properties

        public bool FilterExecuted
        {
            get { return _filterExecuted; }
            set
            {
                if (_filterExecuted == value)
                    return;

                _filterExecuted = value;
                NotifyPropertyChanged("FilterExecuted");
            }
        }

        #endregion IFilterable Properties

        public bool EnableSearch
        {
            get { return _enableSearch; }
            set
            {
                if (_enableSearch == value)
                    return;

                _enableSearch = value;
                NotifyPropertyChanged("EnableSearch");
            }
        }

        /// <summary>
        /// Always reads false; each write of true raises a FocusSearch notification regardless of
        /// earlier writes, while writing false does nothing.
        /// </summary>
        public bool FocusSearch
        {
            get
            {
                return false;
            }
            set
            {
                if (value)
                    NotifyPropertyChanged("FocusSearch");
            }
        }

        #region RemoveItems
        /// <summary>
        /// Deselects the current node through SetIsSelected(false, false) before clearing the
        /// roots. The CurrentlySelectedNode reference and the search tokens are left as they are.
        /// </summary>
        public void RemoveItems()
        {
            if (_currentlySelectedNode != null)
            {
                _currentlySelectedNode.SetIsSelected(false, false);
            }

            if (_items.Count > 0)
            {
                _items.Clear();
            }
        }
        #endregion

        #region Subrange between nodes

        /// <summary>
        /// Gets subrange between 2 nodes
        /// </summary>
        /// <param name="startNode">Start subrange node</param>
        /// <param name="finishNode">Finish subrange node</param>
        /// <param name="includeCollapsed">Includes/skips collapsed children</param>
        /// <returns>List of nodes from startNode to finishNode include these</returns>
        public List<BaseTreeItem> GetItemsRange(BaseTreeItem startNode, BaseTreeItem finishNode, bool includeCollapsed)
        {
            // Pre-order traversal over all roots with an explicit stack. Nodes are collected from
            // whichever of the two targets is met first up to the other, including both. Example
            // with order X, F, Y, S and start S, finish F: F is met first, so later nodes are
            // inserted at the front, building [F], then [Y, F], then [S, Y, F]. The result always
            // reads from startNode to finishNode. Null for either node gives an empty list; the
            // same node gives a list of one.
            var res = new List<BaseTreeItem>();

            if (startNode != null && finishNode != null)
            {
                if (startNode == finishNode)
                {
                    res.Add(startNode);
                }
                else
                {
                    var stack = new Stack<BaseTreeItem>();
                    BaseTreeItem cur = null;
                    BaseTreeItem child = null;

                    bool first = false;
                    bool last = false;
                    bool complete = false;
                    int j;


                    // The first and last flags persist across roots, so a range can begin in one
                    // root's subtree and end in a later one.
                    foreach (BaseTreeItem root in Items)
                    {
                        stack.Push(root);
                        j = 0;
                        while (stack.Count > 0)
                        {
                            cur = stack.Pop();


                            // Meeting the second target adds it, marks the search complete and
                            // leaves the inner loop; the outer loop then stops after the complete
                            // check.
                            if ((cur == startNode) || (cur == finishNode))
                            {
                                if (first)
                                {
                                    if (last && res.Count > 0)
                                        res.Insert(0, cur);
                                    else
                                        res.Add(cur);

                                    complete = true;
                                    break;
                                }
                                else
                                {
                                    // Remembers whether the finish node was met first, because
                                    // that reverses the insert direction for everything collected
                                    // afterwards.
                                    first = true;
                                    last = cur == finishNode;
                                }
                            }

                            // Runs on the iteration that meets the first target too, so that node
                            // becomes the first element of res.
                            if (first)
                            {
                                if (last && res.Count > 0)
                                    res.Insert(0, cur);
                                else
                                    res.Add(cur);
                            }


                            // Children are walked only when the node is expanded or
                            // includeCollapsed is true. If the second target lies under a
                            // collapsed node and is never reached, the list runs from the first
                            // target to the end of the traversal.
                            if (cur.Items.Count > 0 && ((cur.IsExpanded) | includeCollapsed))
                            {
                                // Children are pushed last to first so that the stack pops them in
                                // their display order.
                                for (j = cur.Items.Count - 1; j >= 0; j--)
                                {
                                    child = cur.Items[j];
                                    stack.Push(child);
                                }
                            }


                        }

                        if (complete)
                            break;
                    }

                }
            }

            return res;
        }
        #endregion

        #region Expand/Collapse

        /// <summary>
        /// Passes the same flag to every root; each root handles its own subtree.
        /// </summary>
        public void ExpandAll(bool value)
        {
            foreach (var item in Items)
            {
                item.ExpandAll(value);
            }
        }

        #endregion

        #region BringIntoView

        /// <summary>
        /// The setter notifies even when the same node is assigned again, so a repeated request
        /// still reaches listeners.
        /// </summary>
        public BaseTreeItem BringIntoViewNode
        {
            get { return _nodeBroughtIntoView; }
            set
            {
                _nodeBroughtIntoView = value;
                NotifyPropertyChanged("BringIntoViewNode");
            }
        }

        public bool LockBringIntoView { get; set; } = true;

        /// <summary>
        /// Clears the field directly without a notification, so listeners are not told that the
        /// value became null.
        /// </summary>
        internal void BringIntoViewCompleted()
        {
            _nodeBroughtIntoView = null;
        }
        #endregion

        #region RemoveToolBarCommands
        /// <summary>
        /// Virtual so derived trees can extend it; the base version only empties this tree's
        /// toolbar collection.
        /// </summary>
        public virtual void RemoveToolBarCommands()
        {
            _toolBarItems.Clear();
        }
        #endregion RemoveToolBarCommands

        public bool ScrollOverlay
        {
            get { return _scrollOverlay; }
            set
            {
                if (_scrollOverlay != value)
                {
                    _scrollOverlay = value;
                    NotifyPropertyChanged("ScrollOverlay");
                }
            }
        }

        /// <summary>
        /// Flattens every node in pre-order, parents before children and collapsed branches
        /// included, across all roots.
        /// </summary>
        internal List<BaseTreeItem> GetAllItems()
        {
            var items = new List<BaseTreeItem>();

            foreach (var item in Items)
            {
                GetChildrenItems(item, items);
            }

            return items;
        }

        /// <summary>
        /// UpdateSettingsFromModel calls this for each matching menu item; the base version does
        /// nothing.
        /// </summary>
        protected virtual void SetAttrAvailability(MenuItem mi, bool isAvailable, bool isEnabled)
        {
            //override if is supported availability menu item
        }

        protected virtual void OnSettingChanged(EventArgs e)
        {
            // Copies the delegate to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var handler = SettingChanged;
            if (handler != null) handler(this, e);
        }
        #endregion
        /// <summary>
        /// Recurses once per tree level, adding each node before its subtree.
        /// </summary>
        private void GetChildrenItems(BaseTreeItem modelItem, List<BaseTreeItem> items)
        {
            items.Add(modelItem);

            foreach (var item in modelItem.Items)
            {
                GetChildrenItems(item, items);
            }
        }

        /// <summary>
        /// Unlike MenuItems, this hands out the mutable collection itself to internal callers.
        /// </summary>
        internal ObservableCollection<MenuItem> Settings
        {
            get
            {
                return _menuItems;
            }
        }
        internal event EventHandler SettingChanged;


        /// <summary>
        /// Items whose WParam has no recorded default keep their current check state. The lock flag
        /// stays set for the whole loop so that derived classes can tell these writes apart from
        /// user changes.
        /// </summary>
        internal virtual void RestoreDefaultSettings()
        {
            _lockSettingChangedNotification = true;
            foreach (var item in _menuItems)
            {
                var isChecked = true;

                if (_defaultSettings.TryGetValue(item.Command.WParam, out isChecked))
                {
                    item.IsChecked = isChecked;
                }
            }
            _lockSettingChangedNotification = false;
        }

        /// <summary>
        /// For each own menu item, takes the first item in the other model with the same WParam and
        /// passes this item's visibility as availability and the other item's IsChecked as the
        /// enabled state to SetAttrAvailability. Items with no match are skipped, and in the base
        /// class nothing changes.
        /// </summary>
        internal void UpdateSettingsFromModel(BaseTreeModel treeModel)
        {
            _lockSettingChangedNotification = true;
            foreach (var item in _menuItems)
            {
                var equalMenuItems = treeModel.Settings.FirstOrDefault(n => (n.Command.WParam == item.Command.WParam));

                if (equalMenuItems != null)
                {
                    SetAttrAvailability(item, item.Visibility == Visibility.Visible, equalMenuItems.IsChecked);
                }
            }
            _lockSettingChangedNotification = false;
        }
        #region SuspendResumeModel
        /// <summary>
        /// Suspend, resume and notify act only on the root collection's change notifications;
        /// nested item collections and property notifications are not affected here.
        /// </summary>
        public override void SuspendModel()
        {
            _items.SuspendNotifications();
        }

        public override void ResumeModel()
        {
            _items.ResumeNotifications();
        }

        public override void NotifyPropertiesChanged()
        {
            _items.NotifyCollectionChanged();
        }

        /// <summary>
        /// Stored inverted in _disableSendEvent; notifies only when the effective value changes.
        /// </summary>
        public bool EventsAllowed
        {
            get { return (!_disableSendEvent); }
            set
            {
                if (_disableSendEvent != !value)
                {
                    _disableSendEvent = !value;
                    NotifyPropertyChanged("EventsAllowed");
                }
            }
        }

        /// <summary>
        /// Also disables the filter model's events, so both are switched together; EnableEvent
        /// reverses both.
        /// </summary>
        public void DisableEvent()
        {
            EventsAllowed = false;
            FilterModel.DisableEvent();
        }

        public void EnableEvent()
        {
            EventsAllowed = true;
            FilterModel.EnableEvent();
        }

        public bool IsEnableEvent()
        {
            return !_disableSendEvent;
        }
        #endregion

        public virtual void Move(int oldIndex, int newIndex)
        { }

        public void Insert(int index, object obj)
        {
        }

        /// <summary>
        /// obj must be a BaseTreeItem, otherwise the cast gives null and the next call throws. The
        /// item is linked to this model and its search token is registered before it joins the
        /// roots.
        /// </summary>
        public void Add(object obj)
        {
            BaseTreeItem item = obj as BaseTreeItem;
            item.SetBasisModelAndAddSearchToken(this);
            _items.Add(item);
        }

        /// <summary>
        /// Only removes a root item; non-root or non-item arguments are ignored, and search tokens
        /// registered by Add stay in the search source.
        /// </summary>
        public void Remove(object obj)
        {
            var item = obj as BaseTreeItem;
            if (_items.Contains(item))
                _items.Remove(item);
        }

        #region ILayoutObject members
        public event EventHandler AvailableChanged;

        public virtual string LayoutObjectID
        {
            get
            {
                // Example: layoutObjectID "Tree" with PanelID 3 gives "Tree:3"; with PanelID 0 the
                // plain "Tree" is returned.
                return _panelID > 0 ?
                    string.Format("{0}:{1}", layoutObjectID, _panelID) :
                    layoutObjectID;
            }
            set
            {
                layoutObjectID = value;
            }
        }

        public LayoutParameters CustomLayoutParameters
        {
            get
            {
                return customLayoutParameters;
            }
            set
            {
                customLayoutParameters = value;
            }
        }

        public LayoutParameters DefaultLayoutParameters
        {
            get
            {
                return defaultLayoutParameters;
            }
            set
            {
                // Setting the default also overwrites the custom parameters with the same
                // reference, so any custom value must be assigned after the default.
                defaultLayoutParameters = value;
                customLayoutParameters = defaultLayoutParameters;
            }
        }

        public virtual void SerializeVisibility(string docType)
        {
            VisibilitySerialization.SerializeVisibilityBase(this, docType);
        }

        public virtual void DeserializeVisibility(string docType)
        {
            VisibilitySerialization.DeserializeVisibilityBase(this, docType);
        }

        public bool IsBackgroundTab
        {
            get
            {
                return _isBackgroundTab;
            }
            set
            {
                if (_isBackgroundTab != value)
                {
                    _isBackgroundTab = value;
                    // The layout manager, when one is reachable, is updated before listeners hear
                    // about the change.
                    var layoutManager = ModelContext?.GetLayoutManager();
                    if (layoutManager != null)
                        layoutManager.SetPanelBackground(this, value);
                    NotifyPropertyChanged("IsBackgroundTab");
                }
            }
        }

        public LayoutObjectAdoptionEnum Adoption
        {
            get
            {
                return _adoption;
            }
            set
            {
                _adoption = value;
            }
        }

        [XmlIgnore]
        public virtual bool IsAvailable
        {
            get
            {
                return isAvailable;
            }
            set
            {
                // Only a real change raises the property notification and then AvailableChanged,
                // in that order.
                if (isAvailable != value)
                {
                    isAvailable = value;
                    NotifyPropertyChanged("IsAvailable");
                    var handler = AvailableChanged;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
            }
        }

        [XmlIgnore]
        public bool IsCustomAvailability { get; set; }

        [XmlIgnore]
        public virtual bool IsSynchronous
        {
            get { return true; }
        }

        [XmlIgnore]
        public virtual bool IsFocused
        {
            get
            {
                return _isFocused;
            }
            // The value is always stored, but only setting true raises a notification; becoming
            // unfocused is silent.
            set
            {
                _isFocused = value;

                if (_isFocused)
                    NotifyPropertyChanged("IsFocused");
            }
        }

        public virtual uint PanelID
        {
            get
            {
                return _panelID;
            }
            set
            {
                _panelID = value;
            }
        }

        /// <summary>
        /// Each read returns a new empty array, and the setter keeps nothing.
        /// </summary>
        public virtual object[] ExtendedData
        {
            get
            {
                return new object[] { };
            }
            set
            {

            }
        }
        #endregion

        #region Search engine source

        /// <summary>
        /// A flat token list shared by the tree model. Items returns a snapshot array, so
        /// enumerating it is unaffected by a later Add or Remove, while SearchTokens exposes the
        /// live list.
        /// </summary>
        public class SearchEngineSource : ISearchEngine
        {
            /// <summary>
            /// Tokens
            /// </summary>
            private List<SearchTreeToken> _searchTokens;

            /// <summary>
            /// Constructor
            /// </summary>
            public SearchEngineSource()
            {
                _searchTokens = new List<SearchTreeToken>();
            }

            /// <summary>
            /// Gets search tokens
            /// </summary>
            public IEnumerable<SearchToken> Items
            {
                get { return _searchTokens.ToArray(); }
            }

            /// <summary>
            /// Adds search token
            /// </summary>
            /// <param name="token">Search token</param>
            public void Add(SearchTreeToken token)
            {
                _searchTokens.Add(token);
            }

            /// <summary>
            /// Removes specified token and it's children
            /// </summary>
            /// <param name="token2Remove">Token to remove</param>
            public void Remove(SearchTreeToken token2Remove)
            {
                // Removes child tokens recursively before the token itself. List.Remove drops only
                // the first matching entry and ignores tokens that are not present.
                foreach (SearchTreeToken token in token2Remove.ChildTokens)
                {
                    Remove(token);
                }

                _searchTokens.Remove(token2Remove);
            }

            /// <summary>
            /// Clears search source
            /// </summary>
            public void Clear()
            {
                _searchTokens.Clear();
            }

            /// <summary>
            /// Gets search tokens
            /// </summary>
            public List<SearchTreeToken> SearchTokens
            {
                get { return _searchTokens; }
            }
        }
        #endregion

    }


    #region ComplexBasementModel

    public class ComplexBasementModel : BaseModel
    {
        #region Private fields

        /// <summary>
        /// Ordered models; SelectedIndex refers to positions in this list.
        /// </summary>
        private ObservableCollection<BaseModel> _models;
        /// <summary>
        /// Toolbar collection per model, present only for models whose toolbar id produced at least
        /// one item.
        /// </summary>
        private Dictionary<BaseModel, ObservableItemsCollection<StateAwareModel>> _toolbars;
        private int _selectedIndex;

        #endregion

        #region Public constructor

        public ComplexBasementModel()
        {
            _models = new ObservableCollection<BaseModel>();
            _toolbars = new Dictionary<BaseModel, ObservableItemsCollection<StateAwareModel>>();
            _selectedIndex = 0;
        }

        #endregion

        #region Public properties

        public ObservableCollection<BaseModel> Models
        {
            get { return _models; }
        }
        /// <summary>
        /// User selected index
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                // Not checked against Models.Count; GetModel returns null for an out-of-range
                // index.
                if (value != _selectedIndex)
                {
                    _selectedIndex = value;
                    NotifyPropertyChanged("SelectedIndex");
                }
            }
        }

        #endregion

        #region Functions
        /// <summary>
        /// Adds model into collection with binding to toolbar items collection
        /// </summary>
        /// <param name="model">Model</param>
        /// <param name="toolBarId">Binding toolbar id</param>
        public void AddModel(BaseModel model, string toolBarId)
        {
            // A model already present by Contains' rules is ignored, toolbar included. When the
            // filled toolbar is empty, no entry is stored and GetToolbar later returns null for
            // this model.
            if (Contains(model) == null)
            {
                Models.Add(model);

                var toolBarItems = new ObservableItemsCollection<StateAwareModel>();

                GuiResources.ResourcesManager.FillToolBarItems(toolBarId, toolBarItems);
                if (toolBarItems.Count > 0)
                {
                    _toolbars.Add(model, toolBarItems);
                }
            }
        }

        /// <summary>
        /// Removes model
        /// </summary>
        /// <param name="model">Model</param>
        public void RemoveModel(BaseModel model)
        {
            // Removes the stored match, which for group panel models can be a different instance
            // that shares the same ParametersModel.
            var addedModel = Contains(model);

            if (addedModel != null)
            {
                Models.Remove(addedModel);

                if (_toolbars.ContainsKey(addedModel))
                {
                    _toolbars.Remove(addedModel);
                }
            }
        }

        /// <summary>
        /// Models list clearing
        /// </summary>
        public void Clear()
        {
            // Clears the model list and all stored toolbars together, so neither keeps entries for
            // removed models.
            Models.Clear();
            _toolbars.Clear();
        }

        /// <summary>
        /// Gets model by index
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns>Appropriate model or null</returns>
        public BaseModel GetModel(int index)
        {
            if (index >= 0 && index < Models.Count)
            {
                return Models[index];
            }

            return null;
        }

        internal ObservableItemsCollection<StateAwareModel> GetToolbar(BaseModel model)
        {
            // Returns null for models that were never added or whose toolbar came out empty.
            if (!_toolbars.ContainsKey(model))
                return null;
            else
                return _toolbars[model];
        }

        #endregion

        #region Private functions

        /// <summary>
        /// GroupsPanelBasementModel instances match any stored group panel model whose
        /// ParametersModel compares equal with ==; all other models are compared with == directly.
        /// The stored instance is returned, or null when there is no match.
        /// </summary>
        private BaseModel Contains(BaseModel model)
        {
            var tmodel = model as TreeBasements.Model.GroupsPanelBasementModel;
            foreach (var item in Models)
            {
                if (null != tmodel)
                {
                    var titem = item as TreeBasements.Model.GroupsPanelBasementModel;
                    if (null != titem)
                        if (titem.ParametersModel == tmodel.ParametersModel)
                            return titem;
                }
                else
                {
                    if (item == model)
                        return item;
                }
            }
            return null;
        }

        #endregion
    }

    #endregion
}
