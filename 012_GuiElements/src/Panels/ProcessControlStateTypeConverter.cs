/*
 * Converts strings to ProcessControlState by parsing an enum member name or number,
 * case-sensitively. Text that matches nothing converts to null instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GuiElements.Panels
{
    public class ProcessControlStateTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (Enum.TryParse((string) value, out ProcessControlState procState))
            {
                return procState;
            }

            return null;
        }
    }
}
