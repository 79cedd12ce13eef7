/*
 * Lays out a master view and a detail ("basement") view in a templated grid with a splitter
 * between them, sizing the rows in Vertical orientation and the columns in Horizontal. On Loaded
 * it picks a container (a DockingTabControl ancestor if there is one, otherwise the nearest
 * FrameworkElement parent) and subscribes to the container's size changes, the splitter's drags
 * and the MasterDetailModel's property changes. Every path ends in CalculateDetailSector, which
 * measures the space left in the container from this control's offset onward. Splitter drags turn
 * off auto sizing and store the detail size in BasementHeight or BasementWidth for later
 * recalculations, and Unloaded removes the subscriptions.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

using GuiUtils;
using GuiUtils.Test;
using GuiElements.Common;
using GuiElements.Properties;
using GuiElements.GuiSettings;
using GuiElements.ApplicationModels;
using GuiElements.Docking.Model;


namespace GuiElements.Docking
{
  internal partial class MasterDetailTandem : UserControl, IUndockable, ITestResizeProvider
  {
    #region DPs
    /// <summary>
    /// Vertical (the default) sizes the template's rows and stretches the detail column; Horizontal
    /// sizes the columns and stretches the detail row.
    /// </summary>
    public Orientation Orientation
    {
      get { return (Orientation)GetValue(OrientationProperty); }
      set { SetValue(OrientationProperty, value); }
    }

    /// <summary>
    /// Detail row height in pixels, used only while AutoBasementHeight is false; a value of 0 makes
    /// the master row stop _basementMinGap short of the container's bottom instead.
    /// </summary>
    public double BasementHeight
    {
      get { return (double)GetValue(BasementHeightProperty); }
      set { SetValue(BasementHeightProperty, value); }
    }

    public double BasementWidth
    {
      get { return (double)GetValue(BasementWidthProperty); }
      set { SetValue(BasementWidthProperty, value); }
    }

    /// <summary>
    /// While true, the master row takes the model's MasterDetailProportion of the available height;
    /// the first vertical splitter drag sets it to false.
    /// </summary>
    public bool AutoBasementHeight
    {
      get { return (bool)GetValue(AutoBasementHeightProperty); }
      set { SetValue(AutoBasementHeightProperty, value); }
    }

    /// <summary>
    /// While true, the master column takes all available width except the detail column's minimum
    /// width.
    /// </summary>
    public bool AutoBasementWidth
    {
      get { return (bool)GetValue(AutoBasementWidthProperty); }
      set { SetValue(AutoBasementWidthProperty, value); }
    }

    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(MasterDetailTandem),
      new FrameworkPropertyMetadata(Orientation.Vertical));

    public static readonly DependencyProperty BasementHeightProperty = DependencyProperty.Register("BasementHeight", typeof(double), typeof(MasterDetailTandem),
      new FrameworkPropertyMetadata(0.0));

    public static readonly DependencyProperty BasementWidthProperty = DependencyProperty.Register("BasementWidth", typeof(double), typeof(MasterDetailTandem),
      new FrameworkPropertyMetadata(0.0));

    public static readonly DependencyProperty AutoBasementHeightProperty = DependencyProperty.Register("AutoBasementHeight", typeof(bool), typeof(MasterDetailTandem),
      new FrameworkPropertyMetadata(true));

    public static readonly DependencyProperty AutoBasementWidthProperty = DependencyProperty.Register("AutoBasementWidth", typeof(bool), typeof(MasterDetailTandem),
      new FrameworkPropertyMetadata(true));
    #endregion


    /// <summary>
    /// Twice the ResizeWidgetDefaultSize resource, set on Loaded; it is the space kept free under
    /// the master row and the drag threshold for the detail area.
    /// </summary>
    protected double _basementMinGap;

    protected MasterDetailModel _model;
    protected FrameworkElement _container;
    /// <summary>
    /// This control's top-left corner in container coordinates; it is subtracted from the
    /// container's size so that only the space from this control onward is shared out.
    /// </summary>
    protected Point _leftTop;

    ColumnDefinition _masterColumn;
    ColumnDefinition _slaveColumn;
    RowDefinition _masterRow;
    RowDefinition _slaveRow;
    Border _masterBorder;
    ContentControl _masterControl;
    ContentControl _slaveControl;
    GridSplitter _splitter;

    /// <summary>
    /// Set by a container resize and cleared after a recalculation, so a resize that arrives while
    /// the control is hidden is applied once IsVisible turns true.
    /// </summary>
    bool _isDirtyDetailSize;

    public MasterDetailTandem()
    {
      this.InitializeComponent();

      _isDirtyDetailSize = false;

      Loaded += Tandem_Loaded;
      Unloaded += Tandem_Unloaded;
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // A missing template part gives null here; CalculateDetailSector returns early while any row
      // or column definition is null.
      _masterColumn = GetTemplateChild("PART_MasterColumn") as ColumnDefinition;
      _slaveColumn = GetTemplateChild("PART_SlaveColumn") as ColumnDefinition;

      _masterRow = GetTemplateChild("PART_MasterRow") as RowDefinition;
      _slaveRow = GetTemplateChild("PART_SlaveRow") as RowDefinition;

      _masterBorder = GetTemplateChild("PART_MasterBorder") as Border;

      _masterControl = GetTemplateChild("PART_MasterModelView") as ContentControl;
      _slaveControl = GetTemplateChild("PART_SlaveModelView") as ContentControl;

      _splitter = GetTemplateChild("PART_Splitter") as GridSplitter;
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      // A DataContext change rebinds the model; a visibility change applies a pending resize.
      if (e.Property == FrameworkElement.DataContextProperty)
      {
        OnDataContextChanged();
      }
      else if (e.Property == UserControl.IsVisibleProperty)
      {
        ProcessSizeChanged();
      }
    }

    #region IUndockable implementation
    public void Undock()
    {
      this.Decouple(Properties.Internal.Error_MasterDetail_UndockFailed);
    }
    #endregion

    /// <summary>
    /// Unsubscribes from the previous model first, so calling this again from Loaded for the same
    /// model leaves only one handler attached.
    /// </summary>
    private void OnDataContextChanged()
    {
      if (_model != null)
        _model.PropertyChanged -= Model_PropertyChanged;

      _model = DataContext as MasterDetailModel;

      if (_model != null)
      {
        InitializeMenu();

        // Deferred at DataBind priority so the splitter visibility and sizes are computed after
        // pending bindings have been processed.
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => { CollapseBasementIfNotNeeded(); }));

        _model.PropertyChanged += Model_PropertyChanged;
      }
    }

    /// <summary>
    /// A DockingTabControl ancestor takes precedence; RoamingMasterDetail is asked only when there
    /// is none.
    /// </summary>
    private void InitializeMenu()
    {
      var tabControl = this.GetParent<DockingTabControl>(null);
      if (tabControl != null)
      {
        tabControl.InitializeMenu();
        return;
      }

      var roamingMD = this.GetParent<RoamingMasterDetail>(null);
      if (roamingMD != null)
        roamingMD.InitializeMenu();
    }

    /// <summary>
    /// Does nothing before Loaded has set _container. The splitter is shown only when a detail
    /// model exists, and CalculateDetailSector then uses that visibility to choose between the
    /// split layout and the master-only layout.
    /// </summary>
    protected virtual void CollapseBasementIfNotNeeded()
    {
      if (_container == null)
        return;

      if (_model.DetailModel == null)
      {
        _splitter.Visibility = Visibility.Collapsed;
      }
      else
      {
        _splitter.Visibility = Visibility.Visible;
      }

      CalculateDetailSector();
    }

    protected virtual void CalculateDetailSector()
    {
      if (_container == null || _masterColumn == null || _slaveColumn == null || _masterRow == null || _slaveRow == null)
        return;

      if (Orientation == Orientation.Vertical)
      {
        _slaveColumn.Width = new GridLength(1.0, GridUnitType.Star);

        // Sizes are derived only when this control sits inside the container and the container has
        // a height; otherwise both rows collapse to 0.
        if (IsDescendantOf(_container) && _container.ActualHeight > 0)
        {
          _leftTop = TransformToAncestor(_container).Transform(new Point(0, 0));

          if (_splitter.Visibility == Visibility.Visible)
          {
            _slaveColumn.ClearValue(ColumnDefinition.MinWidthProperty);
            _masterColumn.ClearValue(ColumnDefinition.MaxWidthProperty);
            _masterColumn.ClearValue(ColumnDefinition.MinWidthProperty);

            _masterRow.MinHeight = (double)Application.Current.Resources["MasterDetailRowMinHeight"];
            // Leaves _basementMinGap under the master row so the detail area can never be dragged
            // fully closed.
            _masterRow.MaxHeight = Math.Max(0, _container.ActualHeight - _leftTop.Y - _basementMinGap);

            if (AutoBasementHeight)
            {
              // Example: container height 600, _leftTop.Y 100, proportion 0.7 gives a master row
              // of 500 × 0.7 = 350.
              _masterRow.Height = new GridLength(Math.Max(0, (_container.ActualHeight - _leftTop.Y) * _model.MasterDetailProportion));
            }
            else if (BasementHeight > 0)
            {
              // Example: BasementHeight 150 with the same container gives a master row of 600 −
              // 100 − 150 = 350.
              _masterRow.Height = new GridLength(Math.Max(0, _container.ActualHeight - _leftTop.Y - BasementHeight));
            }
            else
              _masterRow.Height = new GridLength(Math.Max(0, _container.ActualHeight - _leftTop.Y - _basementMinGap));

            // The detail row gets what is left after the larger of the master's height and minimum
            // height; with a master row of 350 and a minimum of 50 it gets 150. When there is no
            // room for the minimum (MaxHeight ≤ MinHeight), the requested height is used and the
            // result is clamped at 0.
            if (_masterRow.MaxHeight > _masterRow.MinHeight)
              _slaveRow.Height = new GridLength(_container.ActualHeight - _leftTop.Y - Math.Max(_masterRow.Height.Value, _masterRow.MinHeight));
            else
              _slaveRow.Height = new GridLength(Math.Max(0, _container.ActualHeight - _leftTop.Y - _masterRow.Height.Value));
          }
          else
          {
            // With no detail model, the master row fills all available height and the detail row
            // is zero.
            _masterRow.MaxHeight = Math.Max(0, _container.ActualHeight - _leftTop.Y);
            _masterRow.Height = new GridLength(Math.Max(0, _container.ActualHeight - _leftTop.Y));
            _slaveRow.Height = new GridLength(0);
          }
        }
        else
        {
          _masterRow.ClearValue(RowDefinition.MaxHeightProperty);
          _masterRow.Height = new GridLength(0);
          _slaveRow.Height = new GridLength(0);
        }
      }

      else // Orientation is horizontal
      {
        _slaveRow.Height = new GridLength(1.0, GridUnitType.Star);

        if (IsDescendantOf(_container) && _container.ActualWidth > 0)
        {
          _leftTop = TransformToAncestor(_container).Transform(new Point(0, 0));
          // In horizontal mode both panes share the one row, which fills the available height.
          _masterRow.Height = new GridLength(Math.Max(0, _container.ActualHeight - _leftTop.Y));

          // The master content's root element is looked up so that its MinWidth can be respected
          // when the column is narrowed.
          var presenter = GuiUtils.VisualTreeHelper.GetChild<ContentPresenter>(_masterControl, null);
          var contentRoot = presenter != null ? GuiUtils.VisualTreeHelper.GetChild<FrameworkElement>(presenter, null) : null;

          if (_splitter.Visibility == Visibility.Visible)
          {
            _slaveRow.ClearValue(RowDefinition.MinHeightProperty);
            _masterRow.ClearValue(RowDefinition.MaxHeightProperty);
            _masterRow.ClearValue(RowDefinition.MinHeightProperty);

            _slaveColumn.MinWidth = (double)Application.Current.Resources["MasterDetailColumnMinWidth"];

            // Example: container width 800, _leftTop.X 0 and a detail minimum of 200 give a master
            // minimum of max(content MinWidth, 300).
            _masterColumn.MinWidth = Math.Max(contentRoot != null ? contentRoot.MinWidth : 0, (_container.ActualWidth - _leftTop.X - _slaveColumn.MinWidth) * 0.5);
            _masterColumn.MaxWidth = Math.Max(0, _container.ActualWidth - _leftTop.X - _slaveColumn.MinWidth);

            // Auto width leaves the detail column exactly at its minimum; with the numbers above
            // the master column is 600 wide.
            if (AutoBasementWidth)
              _masterColumn.Width = new GridLength(Math.Max(0, _container.ActualWidth - _leftTop.X - _slaveColumn.MinWidth));
            else if (BasementWidth > 0)
              _masterColumn.Width = new GridLength(Math.Max(0, _container.ActualWidth - _leftTop.X - BasementWidth));
            else
              _masterColumn.Width = new GridLength(Math.Max(0, _container.ActualWidth - _leftTop.X - _slaveColumn.MinWidth));

            // Same remainder rule as for rows: the detail column gets the width left after the
            // larger of the master's width and minimum width.
            if (_masterColumn.MaxWidth > _masterColumn.MinWidth)
              _slaveColumn.Width = new GridLength(_container.ActualWidth - _leftTop.X - Math.Max(_masterColumn.Width.Value, _masterColumn.MinWidth));
            else
              _slaveColumn.Width = new GridLength(Math.Max(0, _container.ActualWidth - _leftTop.X - _masterColumn.Width.Value));
          }
          else
          {
            _masterColumn.MinWidth = contentRoot != null ? contentRoot.MinWidth : 0;
            _masterColumn.MaxWidth = Math.Max(0, _container.ActualWidth - _leftTop.X);
            _masterColumn.Width = new GridLength(Math.Max(0, _container.ActualWidth - _leftTop.X));

            _slaveColumn.Width = new GridLength(0);
            _slaveColumn.ClearValue(ColumnDefinition.MinWidthProperty);
          }

          // Setting the control's own MinWidth to the sum of both column minimums keeps the parent
          // layout from squeezing it below them.
          MinWidth = _masterColumn.MinWidth + _slaveColumn.MinWidth;
        }
        else
        {
          _masterColumn.ClearValue(ColumnDefinition.MaxWidthProperty);
          _masterColumn.Width = new GridLength(0);
          _slaveColumn.Width = new GridLength(0);
          _slaveColumn.ClearValue(ColumnDefinition.MinWidthProperty);
        }
      }
    }

    /// <summary>
    /// Removes every handler that Tandem_Loaded attaches, so a later reload re-attaches them
    /// without duplicates.
    /// </summary>
    private void Tandem_Unloaded(object sender, RoutedEventArgs e)
    {
      if (_model != null)
        _model.PropertyChanged -= Model_PropertyChanged;

      if (_container != null)
        _container.SizeChanged -= Container_SizeChanged;

      if (_splitter != null)
      {
        _splitter.DragDelta -= Splitter_DragDelta;
        _splitter.DragCompleted -= Splitter_DragCompleted;
      }
    }

    private void Tandem_Loaded(object sender, RoutedEventArgs e)
    {
      // Resources are read here rather than in the constructor; _basementMinGap stays 0 until the
      // first Loaded.
      _basementMinGap = 2 * (double)Application.Current.Resources["ResizeWidgetDefaultSize"];

      // A DockingTabControl ancestor is preferred as the measuring container; otherwise the direct
      // FrameworkElement parent is used.
      _container = this.GetParent<DockingTabControl>(null);
      _container = _container != null ? _container : this.GetParent<FrameworkElement>(null);

      // Runs after _container is known, because every sizing step returns early without it.
      CollapseBasementIfNotNeeded(); // has inner CalculateDetailSector()

      OnDataContextChanged();

      if (_container != null)
        _container.SizeChanged += Container_SizeChanged;

      if (_splitter != null)
      {
        _splitter.DragDelta += Splitter_DragDelta;
        _splitter.DragCompleted += Splitter_DragCompleted;
      }

      SelectDockingTab();
    }

    /// <summary>
    /// In test mode the final size after a drag is recorded, in the form that Resize later replays.
    /// </summary>
    private void Splitter_DragCompleted(object sender, DragCompletedEventArgs e)
    {
      if (ProductInfo.IsTestMode)
      {
        if (Orientation == Orientation.Vertical)
          Recorder.Instance.AddResizeAction(this, 0, BasementHeight, new Point(0, 0));
        else
          Recorder.Instance.AddResizeAction(this, BasementWidth, 0, new Point(0, 0));
      }
    }

    /// <summary>
    /// The GridSplitter has already changed the master's size, so the detail size is recomputed as
    /// the remainder and stored. Once the detail area is at or below _basementMinGap and the drag
    /// is not enlarging it (VerticalChange ≥ 0), the layout is recomputed instead and the stored
    /// size drops to 0, which later calculations treat as "keep only the minimum gap".
    /// </summary>
    private void Splitter_DragDelta(object sender, DragDeltaEventArgs e)
    {
      if (Orientation == Orientation.Vertical)
      {
        AutoBasementHeight = false;
        if (_slaveRow.ActualHeight > _basementMinGap || e.VerticalChange < 0)
        {
          _slaveRow.Height = new GridLength(Math.Max(0, _container.ActualHeight - _leftTop.Y - _masterRow.Height.Value));
          BasementHeight = _slaveRow.Height.Value;
        }
        else
        {
          CalculateDetailSector();
          BasementHeight = 0;
        }
      }
      else
      {
        AutoBasementWidth = false;
        // Same rule as the vertical case, using the horizontal drag change and the column widths.
        if (_slaveColumn.ActualWidth > _basementMinGap || e.HorizontalChange < 0)
        {
          _slaveColumn.Width = new GridLength(Math.Max(0, _container.ActualWidth - _leftTop.X - _masterColumn.Width.Value));
          BasementWidth = _slaveColumn.Width.Value;
        }
        else
        {
          CalculateDetailSector();
          BasementWidth = 0;
        }
      }
    }

    /// <summary>
    /// Marks the size as stale before processing it, so a resize seen while the control is hidden
    /// is not lost.
    /// </summary>
    private void Container_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      _isDirtyDetailSize = true;
      ProcessSizeChanged();
    }

    void ProcessSizeChanged()
    {
      // Recalculates only when visible; otherwise the dirty flag stays set until the IsVisible
      // change reaches OnPropertyChanged.
      if (IsVisible && _container != null && _isDirtyDetailSize)
      {
        CalculateDetailSector();
        _isDirtyDetailSize = false;
      }
    }

    /// <summary>
    /// Property names are matched exactly. A new master model needs the menu rebuilt and the sizes
    /// recomputed, while a new detail model only toggles the splitter, which recomputes the sizes
    /// as well.
    /// </summary>
    private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (String.CompareOrdinal(e.PropertyName, "MasterModel") == 0)
      {
        InitializeMenu();
        CalculateDetailSector();
      }
      else if (String.CompareOrdinal(e.PropertyName, "DetailModel") == 0)
      {
        CollapseBasementIfNotNeeded();
      }
    }

    private void SelectDockingTab()
    {
      // Background-tab models do not pull focus; the tab expanded is the AdapterModel whose
      // AdoptedModel is this model.
      if (_model != null && !_model.IsBackgroundTab)
      {
        var tabControl = this.GetParent<DockingTabControl>(null);
        if (tabControl != null)
        {
          AdapterModel target = tabControl.Items.OfType<AdapterModel>().FirstOrDefault(n => n.AdoptedModel == _model);
          if (target != null)
            tabControl.ExpandTab(target);
        }
      }
    }

    #region ITestResizeProvider implementation
    /// <summary>
    /// Replays a recorded resize with fixed sizes, so both auto flags are turned off before the
    /// stored sizes are applied.
    /// </summary>
    public void Resize(ResizeInfo resizeInfo)
    {
      AutoBasementHeight = false;
      AutoBasementWidth = false;

      BasementHeight = resizeInfo.NewHeight;
      BasementWidth = resizeInfo.NewWidth;

      CalculateDetailSector();
    }
    #endregion
  }
}
