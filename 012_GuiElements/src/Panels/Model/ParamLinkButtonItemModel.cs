/*
 * Holds the bindable state of one button item: its type, header, glyph symbol and font, margin and
 * index string. Each setter stores a value and calls NotifyPropertyChanged only when it differs,
 * so bound views refresh only on real changes. The symbol and font setters also ignore empty
 * input.
 */
using System.Windows;
using System.Windows.Media;
using GuiElements.Common.Models;
using GuiElements.UIControls;
using GuiElements.Utils;

namespace GuiElements.Panels.Model
{
    public class ParamLinkButtonItemModel : StateAwareModel
    {
        #region Private Attributes

        public ButtonTypeEnum _buttonType;
        private string _header;
        private string _iconSymbol;
        /// <summary>
        /// The default glyph font is read from the application resources when an instance is
        /// created, so Application.Current must exist at that point.
        /// </summary>
        private FontFamily _iconFont = (FontFamily) Application.Current.Resources["GlyphDefaultFont"];
        private Thickness _margin;
        private string _index;

        #endregion

        #region Public Attributes

        public ButtonTypeEnum ButtonType
        {
            get { return _buttonType; }
            set
            {
                if (_buttonType != value)
                {
                    _buttonType = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string Header
        {
            get { return _header; }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string IconSymbol
        {
            get { return _iconSymbol; }
            set
            {
                // Null or empty symbols are ignored, so once a symbol is set it cannot be cleared
                // through this property.
                if (_iconSymbol != value && !string.IsNullOrEmpty(value))
                {
                    _iconSymbol = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public FontFamily IconFont
        {
            get
            {
                // When the stored font fails the path check, a blank FontFamily is returned
                // instead, while the field keeps the stored font.
                if (AppFontsFamilyUtil.IsValidFontFamilyPath(_iconFont)) return _iconFont;
                return new FontFamily();
            }
            set
            {
                // Null input, an equal font or one with an empty Source is ignored, and the
                // previous font stays in place.
                if (value != null && !_iconFont.Equals(value) && !string.IsNullOrEmpty(value.Source))
                {
                    _iconFont = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public Thickness Margin
        {
            get { return _margin; }
            set
            {
                if (_margin != value)
                {
                    _margin = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string UidIndex
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    NotifyPropertyChanged();
                }
            }
        }

        #endregion
        
        public ParamLinkButtonItemModel()
        {
            // The header starts empty rather than null, and the type defaults to Check.
            _header = string.Empty;
            _buttonType = ButtonTypeEnum.Check;
        }
    }
}
