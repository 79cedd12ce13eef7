/*
 * Maps a ProcPanelButtons value to a fixed one-character glyph string. Three named icons each get
 * their own character, and any other enum value gets a shared fallback. Input that is not a
 * ProcPanelButtons, including null, yields an empty string.
 */
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace GuiElements.Panels
{
    [ValueConversion(typeof(ProcPanelButtons), typeof(string))]
    class ProcIconToSymbolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is ProcPanelButtons)
            {
                switch((ProcPanelButtons)value)
                {
                    case ProcPanelButtons.floppyIcon:
                        return "\uE0A9";
                    case ProcPanelButtons.newInputIcon:
                        return "\uEA23";
                    case ProcPanelButtons.applyIcon:
                        return "\uE9BD";
                    default:
                        return "\uF6C1";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// One-way only: converting back always throws NotImplementedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }  
    }
}
