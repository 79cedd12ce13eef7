using System;
using System.Globalization;
using System.Windows.Data;
using GuiElements.Common;

namespace GuiElements.Docking
{
	/// <summary>
	/// Converts the LayoutDockEnum into boolean. Returns true only for LeftHub and RightHub values, 
	/// otherwise returns false.
	/// </summary>
    [ValueConversion(
		  typeof(LayoutDockEnum),
		  typeof(System.Boolean))
		]
    public class LayoutDockToBooleanConverter : System.Windows.Data.IValueConverter
    {
		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			// Null, any non-enum value, and every dock other than LeftHub or RightHub (BottomHub
			// included) all yield false.
			if (value is LayoutDockEnum)
			{
				LayoutDockEnum dock = (LayoutDockEnum)value;
				if (dock == LayoutDockEnum.LeftHub ||
					dock == LayoutDockEnum.RightHub)
					return true;
			}

			return false;
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
