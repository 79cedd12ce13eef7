/*
 * Records removing a toolbar set from a ribbon tray. The set's description is looked up when the
 * operation is built, so it must be constructed while the set still exists. AddUndo runs before
 * the removal and notes the active set and the set's position; AddRedo runs after it and notes the
 * active set again. Undo re-adds the saved description at its old position, and Redo removes it
 * again by id.
 */
using System;

using GuiElements.LayoutManager;

namespace GuiElements.UICustomization
{
    internal class RemoveToolBarSetOperation : RibbonUndoOperation
    {
        private string                         _ribbonId;
        private GuiResources.ToolBarSetDescription _setDescription;
        private string                         _undoActiveSetId;
        private string                         _redoActiveSetId;
        /// <summary>
        /// Stays 0 when the tray is not found.
        /// </summary>
        private int                            _undoIndex;



        public RemoveToolBarSetOperation(string ribbonId, string setId, LayoutManager.LayoutManager layoutManager)
            : base(UndoOperationType.RemoveToolBarSet)
        {
            LayoutManager = layoutManager;
            _ribbonId = ribbonId;
            // Holding the whole description is what lets Undo re-add the set after it is gone from
            // the resources.
            _setDescription = GuiResources.ResourcesManager.ResourcesData.GetToolBarSet(setId);
        }


        public void AddUndo()
        {
            _undoActiveSetId  = LayoutManager?.CurrentDataContext.LastActiveToolBarSetId;

            var theRibbonTray = GuiResources.ResourcesManager.ResourcesData.GetToolBarTray(_ribbonId);
            if (theRibbonTray != null)
            {
                // For example, removing the second of three sets records 1, which Undo passes back
                // as the insert position.
                _undoIndex = theRibbonTray.Items.IndexOf(_setDescription.Id);
            }
        }


        public void AddRedo()
        {
            // No position is needed here, because Redo removes the set by id.
            _redoActiveSetId = LayoutManager?.CurrentDataContext.LastActiveToolBarSetId;
        }


        public override void Undo()
        {
            ActiveToolBarSetId = _undoActiveSetId;
            RestoreActiveRibbonSet();

            GuiResources.ResourcesManager.Customizing_AddToolBarSet(_ribbonId, _setDescription, _undoIndex, true);
        }


        public override void Redo()
        {
            ActiveToolBarSetId = _redoActiveSetId;
            RestoreActiveRibbonSet();

            GuiResources.ResourcesManager.Customizing_RemoveToolBarSet(_ribbonId, _setDescription.Id, true);
        }


    }
}   // end namespace GuiElements.UICustomization
