/*
 * Shows a plain text cell of the report configuration table; unlike the numeric cells it registers
 * no validator. Loaded hooks the template splitter, which resizes the column, and assigns a Uid in
 * test mode, while Unloaded unhooks the splitter. Focus events mark the cell and its column as
 * selected on the models and clear that selection again.
 */
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTTextCell : RCTCell
    {
        private TextBoxControl _textBox;
        private GridSplitter _splitter;

        static RCTTextCell()
        {
            // Makes the theme template for this type apply, which supplies the splitter fetched in
            // OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RCTTextCell),
            new FrameworkPropertyMetadata(typeof(RCTTextCell)));
        }

        public RCTTextCell()
        {
            Loaded += RCTTextCell_Loaded;
            Unloaded += RCTTextCell_Unloaded;
            GotFocus += RCTTextCell_GotFocus;
            LostFocus += RCTTextCell_LostFocus;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _textBox = GetTemplateChild("PART_TextBox") as TextBoxControl;
            // Loaded and Unloaded use the splitter directly, so the template has to provide
            // PART_Splitter.
            _splitter = GetTemplateChild("PART_Splitter") as GridSplitter;
        }

        private void RCTTextCell_Unloaded(object sender, RoutedEventArgs e)
        {
            _splitter.DragDelta -= Splitter_DragDelta;
        }

        private void RCTTextCell_Loaded(object sender, RoutedEventArgs e)
        {
            _splitter.DragDelta += Splitter_DragDelta;

            // The table's counter moves on with each read, giving ids such as |TextCell0 and then
            // |TextCell1.
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                //Для целей тестирования генерируем уникальный Uid для элемента
                this.Uid = "|TextCell" + GuiUtils.VisualTreeHelper
                    .GetParent<ReportConfigTable>(this, null)
                    .NextCellIndex;
            }
        }

        /// <summary>
        /// The drag's HorizontalChange is added to the column width, so dragging 10 to the right
        /// widens the column by 10.
        /// </summary>
        private void Splitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            (this.DataContext as RCTCellModel).ColumnOwner.ColumnWidth += e.HorizontalChange;
        }

        /// <summary>
        /// Focus entering the cell or its text box selects the cell and asks the table model to
        /// select the column.
        /// </summary>
        private void RCTTextCell_GotFocus(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as RCTCellModel;
            if (model != null)
            {
                model.IsSelected = true;
                model.ColumnOwner.Owner.SelectColumn(model.ColumnOwner);
            }
        }

        /// <summary>
        /// Clears the selection on the cell, its column and the table model.
        /// </summary>
        private void RCTTextCell_LostFocus(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as RCTCellModel;
            if (model != null)
            {
                model.IsSelected = false;
                model.ColumnOwner.IsSelected = false;
                model.ColumnOwner.Owner.SelectedColumn = null;
            }
        }

        public virtual RCTableCellType CellType
        {
            // Reads the cell type from the bound RCTCellModel.
            get { return (this.DataContext as RCTCellModel).CellType; }
        }
    }
}
