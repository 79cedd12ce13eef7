/*
 * Records a change to a toolbar set's icon symbol. AddUndo and AddRedo are called before and after
 * the change, and each reads the set's current symbol. The active set id is fixed once in the
 * constructor and shared by both directions. Undo and Redo restore that active set and then apply
 * the matching symbol.
 */
using GuiElements.LayoutManager;

namespace GuiElements.UICustomization
{
    internal class ToolBarSetIconChangedOperation : RibbonUndoOperation
    {
        private string  _setId;
        private string  _undoIcon;
        private string  _redoIcon;


        public ToolBarSetIconChangedOperation(string setId, LayoutManager.LayoutManager layoutManager)
            : base(UndoOperationType.ToolBarSetIconChanged)
        {
            LayoutManager = layoutManager;
            // Captured at construction, before any change, and reused unchanged by both Undo and
            // Redo.
            ActiveToolBarSetId = LayoutManager?.CurrentDataContext.LastActiveToolBarSetId;
            _setId = setId;
        }


        public void AddUndo()
        {
            var theSet = GuiResources.ResourcesManager.ResourcesData.GetToolBarSet(_setId);
            if (theSet != null)
            {
                // If the set is not found, the saved symbol stays null, and Undo then passes null
                // as the icon.
                _undoIcon = theSet.IconSymbol;
            }
        }


        public void AddRedo()
        {
            var theSet = GuiResources.ResourcesManager.ResourcesData.GetToolBarSet(_setId);
            if (theSet != null)
            {
                // Read after the change, so this holds the new symbol that Redo applies again.
                _redoIcon = theSet.IconSymbol;
            }
        }


        public override void Undo()
        {
            RestoreActiveRibbonSet();

            GuiResources.ResourcesManager.Customizing_ToolBarSetChangeIcon(_setId, _undoIcon);
        }


        public override void Redo()
        {
            RestoreActiveRibbonSet();

            GuiResources.ResourcesManager.Customizing_ToolBarSetChangeIcon(_setId, _redoIcon);
        }


    }
}   // end namespace GuiElements.UICustomization
