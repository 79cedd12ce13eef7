/*
 * A header for a data table column that reads its ColumnModel from DataContext. A left click
 * selects the column in the owning table: Ctrl adds it to the selection, Shift selects a range,
 * and a plain click selects it alone. Dragging the template's splitter changes the column width.
 * Splitter handlers are attached on Loaded and removed on Unloaded, so the template must already
 * be applied. In test mode the final width is recorded, and playback replays it through Resize.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.GuiSettings;
using GuiUtils.Test;

namespace GuiElements.UIControls.DataTableControl
{
    /// <summary>
    /// Заголовок колонки таблицы. Отображает заголовок колонки модели данных, дает возможность
    /// выделить колонку и менять её ширину.
    /// </summary>
    internal class DataTableColumnHeader : SlidingElement, ITestResizeProvider
    {
        /// <summary>
        /// Null when the template has no GridSplitter named PART_Splitter, in which case the column
        /// cannot be resized.
        /// </summary>
        private GridSplitter _splitter;

        static DataTableColumnHeader()
        {
            // Makes WPF look up the default style keyed by this type, so the control gets its
            // template and splitter from there.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DataTableColumnHeader),
                new FrameworkPropertyMetadata(typeof(DataTableColumnHeader)));
        }

        public DataTableColumnHeader()
        {
            // Wired here but subscribed to the splitter only on load, because the template part
            // exists after OnApplyTemplate; Unloaded detaches so a reload does not subscribe
            // twice.
            Loaded += DataTableColumnHeader_Loaded;
            Unloaded += DataTableColumnHeader_Unloaded;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            var column = DataContext as ColumnModel;
            if (column == null)
                return; // Недостаточно информации об объекте события

            var table = column.Owner;
            // The modifier checks are exact matches, so Ctrl+Shift falls through to plain single
            // selection.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                table.SelectColumnsAdd(column);
            }
            else if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                table.SelectColumnsRange(column);
            }
            else
            {
                table.SelectColumn(column);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _splitter = GetTemplateChild("PART_Splitter") as GridSplitter;
        }

        private void DataTableColumnHeader_Loaded(object sender, RoutedEventArgs e)
        {
            // Для обработки изменения размера колонки
            if (_splitter != null)
            {
                _splitter.DragDelta += Splitter_DragDelta;
                _splitter.DragCompleted += Splitter_DragCompleted;
            }
        }

        private void DataTableColumnHeader_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_splitter != null)
            {
                _splitter.DragDelta -= Splitter_DragDelta;
                _splitter.DragCompleted -= Splitter_DragCompleted;
            }
        }

        // Пользователь меняет ширину колонки
        private void Splitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            (DataContext as ColumnModel).ColumnWidth += e.HorizontalChange;
        }

        private void Splitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Recording of action
            if (ProductInfo.IsTestMode)
            {
                // Stores the width reached at the end of the drag, together with the current
                // height.
                Recorder.Instance.AddResizeAction(this, (DataContext as ColumnModel).ColumnWidth, ActualHeight, default(Point));
            }
        }

        #region ITestResizeProvider

        public void Resize(ResizeInfo resizeInfo)
        {
            // Does nothing outside playback, so only the player can set the width through this
            // method.
            if (Player.Instance.Playing == false) return;

            (DataContext as ColumnModel).ColumnWidth = resizeInfo.NewWidth;
        }
        #endregion
    }
}
