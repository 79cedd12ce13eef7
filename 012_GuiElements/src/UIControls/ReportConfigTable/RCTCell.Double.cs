/*
 * Shows an editable numeric cell of the report configuration table and connects its range check to
 * the table-wide validation. OnApplyTemplate fetches the template parts. Loaded then hooks the
 * text box and the splitter, and registers a NumericRangeValidator, built from the cell model's
 * MinValue and MaxValue, in the owning table model's Validators. Unloaded undoes each of these
 * steps. Focus events mirror the cell's selection onto its cell and column models, and dragging
 * the splitter resizes the column.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Utils;

namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTDoubleCell : RCTCell
    {
        private RegExTextBox _textBox;
        private GridSplitter _splitter;
        /// <summary>
        /// Table model that received the validator in Loaded, kept so Unloaded removes it from that
        /// same list.
        /// </summary>
        private ReportConfigTableModel _tableOwner;

        static RCTDoubleCell()
        {
            // Points the default style lookup at this type, so the theme template that supplies
            // PART_TextBox and PART_Splitter is applied to the cell.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RCTDoubleCell),
            new FrameworkPropertyMetadata(typeof(RCTDoubleCell)));
        }

        public RCTDoubleCell()
        {
            Loaded += RCTDoubleCellItem_Loaded;
            Unloaded += RCTDoubleCell_Unloaded;
            GotFocus += RCTDoubleCell_GotFocus;
            LostFocus += RCTDoubleCell_LostFocus;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _splitter = GetTemplateChild("PART_Splitter") as GridSplitter;
            _textBox = GetTemplateChild("PART_TextBox") as RegExTextBox;
        }

        /// <summary>
        /// Each Loaded builds and registers a fresh validator, so removing it here keeps the
        /// table's Validators from holding entries of cells that are no longer shown.
        /// </summary>
        private void RCTDoubleCell_Unloaded(object sender, RoutedEventArgs e)
        {
            _textBox.PreviewKeyDown -= TextBox_PreviewKeyDown;

            _splitter.DragDelta -= Splitter_DragDelta;

            if (_tableOwner != null && _tableOwner.Validators.Contains(_textBox.Validator))
            {
                _tableOwner.Validators.Remove(_textBox.Validator);
            }
        }

        private void RCTDoubleCellItem_Loaded(object sender, RoutedEventArgs e)
        {
            _textBox.PreviewKeyDown += TextBox_PreviewKeyDown;

            _splitter.DragDelta += Splitter_DragDelta;

            var model = this.DataContext as RCTDoubleCellModel;
            if (model != null)
            {
                _tableOwner = model.ColumnOwner.Owner;

                // UIElement is the cell itself, so ReportConfigTable.Validate can show the message
                // for this validator and move focus back to this cell when the value is out of
                // range.
                _textBox.Validator = new NumericRangeValidator(model.MinValue, model.MaxValue);
                _textBox.Validator.UIElement = this;

                if (_tableOwner != null)
                {
                    _tableOwner.Validators.Add(_textBox.Validator);
                }
            }

            // NextCellIndex advances on every read, so successive cells get ids such as
            // |DoubleCell0| and then |DoubleCell1|.
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                //Для целей тестирования генерируем уникальный Uid для элемента
                this.Uid = "|DoubleCell" + GuiUtils.VisualTreeHelper
                    .GetParent<ReportConfigTable>(this, null)
                    .NextCellIndex + "|";
            }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Enter handled in the preview phase while the value is out of range keeps
            // ordinary KeyDown handlers from acting on it.
            if (e.Key == Key.Return && _textBox.Validator.IsValid == false)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// HorizontalChange is added to the column model's width: a column 120 wide dragged 15 to
        /// the right becomes 135, and a leftward drag gives a negative change that narrows it.
        /// </summary>
        private void Splitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            (this.DataContext as RCTCellModel).ColumnOwner.ColumnWidth += e.HorizontalChange;
        }

        /// <summary>
        /// GotFocus bubbles, so focusing the inner text box also marks this cell as selected and
        /// asks the table model to select its column.
        /// </summary>
        private void RCTDoubleCell_GotFocus(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as RCTCellModel;
            if (model != null)
            {
                model.IsSelected = true;
                model.ColumnOwner.Owner.SelectColumn(model.ColumnOwner);
            }
        }

        /// <summary>
        /// Clears the selection flag on the cell and on its column, and clears the table model's
        /// selected column.
        /// </summary>
        private void RCTDoubleCell_LostFocus(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as RCTCellModel;
            if (model != null)
            {
                model.IsSelected = false;
                model.ColumnOwner.IsSelected = false;
                model.ColumnOwner.Owner.SelectedColumn = null;
            }
        }

        /// <summary>
        /// Before the template is applied there is no text box to check, so the cell counts as
        /// valid.
        /// </summary>
        public override bool IsValidValue()
        {
            if (_textBox == null)
            {
                return true;
            }

            return _textBox.IsValidValue;
        }

        public virtual RCTableCellType CellType
        {
            get { return (this.DataContext as RCTCellModel).CellType; }
        }
    }
}
