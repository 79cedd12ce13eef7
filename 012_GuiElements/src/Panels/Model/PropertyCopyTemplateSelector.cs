/*
 * Chooses a template for a property item: a property model flagged as copying gets the copy check
 * box template, and every other item or container gets the empty template. Both templates are read
 * once from a shared resource dictionary by the static constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Panels.Model
{
    public class PropertyCopyTemplateSelector : DataTemplateSelector
    {
        private static readonly DataTemplate _copyCheckBox;
        private static readonly DataTemplate _empty;
        private static readonly ResourceDictionary _resDictionary;

        /// <summary>
        /// Runs once for the type, so all selector instances share the same two template objects.
        /// </summary>
        static PropertyCopyTemplateSelector()
        {
            _resDictionary = new ResourceDictionary()
            {
                Source = new System.Uri(@"/GuiElements;component/Panels/GroupsPanel/PropertyPanel/PropertyControls/PropertyControlDataTemplate.xaml",
                                        System.UriKind.RelativeOrAbsolute)
            };

            _copyCheckBox = _resDictionary["CopyCheckBox"] as DataTemplate;
            _empty = _resDictionary["Empty"] as DataTemplate;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element is null)
            {
                return _empty;
            }

            if (item is PropertyControlModel propertyModel &&
                propertyModel.IsCopyingProperty)
            {
                return _copyCheckBox;
            }

            return _empty;
        }
    }
}
