using System.Collections;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Docking;

namespace GuiElements.Common
{
    /// <summary>
    /// Frame of a panel docked in a hub: shows the panel model through the docking templates. The
    /// panel's item in the hub collection is the one whose container holds the adapter.
    /// </summary>
    public class DockingAdapter : ContentControl
    {
        private static DockingAdapterTemplateSelector _templateSelector;

        public DockingAdapter()
        {
            ContentTemplateSelector = _templateSelector ?? (_templateSelector = new DockingAdapterTemplateSelector());
        }

        /// <summary>
        /// Takes the docked item out of the collection of the nearest items control that holds it.
        /// </summary>
        public void RemoveSelf()
        {
            DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(this);
            while (parent != null)
            {
                if (parent is ItemsControl owner && owner.ContainerFromElement(this) is DependencyObject container)
                {
                    object item = owner.ItemContainerGenerator.ItemFromContainer(container);
                    if (item == DependencyProperty.UnsetValue)
                        item = container;
                    if (owner.ItemsSource is IList list)
                        list.Remove(item);
                    else
                        owner.Items.Remove(item);
                    return;
                }
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }
        }
    }
}
