namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Mirror of a feature tree; the tree gets the tool bar named by the host.
    /// </summary>
    public class FeatureTreeMirrorModel : MirrorModel
    {
        public FeatureTreeMirrorModel(MasterDetailModel originalModel, uint id, string toolBarId)
            : base(originalModel, id)
        {
            if (!string.IsNullOrEmpty(toolBarId) && originalModel?.MasterModel is BaseTreeModel tree)
                tree.FillToolBar(toolBarId);
        }
    }
}
