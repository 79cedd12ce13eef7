using GuiElements.VarTree;
using GuiElements.Trees;
using GuiElements.Common.Models;

namespace dialogs
{
    class DrawingByTemplateDialogEventsHandler
    {
        /// <summary>
        /// Owner is a raw pointer; this handler never assigns it.
        /// </summary>
        unsafe DrawingByTemplateDlgWPF* owner_;

        public DrawingByTemplateDialogEventsHandler() { }
    }
}
