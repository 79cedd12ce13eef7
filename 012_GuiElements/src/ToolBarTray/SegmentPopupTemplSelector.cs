/*
 * Chooses the popup item template by model type, using two templates that are loaded once from a
 * resource dictionary when the selector is constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.ToolBarTray
{
    internal class SegmentPopupTemplSelector : DataTemplateSelector
    {
        #region Constructor
        public SegmentPopupTemplSelector()
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            // Setting Source loads the dictionary; an entry that is not a DataTemplate leaves its
            // field null.
            dictionary.Source = new Uri("/GuiElements;component/ToolBarTray/SegmentPopupTemplates.xaml", UriKind.RelativeOrAbsolute);
            _commandTemplate = dictionary["CommandTemplate"] as DataTemplate;
            _splitCommandTemplate = dictionary["SplitCommandTemplate"] as DataTemplate;
        }
        #endregion

        #region public methods
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The split-command test runs first, so an item matching both types gets the split
            // template; any other item falls back to the base selector.
            if (item is Model.ToolBarSplitCommandModel)
            {
                return _splitCommandTemplate;
            }
            else if (item is Model.ToolBarCommandModel)
            {
                return _commandTemplate;
            }
            return base.SelectTemplate(item, container);
        }
        #endregion

        #region Fields
        private readonly DataTemplate _commandTemplate;
        private readonly DataTemplate _splitCommandTemplate;
        #endregion
    }
}
