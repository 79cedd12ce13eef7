/*
 * Base model for a toolbar item: header text, icon glyph and font, and an overflow flag that
 * switches its margin between zero and a resource default. The icon defaults come from application
 * resources, so creating an item needs Application.Current with those resources loaded.
 */
using System.Windows;
using GuiElements.Common.Models;
using System.Windows.Media;

namespace GuiElements.Panels.Model
{
    public abstract class PanelsToolBarItemModel : StateAwareModel
    {
        private string _header;
        private string _iconSymbol;
        private FontFamily _iconFont;
        private bool _isOverflowItem;

        public PanelsToolBarItemModel()
        {
            _isOverflowItem = false;
            _iconSymbol = (string)Application.Current.Resources["DefaultIcon"];
            _iconFont = (FontFamily)Application.Current.Resources["GlyphDefaultFont"];
        }

        //
        // Краткая подсказка.
        //
        public string Header
        {
            get => _header;
            set
            {
                if (_header != value)
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        public string IconSymbol
        {
            get => _iconSymbol;
            set
            {
                // Null or empty symbols are ignored, so the item keeps its current symbol, which
                // starts as the resource default.
                if (string.CompareOrdinal(_iconSymbol, value) != 0 && !string.IsNullOrEmpty(value))
                {
                    _iconSymbol = value;
                    NotifyPropertyChanged(nameof(IconSymbol));
                }
            }
        }

        public System.Windows.Media.FontFamily IconFont
        {
            get => _iconFont;
            set
            {
                // Null fonts, fonts equal to the current one, and fonts with an empty Source are
                // all ignored.
                if (value != null && !_iconFont.Equals(value) && !string.IsNullOrEmpty(value.Source))
                {
                    _iconFont = value;
                    NotifyPropertyChanged(nameof(IconFont));
                }
            }
        }

        public bool IsOverflowItem
        {
            get { return _isOverflowItem; }
            set {
                if (value != _isOverflowItem)
                {
                    _isOverflowItem = value;
                    NotifyPropertyChanged("IsOverflowItem");
                }
            }
        }

        public Thickness Margin
        {
            get
            {
                // Overflow items get no margin; all others use the shared resource margin. Margin
                // is computed and raises no notification of its own.
                if (_isOverflowItem)
                {
                    return new Thickness(0.0);
                }
                return (Thickness)Application.Current.Resources["PanelToolBarItemDefaultMargin"];
            }
        }
    }
}
