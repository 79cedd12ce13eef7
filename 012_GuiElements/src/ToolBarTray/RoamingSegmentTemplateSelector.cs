/*
 * Chooses item templates for split-command models when the tool bar is not horizontal. The
 * templates are loaded once from a resource dictionary in the GuiElements assembly. SelectTemplate
 * decides by how many entries the split command holds, not only by its type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.ToolBarTray
{
   /// <summary>
   /// <see cref="DataTemplateSelector"/> to select the data template when the tool bar is not in the horizontal orientation.
   /// </summary>
   internal class RoamingSegmentTemplateSelector : DataTemplateSelector
   {
      #region Fields

      private readonly DataTemplate _commandTemplate;
      private readonly DataTemplate _splitCommandTemplate;

      #endregion Fields

      #region ~Ctor

      public RoamingSegmentTemplateSelector()
      {
         ResourceDictionary resource = new ResourceDictionary();
         resource.Source = new Uri("/GuiElements;component/ToolBarTray/RoamingSegmentTemplates.xaml", UriKind.RelativeOrAbsolute);

         _commandTemplate = resource["CommandTemplate"] as DataTemplate;
         _splitCommandTemplate = resource["SplitCommandTemplate"] as DataTemplate;
      }

      #endregion ~Ctor

      #region Methods

      public override DataTemplate SelectTemplate(object item, DependencyObject container)
      {
         // Only split-command models get a template here; plain command models reach the base
         // selector.
         if (item is Model.ToolBarSplitCommandModel splitModel)
         {
            // A split command with one entry is shown with the plain command template; two or more
            // entries use the split template.
            if (splitModel.Items.Count == 1)
            {
               return _commandTemplate;
            }
            else if (splitModel.Items.Count > 1)
            {
               return _splitCommandTemplate;
            }
         }

         // This is reached by non-split items and by split commands with zero entries, since
         // neither count branch matches a count of 0.
         return base.SelectTemplate(item, container);
      }

      #endregion Methods
   }
}
