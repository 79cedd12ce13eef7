/*
 * Serializable menu entry kinds; with no Undefined member, default is Item.
 */
using System;

namespace GuiResources
{
    [Serializable]
    public enum MenuItemType
    {
        Item,
        SubItemsRoot,
        Separator,
        Menu,
        Hotkey,
        SysHotkey,
        SysHotkeyGroup
    }
}
