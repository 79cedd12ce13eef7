/*
 * Extends a font button model with a mode brush. The brush can be set directly, or from a color
 * string that ColorConverter turns into a SolidColorBrush. Both ways raise the ModeBrush
 * notification.
 */
using System.Windows.Media;

namespace GuiElements.Common.Models.Buttons
{
    internal class ColorFontButtonModel : FontButtonModel
    {
        public Brush ModeBrush
        {
            get => _modeBrush;
            set
            {
                _modeBrush = value;
                NotifyPropertyChanged("ModeBrush");
            }
        }
        public string ModeBrushString
        {
            // Write-only; a null conversion result leaves ModeBrush as it was.
            set 
            {
                var value1 = ColorConverter.ConvertFromString(value);
                if(value1 != null)
                {
                    ModeBrush = new SolidColorBrush((Color)value1);
                }
                }
        }
        private Brush _modeBrush;
    }
}
