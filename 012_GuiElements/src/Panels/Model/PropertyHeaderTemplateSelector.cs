/*
 * Chooses the header template for a property row. A property model marked as a hyperlink gets the
 * link header unless it is in copy mode, and any other property model gets the plain header.
 * Templates are loaded once from the header dictionary. Items that are not property models, and
 * containers that are not framework elements, go to the base selector.
 */
using System.Windows;
using System.Windows.Controls;


namespace GuiElements.Panels.Model
{
    public class PropertyHeaderTemplateSelector : DataTemplateSelector
    {
        private static readonly DataTemplate _propertyHeader;
        private static readonly DataTemplate _propertyLinkHeader;
        private static readonly ResourceDictionary _resDictionary;

        static PropertyHeaderTemplateSelector()
        {
            _resDictionary = new ResourceDictionary()
            {
                Source = new System.Uri(@"/GuiElements;component/Panels/GroupsPanel/PropertyPanel/PropertyControls/PropertyHeaderDataTemplate.xaml",
                                        System.UriKind.RelativeOrAbsolute)
            };

            _propertyHeader = _resDictionary["PropertyHeader"] as DataTemplate;
            _propertyLinkHeader = _resDictionary["PropertyLinkHeader"] as DataTemplate;
        }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null)
            {
                if (item is PropertyControlModel propertyModel)
                {
                    // Copy mode overrides the hyperlink flag. For example, IsHyperlink true with
                    // IsCopyingProperty false gives the link header, while both true gives the
                    // plain one.
                    if (!propertyModel.IsHyperlink ||
                         propertyModel.IsCopyingProperty)
                    {
                        return _propertyHeader;
                    }
                    else
                    {
                        return _propertyLinkHeader;
                    }
                }
            }
            return base.SelectTemplate(item, container);
        }
    }
}
