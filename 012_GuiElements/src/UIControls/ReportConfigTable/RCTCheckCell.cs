/*
 * A WPF table cell with a toggle button that finds its template parts when the template is applied
 * and wires them up on Loaded. While the cell is loaded, dragging its splitter resizes the owning
 * column, and focus changes mark the cell model and its column as selected or not. Every handler
 * reads the DataContext as an RCTCellModel.
 */
using GuiElements;
using GuiUtils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTCheckCell : RCTCell
    {
        private ToggleButton  _checkButton;
        private GridSplitter _splitter;

        /// <summary>
        /// Keys the default style to this type, so the theme style for RCTCheckCell supplies the
        /// template that holds PART_CheckButton and PART_Splitter.
        /// </summary>
        static RCTCheckCell()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RCTCheckCell), new FrameworkPropertyMetadata(typeof(RCTCheckCell)));
            
        }

        public RCTCheckCell()
        {
            this.Loaded += RCTCheckCell_Loaded;
            this.Unloaded += RCTCheckCell_Unloaded;
            this.GotFocus += RCTCheckCell_GotFocus;
            this.LostFocus += RCTCheckCell_LostFocus;
                        
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The `as` casts give null when the template has no part of that name or type.
            _checkButton = GetTemplateChild("PART_CheckButton") as ToggleButton;
            _splitter = GetTemplateChild("PART_Splitter") as GridSplitter;


        }

        private void RCTCheckCell_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here pairs with the attach in Loaded, so repeated load and unload cycles
            // don't stack handlers.
            _splitter.DragDelta -= Splitter_DragDelta;
        }

        private void RCTCheckCell_Loaded(object sender, RoutedEventArgs e)
        {
            _splitter.DragDelta += Splitter_DragDelta;
            // In test mode the cell gets a Uid built from the parent table's NextCellIndex.
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                Uid = "|CheckCell" +this.GetParent<ReportConfigTable>().NextCellIndex;
            }
        }

        /// <summary>
        /// Adds the drag offset to the column width: a width of 120 dragged 15 to the right becomes
        /// 135, and a leftward drag gives a negative change and shrinks it.
        /// </summary>
        private void Splitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            (DataContext as RCTCellModel).ColumnOwner.ColumnWidth += e.HorizontalChange;
        }

        private void RCTCheckCell_GotFocus(object sender, RoutedEventArgs e)
        {
            RCTCellModel vm = DataContext as RCTCellModel;
            if (vm != null)
            {
                vm.IsSelected = true;
                vm.ColumnOwner.Owner.SelectColumn(vm.ColumnOwner);
            }
        }

        /// <summary>
        /// Clears selection on the cell, its column and the table, undoing what GotFocus set.
        /// </summary>
        private void RCTCheckCell_LostFocus(object sender, RoutedEventArgs e)
        {
            RCTCellModel vm = DataContext as RCTCellModel;
            if (vm != null)
            {
                vm.IsSelected = false;
                vm.ColumnOwner.IsSelected = false;
                vm.ColumnOwner.Owner.SelectedColumn =null;
            }
        }

        public virtual RCTableCellType CellType
        {
            get { return (DataContext as RCTCellModel).CellType; }
        }
    }
}
