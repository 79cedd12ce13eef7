/*
 * Configures a mode selector button for a tree item's PLM changes state. The constructor fills a
 * ModeSelectorModel with five entries carrying command values 0 to 4 and binds it as DataContext.
 * The short-click override runs the PLMChangesClicked application command for the enclosing tree
 * item. AssignToolTip casts the model's EnumValue to PLMChangesEnum and picks a localized tooltip.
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

  internal class PLMChangesSelector : ModeSelectorButton
  {
    public PLMChangesSelector()
    {
      model = new ModeSelectorModel();

      // Entry 0 carries only a command value, with no icon or check style.
      model.Add(new MenuItem()
      {
        Command = new WpfCommandParams(0)
      });

      // Entries 1 to 4 share the icon-decorated style and differ only in glyph and command value.
      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xED76), // Line PLMChanges
        Command = new WpfCommandParams(1),
      });

      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xED78), // Line PLMChanges
        Command = new WpfCommandParams(2),
      });

      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xED77), // Line PLMChanges
        Command = new WpfCommandParams(3),
      });

      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xED79), // Line PLMChanges
        Command = new WpfCommandParams(4),
      });

      DataContext = model;
    }

    protected override void OnShortClick()
    {
      var treeItem = VisualTreeHelper.GetParent<TreeViewItem>(this);
      // Skips items whose container is detached from its data. The cast requires the tree item's
      // data to be a TreeItem.
      if(treeItem != null && BindingOperations.DisconnectedSource != treeItem.DataContext)
      {
        GuiCommands.PLMChangesClicked.Execute((TreeItem)treeItem.DataContext);
      }
    }

    protected override void AssignToolTip()
    {
      switch ((PLMChangesEnum)model.EnumValue)
      {
        case PLMChangesEnum.NoChanges:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMChangesNo);
          break;
        case PLMChangesEnum.ChangesNotCommited:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMChangesNotCommited);
          break;
        case PLMChangesEnum.UpdateNeeded:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMUpdateNeeded);
          break;
        case PLMChangesEnum.Conflict:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMConflict);
          break;
        // Undefined and any unnamed value clear the tooltip.
        case PLMChangesEnum.Undefined:
        default:
          ToolTip = null;
          break;
      }
    }
  }
}
