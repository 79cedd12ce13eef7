using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    /// <summary>
    /// Content of the simple tool tip that Property shows for a ToolTipDefinition (its DataContext):
    /// the text with the shortcut, and below it the reason, if any (why the element is disabled).
    /// </summary>
    public class ToolTipControl : UserControl
    {
        public ToolTipControl()
        {
            var text = new TextBlock();
            text.SetBinding(TextBlock.TextProperty, new Binding("ToolTipWithShortcut"));
            var reason = new TextBlock { TextWrapping = TextWrapping.Wrap, Opacity = 0.7 };
            reason.SetBinding(TextBlock.TextProperty, new Binding("Reason"));
            var panel = new StackPanel();
            panel.Children.Add(text);
            panel.Children.Add(reason);
            Content = panel;
        }
    }

    /// <summary>
    /// Tool tip of a material cell (PropertyCellMaterialModel as DataContext): the common part, the
    /// numerator over the denominator and the ending on one line.
    /// </summary>
    public class ToolTipMaterial : ToolTip
    {
        public ToolTipMaterial()
        {
            var text = new TextBlock();
            text.Inlines.Add(CreateRun("CommonPart"));
            text.Inlines.Add(new Run(" "));
            text.Inlines.Add(CreateRun("Numerator"));
            text.Inlines.Add(new Run("/"));
            text.Inlines.Add(CreateRun("Denominator"));
            text.Inlines.Add(new Run(" "));
            text.Inlines.Add(CreateRun("Ending"));
            Content = text;
        }

        private static Run CreateRun(string path)
        {
            var run = new Run();
            run.SetBinding(Run.TextProperty, new Binding(path) { Mode = BindingMode.OneWay });
            return run;
        }
    }
}
