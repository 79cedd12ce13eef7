using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using GuiElements.ApplicationModels;

namespace GuiElements.DocumentTabControl
{
	/// <summary>
	/// Brush of a document's mode, as the document tabs show it: a document with functional limits
	/// (trial, demo or limited licence) in the limits colour, a sketch, a document in a document or
	/// a template in their colours, and an unlimited document in the normal colour. The parameter
	/// is the brush opacity.
	/// </summary>
	public class DocumentModeToBrushConverter : IValueConverter
	{
		public static object Convert(DisplaysDocumentModeEnum mode, double opacity)
		{
			string colorKey;
			switch (mode)
			{
				case DisplaysDocumentModeEnum.Trial:
				case DisplaysDocumentModeEnum.Demo:
				case DisplaysDocumentModeEnum.FuncLimit:
					colorKey = "DisplaysDocumentModeFuncLimitColor";
					break;
				case DisplaysDocumentModeEnum.Sketch:
					colorKey = "DisplaysDocumentModeSketchColor";
					break;
				case DisplaysDocumentModeEnum.DocInDoc:
				case DisplaysDocumentModeEnum.DocTemplate:
					colorKey = "DisplaysDocumentModeDocInDocColor";
					break;
				default:
					colorKey = "DocModeNoLimitsColor";
					break;
			}

			var color = Application.Current?.TryFindResource(colorKey) as Color?;
			return new SolidColorBrush(color ?? Colors.Transparent) { Opacity = opacity };
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is DisplaysDocumentModeEnum))
			{
				return DependencyProperty.UnsetValue;
			}

			double opacity = 1d;
			if (parameter != null)
			{
				double.TryParse(parameter.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out opacity);
			}

			return Convert((DisplaysDocumentModeEnum)value, opacity);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
