/*
 * Chooses between a button template and a combo button template for set selector items by model
 * type; both are loaded from SetSelector.xaml when the selector is built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GuiElements.ToolBarTray.Model;

namespace GuiElements.ToolBarTray
{
	internal class SetSelectorTemplateSelector : DataTemplateSelector
	{
		private DataTemplate _buttonTemplate;
		private DataTemplate _comboButtonTemplate;

		public SetSelectorTemplateSelector()
		{
			var resDict = new ResourceDictionary();
			resDict.Source = new Uri("/GuiElements;component/ToolBarTray/SetSelector.xaml", UriKind.RelativeOrAbsolute);
			_buttonTemplate = resDict["ButtonTemplate"] as DataTemplate;
			_comboButtonTemplate = resDict["ComboButtonTemplate"] as DataTemplate;
		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// Button models are matched first; any other item goes to the base selector, which
			// returns null.
			if (item is SetSelectorButtonModel model)
			{
				return _buttonTemplate;
			}

			if (item is SetSelectorComboButtonModel comboModel)
			{
				return _comboButtonTemplate;
			}

			return base.SelectTemplate(item, container);
		}
	}
}
