/*
 * Turns a templated button cell of the report config table into routed events and model updates.
 * After the template is applied, the named button and splitter parts are looked up. Loaded hooks
 * their Click and DragDelta handlers and Unloaded unhooks them, so OnApplyTemplate has to run
 * before Loaded. A click is raised again as a bubbling RCTButtonClick event with this cell as
 * source, and a splitter drag resizes the owning column model. Focus changes mark the cell and its
 * column as selected or cleared through the cell model held in DataContext.
 */
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using GuiUtils;

namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTButtonCell : RCTCell
    {
        private Button _button;
        private GridSplitter _splitter;

        /// <summary>
        /// Bubbles up the visual tree, so any ancestor, such as the table, can handle clicks from
        /// every button cell with a single handler.
        /// </summary>
        public static readonly RoutedEvent RCTButtonClickEvent = EventManager.RegisterRoutedEvent("RCTButtonClick", 
                                                                                                   RoutingStrategy.Bubble, 
                                                                                                   typeof(RoutedEventHandler), 
                                                                                                   typeof(RCTButtonCell));

        public event RoutedEventHandler RCTButtonClick
        {
            add { AddHandler(RCTButtonClickEvent, value); }
            remove { RemoveHandler(RCTButtonClickEvent, value); }
        }

        /// <summary>
        /// Points the default style key at this type so the control uses its own theme style, whose
        /// template supplies PART_Button and PART_Splitter.
        /// </summary>
        static RCTButtonCell()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RCTButtonCell),
                                                     new FrameworkPropertyMetadata(typeof(RCTButtonCell)));
        }

        public RCTButtonCell()
        {
            Loaded   += RCTButtonCellItem_Loaded;
            Unloaded += RCTButtonCellItem_Unloaded;
            GotFocus += RCTButtonCell_GotFocus;
            LostFocus +=RCTButtonCell_LostFocus;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as-casts give null when the template has no part of that name or type. The
            // Loaded and Unloaded handlers rely on both parts being present.
            _button   = GetTemplateChild("PART_Button")   as Button;
            _splitter = GetTemplateChild("PART_Splitter") as GridSplitter;
        }

        private void RCTButtonCellItem_Unloaded(object sender, RoutedEventArgs e)
        {        
            _button.Click -= Button_Click;
            _splitter.DragDelta -= Splitter_DragDelta;
        }

        private void RCTButtonCellItem_Loaded(object sender, RoutedEventArgs e)
        {        
            _button.Click += Button_Click;
            _splitter.DragDelta += Splitter_DragDelta;

            // In test mode the cell gets a Uid built from the NextCellIndex of the enclosing
            // ReportConfigTable, for lookup by UI automation.
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                Uid = "|ButtonCell" + GuiUtils.VisualTreeHelper.GetParent<ReportConfigTable>(this, null).NextCellIndex;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {            
            // Raises the click again as RCTButtonClick with this cell as source, so handlers can
            // reach the cell and, through its DataContext, the cell model.
            RaiseEvent(new RoutedEventArgs(RCTButtonClickEvent, this));
        }

        /// <summary>
        /// Adds the horizontal drag offset to the column width. The ColumnWidth setter drops
        /// results outside its bounds: with a width of 190, a drag of +15 gives 205, which is
        /// discarded while the maximum is 200.
        /// </summary>
        private void Splitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            (DataContext as RCTCellModel).ColumnOwner.ColumnWidth += e.HorizontalChange;
        }

        /// <summary>
        /// Focus marks this cell as selected and asks the table model to select its column. The
        /// null check skips elements whose DataContext is not a cell model.
        /// </summary>
        private void RCTButtonCell_GotFocus(object sender, RoutedEventArgs e)
        {
            RCTCellModel cellModel = DataContext as RCTCellModel;
            if (cellModel != null)
            {
                cellModel.IsSelected = true;
                cellModel.ColumnOwner.Owner.SelectColumn(cellModel.ColumnOwner);
            }
        }

        /// <summary>
        /// Clears selection on the cell, on its column and in the table's SelectedColumn, undoing
        /// what GotFocus set.
        /// </summary>
        private void RCTButtonCell_LostFocus(object sender, RoutedEventArgs e)
        {
            RCTCellModel cellModel = DataContext as RCTCellModel;
            if (cellModel != null)
            {
                cellModel.IsSelected = false;
                cellModel.ColumnOwner.IsSelected = false;
                cellModel.ColumnOwner.Owner.SelectedColumn = null;
            }
        }

        /// <summary>
        /// Read from the cell model, which in turn takes it from the row that owns the cell.
        /// </summary>
        public virtual RCTableCellType CellType
        {
            get { return (DataContext as RCTCellModel).CellType; }
        }
    }
}
