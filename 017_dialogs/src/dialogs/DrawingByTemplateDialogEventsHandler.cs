using GuiElements.VarTree;
using GuiElements.Trees;
using GuiElements.Common.Models;

namespace dialogs
{
    class DrawingByTemplateDialogEventsHandler
    {
        /// <summary>
        /// Owner is a raw pointer; Connect sets it.
        /// </summary>
        unsafe DrawingByTemplateDlgWPF* owner_;

        public unsafe void Connect(DrawingByTemplateDlgWPF* owner)
        {
            if (owner != null)
                owner_ = owner;
        }

        public DrawingByTemplateDialogEventsHandler() { }
    }
}
