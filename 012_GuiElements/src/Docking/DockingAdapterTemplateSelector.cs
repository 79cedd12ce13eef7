/*
 * Chooses a data template for each docking view model by its runtime type, using templates read
 * once per instance from a XAML resource dictionary. The static IsDockingElement applies a similar
 * type test to an element's DataContext.
 */
using GuiElements.ApplicationModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Docking
{
    class DockingAdapterTemplateSelector : DataTemplateSelector
    {
        readonly DataTemplate _lateralPanelTemplate;
        readonly DataTemplate _componentGroupsTemplate;
        readonly DataTemplate _varTreeTemplate;
        readonly DataTemplate _masterSlaveTemplate;
        readonly DataTemplate _propertiesMasterSlaveTemplate;
        readonly DataTemplate _numTableTemplate;

        public DockingAdapterTemplateSelector()
        {
            // Setting Source loads the dictionary from the pack URI. Each lookup uses "as", so a
            // missing key or a non-template resource leaves that field null, and the matching item
            // then gets a null template.
            var resources = new ResourceDictionary() { Source = new Uri(@"/GuiElements;component/Docking/DockingAdapterTemplates.xaml", UriKind.RelativeOrAbsolute) };
            _lateralPanelTemplate = resources["LateralPanelTemplate"] as DataTemplate;
            _componentGroupsTemplate = resources["ComponentGroupsTemplate"] as DataTemplate;
            _varTreeTemplate = resources["VarTreeTemplate"] as DataTemplate;
            _masterSlaveTemplate = resources["MasterSlaveTemplate"] as DataTemplate;
            _propertiesMasterSlaveTemplate = resources["PropertiesMasterSlaveTemplate"] as DataTemplate;
            _numTableTemplate = resources["NumericTableTemplate"] as DataTemplate;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Checks run top to bottom and the first match wins, so a model deriving from an
            // earlier listed type takes that earlier template.
            if (item is GroupsPanelModel)
            {
                return _lateralPanelTemplate;
            }
            else if(item is ComponentGroupsModel)
            {
                return _componentGroupsTemplate;
            }
            else if(item is VarTreeModel)
            {
                return _varTreeTemplate;
            }
            else if( item is MasterDetailModel)
            {
                // This test only runs for MasterDetailModel instances. A
                // SimplePropertiesMasterDetailSubModel, for example, gets the properties template
                // here rather than the general master-slave one.
                if(item is SimplePropertiesMasterDetailSubModel || item is ExtendedPropertiesMasterDetailSubModel)
                {
                    return _propertiesMasterSlaveTemplate;
                }
                return _masterSlaveTemplate;
            }
            else if (item is PropertiesMasterDetailModel)
            {
                // Only a PropertiesMasterDetailModel that is not a MasterDetailModel reaches this
                // branch, and it gets no template from this selector.
                return null;
            }
            else if (item is NumericGroupsModel)
            {
                return _numTableTemplate;
            }
            // Any other item goes to the base DataTemplateSelector.
            return base.SelectTemplate(item, container);
        }

        /// <summary>
        /// Returns true for five model types; a PropertiesMasterDetailModel context returns false.
        /// The element must be non-null because its DataContext is read directly.
        /// </summary>
        public static bool IsDockingElement(FrameworkElement element)
        {
            bool isDocking = false;
            if (element.DataContext is GroupsPanelModel)
            {
                isDocking = true;
            }
            else if (element.DataContext is ComponentGroupsModel)
            {
                isDocking = true;
            }
            else if (element.DataContext is VarTreeModel)
            {
                isDocking = true;
            }
            else if (element.DataContext is MasterDetailModel)
            {
                isDocking = true;
            }
            else if (element.DataContext is NumericGroupsModel)
            {
                isDocking = true;
            }
            return isDocking;
        }
    }
}
