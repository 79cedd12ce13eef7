/*
 * Turns string values, such as XAML attribute text, into ParameterListTypeEnum members by name;
 * strings are the only accepted source type.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GuiElements.Panels.Model
{
    public class ParameterListTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Enum.TryParse is case-sensitive and also accepts numeric text. An unknown name or a
            // null value returns null instead of throwing.
            if (Enum.TryParse((string)value, out ParameterListTypeEnum listTypeEnum))
                return listTypeEnum;

            return null;
        }
    }
}
