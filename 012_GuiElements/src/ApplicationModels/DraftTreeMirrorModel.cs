namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Mirror of a draft tree.
    /// </summary>
    public class DraftTreeMirrorModel : MirrorModel
    {
        public DraftTreeMirrorModel(MasterDetailModel originalModel, uint id)
            : base(originalModel, id)
        {
        }
    }
}
