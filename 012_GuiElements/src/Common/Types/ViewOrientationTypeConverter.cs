using System;
using System.ComponentModel;
using System.Globalization;

namespace GuiElements.Common.Types
{
	/// <summary>
	/// Converts the member names written in XAML and the resource files to ViewOrientationEnum;
	/// names that are not members give null.
	/// </summary>
	public class ViewOrientationTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (Enum.TryParse<ViewOrientationEnum>((string)value, out var result))
			{
				return result;
			}
			return null;
		}
	}
}
