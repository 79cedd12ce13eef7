/*
 * Configures a draft tree as the text document tree, with its own layout identifier and search
 * disabled.
 */
using GuiElements.ApplicationModels;

namespace GuiElements.ApplicationModels
{
    public class TextDocumentTreeModel : DraftTreeModel
    {
        public TextDocumentTreeModel(): base(TreeKindEnum.TextDocumentTree) 
        {
            layoutObjectID = "LOBJ_TEXT_DOC_TREE";
            EnableSearch = false;
        }

    }
}
