/*
 * A WPF tree view over a library model taken from DataContext, with a library combo box and a
 * search locator taken from its template. OnApplyTemplate wires the template parts. Every scroll
 * writes the vertical offset into the model, and that offset is restored on load, on template
 * apply and on a DataContext change. Combo selection and search text are raised as bubbling
 * LibraryChanged and FilterChanged routed events that carry the model ID. Search results, and the
 * node the model asks to show, are scrolled to by walking the virtualized containers from the root
 * down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.UIControls.ComboBoxSearch;
using GuiElements.Utils.Events;
using GuiUtils;

namespace GuiElements.DocumentTree {
  class LibraryTree : TreeView {
    public static readonly DependencyProperty IsLibChangeEnabledProperty;


    public static readonly RoutedEvent FilterChangedEvent;
    public static readonly RoutedEvent LibraryChangedEvent;

    /// <summary>
    /// Event that is called when escape key is pressed on the search box
    /// </summary>
    public event Action<bool> SearchBoxEscapePressed;

    static LibraryTree() {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(LibraryTree),
        new FrameworkPropertyMetadata(typeof(LibraryTree)));
      // Both events bubble, so handlers on any ancestor receive them; IsLibChangeEnabled defaults
      // to true.
      LibraryChangedEvent = EventManager.RegisterRoutedEvent("LibraryChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LibraryTree));
      FilterChangedEvent = EventManager.RegisterRoutedEvent("FilterChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LibraryTree));

      IsLibChangeEnabledProperty = DependencyProperty.Register("IsLibChangeEnabled", typeof(bool), typeof(LibraryTree), new FrameworkPropertyMetadata(true));
    }
    public LibraryTree() {
      // MaxHeight starts at zero and is cleared in OnRenderSizeChanged, so this cap only lasts
      // until the first render-size change.
      MaxHeight = 0;
      _loadedNodes = new List<LibraryTreeItem>();
      Loaded += LibraryTree_Loaded;
      Unloaded += LibraryTree_Unloaded;
    }


    public event RoutedEventHandler LibraryChanged {
      add { this.AddHandler(LibraryChangedEvent, value); }
      remove { this.RemoveHandler(LibraryChangedEvent, value); }
    }
    public event RoutedEventHandler FilterChanged {
      add { this.AddHandler(FilterChangedEvent, value); }
      remove { this.RemoveHandler(FilterChangedEvent, value); }
    }

    /// <summary>
    /// Next uid for new TreeItems
    /// </summary>
    public int NextItemUid { get { return _itemUid++; } }

    /// <summary>
    /// Enables change of selected library by setting the combobox on/off
    /// </summary>
    public bool IsLibChangeEnabled {
      get { return Convert.ToBoolean(GetValue(IsLibChangeEnabledProperty)); }
      set { SetValue(IsLibChangeEnabledProperty, value); }
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
      // Clearing the local value removes the zero cap set in the constructor.
      ClearValue(MaxHeightProperty);
      base.OnRenderSizeChanged(sizeInfo);
    }
    protected override DependencyObject GetContainerForItemOverride() {
      // Every generated container is a LibraryTreeItem, the same type held in the loaded-node list
      // that BringIntoView checks.
      return new LibraryTreeItem();
    }

    public override void OnApplyTemplate() {
      base.OnApplyTemplate();

      _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
      if (_scrollViewer != null) {
        // Removing the handler before adding it keeps a single subscription when the template is
        // applied again; the same pattern is used for each part below.
        _scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
        _scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
      }

      var libs = GetTemplateChild("PART_LibsCombo") as ComboBox;
      if (libs != null) {
        libs.SelectionChanged -= Library_SelectionChanged;
        libs.SelectionChanged += Library_SelectionChanged;
      }

      _locator = GetTemplateChild("PART_Locator") as ComboBoxTreeSearch;
      if (_locator != null) {
        _locator.SearchTextChanged -= SearchTextInput;
        _locator.SearchTextChanged += SearchTextInput;

        _locator.SearchResSelected -= _locator_SearchResSelected;
        _locator.SearchResSelected += _locator_SearchResSelected;

        _locator.EscapePressed -= Locator_EscapePressed;
        _locator.EscapePressed += Locator_EscapePressed;
      }

      // Restores the model's saved scroll offset now that the scroll viewer part exists.
      MakeReadyToBeDisplayed();
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
      base.OnPropertyChanged(e);

      if (e.Property == DataContextProperty) {
        // The old model is unsubscribed before switching, so its notifications no longer reach
        // this control.
        if (_model != null) {
          _model.PropertyChanged -= Model_PropertyChanged;
        }

        _model = DataContext as LibraryTreeBaseModel;

        if (_model != null) {
          _model.PropertyChanged += Model_PropertyChanged;
          // Loaded does not fire again for a tree that is already loaded, so the offset is
          // restored here instead.
          if (IsLoaded) {
            MakeReadyToBeDisplayed();
          }
        }
      }
    }
    protected override void OnKeyDown(KeyEventArgs e) {
      switch (e.Key) {
        case Key.Left:
        case Key.Up:
        case Key.Right:
        case Key.Down:
          // Arrow keys get normal tree navigation and are then marked handled, so they do not
          // bubble to ancestors.
          base.OnKeyDown(e);
          e.Handled = true;
          break;

        case Key.Home:
          e.Handled = true;
          // Home and End scroll to an edge and select the model's top visible node or its last
          // node.
          _scrollViewer.ScrollToHome();
          var firstItem = _model.GetTopVisibleNode();
          firstItem?.SetIsSelected(true, false);
          break;

        case Key.End:
          e.Handled = true;
          _scrollViewer.ScrollToBottom();
          var lastNodeModel = _model.GetLastNode();
          lastNodeModel?.SetIsSelected(true, false);
          break;

        default:
          base.OnKeyDown(e);
          break;
      }
    }

    internal void ScrollUp() {
      _scrollViewer.LineDown();
    }
    internal void ScrollDown() {
      _scrollViewer.LineUp();
    }

    /// <summary>
    /// The list filled by these two methods is what BringIntoView checks before it walks the tree.
    /// </summary>
    internal void AddLoadedNode(LibraryTreeItem node) {
      _loadedNodes.Add(node);
    }
    internal void RemoveLoadedNode(LibraryTreeItem node) {
      _loadedNodes.Remove(node);
    }

    private void MakeReadyToBeDisplayed() {
      if (_model != null && _scrollViewer != null) {
        // The offset is read first because scrolling home and the layout pass raise ScrollChanged,
        // which writes the live offset into the model and would overwrite the saved value.
        double offset = _model.VerticalScrollOffset;
        _scrollViewer.ScrollToHome();
        // Layout is forced so that scrolling to the saved offset is measured against realized
        // content.
        this.UpdateLayout();
        _scrollViewer.ScrollToVerticalOffset(offset);
      }
    }

    private void LibraryTree_Unloaded(object sender, RoutedEventArgs e) {
      // Unsubscribing on unload and resubscribing on load keeps the model from holding a handler
      // of a tree that is off screen.
      if (_model != null) { _model.PropertyChanged -= Model_PropertyChanged; }
    }
    private void LibraryTree_Loaded(object sender, RoutedEventArgs e) {
      if (_model != null) {
        MakeReadyToBeDisplayed();
        // A node the model asked to show while the tree was unloaded is scrolled to now.
        BringIntoViewNodeExternal();
        _model.PropertyChanged -= Model_PropertyChanged;
        _model.PropertyChanged += Model_PropertyChanged;
      }
    }

    private void Library_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      // we need to check the event status, as it can be disabled when alloc library is loaded
      if (_model != null && _model is LibraryModel) {
        var libModel = _model as LibraryModel;
        // LibraryChanged carries the combo's selected index and the model ID, and is raised only
        // while list events are enabled and the tree is loaded.
        if (libModel.LibraryList.IsEnableEvent() && this.IsLoaded) {
          this.RaiseEvent(new DraftAttrComboEventArgs(LibraryChangedEvent, libModel.LibraryList.SelectedIndex, _model.ID));
        }
      }
    }

    private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      // When the model sets FilterExecuted to true, the locator runs a search with null, and the
      // flag is reset so that the next true value triggers again.
      if (string.CompareOrdinal(e.PropertyName, "FilterExecuted") == 0 && _model.FilterExecuted) {
        _locator.Search(null);
        _model.FilterExecuted = false;
      }
    }

    private void SearchTextInput(string text) { // triggered by Text Changed, Backspace and Delete kepress events
      if (_model != null) {
        // The routed event carries the typed text together with the model ID.
        this.RaiseEvent(new TreeFilterChangedEventArgs(FilterChangedEvent, text, _model.ID));
      }
    }
    private void _locator_SearchResSelected(object sender, RoutedEventArgs e) {
      // Marked handled so the selection event does not bubble further.
      e.Handled = true;
      var ev = e as TreeSelectionEventArgs;

      BringIntoView(ev.NodeModelItem);

      // Selection is posted at Input priority, so it runs after pending render and layout work
      // from the scroll has been processed.
      this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => {
        ev.NodeModelItem.SetIsSelected(true, false);
      }));
    }
    private void Locator_EscapePressed() {
      // Handlers learn whether the locator popup was open when Escape was pressed; a routed event
      // then asks for focus to move to the MDI host.
      SearchBoxEscapePressed?.Invoke(_locator.IsPopupOpen());
      RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
    }

    // bring the requested node into view
    private void BringIntoViewNodeExternal() {
      // The model is told the request is complete only when BringIntoView returns true; otherwise
      // the request stays for the next Loaded.
      if (_model.BringIntoViewNode != null
      && BringIntoView(_model.BringIntoViewNode)) {
        _model.BringIntoViewCompleted();
      }
    }
    private bool BringIntoView(BaseTreeItem nodeModel) {
      bool successful = true;

      // Returns false while unloaded or empty. If any loaded container already holds the node, or
      // any loaded container is hidden, nothing is scrolled but the result is still true.
      if (!IsLoaded || Items.Count <= 0) {
        successful = false;
      } else if (!_loadedNodes.Any(n => {
        return (n.DataContext == nodeModel || n.IsVisible == false);
      })) {
        // A root node is reached by scrolling to the top.
        if (nodeModel.ParentNode == null) {
          _scrollViewer.ScrollToHome();
        } else {
          // Indexes are pushed from the node upward, so popping yields a root-to-node path. For
          // example, a node at index 2 under a parent at index 1 under the root pushes 2, 1, then
          // 0, and pops 0, 1, 2.
          Stack<int> itemsToFocus = new Stack<int>();
          int currIndex = -1;

          do { //push all item indexes into stack starting from root and expand all nodes
            if (nodeModel.ParentNode == null) {
              itemsToFocus.Push(0); //user root node Item[0]
            } else {
              currIndex = nodeModel.ParentNode.Items.IndexOf(nodeModel);
              // If the node is missing from its parent, the stack is emptied and only the
              // ancestors above it push indexes.
              if (currIndex < 0) { //searched non existent item, pop all 
                itemsToFocus = new Stack<int>();
              } else {
                // Expanding each parent lets its children be generated as containers during the
                // walk.
                nodeModel.ParentNode.IsExpanded = true;
                itemsToFocus.Push(currIndex);
              }
            }
            nodeModel = nodeModel.ParentNode;
          } while (nodeModel != null);

          //find panel where children are hosted -- need to go child by child since ItemsControl.ItemContainerGenerator.ContainerFromItem doesn't work in virtualized trees          
          var nodesPanel = GuiUtils.VisualTreeHelper.GetChild<VirtualizingStackPanel>(this);
          if (nodesPanel != null) {
            ItemsControl curItemsContainer = this;
            int dataIndex = -1;
            ItemsControl item = null;

            // An InvalidOperationException raised during the walk ends it silently, and the method
            // still returns true.
            try {
              while (itemsToFocus.Count > 0) {
                dataIndex = itemsToFocus.Pop();

                // The virtualizing panel generates the container once the index is in view; one
                // more layout pass is tried, and if the index still does not realize, the walk stops.
                nodesPanel.BringIndexIntoViewPublic(dataIndex);
                // Each index is resolved in the container found for the previous level, starting
                // from the tree itself.
                item = curItemsContainer.ItemContainerGenerator.ContainerFromIndex(dataIndex) as ItemsControl;
                if (item == null) {
                  curItemsContainer.UpdateLayout();
                  nodesPanel.BringIndexIntoViewPublic(dataIndex);
                  item = curItemsContainer.ItemContainerGenerator.ContainerFromIndex(dataIndex) as ItemsControl;
                }
                if (item == null) { break; }

                // The last popped index is the target itself, so the walk does not descend into
                // it.
                if (itemsToFocus.Count <= 0) { break; } // its done, we are focused on the right element, escape loop

                // The next level's children are hosted in the panel inside the container just
                // found.
                nodesPanel = GuiUtils.VisualTreeHelper.GetChild<VirtualizingStackPanel>(item);
                if (nodesPanel == null) { break; }  // selected object expanded but doesn't have children hosted in a panel, this is an ERROR 
                curItemsContainer = item;
              }
            } catch (InvalidOperationException) { }

          }

        }
      }
      // True means the walk was attempted, not that the target container was realized.
      return successful;
    }

    public void FocusSearchBox() {
      if (_locator != null) { _locator.Focus(); }
    }

    private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e) {
      // Every scroll stores the offset in the model, which MakeReadyToBeDisplayed later restores.
      _model.VerticalScrollOffset = e.VerticalOffset;
    }

    internal LibraryTreeItem HighlightedNode;

    private LibraryTreeBaseModel _model;
    private ScrollViewer _scrollViewer;
    private ComboBoxTreeSearch _locator;
    private List<LibraryTreeItem> _loadedNodes;
    /// <summary>
    /// Starts at 0 and advances only when NextItemUid is read; its post-increment returns 0 first,
    /// then 1, so each read consumes one uid.
    /// </summary>
    private int _itemUid;
  }


}
