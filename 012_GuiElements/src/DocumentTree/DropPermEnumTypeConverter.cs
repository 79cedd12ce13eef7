/*
 * Type converter that turns strings into DropPermissionEnum values using Enum.TryParse, which is
 * case-sensitive here and accepts member names or numeric text; input it cannot parse yields null
 * rather than an exception.
 */
using System;
using System.ComponentModel;

namespace GuiElements.DocumentTree
{
    public class DropPermEnumTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (Enum.TryParse((string)value, out DropPermissionEnum permissionValue))
            {
                return permissionValue;
            }
            return null;
        }
    }
}
