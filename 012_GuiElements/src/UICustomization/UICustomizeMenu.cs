/*
 * Builds the menus used for UI customization. InflateRibbonContextMenu adds customize, save, load
 * and reset entries to a ribbon context menu unless customize mode is already on.
 * InflateCustomizeModeMainMenu replaces the main menu with the File, Edit and View menus shown
 * while customizing. The undo and redo entries take their icons from the UNDO and REDO command
 * descriptions, and their shortcut text from the current key bindings through the two shortcut
 * getters.
 */
using System.Collections.Generic;

using GuiResources;

using GuiElements.Common.Models;
using GuiElements.Common.Shortcuts;
using GuiElements.UIControls;
using GuiElements.ApplicationCommands;
using GuiElements.GuiSettings;

using GuiElements.Commands;

using GuiElements.Localization.Provider;

using GuiElements.Properties;

namespace GuiElements.UICustomization
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public class UICustomizeMenu
    {
        /// <summary>
        /// Returns whether items were added. In customize mode the list is left untouched and the
        /// method returns false. Otherwise four entries are appended after any existing ones and it
        /// returns true.
        /// </summary>
        public static bool InflateRibbonContextMenu(List<MenuItem> menuItems)
        {
            if (UICustomization.IsCustomizeMode)
            {
                return false;
            }

            // Each entry uses the same constant name for its numeric Id and its SParam string.
            menuItems.Add(new MenuItem
            {
                Command = new WpfCommandParams { Id = (uint)UILayerCommandsIDs.CMUN_UI_CUSTOMIZE, SParam = UILayerCommands.CMUN_UI_CUSTOMIZE },
                Header = Utils.LocText(Resources.Segment_ContextMenuUICustomize, "Braverio"),
            });

            menuItems.Add(new MenuItem
            {
                Command = new WpfCommandParams { Id = (uint)UILayerCommandsIDs.CMUN_SAVE_UI_CONFIGURATION, SParam = UILayerCommands.CMUN_SAVE_UI_CONFIGURATION },
                Header = Utils.LocText(Resources.MenuItem_SaveUIConfiguration, "Braverio"),
            });

            menuItems.Add(new MenuItem
            {
                Command = new WpfCommandParams { Id = (uint)UILayerCommandsIDs.CMUN_LOAD_UI_CONFIGURATION, SParam = UILayerCommands.CMUN_LOAD_UI_CONFIGURATION },
                Header = Utils.LocText(Resources.MenuItem_LoadUIConfiguration, "Braverio"),
            });

            menuItems.Add(new MenuItem
            {
                Command = new WpfCommandParams { Id = (uint)UILayerCommandsIDs.CMUN_RESET_UI_CONFIGURATION, SParam = UILayerCommands.CMUN_RESET_UI_CONFIGURATION },
                Header = Utils.LocText(Resources.MenuItem_ResetUIConfiguration, "Braverio"),
            });

            return true;
        }


        public static void InflateCustomizeModeMainMenu(MenuModel menu)
        {
            // The menu is cleared first, so calling this again rebuilds it instead of appending
            // duplicate submenus.
            menu.Clear();

            var fileMenu = new MenuItem() { Header = Utils.LocText(Resources.UICustomize_Menu_File, "Braverio") };
            fileMenu.MenuItems.Add(new MenuItem()
            {
                Command = new WpfCommandParams() { Id = (uint)UILayerCommandsIDs.CMUN_UI_CUSTOMIZATION, SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION },
                Header = Utils.LocText(Resources.UICustomize_Menu_ApplyAndExit, "Braverio"),
            });
            // Every item in this menu passes CMUN_UI_CUSTOMIZATION as SParam, so the items are
            // told apart by Id. Here the cancel id is paired with that same parameter.
            fileMenu.MenuItems.Add(new MenuItem()
            {
                Command = new WpfCommandParams() { Id = (uint)UILayerCommandsIDs.CMUN_UI_CUSTOMIZATION_CANCEL, SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION },
                Header = Utils.LocText(Resources.UICustomize_Menu_Exit, "Braverio"),
            });

            var editMenu = new MenuItem() { Header = Utils.LocText(Resources.UICustomize_Menu_Edit, "Braverio") };

            var undoShortcut = GetUndoKeyShortcut();
            // The GetCommand result is dereferenced for its icon, so an UNDO command description
            // must exist; the same holds for REDO below.
            var undoCmdDescription = ResourcesManager.ResourcesData.GetCommand("UNDO");
            editMenu.MenuItems.Add(new MenuItem()
            {
                Command = new WpfCommandParams() { Id = (uint)UILayerCommandsIDs.CMUN_UNDO_HISTORY, SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION },
                Header = Utils.LocText(Resources.UICustomize_Menu_Undo, "Braverio"),
                IconSymbol = undoCmdDescription.IconSymbol,
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                Shortcut = undoShortcut.ToString()
            });

            var redoShortcut = GetRedoKeyShortcut();
            var redoCmdDescription = ResourcesManager.ResourcesData.GetCommand("REDO");
            editMenu.MenuItems.Add(new MenuItem()
            {
                Command = new WpfCommandParams() { Id = (uint)UILayerCommandsIDs.CMUN_REDO_HISTORY, SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION },
                Header = Utils.LocText(Resources.UICustomize_Menu_Redo, "Braverio"),
                IconSymbol = redoCmdDescription.IconSymbol,
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                Shortcut = redoShortcut.ToString()
            });

            var viewMenu = new MenuItem() { Header = Utils.LocText(Resources.UICustomize_Menu_View, "Braverio") };
            // IsChecked is copied from the current basement state when the menu is built. It
            // reflects later changes only after the menu is rebuilt.
            viewMenu.MenuItems.Add(new MenuItem()
            {
                Command = new WpfCommandParams() { Id = (uint)UILayerCommandsIDs.CMUN_TOGGLE_RIBBON_BOTTOMPART, SParam = UILayerCommands.CMUN_UI_CUSTOMIZATION },
                Header = Utils.LocText(Resources.UICustomize_ExpandBasement, "Braverio"),
                IconSymbol = char.ConvertFromUtf32(60713),
                CheckStyle = MenuItemStyleEnum.IconCheckBox,
                IsChecked = UICustomization.IsRibbonBasementExpanded,
            });

            menu.MenuItems.Add(fileMenu);
            menu.MenuItems.Add(editMenu);
            menu.MenuItems.Add(viewMenu);
            menu.MenuId = "CustomizeMenu";
        }

        /// <summary>
        /// Looks up the binding currently assigned to the UNDO command in the global settings. The
        /// same name keys the command description that supplies the menu icon.
        /// </summary>
        public static KeyShortcut GetUndoKeyShortcut()
        {
            var cmdName = "UNDO";
            return GuiSettings.GuiSettings.Instance.Shortcuts.GetCurrent(cmdName);
        }

        /// <summary>
        /// This is the REDO counterpart of GetUndoKeyShortcut, and its ToString result becomes the
        /// Redo item's shortcut text.
        /// </summary>
        public static KeyShortcut GetRedoKeyShortcut()
        {
            var cmdName = "REDO";
            return GuiSettings.GuiSettings.Instance.Shortcuts.GetCurrent(cmdName);
        }
    }
}
