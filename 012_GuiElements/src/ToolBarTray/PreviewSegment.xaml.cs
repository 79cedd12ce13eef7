/*
 * Lays out a toolbar segment's item containers in a grid whose rows and columns follow the bound
 * segment model, and lets the user drag the segment away as a new toolbar. The model is taken from
 * DataContext. On load, ArrangeLayout is registered as the model's RearrangeLayoutCallback, and
 * the registration is cleared on unload. ArrangeLayout refreshes the items binding and forces
 * container templates, then rebuilds the grid with ArrangeControlSegment or ArrangeSegment. The
 * drag widget's handlers capture the mouse, start a drag and pass a newly built model on to the
 * layout manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.ToolBarTray.Model;
using GuiElements.UIControls;
using GuiResources;
using GuiUtils;

namespace GuiElements.ToolBarTray
{
    public partial class PreviewSegment : ItemsControl
    {
        /// <summary>
        /// Null when DataContext is not a ToolBarSegmentModel; ArrangeLayout then does nothing.
        /// </summary>
        ToolBarSegmentModel m_SegmentModel;

        TextBlock m_EmptySegmentTextBlock;
        /// <summary>
        /// Located inside the items presenter each time the layout is arranged, and rebuilt from
        /// scratch.
        /// </summary>
        PrudentGrid m_ItemsGrid;
        ItemsPresenter m_ItemsPresenter;

        ToolSplitButton m_ButtonSize;
        Border m_DragWidget;

        public PreviewSegment()
        {
            InitializeComponent();
            // Hooking Loaded and Unloaded ties the model callback to the control's time in the
            // visual tree.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template parts are looked up by name with "as", so any of them can come back null if
            // the template lacks that part.
            m_ItemsPresenter = GetTemplateChild("PART_ItemsPresenter") as ItemsPresenter;
            m_EmptySegmentTextBlock = GetTemplateChild("PART_EmptySegmentText") as TextBlock;
            m_ButtonSize = GetTemplateChild("PART_ButtonSize") as ToolSplitButton;
            m_DragWidget = GetTemplateChild("PART_DragWidget") as Border;
            m_DragWidget.MouseMove += DragWidget_MouseMove;
            m_DragWidget.MouseLeftButtonDown += DragWidget_MouseLeftButtonDown;
            m_DragWidget.MouseLeftButtonUp += DragWidget_MouseLeftButtonUp;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // A DataContext change only stores the model; layout waits for Loaded or an
            // ItemsSource change.
            if (e.Property == DataContextProperty)
            {
                m_SegmentModel = DataContext as ToolBarSegmentModel;
                return;
            }

            if (e.Property == ItemsSourceProperty)
                ArrangeLayout();
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (m_SegmentModel != null)
            {
                // Lets the model request a re-layout; the registration is cleared on unload so the
                // model stops calling into this control.
                m_SegmentModel.RearrangeLayoutCallback = ArrangeLayout;
                ArrangeLayout();
            }
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (m_SegmentModel != null)
                m_SegmentModel.RearrangeLayoutCallback = null;
        }

        void ArrangeLayout()
        {
            if (m_SegmentModel != null)
            {
                // Pushes the current source into ItemsSource so that Items matches the model
                // before containers are read.
                GetBindingExpression(ItemsSourceProperty)?.UpdateTarget();
                // Applying each container's template creates the inner element that the arrange
                // methods fetch with GetChild.
                foreach (var item in Items)
                    (ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter)?.ApplyTemplate();

                if (m_ItemsPresenter != null)
                {
                    m_ItemsGrid = m_ItemsPresenter.GetChild<PrudentGrid>();
                    // The arrange methods only add definitions, so old rows and columns must be
                    // removed first.
                    m_ItemsGrid.RowDefinitions.Clear();
                    m_ItemsGrid.ColumnDefinitions.Clear();
                    // Segments holding a control get fixed Auto columns and no drag widget, while
                    // the others get Star columns and can be dragged.
                    if (m_SegmentModel.IsContainsControl)
                    {
                        ArrangeControlSegment();
                        if (m_DragWidget != null)
                            m_DragWidget.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        ArrangeSegment();
                        if (m_DragWidget != null)
                            m_DragWidget.Visibility = Visibility.Visible;
                    }
                }

                if (m_SegmentModel != null && m_EmptySegmentTextBlock != null)
                {
                    // With no active items, the placeholder text is shown instead.
                    if (m_SegmentModel.ActiveItems.Count == 0)
                        m_EmptySegmentTextBlock.Visibility = Visibility.Visible;
                    else
                        m_EmptySegmentTextBlock.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Places child i at row i / ColumnsCount and column i mod ColumnsCount, so with 3 columns
        /// child 4 lands at row 1, column 1. Each active element is fixed at its MinWidth, and the
        /// segment width is the sum of those widths.
        /// </summary>
        void ArrangeControlSegment()
        {
            double totalSegmentWidth = 0;
            for (var i = 0; i < m_ItemsGrid.Children.Count; ++i)
            {
                int row = i / m_SegmentModel.ColumnsCount;
                int col = i - row * m_SegmentModel.ColumnsCount;
                var element = m_ItemsGrid.Children[i].GetChild<FrameworkElement>();
                // Model item i is matched to grid child i by position, so both sequences must be
                // in the same order.
                if (m_SegmentModel.Items[i].IsActiveItem)
                {
                    element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    element.Visibility = Visibility.Visible;
                    // Pinning MaxWidth to MinWidth gives the element a fixed width.
                    element.MaxWidth = element.MinWidth;
                    // Adds filler Auto columns when earlier columns were skipped. With 1
                    // definition and col 3, two are added, and the next step adds column 3 with
                    // this element's bounds.
                    while (col > m_ItemsGrid.ColumnDefinitions.Count)
                        m_ItemsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    if (col >= m_ItemsGrid.ColumnDefinitions.Count)
                    {
                        m_ItemsGrid.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = GridLength.Auto,
                            MinWidth = element.MinWidth,
                            MaxWidth = element.MaxWidth
                        });
                    }
                    else if (double.IsPositiveInfinity(m_ItemsGrid.ColumnDefinitions[col].MaxWidth))
                    {
                        // A column whose MaxWidth is still unbounded takes this element's width. A
                        // column already bounded by an earlier row keeps its width.
                        m_ItemsGrid.ColumnDefinitions[col].MinWidth = element.MinWidth;
                        m_ItemsGrid.ColumnDefinitions[col].MaxWidth = element.MaxWidth;
                    }

                    if (row >= m_ItemsGrid.RowDefinitions.Count)
                        m_ItemsGrid.RowDefinitions.Add(new RowDefinition());

                    Grid.SetColumn(m_ItemsGrid.Children[i], col);
                    Grid.SetRow(m_ItemsGrid.Children[i], row);

                    // Summed over all active elements in every row. For example, widths 40 and 60
                    // give 100.
                    totalSegmentWidth += element.MinWidth;
                }
                else
                    element.Visibility = Visibility.Collapsed;
            }

            // Width, MinWidth and MaxWidth are set equal, so the segment cannot be resized.
            MinWidth = MaxWidth = Width = totalSegmentWidth;
        }

        /// <summary>
        /// Uses the same row-major placement, with Star columns bounded by the button's MinWidth
        /// and MaxColumnWidth. With 3 columns, min 24 and max 80, the segment's MinWidth is 72 and
        /// its MaxWidth is 240.
        /// </summary>
        public void ArrangeSegment()
        {
            var segmentColumns = m_SegmentModel.ColumnsCount;
            // The minimum column width comes from the template's size split button.
            double minColumnWidth = m_ButtonSize.MinWidth;
            double maxColumnWidth = ToolBarSegmentModel.MaxColumnWidth;
            for (var i = 0; i < m_ItemsGrid.Children.Count; ++i)
            {
                int row = i / segmentColumns;
                int col = i - row * segmentColumns;
                var element = m_ItemsGrid.Children[i].GetChild<FrameworkElement>();
                // A container with no FrameworkElement child is skipped, neither placed nor
                // collapsed.
                if (element != null)
                {
                    if (m_SegmentModel.Items[i].IsActiveItem)
                    {
                        element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        element.Visibility = Visibility.Visible;
                        element.MaxWidth = maxColumnWidth;
                        // Fills every missing column up to col with identical Star columns.
                        while (col >= m_ItemsGrid.ColumnDefinitions.Count)
                        {
                            m_ItemsGrid.ColumnDefinitions.Add(new ColumnDefinition
                            {
                                Width = new GridLength(1, GridUnitType.Star),
                                MinWidth = minColumnWidth,
                                MaxWidth = maxColumnWidth
                            });
                        }

                        // A row's height cap comes from the first active element placed in that
                        // row.
                        if (row >= m_ItemsGrid.RowDefinitions.Count)
                        {
                            m_ItemsGrid.RowDefinitions.Add(new RowDefinition
                            {
                                Height = GridLength.Auto,
                                MaxHeight = element.DesiredSize.Height
                            });
                        }

                        Grid.SetColumn(m_ItemsGrid.Children[i], col);
                        Grid.SetRow(m_ItemsGrid.Children[i], row);
                    }
                    else
                        element.Visibility = Visibility.Collapsed;
                }
            }

            // The minimum width is stored back on the model.
            m_SegmentModel.MinColumnWidth = minColumnWidth;
            MinWidth = minColumnWidth * segmentColumns;
            MaxWidth = maxColumnWidth * segmentColumns;
            // The segment opens at full width only when manual resize is allowed and it is not
            // compressed; otherwise it starts at its minimum.
            if (m_SegmentModel.IsManualResizeAllowed && !m_SegmentModel.IsCompressed)
                Width = MaxWidth;
            else
                Width = MinWidth;
        }

        void DragWidget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture keeps move and button-up events coming to the widget when the pointer leaves
            // it.
            Mouse.Capture(m_DragWidget);
        }

        void DragWidget_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clears the drag state and releases the capture taken on button-down.
            FeedbackDrag.Reset();
            Mouse.Capture(null);
        }

        void DragWidget_MouseMove(object sender, MouseEventArgs e)
        {
            // Acts only while the button is held and the widget still has the capture from
            // button-down.
            if (e.LeftButton == MouseButtonState.Pressed && m_DragWidget.IsMouseCaptured)
            {
                var element = e.OriginalSource as FrameworkElement;
                // The segment model is read from the DataContext of the element under the pointer.
                if (element?.DataContext is ToolBarSegmentModel segmentModel)
                {
                    if (FeedbackDrag.DetermineStartDrag(e, element))
                    {
                        // A new model is built from the toolbar description found by the segment's
                        // LayoutObjectID.
                        var toolBarDescription = ResourcesManager.ResourcesData.GetToolBar(segmentModel.LayoutObjectID);
                        var newSegmentModel = ResourcesManager.CreateToolBarModel(toolBarDescription, -1);
                        if (newSegmentModel != null)
                        {
                            // If the window is not an IWindow, a null layout manager is passed on.
                            var workArea = Window.GetWindow(this) as IWindow;
                            FeedbackDrag.DragDropData = new ToolBarDragData(
                                toolBarDescription.Id, workArea?.WindowLayoutManager, true);
                            DragDropDecoupler.Decouple(workArea?.WindowLayoutManager, newSegmentModel);
                        }
                    }
                }
            }
        }
    }
}
