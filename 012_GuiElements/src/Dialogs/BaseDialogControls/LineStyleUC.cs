using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GuiElements.Dialogs.BaseDialogControls
{
    /// <summary>
    /// Panel of the style library dialog that shows the line style given as DataContext
    /// (LineStyleItemModel): name, line type, thicknesses, colour and description.
    /// </summary>
    public class LineStyleUC : UserControl
    {
        public LineStyleUC()
        {
            var grid = new Grid { Margin = new Thickness(4) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            AddRow(grid, "Имя", "Header");
            AddRow(grid, "Тип линии", "LineType");
            AddRow(grid, "Толщина на бумаге", "LineThicknessOnPaper");
            AddRow(grid, "Толщина на экране", "LineThicknessOnScreen");
            AddRow(grid, "Цвет", "LineColor");
            AddRow(grid, "Описание", "LineDescription");
            Content = grid;
        }

        private static void AddRow(Grid grid, string header, string path)
        {
            int row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var label = new TextBlock { Text = header, Margin = new Thickness(0, 2, 8, 2) };
            var value = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 2, 0, 2) };
            value.SetBinding(TextBlock.TextProperty, new Binding(path) { Mode = BindingMode.OneWay });
            Grid.SetRow(label, row);
            Grid.SetRow(value, row);
            Grid.SetColumn(value, 1);
            grid.Children.Add(label);
            grid.Children.Add(value);
        }
    }
}
