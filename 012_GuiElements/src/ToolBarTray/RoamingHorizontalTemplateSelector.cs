/*
 * Chooses item templates for tool bar command models when the bar is laid out horizontally. Both
 * templates come from a resource dictionary in the GuiElements assembly, loaded once in the
 * constructor. SelectTemplate returns the split template for split-command models and the command
 * template for plain command models.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.ToolBarTray
{
   /// <summary>
   /// <see cref="DataTemplateSelector"/> to select the data template when the tool bar is in the horizontal orientation.
   /// </summary>
   internal class RoamingHorizontalTemplateSelector : DataTemplateSelector
   {
      #region Fields

      private readonly DataTemplate _commandTemplate;
      private readonly DataTemplate _splitCommandTemplate;

      #endregion Fields

      #region ~Ctor

      public RoamingHorizontalTemplateSelector()
      {
         ResourceDictionary resource = new ResourceDictionary();
         resource.Source = new Uri("/GuiElements;component/ToolBarTray/RoamingHorizontalTemplates.xaml", UriKind.RelativeOrAbsolute);

         // A missing key, or a resource that is not a DataTemplate, leaves the field null, and
         // that model kind then gets no template.
         _commandTemplate = resource["CommandTemplate"] as DataTemplate;
         _splitCommandTemplate = resource["SplitCommandTemplate"] as DataTemplate;
      }

      #endregion ~Ctor

      #region Methods

      public override DataTemplate SelectTemplate(object item, DependencyObject container)
      {
         // The split model is checked before the plain command model, so an item of both types is
         // treated as a split command.
         if (item is Model.ToolBarSplitCommandModel)
         {
            return _splitCommandTemplate;
         }
         else if (item is Model.ToolBarCommandModel)
         {
            return _commandTemplate;
         }

         // Items of any other type fall back to the base selector.
         return base.SelectTemplate(item, container);
      }

      #endregion Methods
   }
}
