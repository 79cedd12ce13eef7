/*
 * Header strip that lays its items out in a Grid taken from its template, one Grid column per
 * item, with each column's width bound to that item's Width so that model changes resize the
 * header. Columns are rebuilt when the control loads and whenever the items change. As a resize
 * provider for test playback, it copies recorded widths onto the register's column models. When
 * the column count no longer matches the recording, it logs a scenario error and stops playback
 * instead.
 */
using System.Linq;
using System.Windows;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.Utils;
using GuiElements.VarTree;
using GuiUtils;
using GuiUtils.Test;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Data;
using Player = GuiUtils.Test.Player;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.Panels.ParameterControls
{
    public class GroupRegisterHeaderPanel : ItemsControl, ITestResizeProvider
    {
        private ItemsPresenter _itemsPresenter;
        private Grid _itemsGrid;

        static GroupRegisterHeaderPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(GroupRegisterHeaderPanel),
                new FrameworkPropertyMetadata(typeof(GroupRegisterHeaderPanel)));
        }

        public GroupRegisterHeaderPanel()
        {
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ArrangeItems();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Set here rather than in the constructor because template parts exist only once the
            // template is applied; until then ArrangeItems finds no Grid and does nothing.
            _itemsPresenter = GetTemplateChild("PART_ItemsPresenter") as ItemsPresenter;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            ArrangeItems();
        }

        private void ArrangeItems()
        {
            if (_itemsPresenter != null)
            {
                // The Grid is looked up again on every call, so a panel that was not yet generated
                // on an earlier call is picked up later.
                _itemsGrid = _itemsPresenter.GetChild<Grid>();
            }

            if (Items.Count > 0 && _itemsGrid != null)
            {
                // Clearing first means each call replaces all column definitions instead of
                // appending to them.
                _itemsGrid.ColumnDefinitions.Clear();

                for (var i = 0; i < Items.Count; i++)
                {
                    _itemsGrid.ColumnDefinitions.Add(new ColumnDefinition());

                    var columnModel = Items[i] as GroupRegisterColumnModel;
                    // Binding to the model's Width lets splitter drags in a header item, which
                    // change that Width, resize the matching Grid column through the converter.
                    var binding = new Binding("Width") { Source = columnModel, Converter = new DoubleToGridLengthConverter() };
                    _itemsGrid.ColumnDefinitions[i].SetBinding(ColumnDefinition.WidthProperty, binding);

                    // Relies on the Grid's children having the same order and count as Items,
                    // pairing child i with column i.
                    Grid.SetColumn(_itemsGrid.Children[i] as ContentPresenter, i);
                }
            }
        }

        public void Resize(ResizeInfo resizeInfo)
        {
            // Outside playback, recorded resizes are ignored.
            if (!Player.Instance.Playing)
            {
                return;
            }

            var grm = DataContext as ParamGroupRegisterModel;

            if (grm != null)
            {
                var gridColumnsModel = grm.Columns;

                if (gridColumnsModel.Count != resizeInfo.NewColumnWidths.Count)
                {
                    var error = new ErrorMessage
                    {
                        LogicalElement = typeof(GroupRegisterTree).Name,
                        ErrorType = "[COLUMNS_COUNT]",
                        ErrorSource = "Resizable_Inner_VarTree",
                        ExpectedValue = "Empty",
                        ActualValue = "Количество столбцов изменилось",
                    };

                    TestUtil.LogErrors("Ошибки сценария", error);

                    Player.Instance.Stop(false);

                    // In slow motion the player is only stopped; otherwise it is also terminated.
                    if (!Player.Instance.IsSlowMotion)
                    {
                        Player.Instance.Terminate();
                    }

                    return;
                }

                for (int i = 0; i < resizeInfo.NewColumnWidths.Count; i++)
                {
                    // Widths are applied by position, so recorded width i goes to column model i.
                    gridColumnsModel.ElementAt(i).Width = resizeInfo.NewColumnWidths[i];
                }
            }
        }
    }
}
