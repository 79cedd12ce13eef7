/*
 * Converts string values to MenuItemStyleEnum using Enum.TryParse and accepts only string sources;
 * text that does not parse gives null instead of an exception.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GuiElements.Common.Models
{
	public class MenuItemStyleEnumTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (Enum.TryParse<MenuItemStyleEnum>((string)value, out var result))
			{
				return result;
			}
			return null;
		}
	}
}
