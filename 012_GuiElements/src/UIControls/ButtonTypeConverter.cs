using System;
using System.ComponentModel;
using System.Globalization;

namespace GuiElements.UIControls
{
	/// <summary>
	/// Converts ButtonTypeEnum from its name or number, ignoring case.
	/// </summary>
	public class ButtonTypeConverter : EnumConverter
	{
		public ButtonTypeConverter()
			: base(typeof(ButtonTypeEnum))
		{
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string text && Enum.TryParse(text.Trim(), true, out ButtonTypeEnum type))
			{
				return type;
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
}
