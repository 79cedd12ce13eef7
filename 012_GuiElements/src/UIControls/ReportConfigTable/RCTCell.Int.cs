/*
 * Shows an editable integer cell of the report configuration table, edited through a spin control
 * whose range check joins the table-wide validation. OnApplyTemplate fetches the spin control and
 * the splitter. Loaded then hooks their key, wheel and drag events, and builds a
 * NumericRangeValidator from the model's MinValue and MaxValue. It adds that validator to the
 * owning table model's Validators. Unloaded removes the handlers and the validator, and focus
 * changes copy the selection state to the cell and column models.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Utils;

namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTIntCell : RCTCell
    {
        /// <summary>
        /// Spin editor taken from PART_TextBox; it carries the range validator and the value
        /// checked by IsValidValue.
        /// </summary>
        private SpinControl _textBox;
        private GridSplitter _splitter;
        /// <summary>
        /// Table model the validator was added to, kept so Unloaded removes it from that same list.
        /// </summary>
        private ReportConfigTableModel _tableOwner;

        static RCTIntCell()
        {
            // Makes the theme template for this type apply, since that template provides the
            // PART_TextBox and PART_Splitter parts used below.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RCTIntCell), 
                new FrameworkPropertyMetadata(typeof(RCTIntCell)));
        }

        public RCTIntCell()
        {
            Loaded += RCTIntCellItem_Loaded;
            Unloaded += RCTIntCell_Unloaded;
            GotFocus += RCTIntCell_GotFocus;
            LostFocus += RCTIntCell_LostFocus;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _textBox = GetTemplateChild("PART_TextBox") as SpinControl;
            _splitter = GetTemplateChild("PART_Splitter") as GridSplitter;
        }

        /// <summary>
        /// Loaded creates a new validator each time, so it is taken out of the table's list here to
        /// keep only validators of cells that are shown.
        /// </summary>
        private void RCTIntCell_Unloaded(object sender, RoutedEventArgs e)
        {
            _textBox.PreviewKeyDown -= TextBox_PreviewKeyDown;
            _textBox.MouseWheel -= TextBox_MouseWheel;

            _splitter.DragDelta -= Splitter_DragDelta;

            if (_tableOwner != null && _tableOwner.Validators.Contains(_textBox.Validator))
            {
                _tableOwner.Validators.Remove(_textBox.Validator);
            }
        }

        private void RCTIntCellItem_Loaded(object sender, RoutedEventArgs e)
        {
            _textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            _textBox.MouseWheel += TextBox_MouseWheel;

            _splitter.DragDelta += Splitter_DragDelta;

            var model = this.DataContext as RCTIntCellModel;
            if (model != null)
            {
                _tableOwner = model.ColumnOwner.Owner;

                // The cell itself becomes the validator's UIElement, so a failed
                // ReportConfigTable.Validate moves focus here.
                _textBox.Validator = new NumericRangeValidator(model.MinValue, model.MaxValue);
                _textBox.Validator.UIElement = this;

                if (_tableOwner != null)
                {
                    _tableOwner.Validators.Add(_textBox.Validator);
                }
            }

            // Each read of NextCellIndex moves the table's counter on, giving ids such as
            // |IntCell4| and then |IntCell5|.
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                //Для целей тестирования генерируем уникальный Uid для элемента
                this.Uid = "|IntCell" + GuiUtils.VisualTreeHelper
                    .GetParent<ReportConfigTable>(this, null)
                    .NextCellIndex + "|";
            }
        }

        /// <summary>
        /// While the spin control has keyboard focus, the wheel event is marked handled, so
        /// ancestors such as the table's scroll viewers do not also react to it.
        /// </summary>
        private void TextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if ((sender as SpinControl).IsKeyboardFocused)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter is swallowed in the preview phase while the value fails the range check, so
        /// ordinary KeyDown handlers never act on it.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && _textBox.Validator.IsValid == false)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Adds the drag distance to the column width, e.g. 100 plus a drag of -20 gives 80.
        /// </summary>
        private void Splitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            (this.DataContext as RCTCellModel).ColumnOwner.ColumnWidth += e.HorizontalChange;
        }

        /// <summary>
        /// Runs when focus moves onto the cell or any element inside it, marking the cell as
        /// selected and selecting its column in the table model.
        /// </summary>
        private void RCTIntCell_GotFocus(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as RCTCellModel;
            if (model != null)
            {
                model.IsSelected = true;
                model.ColumnOwner.Owner.SelectColumn(model.ColumnOwner);
            }
        }

        /// <summary>
        /// Resets the selection on the cell model, the column model and the table model's
        /// SelectedColumn.
        /// </summary>
        private void RCTIntCell_LostFocus(object sender, RoutedEventArgs e)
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
        /// Without an applied template there is no spin control, and the cell reports itself valid.
        /// </summary>
        public override bool IsValidValue()
        {
            if(_textBox == null)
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
