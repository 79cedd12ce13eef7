/*
 * Hosts the column models of a HubModel on one side of the window and lays each entry into its own
 * grid column; as the renumbering and resize code assume, column entries (tab controls and toolbar
 * segment trays) alternate with splitter entries. New content enters through the Adopt methods,
 * from a drop, from an overlay or from saved layout parameters. These insert a tab or tray model
 * next to a target column, renumber column Index values, and then mark the window layout dirty or
 * recompute widths through the window's LayoutManager. The attached LayoutDock value (left, right
 * or bottom hub) steers the position rules, including which neighbour a splitter resizes and which
 * drops IsDockPermitted allows. Tab control widths are kept in a dictionary keyed by model Index
 * so they can be collected, restored and reapplied. Template parts are looked up in
 * OnApplyTemplate, and item arrangement runs once the grid inside the presenter can be found.
 */
using GuiElements.Common;
using GuiElements.Docking.Model;
using GuiElements.LayoutManager;
using GuiElements.ToolBarTray.Model;
using GuiUtils.Debug;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GuiUtils;
using System.Collections.Specialized;
using GuiElements.ApplicationModels;

namespace GuiElements.Docking
{
  public class DockingHub : ItemsControl
  {
    /// <summary>
    /// The HubModel whose PropertyChanged is subscribed, kept so the handler can be detached from
    /// the old model when DataContext changes or the hub unloads.
    /// </summary>
    private HubModel _model;
    /// <summary>
    /// Template parts found in OnApplyTemplate; they stay null until the template is applied, which
    /// is why SetColumns and AttemptToArrangeItems test them before use.
    /// </summary>
    private ItemsPresenter _itemsPresenter;
    private ContentControl _ribbonSelectorContent;
    private ContentControl _ribbonSelectorSplitterContent;
    /// <summary>
    /// Grid holding the ribbon selector, its splitter and the items presenter, whose columns
    /// SetColumns rebuilds.
    /// </summary>
    private Grid _mainGrid;
    /// <summary>
    /// The grid inside the items presenter, found lazily by AttemptToArrangeItems; ArrangeItems
    /// gives each item its own column in it.
    /// </summary>
    private Grid _itemsGrid;
    /// <summary>
    /// Stored content widths of tab controls, keyed by the tab model's Index rather than by its
    /// position in Items.
    /// </summary>
    private Dictionary<int, double> _tabsWidth;
    /// <summary>
    /// Handlers created once in the constructor so that Loaded and Unloaded add and remove the same
    /// delegate instances.
    /// </summary>
    private RoutedEventHandler _resizeHandler;
    private RoutedEventHandler _resizingCompletedHandler;

    static DockingHub()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DockingHub), new FrameworkPropertyMetadata(typeof(DockingHub)));
      // LayoutDock is an inheriting attached property with LeftHub as default, so elements inside
      // the hub read the same side the hub was given unless they set their own.
      LayoutDockProperty = DependencyProperty.RegisterAttached("LayoutDock", typeof(LayoutDockEnum), typeof(DockingHub), new FrameworkPropertyMetadata(LayoutDockEnum.LeftHub, FrameworkPropertyMetadataOptions.Inherits));
    }

    public DockingHub()
    {
      _tabsWidth = new Dictionary<int, double>();

      _resizeHandler = new RoutedEventHandler(Splitter_Resize);
      _resizingCompletedHandler = new RoutedEventHandler(TabControl_ResizingCompleted);
    }

    internal bool IsRibbonSelectorDocked
    {
      // False before the template is applied: the null-conditional yields null, which never equals
      // Visible. True only when the selector part is visible and has a DataContext.
      get { return _ribbonSelectorContent?.Visibility == Visibility.Visible && _ribbonSelectorContent?.DataContext != null; }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy; changing it changes what ApplyWidthTabControl later
    /// applies.
    /// </summary>
    internal Dictionary<int, double> TabsWidth
    {
      get { return _tabsWidth; }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // A part missing from the template leaves its field null through the as cast.
      _mainGrid = GetTemplateChild("PART_MainGrid") as Grid;
      _ribbonSelectorContent = GetTemplateChild("PART_RibbonSelector") as ContentControl;
      _ribbonSelectorSplitterContent = GetTemplateChild("PART_RibbonSelectorSplitter") as ContentControl;
      _itemsPresenter = GetTemplateChild("PART_Presenter") as ItemsPresenter;
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      // When the hub turns visible but the presenter part is still unknown, UpdateLayout forces a
      // layout pass so the template gets applied and OnApplyTemplate fills the fields before
      // arranging.
      if (e.Property == IsVisibleProperty && IsVisible)
      {
        if (_itemsPresenter == null)
        {
          UpdateLayout();
        }

        AttemptToArrangeItems();
      }

      // Moves the RibbonSelector subscription from the old HubModel to the new one; a DataContext
      // that isn't a HubModel leaves no subscription.
      if (e.Property == DataContextProperty)
      {
        if (_model != null)
        {
          _model.PropertyChanged -= ModelPropertyChanged;
        }

        _model = DataContext as HubModel;
        if (_model != null)
        {
          _model.PropertyChanged += ModelPropertyChanged;
        }
      }
    }

    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);

      // Lifetime handlers are attached here, once per instance, rather than in the constructor.
      Loaded += DockingHub_Loaded;
      Unloaded += DockingHub_Unloaded;
      SizeChanged += DockingHub_SizeChanged;
    }

    /// <summary>
    /// Switches drag availability of each column's tray or splitter, and of the ribbon selector
    /// splitter, off when concealed and back on when not. Nothing happens when there is no HubModel
    /// or when the work area is maximized; revealing also rebuilds the main grid columns.
    /// </summary>
    internal void Conceal(bool isConcealed, bool isMaximizedWorkArea)
    {
      HubModel model = DataContext as HubModel;
      if (model != null && !isMaximizedWorkArea)
      {
        for (int i = 0; i < model.Items.Count; i++)
        {
          // Containers are null for items whose containers haven't been generated yet; those items
          // are skipped.
          var item = ItemContainerGenerator.ContainerFromIndex(i);
          if (item != null)
          {
            // A container holding a tray is switched through the tray; only containers without a
            // tray are searched for a splitter.
            var segmentsTray = item.GetChild<SegmentsTray>();
            if (segmentsTray != null)
            {
              segmentsTray.IsAvailable = !isConcealed;
            }
            else
            {
              var splitter = item.GetChild<DockingSplitter>();
              if (splitter != null)
              {
                splitter.IsAvailable = !isConcealed;
              }
            }
          }
        }

        if (_ribbonSelectorSplitterContent != null)
        {
          DockingSplitter splitter = _ribbonSelectorSplitterContent.Content as DockingSplitter;
          if (splitter != null)
          {
            splitter.IsAvailable = !isConcealed;
          }
        }

        if (!isConcealed)
        {
          SetColumns();
        }
      }
    }

    /// <summary>
    /// Pushes each tab control's stored width, looked up by its model's Index, to the control; a
    /// column with no stored width gets NaN.
    /// </summary>
    internal void ApplyWidthTabControl()
    {
      HubModel model = this.DataContext as HubModel;
      if (model != null)
      {
        for (int i = 0; i < model.Items.Count; i++)
        {
          var item = ItemContainerGenerator.ContainerFromIndex(i);
          if (item != null)
          {
            var tabControl = item.GetChild<DockingTabControl>();
            if (tabControl != null)
            {
              int modelIndex = model.Items[i].Index;
              tabControl.ApplyWidth(_tabsWidth.ContainsKey(modelIndex) ? _tabsWidth[modelIndex] : double.NaN);
            }
          }
        }
      }
    }

    /// <summary>
    /// Copies StoredContentWidth of each loaded tab control into _tabsWidth under its model Index.
    /// Unloaded controls and ungenerated containers keep their previous entry, and entries for
    /// columns no longer present are not removed.
    /// </summary>
    internal void CollectWidthTabControl()
    {
      HubModel model = this.DataContext as HubModel;
      if (model != null)
      {
        for (int i = 0; i < model.Items.Count; i++)
        {
          var item = ItemContainerGenerator.ContainerFromIndex(i);
          if (item != null)
          {
            var tabControl = item.GetChild<DockingTabControl>();
            if (tabControl != null && tabControl.IsLoaded)
            {
              int modelIndex = model.Items[i].Index;
              _tabsWidth[modelIndex] = tabControl.StoredContentWidth;
            }
          }
        }
      }
    }

    /// <summary>
    /// Replaces the stored widths with the entries of the given dictionary and applies them at
    /// once; the caller's dictionary itself isn't kept.
    /// </summary>
    internal void RestoreWidthTabControl(Dictionary<int, double> tabsWidth)
    {
      _tabsWidth.Clear();
      tabsWidth.ToList().ForEach(x => _tabsWidth[x.Key] = x.Value);
      ApplyWidthTabControl();
    }

    /// <summary>
    /// Asks each generated tab control to restore its own height; columns without a
    /// DockingTabControl are passed over.
    /// </summary>
    internal void RestoreHeightTabControl()
    {
      HubModel model = this.DataContext as HubModel;
      if (model != null)
      {
        for (int i = 0; i < model.Items.Count; i++)
        {
          var item = ItemContainerGenerator.ContainerFromIndex(i);
          if (item != null)
          {
            var tabControl = item.GetChild<DockingTabControl>();
            if (tabControl != null)
            {
              tabControl.RestoreHeight();
            }
          }
        }
      }
    }

    /// <summary>
    /// Adds a dropped object as a new tab of an existing tab control. Adoption is marked Drop only
    /// when the receiver doesn't hold a segment. An ILayoutObject is placed in order of its
    /// TabIndexModern through InsertAdapterToTab; any other object is appended with the current tab
    /// count as its Index.
    /// </summary>
    internal void Adopt(DockingTabControl tabControl, object droppedModel)
    {
      TabControlModel receiverModel = tabControl.DataContext as TabControlModel;

      if (receiverModel.HoldsSegment == false)
      {
        ILayoutObjectLateral droppedLateral = droppedModel as ILayoutObjectLateral;
        if (droppedLateral != null)
        {
          droppedLateral.Adoption = LayoutObjectAdoptionEnum.Drop;
        }
      }

      {
        ILayoutObject droppedInterface = droppedModel as ILayoutObject;
        if (droppedInterface != null)
        {
          InsertAdapterToTab(new AdapterModel(droppedInterface, droppedInterface.CustomLayoutParameters.TabIndexModern), receiverModel);
          return;
        }
      }

      receiverModel.Add(new AdapterModel(droppedModel, receiverModel.Items.Count));
    }

    /// <summary>
    /// Puts a dropped segment into an existing tray at index, appending when index is at or past
    /// the end (index 5 on a 3-segment tray appends), then flags the window layout as dirty.
    /// </summary>
    internal void Adopt(SegmentsTray tray, ToolBarSegmentModel segmentModel, int index)
    {
      SegmentsTrayModel model = tray.DataContext as SegmentsTrayModel;
      if (index >= model.Items.Count)
      {
        model.Add(segmentModel);
      }
      else
      {
        model.Insert(index, segmentModel);
      }

      (Window.GetWindow(this) as IWindow).WindowLayoutManager.SetIsDirty();
    }

    /// <summary>
    /// Creates a new column beside columnModel: a tray for a toolbar segment, otherwise a tab
    /// control with one adapter.
    /// </summary>
    internal void Adopt(HubColumnModel columnModel, object droppedModel, Dock position)
    {
      HubModel hubModel = DataContext as HubModel;
      // index is the target column's position in Items; the insert positions below step by 2 to
      // pass over the target and the splitter entry next to it.
      int index = hubModel.Items.IndexOf(columnModel);
      ToolBarSegmentModel segmentModel = droppedModel as ToolBarSegmentModel;
      LayoutDockEnum itemLayoutDock = DockingHub.GetLayoutDock(this);

      if (segmentModel != null)
      {
        SegmentsTrayModel trayModel = new SegmentsTrayModel();
        trayModel.Add(segmentModel);
        (Window.GetWindow(this) as IWindow).WindowLayoutManager.SetIsDirty();

        // In a left hub Dock.Left puts the new column at the target's position, before it; any
        // other side puts it two places later. Example: Items [tab, splitter, tab, splitter] with
        // the target at 2 and Dock.Right gives 4, which is not below Count 4, so the tray is
        // appended.
        if (itemLayoutDock == LayoutDockEnum.LeftHub)
        {
          if (position == Dock.Left)
          {
            hubModel.Insert(index, trayModel);
          }
          else
          {
            if (index + 2 >= hubModel.Items.Count)
            {
              hubModel.Add(trayModel);
            }
            else
            {
              hubModel.Insert(index + 2, trayModel);
            }
          }

          // Renumbers entries at even positions to Index position/2, giving columns 0, 1, 2 in
          // order; with 4 items the loop visits positions 0 and 2.
          for (int i = 0; i <= hubModel.Items.Count - 2; i = i + 2)
          {
            hubModel.Items[i].Index = i / 2;
          }
        }
        else if (itemLayoutDock == LayoutDockEnum.RightHub)
        {
          // A right hub also inserts at the target's position for Dock.Left; any other side
          // inserts two places later, or appends when the target is the last item.
          if (position == Dock.Left)
          {
            hubModel.Insert(index, trayModel);
          }
          else
          {
            if (index + 1 >= hubModel.Items.Count)
            {
              hubModel.Add(trayModel);
            }
            else
            {
              hubModel.Insert(index + 2, trayModel);
            }
          }

          // In a right hub columns sit at odd positions, so position 1 gets Index 0, position 3
          // gets Index 1, and so on.
          for (int i = 1; i <= hubModel.Items.Count - 1; i = i + 2)
          {
            hubModel.Items[i].Index = i / 2;
          }
        }
        else if (itemLayoutDock == LayoutDockEnum.BottomHub)
        {
          // A bottom hub inserts only for Dock.Bottom; for other sides the hub gains nothing,
          // though the renumbering loop still runs.
          if (position == Dock.Bottom)
          {
            if (index + 1 >= hubModel.Items.Count)
            {
              hubModel.Add(trayModel);
            }
            else
            {
              hubModel.Insert(index + 2, trayModel);
            }
          }

          for (int i = 1; i <= hubModel.Items.Count - 1; i = i + 2)
          {
            hubModel.Items[i].Index = i / 2;
          }
        }
      }
      else
      {
        // Objects that aren't ILayoutObjectLateral get tab Index 0 in the new column.
        int itemIndex = 0;
        {
          ILayoutObjectLateral droppedLateral = droppedModel as ILayoutObjectLateral;
          if (droppedLateral != null)
          {
            droppedLateral.Adoption = LayoutObjectAdoptionEnum.Drop;
            itemIndex = droppedLateral.CustomLayoutParameters.TabIndexModern;
          }
        }

        TabControlModel tabModel = new TabControlModel();
        // The new tab control carries the hub's side so its own layout matches the hub.
        tabModel.LayoutDock = itemLayoutDock;
        tabModel.Add(new AdapterModel(droppedModel, itemIndex));
        if (itemLayoutDock == LayoutDockEnum.LeftHub)
        {
          if (position == Dock.Left)
          {
            hubModel.Insert(index, tabModel);
          }
          else
          {
            if (index + 2 >= hubModel.Items.Count)
            {
              hubModel.Add(tabModel);
            }
            else
            {
              hubModel.Insert(index + 2, tabModel);
            }
          }

          for (int i = 0; i <= hubModel.Items.Count - 2; i = i + 2)
          {
            hubModel.Items[i].Index = i / 2;
          }
        }
        else if (itemLayoutDock == LayoutDockEnum.RightHub)
        {
          if (position == Dock.Left)
          {
            hubModel.Insert(index, tabModel);
          }
          else
          {
            if (index + 1 >= hubModel.Items.Count)
            {
              hubModel.Add(tabModel);
            }
            else
            {
              hubModel.Insert(index + 2, tabModel);
            }
          }

          for (int i = 1; i <= hubModel.Items.Count - 1; i = i + 2)
          {
            hubModel.Items[i].Index = i / 2;
          }
        }
        else if (itemLayoutDock == LayoutDockEnum.BottomHub)
        {
          if (position == Dock.Bottom)
          {
            if (index + 1 >= hubModel.Items.Count)
            {
              hubModel.Add(tabModel);
            }
            else
            {
              hubModel.Insert(index + 2, tabModel);
            }
          }

          for (int i = 1; i <= hubModel.Items.Count - 1; i = i + 2)
          {
            hubModel.Items[i].Index = i / 2;
          }
        }

        // Width collection and the hub column width update are queued at Render priority instead
        // of run now, since ContainerFromIndex returns null for items whose containers haven't
        // been generated yet.
        Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
        {
          CollectWidthTabControl();
          (Window.GetWindow(this) as IWindow).WindowLayoutManager.UpdateHubColumnsWidth();
        }));
      }
    }

    /// <summary>
    /// Docks a model into this hub as its own new column at the outer edge, creating a HubModel for
    /// this side when the hub has none. A left hub puts the column first and a right or bottom hub
    /// puts it last.
    /// </summary>
    internal void AdoptFromOverlay(object newModel, LayoutDockEnum layout)
    {
      HubModel hubModel = DataContext as HubModel;
      if (hubModel == null)
      {
        this.DataContext = hubModel = new HubModel { LayoutDock = layout };
      }

      ToolBarSegmentModel segmentModel = newModel as ToolBarSegmentModel;
      if (segmentModel == null)
      {
        int itemIndex = 0;
        {
          ILayoutObjectLateral droppedLateral = newModel as ILayoutObjectLateral;
          if (droppedLateral != null)
          {
            droppedLateral.Adoption = LayoutObjectAdoptionEnum.Drop;
            itemIndex = droppedLateral.CustomLayoutParameters.TabIndexModern;
          }
        }

        // Index 0 is only a starting value; when other columns exist the renumbering below sets
        // the final one.
        TabControlModel tabModel = new TabControlModel { Index = 0, LayoutDock = layout };
        tabModel.Add(new AdapterModel(newModel, itemIndex));
        // In an empty hub the tab is simply added and no width collection is queued.
        if (hubModel.Items.Count == 0)
        {
          hubModel.Add(tabModel);
        }
        else
        {
          if (layout == LayoutDockEnum.LeftHub)
          {
            hubModel.Insert(0, tabModel);
            // After inserting at the front, even positions are renumbered to position/2.
            for (int i = 0; i <= hubModel.Items.Count - 2; i = i + 2)
            {
              hubModel.Items[i].Index = i / 2;
            }
          }
          else if (layout == LayoutDockEnum.RightHub || layout == LayoutDockEnum.BottomHub)
          {
            hubModel.Add(tabModel);
            // Right and bottom hubs append and renumber odd positions, so position 1 gets Index 0.
            for (int i = 1; i <= hubModel.Items.Count - 1; i = i + 2)
            {
              hubModel.Items[i].Index = i / 2;
            }
          }

          Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
          {
            CollectWidthTabControl(); (Window.GetWindow(this) as IWindow).WindowLayoutManager.UpdateHubColumnsWidth();
          }));
        }
      }
      else
      {
        // Trays keep their default Index and aren't renumbered; this path only marks the window
        // layout dirty.
        SegmentsTrayModel trayModel = new SegmentsTrayModel();
        trayModel.Add(segmentModel);
        if (hubModel.Items.Count == 0)
        {
          hubModel.Add(trayModel);
        }
        else
        {
          if (layout == LayoutDockEnum.LeftHub)
          {
            hubModel.Insert(0, trayModel);
          }
          else if (layout == LayoutDockEnum.RightHub || layout == LayoutDockEnum.BottomHub)
          {
            hubModel.Add(trayModel);
          }
        }

        (Window.GetWindow(this) as IWindow).WindowLayoutManager.SetIsDirty();
      }
    }

    /// <summary>
    /// Places a model from its layout parameters: HubIndexModern chooses the column,
    /// StrandIndexModern the order inside a tray and TabIndexModern the order inside a tab control.
    /// Objects that aren't ILayoutObject are logged as a warning and dropped. The method ends with
    /// a synchronous UpdateLayout.
    /// </summary>
    internal void AdoptProgrammatic(object newModel, LayoutDockEnum layout)
    {
      ToolBarSegmentModel segmentModel = newModel as ToolBarSegmentModel;
      ILayoutObject interfaceModel = newModel as ILayoutObject;
      if (interfaceModel == null)
      {
        Logger.Instance.Log(TraceEventType.Warning, string.Format(Properties.Internal.Error_LayoutManager_Dock2HubFailed, newModel?.GetType().FullName));
        return;
      }

      int hubPosition = interfaceModel.CustomLayoutParameters.HubIndexModern;
      int strandPosition = interfaceModel.CustomLayoutParameters.StrandIndexModern;
      int tabIndex = interfaceModel.CustomLayoutParameters.TabIndexModern;

      AdapterModel adapter = null;
      TabControlModel tab = null;
      SegmentsTrayModel tray = null;

      HubModel hubModel = DataContext as HubModel;
      if (hubModel == null)
      {
        this.DataContext = hubModel = new HubModel { LayoutDock = layout };
      }

      // Only non-segment models get an adapter; lateral ones are marked as adopted
      // programmatically.
      if (segmentModel == null)
      {
        adapter = new AdapterModel(newModel, tabIndex);
        ILayoutObjectLateral lateralModel = interfaceModel as ILayoutObjectLateral;
        if (lateralModel != null)
        {
          lateralModel.Adoption = LayoutObjectAdoptionEnum.Programmatic;
        }
      }

      // An empty hub receives a single new column carrying hubPosition as its Index.
      if (hubModel.Items.Count == 0)
      {
        if (segmentModel == null)
        {
          tab = new TabControlModel { Index = hubPosition, LayoutDock = layout };
          tab.Add(adapter);
          hubModel.Add(tab);
        }
        else
        {
          tray = new SegmentsTrayModel { Index = hubPosition };
          tray.Add(segmentModel);
          hubModel.Add(tray);
        }
      }
      else
      {
        // Walks the columns in order, skipping splitters, and stops at the first column the model
        // belongs in or before; noneAdded stays true when every column is passed.
        bool noneAdded = true;
        for (int i = 0; i < hubModel.Items.Count; i++)
        {
          if ((hubModel.Items[i] is HubSplitterModel) == false)
          {
            if (segmentModel != null)
            {
              // Segments never join a tab control: a left hub passes over tab controls, while
              // right and bottom hubs put the new tray before the first tab control met.
              if (hubModel.Items[i] is TabControlModel)
              {
                if (hubModel.LayoutDock == LayoutDockEnum.LeftHub)
                {
                  continue;
                }
                else if (hubModel.LayoutDock == LayoutDockEnum.RightHub)
                {
                  tray = new SegmentsTrayModel { Index = hubPosition };
                  tray.Add(segmentModel);
                  hubModel.Insert(i, tray);
                  noneAdded = false;
                  break;
                }
                else if (hubModel.LayoutDock == LayoutDockEnum.BottomHub)
                {
                  tray = new SegmentsTrayModel { Index = hubPosition };
                  tray.Add(segmentModel);
                  hubModel.Insert(i, tray);
                  noneAdded = false;
                  break;
                }
                else
                {
                  continue;
                }
              }

              // Columns are taken to be ordered by Index: a smaller hubPosition inserts a new tray
              // before this column, an equal one joins it. Example: trays with Index 0 and 2 and
              // hubPosition 1 put the new tray before the one with Index 2.
              if (hubPosition < hubModel.Items[i].Index)
              {
                tray = new SegmentsTrayModel { Index = hubPosition };
                tray.Add(segmentModel);
                hubModel.Insert(i, tray);
                noneAdded = false;
                break;
              }
              else if (hubPosition == hubModel.Items[i].Index)
              {
                tray = hubModel.Items[i] as SegmentsTrayModel;

                bool toInsert = true;
                // The segment goes before the first segment whose StrandIndexModern is equal or
                // greater, else at the end; strands [0, 2, 4] with strandPosition 3 insert at
                // position 2.
                for (int j = 0; j < tray.Items.Count; j++)
                {
                  if (strandPosition <= tray[j].CustomLayoutParameters.StrandIndexModern)
                  {
                    tray.Insert(j, segmentModel);
                    toInsert = false;
                    break;
                  }
                }

                if (toInsert == true)
                {
                  tray.Add(segmentModel);
                }

                noneAdded = false;
                break;
              }
            }
            else
            {
              // In a left hub a tab meeting a tray goes in front of it, keeping tab controls ahead
              // of trays; right and bottom hubs walk past trays.
              if (hubModel.Items[i] is SegmentsTrayModel)
              {
                if (hubModel.LayoutDock == LayoutDockEnum.LeftHub)
                {
                  tab = new TabControlModel { Index = hubPosition, LayoutDock = layout };
                  tab.Add(adapter);
                  hubModel.Insert(i, tab);
                  noneAdded = false;
                  break;
                }
              }
              else
              {
                if (hubPosition < hubModel.Items[i].Index)
                {
                  tab = new TabControlModel { Index = hubPosition, LayoutDock = layout };
                  tab.Add(adapter);
                  hubModel.Insert(i, tab);
                  noneAdded = false;
                  break;
                }
                else if (hubPosition == hubModel.Items[i].Index)
                {
                  tab = hubModel.Items[i] as TabControlModel;
                  InsertAdapterToTab(adapter, tab);
                  noneAdded = false;
                  break;
                }
              }
            }
          }
        }

        // When no column matched, the model gets a new column appended with Index hubPosition.
        if (noneAdded == true)
        {
          if (segmentModel == null)
          {
            tab = new TabControlModel { Index = hubPosition, LayoutDock = layout };
            tab.Add(adapter);
            hubModel.Add(tab);
          }
          else
          {
            tray = new SegmentsTrayModel { Index = hubPosition };
            tray.Add(segmentModel);
            hubModel.Add(tray);
          }
        }
      }

      UpdateLayout();
    }

    /// <summary>
    /// Keeps a tab control's adapters ordered by Index: a defined Index goes before the first
    /// adapter with an equal or larger Index, so on a tie the new one comes first. Adapters [0, 2,
    /// 5] with a new 3 put it at position 2, before 5; UndefinedTabIndex, or no larger Index,
    /// appends.
    /// </summary>
    private void InsertAdapterToTab(AdapterModel adapter, TabControlModel tab)
    {
      bool added = true;

      if (adapter.Index != LayoutParameters.UndefinedTabIndex)
      {
        for (int k = 0; k < tab.Items.Count; k++)
        {
          if (adapter.Index <= tab.Items[k].Index)
          {
            tab.Insert(k, adapter);
            added = false;
            break;
          }
        }
      }

      if (added == true)
      {
        tab.Add(adapter);
      }
    }

    /// <summary>
    /// Decides whether the dragged content may drop at this splitter. The splitter's position is
    /// found through the container of its DataContext (-1 when not generated), and the dragged
    /// element is the content of FeedbackDrag.RoamingWindow.
    /// </summary>
    internal bool IsDockPermitted(DockingSplitter splitter, bool isToolBar)
    {
      if (splitter == null)
      {
        return false;
      }

      int index = -1;
      DependencyObject container = ItemContainerGenerator.ContainerFromItem(splitter.DataContext);
      if (container != null)
      {
        index = ItemContainerGenerator.IndexFromContainer(container);
      }

      HubModel hub = (HubModel)DataContext;

      FrameworkElement originFrameworkElement = ((ContentControl)FeedbackDrag.RoamingWindow)?.Content as FrameworkElement;

      LayoutDockEnum itemLayoutDock = DockingHub.GetLayoutDock(this);
      // Left hub: a toolbar needs a segments-only column right after the splitter, and at the
      // ribbon selector splitter the first column must be segments-only. Other content is refused
      // where the column before the splitter holds only segments. Content whose DataContext is
      // ExtendedPropertiesMasterDetailSubModel is refused in left and right hubs.
      if (itemLayoutDock == LayoutDockEnum.LeftHub)
      {
        if (originFrameworkElement.DataContext is ExtendedPropertiesMasterDetailSubModel)
        {
          return false;
        }

        if (isToolBar == true)
        {
          if (splitter.ForRibbonSelector == true)
          {
            if (hub.Items.Count > 0)
            {
              if (hub.Items[0].HoldsSegmentsOnly == false)
              {
                return false;
              }
            }
          }

          if (index >= 0)
          {
            if (index + 1 < hub.Items.Count)
            {
              if (hub.Items[index + 1].HoldsSegmentsOnly == false)
              {
                return false;
              }
            }
          }
        }
        else
        {
          if (!splitter.ForRibbonSelector)
          {
            if (index - 1 >= 0)
            {
              if (hub.Items[index - 1].HoldsSegmentsOnly == true)
              {
                return false;
              }
            }
          }
        }
      }
      else if (itemLayoutDock == LayoutDockEnum.RightHub)
      {
        if (originFrameworkElement.DataContext is ExtendedPropertiesMasterDetailSubModel)
        {
          return false;
        }

        // Right hub mirrors the left: a toolbar needs the preceding column segments-only, and the
        // ribbon selector splitter checks the last column. Other content is refused where the
        // following column holds only segments.
        if (isToolBar == true)
        {
          if (splitter.ForRibbonSelector == true)
          {
            if (hub.Items.Count > 0)
            {
              if (hub.Items[hub.Items.Count - 1].HoldsSegmentsOnly == false)
              {
                return false;
              }
            }
          }

          if (index - 1 >= 0)
          {
            if (hub.Items[index - 1].HoldsSegmentsOnly == false)
            {
              return false;
            }
          }
        }
        else
        {
          if (!splitter.ForRibbonSelector)
          {
            if (index >= 0)
            {
              if (index + 1 < hub.Items.Count)
              {
                if (hub.Items[index + 1].HoldsSegmentsOnly == true)
                {
                  return false;
                }
              }
            }
          }
        }
      }
      else if (itemLayoutDock == LayoutDockEnum.BottomHub)
      {
        // A bottom hub refuses anything whose DataContext isn't
        // ExtendedPropertiesMasterDetailSubModel, then applies the same neighbour rules as a right
        // hub.
        if (!(originFrameworkElement.DataContext is ExtendedPropertiesMasterDetailSubModel))
        {
          return false;
        }

        if (isToolBar == true)
        {
          if (splitter.ForRibbonSelector == true)
          {
            if (hub.Items.Count > 0)
            {
              if (hub.Items[hub.Items.Count - 1].HoldsSegmentsOnly == false)
              {
                return false;
              }
            }
          }

          if (index - 1 >= 0)
          {
            if (hub.Items[index - 1].HoldsSegmentsOnly == false)
            {
              return false;
            }
          }
        }
        else
        {
          if (!splitter.ForRibbonSelector)
          {
            if (index >= 0)
            {
              if (index + 1 < hub.Items.Count)
              {
                if (hub.Items[index + 1].HoldsSegmentsOnly == true)
                {
                  return false;
                }
              }
            }
          }
        }
      }

      // Whatever none of the checks refused is permitted, including a side outside the three
      // handled above.
      return true;
    }

    /// <summary>
    /// Toolbar drops are allowed only while the hub holds no TabControlModel; a hub without a
    /// HubModel allows them.
    /// </summary>
    internal bool IsToolBarDockPermitted()
    {
      HubModel hub = DataContext as HubModel;
      if (hub != null)
      {
        return hub.Items.Any(n => n is TabControlModel) == false;
      }

      return true;
    }

    /// <summary>
    /// Grid columns and cursors are rebuilt whenever items are added, removed, moved or reset.
    /// </summary>
    protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
    {
      base.OnItemsChanged(e);

      AttemptToArrangeItems();
    }

    /// <summary>
    /// Handles the Resize event bubbling from a DockingSplitter; marking it handled stops it going
    /// further up. args.Index is the splitter's position, and the column resized is the one before
    /// it in a left hub and after it in right and bottom hubs.
    /// </summary>
    internal void Splitter_Resize(object sender, RoutedEventArgs e)
    {
      e.Handled = true;

      SplitterEventArgs args = e as SplitterEventArgs;
      TabControlModel tabModel = null;
      LayoutDockEnum itemLayoutDock = DockingHub.GetLayoutDock(this);
      if (itemLayoutDock == LayoutDockEnum.LeftHub)
      {
        tabModel = this.Items[args.Index - 1] as TabControlModel;
      }
      else if (itemLayoutDock == LayoutDockEnum.RightHub)
      {
        tabModel = this.Items[args.Index + 1] as TabControlModel;
      }
      else if (itemLayoutDock == LayoutDockEnum.BottomHub)
      {
        tabModel = this.Items[args.Index + 1] as TabControlModel;
      }

      // While Width is NaN the event only seeds it from the container's rendered ActualWidth, and
      // the delta applies from the next event on. A left hub adds the delta and a right hub
      // subtracts it, clamped to MinWidth..MaxWidth: Width 200, delta 30 and range 100–400 give
      // 230 on the left and 170 on the right.
      if (double.IsNaN(tabModel.Width))
      {
        ContentPresenter cp = (ContentPresenter)ItemContainerGenerator.ContainerFromItem(tabModel);
        tabModel.Width = cp.ActualWidth;
      }
      else
      {
        if (itemLayoutDock == LayoutDockEnum.LeftHub)
        {
          tabModel.Width = Math.Min(tabModel.MaxWidth, Math.Max(tabModel.MinWidth, tabModel.Width + args.Delta));
        }
        else if (itemLayoutDock == LayoutDockEnum.RightHub)
        {
          tabModel.Width = Math.Min(tabModel.MaxWidth, Math.Max(tabModel.MinWidth, tabModel.Width - args.Delta));
        }
      }

      // Height is seeded the same way; only a bottom hub applies the delta, subtracting it, so
      // height 150 with delta -20 becomes 170 within MinHeight..MaxHeight.
      if (double.IsNaN(tabModel.Height))
      {
        ContentPresenter cp = (ContentPresenter)ItemContainerGenerator.ContainerFromItem(tabModel);
        tabModel.Height = cp.ActualHeight;
      }
      else
      {
        if (itemLayoutDock == LayoutDockEnum.BottomHub)
        {
          tabModel.Height = Math.Min(tabModel.MaxHeight, Math.Max(tabModel.MinHeight, tabModel.Height - args.Delta));
        }
      }
    }

    /// <summary>
    /// When a tab control finishes resizing, the hub column widths are recomputed; a window that
    /// isn't an IWindow is ignored.
    /// </summary>
    internal void TabControl_ResizingCompleted(object sender, RoutedEventArgs e)
    {
      LayoutManager.LayoutManager manager = (Window.GetWindow(this) as IWindow)?.WindowLayoutManager;
      if (manager == null)
      {
        return;
      }

      manager.UpdateHubColumnsWidth();
    }

    /// <summary>
    /// Returns NaN for an Index with no stored width, the same value ApplyWidthTabControl passes
    /// for it.
    /// </summary>
    internal double GetTabControlStoredWidth(int index)
    {
      if (_tabsWidth.ContainsKey(index))
      {
        return _tabsWidth[index];
      }

      return double.NaN;
    }

    internal void StoreTabControlWidth(int index, double width)
    {
      _tabsWidth[index] = width;
    }

    /// <summary>
    /// Rebuilds one grid column per item, in item order, and puts each item's container into it.
    /// Columns are star-sized except the first one of a bottom hub, which is Auto-sized. It also
    /// sets drag cursors on tab models and disables splitters that border a tray.
    /// </summary>
    private void ArrangeItems()
    {
      _itemsGrid.ColumnDefinitions.Clear();

      HubColumnModel column = null;
      TabControlModel tab = null;
      HubSplitterModel splitter = null;

      LayoutDockEnum itemLayoutDock = DockingHub.GetLayoutDock(this);
      for (int i = 0; i < Items.Count; i++)
      {
        column = Items[i] as HubColumnModel;

        if ((itemLayoutDock == LayoutDockEnum.LeftHub || itemLayoutDock == LayoutDockEnum.RightHub) || i > 0)
        {
          _itemsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        }
        else
        {
          _itemsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
        }

        // ColumnDefinitions.Count - 1 equals i, since exactly one column is added per item.
        Grid.SetColumn(ItemContainerGenerator.ContainerFromItem(column) as ContentPresenter, _itemsGrid.ColumnDefinitions.Count - 1);
        
        splitter = column as HubSplitterModel;
        if (splitter == null)
        {
          tab = column as TabControlModel;
          if (tab != null)
          {
            // Left hub: a tab's right edge always shows the resize cursor; its left edge is an
            // arrow at position 0 and resizes from position 2 on, where a splitter precedes it.
            if (itemLayoutDock == LayoutDockEnum.LeftHub)
            {
              tab.RightDragCursor = Cursors.SizeWE;
              if (i == 0)
              {
                tab.LeftDragCursor = Cursors.Arrow;
              }
              else if (i >= 2)
              {
                tab.LeftDragCursor = Cursors.SizeWE;
              }
            }
            else if (itemLayoutDock == LayoutDockEnum.RightHub)
            {
              // Right hub mirrors the left: the last item's right edge is an arrow and items up to
              // Count - 3 get the resize cursor there.
              tab.LeftDragCursor = Cursors.SizeWE;
              if (i == Items.Count - 1)
              {
                tab.RightDragCursor = Cursors.Arrow;
              }
              else if (i <= Items.Count - 3)
              {
                tab.RightDragCursor = Cursors.SizeWE;
              }
            }
            else if (itemLayoutDock == LayoutDockEnum.BottomHub)
            {
              // Bottom hub uses the vertical resize cursor on top and bottom edges, with an arrow
              // at the bottom of the last item.
              tab.TopDragCursor = Cursors.SizeNS;
              if (i == Items.Count - 1)
              {
                tab.BottomDragCursor = Cursors.Arrow;
              }
              else if (i <= Items.Count - 3)
              {
                tab.BottomDragCursor = Cursors.SizeNS;
              }
            }
          }
        }
        else
        {
          // A splitter that borders a tray (before it in a left hub, after it in right and bottom
          // hubs) is disabled with an arrow cursor, since Splitter_Resize only resizes
          // TabControlModel columns. A left hub splitter at position 0 is left as it is.
          if (itemLayoutDock == LayoutDockEnum.LeftHub)
          {
            if (i > 0)
            {
              if (Items[i - 1] is SegmentsTrayModel)
              {
                splitter.SplitterCursor = Cursors.Arrow;
                splitter.IsEnabled = false;
              }
              else
              {
                splitter.SplitterCursor = Cursors.SizeWE;
              }
            }
          }
          else if (itemLayoutDock == LayoutDockEnum.RightHub)
          {
            if (i < Items.Count - 1)
            {
              if (Items[i + 1] is SegmentsTrayModel)
              {
                splitter.SplitterCursor = Cursors.Arrow;
                splitter.IsEnabled = false;
              }
              else
              {
                splitter.SplitterCursor = Cursors.SizeWE;
              }
            }
          }
          else if (itemLayoutDock == LayoutDockEnum.BottomHub)
          {
            if (i < Items.Count - 1)
            {
              if (Items[i + 1] is SegmentsTrayModel)
              {
                splitter.SplitterCursor = Cursors.Arrow;
                splitter.IsEnabled = false;
              }
              else
              {
                splitter.SplitterCursor = Cursors.SizeNS;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Detaches from the model and removes both routed handlers; Loaded attaches them again, so a
    /// hub that is unloaded and reloaded keeps working.
    /// </summary>
    private void DockingHub_Unloaded(object sender, RoutedEventArgs e)
    {
      if (_model != null)
      {
        _model.PropertyChanged -= ModelPropertyChanged;
      }

      RemoveHandler(DockingSplitter.ResizeEvent, _resizeHandler);
      RemoveHandler(DockingTabControl.ResizingComplitedEvent, _resizingCompletedHandler);
    }

    private void DockingHub_Loaded(object sender, RoutedEventArgs e)
    {
      // Unsubscribing first means a repeated Loaded, or a DataContext change already handled in
      // OnPropertyChanged, can't leave a double subscription.
      if (_model != null)
      {
        _model.PropertyChanged -= ModelPropertyChanged;
      }

      _model = DataContext as HubModel;
      if (_model != null)
      {
        _model.PropertyChanged += ModelPropertyChanged;
      }

      AttemptToArrangeItems();

      // Handlers on the hub catch the Resize and ResizingComplited events bubbling from splitters
      // and tab controls inside it.
      AddHandler(DockingSplitter.ResizeEvent, _resizeHandler);
      AddHandler(DockingTabControl.ResizingComplitedEvent, _resizingCompletedHandler);
    }

    private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only a RibbonSelector change rebuilds the main grid columns.
      if (e.PropertyName == "RibbonSelector")
      {
        SetColumns();
      }
    }

    private void DockingHub_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      LayoutManager.LayoutManager manager = (Window.GetWindow(this) as IWindow)?.WindowLayoutManager;
      // On each size change the manager is given its own current WorkAreaRect again; without an
      // IWindow or a manager nothing happens.
      manager?.SetWorkareaRect(manager.WorkAreaRect);
    }

    /// <summary>
    /// Rebuilds the main grid columns: a left hub with a selector gets selector, splitter, items
    /// sized Auto, Auto, Star, and a right hub gets them reversed. A new DockingSplitter flagged
    /// ForRibbonSelector is created on each call. Without a selector both parts collapse and the
    /// presenter takes a single column, Auto for side hubs and Star for a bottom hub.
    /// </summary>
    private void SetColumns()
    {
      if (_ribbonSelectorContent != null && _itemsPresenter != null)
      {
        LayoutDockEnum itemLayoutDock = DockingHub.GetLayoutDock(this);

        _mainGrid.ColumnDefinitions.Clear();
        if (_model != null && _model.RibbonSelector != null)
        {
          if (itemLayoutDock == LayoutDockEnum.LeftHub)
          {
            _ribbonSelectorSplitterContent.Content = new DockingSplitter() { ResizeDirection = GridResizeDirection.Columns, ForRibbonSelector = true };
            _ribbonSelectorSplitterContent.Visibility = Visibility.Visible;
            _ribbonSelectorContent.Visibility = Visibility.Visible;

            _mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            _mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            _mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            _ribbonSelectorContent.SetValue(Grid.ColumnProperty, 0);
            _ribbonSelectorSplitterContent.SetValue(Grid.ColumnProperty, 1);
            _itemsPresenter.SetValue(Grid.ColumnProperty, 2);
          }
          else if (itemLayoutDock == LayoutDockEnum.RightHub)
          {
            _ribbonSelectorSplitterContent.Content = new DockingSplitter() { ResizeDirection = GridResizeDirection.Columns, ForRibbonSelector = true };
            _ribbonSelectorSplitterContent.Visibility = Visibility.Visible;
            _ribbonSelectorContent.Visibility = Visibility.Visible;

            _mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            _mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

            _itemsPresenter.SetValue(Grid.ColumnProperty, 0);
            _ribbonSelectorSplitterContent.SetValue(Grid.ColumnProperty, 1);
            _ribbonSelectorContent.SetValue(Grid.ColumnProperty, 2);
          }
        }
        else
        {
          _ribbonSelectorSplitterContent.Content = null;
          _ribbonSelectorSplitterContent.Visibility = Visibility.Collapsed;
          _ribbonSelectorContent.Visibility = Visibility.Collapsed;
          if (itemLayoutDock == LayoutDockEnum.LeftHub || itemLayoutDock == LayoutDockEnum.RightHub)
          {
            _mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
          }
          else
          {
            _mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
          }
          _itemsPresenter.SetValue(Grid.ColumnProperty, 0);
        }
      }
    }

    /// <summary>
    /// The items grid is looked up once the presenter exists; until then arranging is skipped and
    /// retried on visibility change, load or item change.
    /// </summary>
    private void AttemptToArrangeItems()
    {
      if (_itemsGrid == null)
      {
        if (_itemsPresenter != null)
        {
          _itemsGrid = _itemsPresenter.GetChild<Grid>();
        }
      }

      if (_itemsGrid != null)
      {
        ArrangeItems();
      }
    }

    #region LayoutDockProperty

    public static readonly DependencyProperty LayoutDockProperty;

    /// <summary>
    /// Reads the inherited value, so an element inside a hub gets that hub's side unless a value is
    /// set on it directly.
    /// </summary>
    public static LayoutDockEnum GetLayoutDock(DependencyObject target)
    {
      return (LayoutDockEnum)target.GetValue(LayoutDockProperty);
    }

    public static void SetLayoutDock(DependencyObject target, LayoutDockEnum value)
    {
      target.SetValue(LayoutDockProperty, value);
    }

    #endregion
  }
}
