using System.Windows;
using System.Windows.Controls;
using GuiElements.Panels.Model;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Cell of a registrator column (DataContext: ParamGridColumnRegistrator): shows the text, or
    /// the placeholder text dimmed while the text is empty or missing.
    /// </summary>
    internal class RegistratorCell : TextBlock
    {
        public RegistratorCell()
        {
            TextTrimming = TextTrimming.CharacterEllipsis;
            VerticalAlignment = VerticalAlignment.Center;
            DataContextChanged += (s, e) => UpdateText();
        }

        private void UpdateText()
        {
            var model = DataContext as ParamGridColumnRegistrator;
            bool usePlaceholder = model != null && (model.IsMissing || string.IsNullOrEmpty(model.Text));
            Text = model == null ? string.Empty : (usePlaceholder ? model.PlaceholderText : model.Text);
            Opacity = usePlaceholder ? 0.5 : 1.0;
        }
    }
}
