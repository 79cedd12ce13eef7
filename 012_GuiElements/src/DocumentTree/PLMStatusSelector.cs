/*
 * Builds a mode selector button for a tree item's PLM status. The constructor fills a
 * ModeSelectorModel with six entries, command values 0 to 5, and assigns it as DataContext. The
 * short-click override passes the enclosing tree item's data to the PLMStatusClicked application
 * command. AssignToolTip turns the model's EnumValue, read as PLMStatusEnum, into a localized
 * tooltip.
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

  internal class PLMStatusSelector : ModeSelectorButton
  {
    public PLMStatusSelector()
    {
      model = new ModeSelectorModel();

      // The leading entry holds command value 0 only; it gets neither icon nor check style.
      model.Add(new MenuItem()
      {
        Command = new WpfCommandParams(0)
      });

      // The remaining entries use the icon-decorated style, each with its own glyph and a command
      // value from 1 to 5.
      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xED71), // Line PLMStatus
        Command = new WpfCommandParams(1),
      });

      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xED72), // Line PLMStatus
        Command = new WpfCommandParams(2),
      });

      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xED73), // Line PLMStatus
        Command = new WpfCommandParams(3),
      });

      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xED74), // Line PLMStatus
        Command = new WpfCommandParams(4),
      });

      model.Add(new MenuItem()
      {
        CheckStyle = MenuItemStyleEnum.IconDecorated,
        IconSymbol = Char.ConvertFromUtf32(0xED75), // Line PLMStatus
        Command = new WpfCommandParams(5),
      });

      DataContext = model;
    }

    protected override void OnShortClick()
    {
      var treeItem = VisualTreeHelper.GetParent<TreeViewItem>(this);
      // The command runs only for a found TreeViewItem whose data is not WPF's DisconnectedSource
      // placeholder, and that data must be a TreeItem for the cast to succeed.
      if(treeItem != null && BindingOperations.DisconnectedSource != treeItem.DataContext)
      {
        GuiCommands.PLMStatusClicked.Execute((TreeItem)treeItem.DataContext);
      }
    }

    protected override void AssignToolTip()
    {
      // Each named status maps to its own localized resource string.
      switch ((PLMStatusEnum)model.EnumValue)
      {
        case PLMStatusEnum.NotRegistered:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMStatusNotRegistered);
          break;
        case PLMStatusEnum.Available:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMStatusAvailable);
          break;
        case PLMStatusEnum.InProgress:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMStatusInProgress);
          break;
        case PLMStatusEnum.Blocked:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMStatusBlocked);
          break;
        case PLMStatusEnum.Error:
          ToolTip = Utils.LocText(Properties.Resources.FeatureTree_AttrPLMStatusError);
          break;
        // Undefined, or any unnamed value, sets the tooltip to null so none is shown.
        case PLMStatusEnum.Undefined:
        default:
          ToolTip = null;
          break;
      }
    }
  }
}
