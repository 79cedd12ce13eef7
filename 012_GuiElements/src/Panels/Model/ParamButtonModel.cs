/*
 * Holds the caption, icon glyph, icon font and command of a button in a parameter panel. Caption
 * and IconSymbol notify only on change, IconFont notifies on every assignment, and Command raises
 * no notification at all. The constructor reads the default glyph font from the application's
 * resources, so Application.Current must be non-null and the GlyphDefaultFont entry, if present,
 * must be a FontFamily.
 */
using System.Windows;
using System.Windows.Media;
using GuiElements.Commands;

namespace GuiElements.Panels.Model
{
    public class ParamButtonModel : ParameterControlModel
    {
        public ParamButtonModel()
        {
            Command = null;
            _iconFont = (FontFamily)Application.Current.Resources["GlyphDefaultFont"];
        }

        #region Properties

        private string _caption = string.Empty;
        private string _icon;
        private FontFamily _iconFont;

        public CommandParams Command { get; set; }

        public string Caption
        {
            get => _caption;
            set
            {
                if (value != _caption)
                {
                    _caption = value;
                    NotifyPropertyChanged("Caption");
                }
            }
        }

        public string IconSymbol
        {
            get => _icon;
            set
            {
                if (value != _icon)
                {
                    _icon = value;
                    NotifyPropertyChanged("IconSymbol");
                }
            }
        }

        public FontFamily IconFont
        {
            get => _iconFont;
            set
            {
                _iconFont = value;
                NotifyPropertyChanged("IconFont");
            }
        }

        #endregion Properties
    }
}
