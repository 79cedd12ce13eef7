/*
 * Chooses the data template for tray items. Each selector instance loads a resource dictionary
 * from a component XAML resource and keeps two templates from it. It hands out the combo template
 * for set-selector models, the shrinkable-segment template for toolbar-segment models, and the
 * base selection for anything else.
 */
using GuiElements.Utils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.ToolBarTray
{
    class ShrinkableTrayTemplateSelector : DataTemplateSelector
    {
        DataTemplate _comboSegmentTemplate;
        DataTemplate _shrinkableSegmentTemplate;

        public ShrinkableTrayTemplateSelector() : base()
        {
            ResourceDictionary styleDictionary = new System.Windows.ResourceDictionary();
            styleDictionary.Source = new Uri("/GuiElements;component/ToolBarTray/ShrinkableTrayStyleDictionary.xaml", UriKind.RelativeOrAbsolute);
            // The as cast leaves a field null if the key holds something other than a
            // DataTemplate, and SelectTemplate then returns null for that model type.
            _comboSegmentTemplate = styleDictionary["ComboSegmentTemplate"] as DataTemplate;
            _shrinkableSegmentTemplate = styleDictionary["ShrinkableSegmentTemplate"] as DataTemplate;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // SetSelectorModel is tested first, so an item matching both model types gets the
            // combo template.
            if (item is Model.SetSelectorModel)
            {
                return _comboSegmentTemplate;
            }
            else if (item is Model.ToolBarSegmentModel)
            {
                return _shrinkableSegmentTemplate;
            }
            else
            {
                return base.SelectTemplate(item, container);
            }
        }
    }
}
