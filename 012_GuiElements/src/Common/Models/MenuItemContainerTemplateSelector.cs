/*
 * Chooses a container template by looking up the implicit DataTemplate keyed by the item's runtime
 * type, searching from the parent ItemsControl's resources.
 */
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Common.Models
{
    public class MenuItemContainerTemplateSelector : ItemContainerTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, ItemsControl parentItemsControl)
        {
            DataTemplateKey key = new DataTemplateKey(item.GetType());
            return parentItemsControl.FindResource(key) as DataTemplate;
        }
    }
}
