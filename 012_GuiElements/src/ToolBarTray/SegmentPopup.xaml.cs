/*
 * Drives the popup that shows a shrinkable segment's items as a grid of toggle buttons, and closes
 * it when the pointer leaves. When the control loads, it refreshes its items binding, lays the
 * items out through ArrangeLayout, and hooks the overflow-button and mouse-move handlers;
 * unloading unhooks them. ArrangeLayout reads the column count from the ToolBarSegmentModel cached
 * from DataContext and uses the template parts cached in OnApplyTemplate, so both must be in place
 * before it runs. Mouse leave, mouse move and overflow clicks share one closing path: release the
 * mouse capture, then ask Segment to collapse its basement.
 */
using GuiElements.ToolBarTray.Model;
using GuiElements.UIControls;
using GuiElements.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.ToolBarTray
{
    /// <summary>
    /// Interaction logic for SegmentPopup.xaml
    /// </summary>
    internal partial class SegmentPopup : ItemsControl
    {
        #region Fields ****************************************************

        /// <summary>
        /// Owning segment; it is read without a null check by the mouse and click handlers, and by
        /// ArrangeLayout when no compression flag is passed, so the owner has to assign it before
        /// the popup loads or gets mouse input.
        /// </summary>
        internal ShrinkableSegment Segment;
        /// <summary>
        /// Cached in OnPropertyChanged whenever DataContext changes; it is null when the context is
        /// not a ToolBarSegmentModel.
        /// </summary>
        private ToolBarSegmentModel _segmentModel;
        private ItemsPresenter _itemsPresenter;
        /// <summary>
        /// Panel generated inside the items presenter, fetched again on each ArrangeLayout call.
        /// </summary>
        private Grid _itemsGrid;
        private ShrinkableSegmentButton _overflowButton;

        #endregion Fields


        #region Construction **********************************************

        public SegmentPopup()
        {
            InitializeComponent();
        }

        #endregion Construction


        #region Base members overriding ***********************************

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Loaded can fire more than once, so the Loaded handler removes its subscriptions
            // before adding them again.
            Loaded += SegmentPopup_Loaded;
            Unloaded += SegmentPopup_Unloaded;
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Either part is null when the template lacks it or it has another type, and in that
            // case ArrangeLayout does nothing.
            _itemsPresenter = GetTemplateChild("PART_ItemsPresenter") as ItemsPresenter;
            _overflowButton = GetTemplateChild("PART_OverflowButton") as ShrinkableSegmentButton;
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                _segmentModel = DataContext as ToolBarSegmentModel;
            }
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Closes only when the pointer is over neither the popup nor its segment, so moving
            // from the popup back onto the segment keeps it open.
            if (!Segment.IsMouseOverThis() && !this.IsMouseOverThis())
            {
                Mouse.Capture(null);
                Segment.CollapseBasement();
            }
        }

        #endregion Base members overriding


        #region Internal & Private members ********************************

        internal void UpdateItemsSource()
        {
            // Forces the ItemsSource binding to re-read its source, so items changed on the model
            // appear before the layout is built.
            GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
        }
        internal void ArrangeLayout(bool? isSegmentCompressed = null)
        {
            if (_itemsPresenter == null || _overflowButton == null) return;
            _overflowButton.ApplyBasementState();

            // Without an explicit flag, the segment counts as compressed when it has shrunk to
            // exactly its MinWidth.
            bool isCompressed =
           isSegmentCompressed.HasValue ? isSegmentCompressed.Value : Segment.ActualWidth == Segment.MinWidth;
            foreach (ToolBarItemModel model in Items)
            {
                // Item headers are shown only when the segment is not compressed.
                model.IsHeaderVisible = !isCompressed;
            }

            // Applying each container's template creates the toggle buttons in the visual tree
            // before they are looked up and measured below.
            for (int i = 0; i < Items.Count; i++)
            {
                ((ItemContainerGenerator.ContainerFromItem(Items[i])) as ContentPresenter).ApplyTemplate();
            }
            _itemsPresenter.ApplyTemplate();
            // The items panel is expected to be a Grid.
            _itemsGrid = GuiUtils.VisualTreeHelper.GetChild<Grid>(_itemsPresenter, null);

            // The grid is rebuilt only when both definition collections accept edits; otherwise
            // the existing rows and columns stay as they are.
            if (_itemsGrid.RowDefinitions.IsReadOnly == false && _itemsGrid.ColumnDefinitions.IsReadOnly == false)
            {
                _itemsGrid.RowDefinitions.Clear(); _itemsGrid.ColumnDefinitions.Clear();
                int columnsCount = _segmentModel.ColumnsCount;
                double width = 0; double segmentWidth = 0; double btnWidth = ToolBarSegmentModel.MaxColumnWidth;
                // Runs to the larger of the child count and the column count, so a row with fewer
                // items than columns is still padded to full width. Example: 2 children with
                // ColumnsCount 3, not compressed, give columns 0 and 1 from the children and a
                // padding column at i = 2, for a total width of 3 * MaxColumnWidth.
                for (int i = 0; i < _itemsGrid.Children.Count || i < columnsCount; i++)
                {
                    // Row-major placement: with ColumnsCount 3, child 4 goes to row 1, column 1.
                    int row = i / columnsCount; int column = i - row * columnsCount;
                    if (i < _itemsGrid.Children.Count)
                    {
                        // Find a measured width of the ToggleButton
                        var child = GuiUtils.VisualTreeHelper.GetChild<ToggleButtonBase>(_itemsGrid.Children[i], null);
                        child.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                        // The width comes from the button's MinWidth after measuring, and later
                        // padding columns reuse the last value taken here.
                        segmentWidth = child.MinWidth;
                        // Add column to the Grid
                        if (_itemsGrid.ColumnDefinitions.Count < column + 1)
                        {
                            // A column is created only the first time its index appears, in the
                            // first row, so width sums a single row: Auto-sized when compressed, a
                            // fixed MaxColumnWidth otherwise.
                            if (isCompressed)
                            {
                                _itemsGrid.ColumnDefinitions.Add(new ColumnDefinition() {Width = GridLength.Auto});
                                width += segmentWidth;
                            }
                            else
                            {
                                _itemsGrid.ColumnDefinitions.Add(new ColumnDefinition() {
                                    Width = new GridLength(btnWidth, GridUnitType.Pixel)
                                });
                                width += btnWidth;
                            }
                        }

                        // Add row to the Grid
                        if (_itemsGrid.RowDefinitions.Count < row + 1)
                        {
                            _itemsGrid.RowDefinitions.Add(new RowDefinition() {
                                Height = GridLength.Auto
                            });
                        }

                        // Setting button positon in the Grid
                        Grid.SetColumn(_itemsGrid.Children[i], column);
                        Grid.SetRow(_itemsGrid.Children[i], row);
                    }
                    else // width needed to equaly distribute items in the grid
                    {
                        // Padding column for an index no child reached; in compressed mode it
                        // copies the last measured width, which stays 0 when there are no
                        // children.
                        if (isCompressed)
                        {
                            _itemsGrid.ColumnDefinitions.Add(new ColumnDefinition() {
                                Width = new GridLength(segmentWidth, GridUnitType.Pixel)
                            });
                            width += segmentWidth;
                        }
                        else
                        {
                            _itemsGrid.ColumnDefinitions.Add(new ColumnDefinition() {
                                Width = new GridLength(btnWidth, GridUnitType.Pixel)
                            });
                            width += btnWidth;
                        }
                    }

                    // Pinning MinWidth and MaxWidth to the running total fixes the popup's width;
                    // after the last iteration it equals the sum of all column widths.
                    MaxWidth = MinWidth = width;
                }
            }
        }

        #endregion Internal & Private members


        #region Event handling methods ************************************

        private void SegmentPopup_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches what SegmentPopup_Loaded attached.
            MouseMove -= SegmentPopup_MouseMove;
            if (_overflowButton != null)
            {
                _overflowButton.Click -= OverflowButton_Click;
            }
        }

        private void SegmentPopup_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateItemsSource();
            if (_itemsPresenter != null)
            {
                ArrangeLayout();
                // Removing before adding keeps exactly one subscription when Loaded fires again.
                _overflowButton.Click -= OverflowButton_Click;
                _overflowButton.Click += OverflowButton_Click;
                MouseMove -= SegmentPopup_MouseMove;
                MouseMove += SegmentPopup_MouseMove;
            }
        }
        private void OverflowButton_Click(object sender, RoutedEventArgs e)
        {
            // Capture is released before collapsing, the same order as the other closing paths.
            Mouse.Capture(null);
            Segment.CollapseBasement();
        }
        private void SegmentPopup_MouseMove(object sender, MouseEventArgs e)
        {
            // Acts only while this popup holds capture and the pointer has left it: over the
            // segment, capture moves to the segment's subtree so it keeps getting input; anywhere
            // else, the popup closes.
            if (Mouse.Captured == this && !this.IsMouseOverThis())
            {
                if (Segment.IsMouseOverThis())
                {
                    Mouse.Capture(Segment, CaptureMode.SubTree);
                }
                else
                {
                    Mouse.Capture(null);
                    Segment.CollapseBasement();
                }
            }
        }

        #endregion Event handling methods

    }
}
