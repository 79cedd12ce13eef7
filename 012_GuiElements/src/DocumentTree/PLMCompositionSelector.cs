/*
 * Sets up a mode selector button for a tree item's PLM composition state. Its constructor adds six
 * entries with command values 0 to 5 to a fresh ModeSelectorModel and makes that model the
 * DataContext. The short-click override forwards the enclosing tree item's data to the
 * PLMCompositionClicked application command. AssignToolTip reads the model's EnumValue as a
 * PLMCompositionEnum and shows the matching localized text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using GuiElements.ApplicationCommands;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Localization.Provider;
using GuiElements.Properties;

using GuiUtils;


namespace GuiElements.DocumentTree
{
  using MenuItem = GuiElements.Common.Models.MenuItem;
  using Utils = GuiElements.Localization.Provider.Utils;

  internal class PLMCompositionSelector : ModeSelectorButton
  {
    public PLMCompositionSelector()
    {
      model = new ModeSelectorModel();

      // The first entry has command value 0 and no icon or check style, unlike the five that
      // follow.
      model.Add(new MenuItem()
      {
        Command = new WpfCommandParams(0)
      });

      // Each icon-decorated entry pairs one glyph with the next command value, 1 through 5.
      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xEEF5),
        Command = new WpfCommandParams(1),
      });

      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xEEF9),
        Command = new WpfCommandParams(2),
      });

      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xEEF6),
        Command = new WpfCommandParams(3),
      });

      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xEEF7),
        Command = new WpfCommandParams(4),
      });

      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xEEFB),
        Command = new WpfCommandParams(5),
      });

      DataContext = model;
    }

    protected override void OnShortClick()
    {
      var treeItem = VisualTreeHelper.GetParent<TreeViewItem>(this);
      // Nothing is executed when no TreeViewItem ancestor exists or when its data is WPF's
      // DisconnectedSource placeholder. Otherwise the data is cast to TreeItem.
      if(treeItem != null && BindingOperations.DisconnectedSource != treeItem.DataContext)
      {
        GuiCommands.PLMCompositionClicked.Execute((TreeItem)treeItem.DataContext);
      }
    }

    protected override void AssignToolTip()
    {
      // One case per named composition state sets that state's localized text.
      switch ((PLMCompositionEnum)model.EnumValue)
      {
        case PLMCompositionEnum.ObjectNotSync:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMCompositionObjectNotSync);
          break;
        case PLMCompositionEnum.ObjectSync:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMCompositionObjectSync);
          break;
        case PLMCompositionEnum.ChildrenObjectsNotSync:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMCompositionChildrenObjectsNotSync);
          break;
        case PLMCompositionEnum.ObjectsNotSync:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMCompositionObjectsNotSync);
          break;
        case PLMCompositionEnum.Conflict:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMCompositionConflict);
          break;
        // Undefined, and any value outside the named members, leave the button without a tooltip.
        case PLMCompositionEnum.Undefined:
        default:
          ToolTip = null;
          break;
      }
    }
  }
}
