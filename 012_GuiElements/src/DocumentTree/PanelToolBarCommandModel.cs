using GuiElements.Common.Models;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Command button of a panel tool bar (the variable tree's tool bar among others), built by
    /// ResourcesManager.FillToolBarItems from a command description.
    /// </summary>
    public class PanelToolBarCommandModel : StateAwareModel
    {
        public string IconSymbol { get; set; }
    }

    /// <summary>
    /// Separator between the buttons of a panel tool bar.
    /// </summary>
    public class PanelToolBarSeparator : StateAwareModel
    {
    }
}
