/*
 * Configures a draft tree as the specification tree, with its own layout identifier, marked as a
 * background tab, with search disabled.
 */
using GuiElements.ApplicationModels;

namespace GuiElements.ApplicationModels
{
    public class SpecTreeModel : DraftTreeModel
    {
        public SpecTreeModel(): base(TreeKindEnum.SpecificationTree) 
        {
            layoutObjectID = "LOBJ_SPECIFICATION_TREE";
            IsBackgroundTab = true;
            EnableSearch = false;
        }
    }
}
