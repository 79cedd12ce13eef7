/*
 * Two toolbar item kinds that differ only in the ToolBarItemTypeEnum value they pass to the
 * ToolBarItemDescription base constructor: Command for a single command, CommandGroup for a group.
 */
using System;
using System.Xml.Serialization;
using GuiResources;
using GuiUtils.Debug;

namespace GuiResources
{
    [Serializable()]
    public class ToolBarCommandDescription : ToolBarItemDescription
    {
        public ToolBarCommandDescription(string id, string appId) : base(id,appId, ToolBarItemTypeEnum.Command)
        {
        }
    }

    [Serializable()]
    public class ToolBarGroupDescription : ToolBarItemDescription
    {
        public ToolBarGroupDescription(string id, string appId) : base(id, appId, ToolBarItemTypeEnum.CommandGroup)
        {
        }
    }
}
