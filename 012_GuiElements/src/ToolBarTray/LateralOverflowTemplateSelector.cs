/*
 * Chooses item templates for tool bar command models shown in the lateral overflow. Both templates
 * are read once per selector instance from a resource dictionary in the GuiElements assembly.
 * SelectTemplate maps split-command models and plain command models onto them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.ToolBarTray
{
   /// <summary>
   /// <see cref="DataTemplateSelector"/> to select the data template when the tool bar is in the overflow.
   /// </summary>
   internal class LateralOverflowTemplateSelector : DataTemplateSelector
   {
      #region Fields

      private readonly DataTemplate _commandTemplate;
      private readonly DataTemplate _splitCommandTemplate;

      #endregion Fields

      #region ~Ctor

      public LateralOverflowTemplateSelector()
      {
         ResourceDictionary resource = new ResourceDictionary();
         // Setting Source loads the dictionary at once, so a missing or broken resource file fails
         // inside this constructor.
         resource.Source = new Uri("/GuiElements;component/ToolBarTray/LateralSegmentStyle.xaml", UriKind.RelativeOrAbsolute);

         // The as casts leave a field null when its key is absent or not a DataTemplate.
         _commandTemplate = resource["OverflowCommandTemplate"] as DataTemplate;
         _splitCommandTemplate = resource["SplitCommandTemplate"] as DataTemplate;
      }

      #endregion ~Ctor

      #region Methods

      public override DataTemplate SelectTemplate(object item, DependencyObject container)
      {
         // The split type is tested first, so an item matching both model types gets the split
         // template.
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

      #endregion Methods
   }
}
