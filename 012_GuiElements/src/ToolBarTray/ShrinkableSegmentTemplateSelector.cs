/*
 * Picks the template for a toolbar widget from the runtime type of its model item. The constructor
 * loads one resource dictionary and caches four templates from it, and SelectTemplate then tests
 * the item against each model type in turn and returns the matching cached template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GuiElements.ToolBarElements;
using GuiElements.ToolBarTray.Model;

namespace GuiElements.ToolBarTray {
    /// <summary>
    /// Выбор шаблона для виджета панели инструментов по селектору
    /// </summary>
    class ShrinkableSegmentTemplateSelector : DataTemplateSelector {
        private readonly DataTemplate _commandTemplate;
        private readonly DataTemplate _scaleTemplate;
        private readonly DataTemplate _pageTemplate;
        private readonly DataTemplate _textBoxTemplate;

        public ShrinkableSegmentTemplateSelector() {
            // The dictionary is loaded once per selector instance, so each call to SelectTemplate
            // reuses the cached fields instead of looking up resources again.
            var dictionary = new ResourceDictionary {Source = new Uri("/GuiElements;component/ToolBarTray/ShrinkableSegmentStyleDictionary.xaml", UriKind.RelativeOrAbsolute)};
            // The "as" casts leave a field null when its entry is not a DataTemplate.
            _commandTemplate = dictionary["SplitCommandTemplate"]               as DataTemplate;
            _scaleTemplate   = dictionary["ScaleTemplate"]                      as DataTemplate;
            _pageTemplate    = dictionary["PageTemplate"]                       as DataTemplate;
            _textBoxTemplate = dictionary["TextBoxTemplate"] as DataTemplate;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item is ToolBarSplitCommandModel) {
                return _commandTemplate;
            }

            if (item is ToolBarScaleModel) {
                return _scaleTemplate;
            }

            if (item is ToolBarPageModel) {
                return _pageTemplate;
            }

            if (item is ToolBarTextBoxModel) {
                return _textBoxTemplate;
            }

            // Items of any other type, null included, fall back to the base selector.
            return base.SelectTemplate(item, container);
        }
    }
}
