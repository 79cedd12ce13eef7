/*
 * Chooses the cell template for a variables table by the runtime type of the bound item. The
 * templates are looked up by key in the VariablesTable.xaml resource dictionary, which is loaded
 * when the selector is created.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace GuiElements.UIControls
{
    public class VTCellTemplateSelector : DataTemplateSelector
    {
        private readonly ResourceDictionary _resources;

        public VTCellTemplateSelector()
        {
            _resources = new ResourceDictionary();
            _resources.Source = new Uri("/GuiElements;component/UIControls/VariablesTable/VariablesTable.xaml", UriKind.RelativeOrAbsolute);
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is VariablesTableCellNumeric)
            {
                return (_resources["NumericCellTemplate"] as DataTemplate);
            }
            else if (item is VariablesTableCellText)
            {
                return (_resources["TextCellTemplate"] as DataTemplate);
            }
            // Any other item, including null, falls back to the null-cell template. A missing key
            // makes the lookup return null.
            return (_resources["NullCellTemplate"] as DataTemplate);
        }
    }
}
