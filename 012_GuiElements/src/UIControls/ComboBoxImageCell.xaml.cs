/*
 * A combo box used as a cell inside a ProcParamDataGrid. When its template is applied, it finds
 * the enclosing grid and that grid's ParamGridModel, then wires the template's popup and border. A
 * selection change stores the grid's current column and row in the model and raises
 * CommandExecutedEvent carrying NEW_VALUE, the model Id and that row. This happens only when the
 * grid model and the bound ParamGridComboBoxImage both allow events and the control is loaded.
 * Space and clicks on the border toggle the dropdown unless the cell is read-only. In test mode,
 * opening the popup stamps Uids on the popup's border and items.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.GuiSettings;
using GuiElements.Panels.Model;
using GuiUtils;
using GuiUtils.Test;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Логика взаимодействия для ComboBoxImageCell.xaml
    /// </summary>
    internal partial class ComboBoxImageCell
    {
        public ComboBoxImageCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This can run more than once for the same control. The -= before each += keeps a handler
        /// from being attached twice to the same popup or border.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _grid = VisualTreeHelper.GetParent<ProcParamDataGrid>(this);
            _gridModel = _grid.DataContext as ParamGridModel;

            var popup = GetInnerPopup();
            if (popup != null)
            {
                popup.Opened -= Popup_Opened;
                popup.Opened += Popup_Opened;
            }

            var border = GetTemplateChild("PART_ComboBoxBorder") as Border;
            if (border != null)
            {
                border.MouseLeftButtonDown -= Content_OnMouseLeftButtonDown;
                border.MouseLeftButtonDown += Content_OnMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Left and Right are marked handled in the tunnelling phase, so the bubbling KeyDown for
        /// them never reaches this control or its ancestors such as the grid, except for handlers
        /// registered for handled events.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if ((e.Key == Key.Left) || (e.Key == Key.Right))
            {
                e.Handled = true;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if ((e.Key == Key.Space) && (!IsReadOnly))
            {
                IsDropDownOpen = !IsDropDownOpen;
            }
        }

        /// <summary>
        /// Nothing is raised while _gridModel is missing, its IsEnableEvent() is false, the
        /// DataContext is not a ParamGridComboBoxImage with IsEnableEvents set, or the control is
        /// not yet loaded. So a selection set during setup produces no command.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var param = DataContext as ParamGridComboBoxImage;
            if (_gridModel != null && _gridModel.IsEnableEvent() && param != null && param.IsEnableEvents && IsLoaded)
            {
                // The row is the position of CurrentItem in the grid's Items. Without a current
                // cell, the event carries whatever LastEditedRow the model already held.
                if (_grid != null && _grid.CurrentColumn != null && _grid.CurrentItem != null)
                {
                    _gridModel.LastEditedColumn = _grid.CurrentColumn.DisplayIndex;
                    _gridModel.LastEditedRow = _grid.Items.IndexOf(_grid.CurrentItem);
                }

                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new Commands.ProcessCommandParams(ProcessMessages.NEW_VALUE, _gridModel.Id,
                        _gridModel.LastEditedRow)));
            }
        }

        /// <summary>
        /// This is hooked to the template's PART_ComboBoxBorder, so a click anywhere on that border
        /// opens or closes the list, as Space does.
        /// </summary>
        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsReadOnly)
            {
                IsDropDownOpen = !IsDropDownOpen;
            }
        }

        private PopupWithShadow GetInnerPopup()
        {
            return GetTemplateChild("PART_Popup") as PopupWithShadow;
        }

        /// <summary>
        /// Acts only in test mode. It strips one leading '|' from this control's Uid, gives the
        /// result to the first Border found in the popup, and numbers each ComboBoxItem as
        /// |ComboBoxItem0, |ComboBoxItem1 and so on.
        /// </summary>
        private void Popup_Opened(object sender, System.EventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                var uid = Uid;
                if (uid.StartsWith("|"))
                {
                    uid = uid.Remove(0, 1);
                }

                var popup = TestUtil.FindPopup(true);
                var border = VisualTreeHelper.GetChild<Border>(popup);
                if (border != null)
                {
                    border.Uid = uid;

                    var items = VisualTreeHelper.GetChildren<ComboBoxItem>(popup);
                    if (items != null)
                    {
                        foreach (var i in items)
                        {
                            // _itemUid is never reset, so the second opening of a three-item list
                            // numbers its items 3, 4 and 5.
                            i.Uid = string.Format("|ComboBoxItem{0}", _itemUid++);
                        }
                    }
                }
            }
        }

        private ProcParamDataGrid _grid;
        private ParamGridModel _gridModel;
        private int _itemUid = 0;
    }
}
