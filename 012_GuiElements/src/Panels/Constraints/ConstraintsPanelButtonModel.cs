using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.ToolBarElements;
using GuiResources;

namespace GuiElements.Panels.Constraints
{
    /// <summary>
    /// A constraint command button of the constraints panel, built from the command description
    /// of its resource id; pressing it sends the command.
    /// </summary>
    public class ConstraintsPanelButtonModel : ToolBarButtonModel
    {
        public ConstraintsPanelButtonModel(string resId)
        {
            ResourceId = resId;
            var description = ResourcesManager.ResourcesData?.GetCommand(resId);
            if (description != null)
            {
                string header = description.Header.LocText(description.AppId);
                Header = header;
                IconSymbol = description.IconSymbol;
                ToolTipDefinition = new ToolTipDefinition(header, string.Empty, description.Id);
                Command = new WmCommandParams(description.RealCommandId);
            }
        }

        public string ResourceId { get; }
    }
}
