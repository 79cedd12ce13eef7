/*
 * Picks the DataTemplate for customizing-segment items by model type, using four templates loaded
 * from CustomizingSegment.xaml when the selector is built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GuiElements.ToolBarElements;
using GuiElements.ToolBarTray.Model;

namespace GuiElements.ToolBarTray
{
	internal class CustomizingSegmentTemplateSelector : DataTemplateSelector
	{
		private readonly DataTemplate _commandTemplate;
		private readonly DataTemplate _scaleTemplate;
		private readonly DataTemplate _pageTemplate;
		private readonly DataTemplate _textBoxTemplate;

		public CustomizingSegmentTemplateSelector()
		{
			var resDict = new ResourceDictionary();
			// Each selector instance loads the dictionary once; a missing key, or a resource that
			// is not a DataTemplate, leaves that field null.
			resDict.Source = new Uri("/GuiElements;component/ToolBarTray/CustomizingSegment.xaml", UriKind.RelativeOrAbsolute);
			_commandTemplate = resDict["SplitCommandTemplate"] as DataTemplate;
			_scaleTemplate = resDict["ScaleTemplate"] as DataTemplate;
			_pageTemplate = resDict["PageTemplate"] as DataTemplate;
			_textBoxTemplate = resDict["TextBoxTemplate"] as DataTemplate;
		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// The type checks run in this order and the first match wins; any other item goes to
			// the base selector, which returns null.
			if (item is ToolBarSplitCommandModel)
			{
				return _commandTemplate;
			}

			if (item is ToolBarScaleModel)
			{
				return _scaleTemplate;
			}

			if (item is ToolBarPageModel)
			{
				return _pageTemplate;
			}

			if (item is ToolBarTextBoxModel)
			{
				return _textBoxTemplate;
			}

			return base.SelectTemplate(item, container);
		}
	}
}
