/*
 * Records a change to a toolbar set's header text. AddUndo and AddRedo are called before and after
 * the edit, and each reads the set's current header. The active set id is captured once in the
 * constructor and shared by both directions. Undo and Redo restore that active set and then write
 * back the matching header.
 */
using GuiElements.LayoutManager;

namespace GuiElements.UICustomization
{
    internal class ToolBarSetHeaderChangedOperation : RibbonUndoOperation
    {
        private string  _setId;
        private string  _undoHeader;
        private string  _redoHeader;


        public ToolBarSetHeaderChangedOperation(string setId, LayoutManager.LayoutManager layoutManager)
            : base(UndoOperationType.ToolBarSetHeaderChanged)
        {
            LayoutManager = layoutManager;
            // Captured at construction, before any edit, and reused unchanged by both Undo and
            // Redo.
            ActiveToolBarSetId = LayoutManager?.CurrentDataContext.LastActiveToolBarSetId;
            _setId = setId;
        }


        public void AddUndo()
        {
            var theSet = GuiResources.ResourcesManager.ResourcesData.GetToolBarSet(_setId);
            if (theSet != null)
            {
                // If the set is not found, the saved header stays null, and Undo then passes null
                // as the header.
                _undoHeader = theSet.Header;
            }
        }


        public void AddRedo()
        {
            var theSet = GuiResources.ResourcesManager.ResourcesData.GetToolBarSet(_setId);
            if (theSet != null)
            {
                // Read after the edit, so this holds the new text that Redo writes back.
                _redoHeader = theSet.Header;
            }
        }


        public override void Undo()
        {
            RestoreActiveRibbonSet();

            GuiResources.ResourcesManager.Customizing_ToolBarSetChangeHeader(_setId, _undoHeader);
        }


        public override void Redo()
        {
            RestoreActiveRibbonSet();

            GuiResources.ResourcesManager.Customizing_ToolBarSetChangeHeader(_setId, _redoHeader);
        }


    }
}   // end namespace GuiElements.UICustomization
