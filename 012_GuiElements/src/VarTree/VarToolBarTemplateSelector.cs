/*
 * Picks toolbar item templates by model type. PanelToolBarCommandModel gets ButtonTemplate,
 * PanelToolBarSeparator gets SeparatorTemplate, and any other item falls back to the base
 * selector.
 */
namespace GuiElements.VarTree
{
  using System;
  using System.Windows;
  using System.Windows.Controls;

  using GuiElements.DocumentTree;

  internal class VarToolBarTemplateSelector : DataTemplateSelector
  {
    private readonly DataTemplate _commandTemplate;
    private readonly DataTemplate _separatorTemplate;

    public VarToolBarTemplateSelector()
    {
      // Each selector instance loads the templates once from the component resource dictionary. A
      // missing key leaves that template null because of the as cast.
      ResourceDictionary resourceDictionary = new ResourceDictionary();
      resourceDictionary.Source = new Uri("/GuiElements;component/VarTree/VarToolBarTemplates.xaml", UriKind.RelativeOrAbsolute); 
      _commandTemplate = resourceDictionary["ButtonTemplate"] as DataTemplate;
      _separatorTemplate = resourceDictionary["SeparatorTemplate"] as DataTemplate;
    }

      public override DataTemplate SelectTemplate(object item, DependencyObject container)
      {
        
        if (item is PanelToolBarCommandModel)
          return _commandTemplate;
        if (item is PanelToolBarSeparator)
          return _separatorTemplate;
        return base.SelectTemplate(item, container);
      }
  }
}
