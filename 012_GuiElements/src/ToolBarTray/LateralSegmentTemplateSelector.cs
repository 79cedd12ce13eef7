/*
 * Template selectors for the lateral toolbar. Both constructors load LateralSegmentStyle.xaml and
 * keep their templates; a missing key leaves a field null. The first picks the customizing or the
 * normal button template for split command models, checking customize mode on each call. The
 * second always gives split command models the overflow template. Any other item falls through to
 * the base selector.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GuiElements.ToolBarTray.Model;
using GuiElements.UIControls;
using GuiElements.UICustomization;
using GuiResources;

namespace GuiElements.ToolBarTray
{
	/// <summary>
	/// Returns top-level item button presenter
	/// </summary>
	internal class LateralSegmentTemplateSelector : DataTemplateSelector
	{
		private readonly DataTemplate _buttonTemplate;
        private readonly DataTemplate _customizingButtonTemplate;

        public LateralSegmentTemplateSelector()
        {
            var dictionary = new ResourceDictionary
            {
                Source = new Uri("/GuiElements;component/ToolBarTray/LateralSegmentStyle.xaml", UriKind.RelativeOrAbsolute)
            };
            _buttonTemplate = dictionary["ButtonTemplate"] as DataTemplate;
            _customizingButtonTemplate = dictionary["CustomizingButtonTemplate"] as DataTemplate;
        }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (item is ToolBarSplitCommandModel)
			{
			    if (GuiElements.UICustomization.UICustomization.IsCustomizeMode)
			    {
			        return _customizingButtonTemplate;
			    }

			    return _buttonTemplate;
			}
			return base.SelectTemplate(item, container);
		}
	}

    /// <summary>
    /// Returns overflowed item button presenter
    /// </summary>
    internal class LateralOverflowSegmentTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _overflowButtonTemplate;

        public LateralOverflowSegmentTemplateSelector()
        {
            var dictionary = new ResourceDictionary
            {
                Source = new Uri("/GuiElements;component/ToolBarTray/LateralSegmentStyle.xaml", UriKind.RelativeOrAbsolute)
            };
            _overflowButtonTemplate = dictionary["OverflowButtonTemplate"] as DataTemplate;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ToolBarSplitCommandModel)
            {
                return _overflowButtonTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
