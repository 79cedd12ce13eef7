/*
 * A WPF table cell with a combo box that finds its template parts when the template is applied and
 * hooks them up on Loaded. While loaded, dragging the splitter changes the owning column's width,
 * and Space presses in the combo are consumed. Focus changes mark the RCTCellModel in the
 * DataContext and its column as selected or not, and test mode gives the cell a Uid from the
 * parent table.
 */
using GuiElements;
using GuiUtils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTComboCell : RCTCell
    {
        private ComboBoxControl _combo;
        private GridSplitter _splitter;

        /// <summary>
        /// Keys the default style to this type, so a theme style must provide PART_Combo and
        /// PART_Splitter.
        /// </summary>
        static RCTComboCell()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RCTComboCell), new FrameworkPropertyMetadata(typeof(RCTComboCell)));
            
        }

        public RCTComboCell()
        {
            this.Loaded += RCTComboCellItem_Loaded;
            this.Unloaded += RCTComboCellItem_Unloaded;
            this.GotFocus += RCTComboCell_GotFocus;
            this.LostFocus += RCTComboCell_LostFocus;
                        
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _combo = GetTemplateChild("PART_Combo") as ComboBoxControl;
            _splitter = GetTemplateChild("PART_Splitter") as GridSplitter;


        }

        /// <summary>
        /// Both handlers attached in Loaded are detached here, so reloading the cell doesn't add a
        /// second handler.
        /// </summary>
        private void RCTComboCellItem_Unloaded(object sender, RoutedEventArgs e)
        {
            _splitter.DragDelta -= Splitter_DragDelta;
            _combo.KeyDown -= Combo_KeyDown;
        }

        private void RCTComboCellItem_Loaded(object sender, RoutedEventArgs e)
        {
            _splitter.DragDelta += Splitter_DragDelta;
            _combo.KeyDown += Combo_KeyDown;
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                // This Uid ends with a trailing "|", unlike the one the check cell builds.
                Uid = "|ComboCell" +this.GetParent<ReportConfigTable>().NextCellIndex+"|";
            }
        }

        /// <summary>
        /// Marking Space handled stops the bubbling KeyDown from reaching ancestor handlers that
        /// skip handled events.
        /// </summary>
        private void Combo_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Adds the horizontal drag change to the column width, so 200 dragged by -30 becomes 170.
        /// </summary>
        private void Splitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            (DataContext as RCTCellModel).ColumnOwner.ColumnWidth += e.HorizontalChange;
        }

        /// <summary>
        /// Marks the cell selected and asks the table to select the column that holds it.
        /// </summary>
        private void RCTComboCell_GotFocus(object sender, RoutedEventArgs e)
        {
            RCTCellModel vm = DataContext as RCTCellModel;
            if (vm != null)
            {
                vm.IsSelected = true;
                vm.ColumnOwner.Owner.SelectColumn(vm.ColumnOwner);
            }
        }

        /// <summary>
        /// Clears the cell flag, the column flag and the table's selected column together.
        /// </summary>
        private void RCTComboCell_LostFocus(object sender, RoutedEventArgs e)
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
