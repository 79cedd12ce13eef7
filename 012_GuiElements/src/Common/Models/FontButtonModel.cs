/*
 * Describes a button drawn with a glyph from an icon font rather than a bitmap. It holds glyph
 * strings for the normal, checked, unchecked and indeterminate states, plus the font and the inner
 * padding. Defaults come from the application resources GlyphDefaultFont and DefaultIcon when the
 * model is constructed. Setting IconSymbol cascades into CheckIcon and UncheckIcon, so the order
 * of assignments matters when the states need different glyphs.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace GuiElements.Common.Models
{
    public class FontButtonModel : BaseButtonModel
    {
        /// <summary>
        /// Requires Application.Current with both resources present. IconSymbol is assigned through
        /// its property, so the check and uncheck glyphs get the same default while
        /// IndeterminateIcon stays null.
        /// </summary>
        public FontButtonModel() 
        {
            _iconFont = (FontFamily)Application.Current.Resources["GlyphDefaultFont"];
            IconSymbol = (string)Application.Current.Resources["DefaultIcon"];
            // Default padding is one unit on every side.
            _indentation = new Thickness(1);
        }

        /// <summary>
        /// Символ иконки, отображаемой на кнопке
        /// </summary>
        public string IconSymbol
        {
            get
            {
                return _iconSymbol;
            }
            set
            {
                // Null or empty values are ignored without notification. A non-empty value also
                // overwrites CheckIcon and UncheckIcon, so setting IconSymbol to A and then
                // CheckIcon to B gives B when checked and A when unchecked, while the reverse
                // order leaves A for both.
                if (!String.IsNullOrEmpty(value))
                {
                    _iconSymbol = value;
                    NotifyPropertyChanged("IconSymbol");
                    CheckIcon = value;
                    UncheckIcon = value;
                }
            }
        }

        public string CheckIcon
        {
            get { return _checkIcon; }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    _checkIcon = value;
                    NotifyPropertyChanged("CheckIcon");
                }
            }
        }

        public string UncheckIcon
        {
            get { return _uncheckIcon; }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    _uncheckIcon = value;
                    NotifyPropertyChanged("UncheckIcon");
                }
            }
        }

        public string IndeterminateIcon
        {
            get { return _indeterminateIcon; }
            set
            {
                // Not touched by IconSymbol, so it keeps whatever non-empty value was last
                // assigned here.
                if (!String.IsNullOrEmpty(value))
                {
                    _indeterminateIcon = value;
                    NotifyPropertyChanged("IndeterminateIcon");
                }
            }
        }

        /// <summary>
        /// Шрифт, используемый для отображения иконки на кнопке
        /// </summary>
        public FontFamily IconFont
        {
            get
            {
                return _iconFont;
            }
            set
            {
                // Rejects null, a font equal to the current one, and a FontFamily with an empty
                // Source, keeping the previous font in each case.
                if (value != null && !_iconFont.Equals(value) && !String.IsNullOrEmpty(value.Source))
                {
                    _iconFont = value;
                    NotifyPropertyChanged("IconFont");
                }
            }
        }

        /// <summary>
        /// Отступ иконки от краев
        /// </summary>
        public virtual Thickness Indentation
        {
            get { return _indentation; }
            set
            {
                if (value != _indentation)
                {
                    _indentation = value;
                    NotifyPropertyChanged("Indentation");
                }
            }
        }

        /// <summary>
        /// Признак необходимости автоматического определения иконки кнопки в зависимости от выбранной команды
        /// </summary>
        public bool IsAutoIcon { get; set; }

        #region ДАННЫЕ ЧЛЕНЫ

        private string _iconSymbol;

        private string _checkIcon;

        private string _uncheckIcon;

        private string _indeterminateIcon;

        /// <summary>
        /// Шрифт, используемый для отображения иконки на кнопке
        /// </summary>
        private FontFamily _iconFont;

        /// <summary>
        /// Отступ иконки от краев
        /// </summary>
        private Thickness _indentation;

        #endregion ДАННЫЕ ЧЛЕНЫ
    }
}
