/*
 * Maps an ItemStateFlags value to a bold font weight when its Current flag is set and to regular
 * otherwise. The reverse conversion always returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace GuiElements.DocumentTree
{
	[ValueConversion(typeof(ItemStateFlags), typeof(FontWeight))]
	internal class ItemStateToWeightConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Other flags are ignored, and a value that is not ItemStateFlags gives Regular.
			if ((value is ItemStateFlags) && ((((ItemStateFlags)value) & ItemStateFlags.Current) == ItemStateFlags.Current))
			{
				return FontWeights.Bold;
			}

			return FontWeights.Regular;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
