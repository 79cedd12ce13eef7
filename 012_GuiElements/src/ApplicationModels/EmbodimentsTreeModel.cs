namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Tree of the embodiments of a part: feature-tree items marked with the embodiment they
    /// belong to.
    /// </summary>
    public class EmbodimentsTreeModel : FeatureTreeModel
    {
        public EmbodimentsTreeModel() : base(TreeKindEnum.EmbodimentsTree)
        {
        }
    }
}
