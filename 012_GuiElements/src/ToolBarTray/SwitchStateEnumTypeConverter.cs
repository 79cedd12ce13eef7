using System;
using System.ComponentModel;
using System.Globalization;

namespace GuiElements.ToolBarTray
{
	/// <summary>
	/// Converts SegmentExpandCollapseStateEnum from its name or number, ignoring case.
	/// </summary>
	public class SwitchStateEnumTypeConverter : EnumConverter
	{
		public SwitchStateEnumTypeConverter()
			: base(typeof(SegmentExpandCollapseStateEnum))
		{
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string text && Enum.TryParse(text.Trim(), true, out SegmentExpandCollapseStateEnum state))
			{
				return state;
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
}
