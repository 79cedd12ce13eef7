using GuiElements.Common.Models;
using GuiElements.Panels.Model;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Menu item of the parameter panel menu that belongs to one kind of group; clearing that kind
    /// of groups removes it.
    /// </summary>
    public class GroupPanelMenuItem : MenuItem
    {
        public GroupItemsTypeEnum Type { get; set; }
    }
}
