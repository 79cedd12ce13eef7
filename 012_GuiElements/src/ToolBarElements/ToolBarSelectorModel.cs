/*
 * A toolbar button model that also carries a brush, which ToolBarControl shows as its mode brush
 * while this button is checked.
 */
using System.Windows.Media;

namespace GuiElements.ToolBarElements
{
    public class ToolBarSelectorModel : ToolBarButtonModel
    {
        private Brush _modeBrush;

        public Brush ModeBrush
        {
            get
            {
                return _modeBrush;
            }

            set
            {
                _modeBrush = value;
                NotifyPropertyChanged("ModeBrush");
            }
        }

        public string ModeBrushString
        {
            set
            {
                // The string is parsed as a WPF color, and a null result leaves ModeBrush
                // unchanged.
                object oModeBrush = ColorConverter.ConvertFromString(value);
                if (oModeBrush != null)
                {
                    ModeBrush = new SolidColorBrush((Color)oModeBrush);
                }
            }
        }
    }
}
