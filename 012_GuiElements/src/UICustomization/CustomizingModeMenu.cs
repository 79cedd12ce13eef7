/*
 * Builds menus for UI customization. AddModeItems appends the entry commands to a context menu
 * when customization mode is off, and InflateMainMenu replaces a menu's contents with the File,
 * Edit and View menus shown during customization. Every item is a command carrying a
 * UILayerCommands string and a number, with its header looked up through the localization helper.
 * The Undo and Redo helpers read the current shortcuts so the Edit items can show them.
 */
using GuiElements.ApplicationCommands;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Common.Shortcuts;
using GuiElements.GuiSettings;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiResources;

namespace GuiElements.UICustomization
{
  using Utils = GuiElements.Localization.Provider.Utils;
  public class CustomizingModeMenu
  {
	/// <summary>
	/// Returns whether items were added; in customization mode the list is left untouched and false
	/// is returned.
	/// </summary>
	public static bool AddModeItems(System.Collections.Generic.List<MenuItem> menuItems)
	{
	  if (!UICustomization.IsCustomizeMode)
	  {
		menuItems
		  .Add(new MenuItem
		  {
			Command = new WpfCommandParams(0u, 0L, "") {SParam = UILayerCommands.CMUN_UI_CUSTOMIZE},
			Header = Utils.LocText(Resources.Segment_ContextMenuUICustomize, "Braverio")
		  });
		menuItems
		  .Add(new MenuItem
		  {
			Command = new WpfCommandParams(5u, 0L, "") {SParam = UILayerCommands.CMUN_SAVE_UI_CONFIGURATION},
			Header = Utils.LocText(Resources.MenuItem_SaveUIConfiguration, "Braverio")
		  });
		menuItems
		  .Add(new MenuItem
		  {
			Command = new WpfCommandParams(6u, 0L, "") {SParam = UILayerCommands.CMUN_LOAD_UI_CONFIGURATION},
			Header = Utils.LocText(Resources.MenuItem_LoadUIConfiguration, "Braverio")
		  });
		menuItems
		  .Add(new MenuItem
		  {
			Command = new WpfCommandParams(7u, 0L, "") {SParam = UILayerCommands.CMUN_RESET_UI_CONFIGURATION},
			Header = Utils.LocText(Resources.MenuItem_ResetUIConfiguration, "Braverio")
		  });
		return true;
	  }

	  return false;
	}

	public static void InflateMainMenu(MenuModel menu)
	{
	  menu.Clear();

	  var fileMenu = new MenuItem {Header = Utils.LocText(Resources.UICustomize_Menu_File, "Braverio")};
	  // All items inside customization mode share the CMUN_UI_CUSTOMIZATION string and differ only
	  // in their first constructor argument.
	  fileMenu.MenuItems.Add(new MenuItem
	  {
		Command = new WpfCommandParams(2u, 0L, "") {SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION},
		Header = Utils.LocText(Resources.UICustomize_Menu_ApplyAndExit, "Braverio")
	  });
	  fileMenu.MenuItems.Add(new MenuItem
	  {
		Command = new WpfCommandParams(1u, 0L, "") {SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION},
		Header = Utils.LocText(Resources.UICustomize_Menu_Exit, "Braverio")
	  });
	  var editMenu = new MenuItem {Header = Utils.LocText(Resources.UICustomize_Menu_Edit, "Braverio")};
	  // The icon and resource id come from the UNDO command description, and the shortcut text
	  // from the current UNDO key binding; with no binding, Shortcut stays null.
	  KeyShortcut undoShortCut = GetUndoKeyShortcut();
	  CommandDescription undoCommand = ResourcesManager.ResourcesData.GetCommand("UNDO");
	  editMenu.MenuItems.Add(new MenuItem
	  {
		Command = new WpfCommandParams(3u, 0L, "") {SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION},
		Header = Utils.LocText(Resources.UICustomize_Menu_Undo, "Braverio"),
		IconSymbol = undoCommand.IconSymbol,
		CheckStyle = MenuItemStyleEnum.IconDecorated,
		Shortcut = undoShortCut?.ToString(),
		ResourceId = undoCommand.Id
	  });
	  // Built the same way as Undo, from the REDO description and binding.
	  KeyShortcut redoShortCut = GetRedoKeyShortcut();
	  CommandDescription redoCommand = ResourcesManager.ResourcesData.GetCommand("REDO");
	  editMenu.MenuItems.Add(new MenuItem
	  {
		Command = new WpfCommandParams(4u, 0L, "") {SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION},
		Header = Utils.LocText(Resources.UICustomize_Menu_Redo, "Braverio"),
		IconSymbol = redoCommand.IconSymbol,
		CheckStyle = MenuItemStyleEnum.IconDecorated,
		Shortcut = redoShortCut?.ToString(),
		ResourceId = redoCommand.Id
	  });
	  var  viewMenu =new MenuItem {Header = Utils.LocText(Resources.UICustomize_Menu_View, "Braverio")};
	  // The check mark copies IsRibbonBasementExpanded at build time; it is a copy, not a binding.
	  viewMenu.MenuItems.Add(new MenuItem
	  {
		Command = new WpfCommandParams(8u, 0L, "") {SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION},
		Header = Utils.LocText(Resources.UICustomize_ExpandBasement, "Braverio"),
		IconSymbol = "\uED29",
		CheckStyle = MenuItemStyleEnum.IconCheckBox,
		IsChecked = UICustomization.IsRibbonBasementExpanded
	  });
	  menu.MenuItems.Add(fileMenu);
	  menu.MenuItems.Add(editMenu);
	  menu.MenuItems.Add(viewMenu);
	  menu.MenuId = "CustomizeMenu";
	}

	/// <summary>
	/// Both lookups go through GuiSettings on each call, so they return whatever binding is current
	/// at that moment.
	/// </summary>
	public static KeyShortcut GetUndoKeyShortcut()
	{
	  return GuiSettings.GuiSettings.Instance.Shortcuts.GetCurrent("UNDO");
	}

	public static KeyShortcut GetRedoKeyShortcut()
	{
	  return GuiSettings.GuiSettings.Instance.Shortcuts.GetCurrent("REDO");
	}
  }
}
