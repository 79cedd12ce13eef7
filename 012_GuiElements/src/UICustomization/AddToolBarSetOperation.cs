/*
 * Records adding a toolbar set to a ribbon tray so that the step can be undone and redone. The
 * caller takes a snapshot with AddUndo before the set is added and with AddRedo after it. Each
 * snapshot captures the last active set id and the tray's sorting flag, and AddRedo also records
 * where the set landed in the tray. Undo puts back the earlier active set and sorting flag, then
 * removes the set by its id. Redo restores the later state and re-adds the same description at the
 * recorded position.
 */
using System;

using GuiElements.LayoutManager;

namespace GuiElements.UICustomization
{
    internal class AddToolBarSetOperation : RibbonUndoOperation
    {
        private string                         _ribbonId;
        private string                         _undoActiveSetId;
        private string                         _redoActiveSetId;
        private bool                           _undoSortingEnabled;
        private bool                           _redoSortingEnabled;
        /// <summary>
        /// Position of the set among the tray's items as read by AddRedo; it stays 0 if the tray
        /// was not found.
        /// </summary>
        private int                            _redoIndex;
        private GuiResources.ToolBarSetDescription _setDescription;


        public AddToolBarSetOperation(string ribbonId, GuiResources.ToolBarSetDescription setDescription, LayoutManager.LayoutManager layoutManager)
            : base(UndoOperationType.AddToolBarSet)
        {
            LayoutManager = layoutManager;
            _ribbonId = ribbonId;
            _setDescription = setDescription;
        }


        public void AddUndo()
        {
            // With no layout manager this stays null, and Undo later assigns that null as the
            // active set id.
            _undoActiveSetId = LayoutManager?.CurrentDataContext.LastActiveToolBarSetId;
            var theRibbonTray = GuiResources.ResourcesManager.ResourcesData.GetToolBarTray(_ribbonId);
            if (theRibbonTray != null)
            {
                _undoSortingEnabled = theRibbonTray.SortingEnabled;
            }
        }


        public void AddRedo()
        {
            _redoActiveSetId  = LayoutManager?.CurrentDataContext.LastActiveToolBarSetId;
            var theRibbonTray = GuiResources.ResourcesManager.ResourcesData.GetToolBarTray(_ribbonId);
            if (theRibbonTray != null)
            {
                _redoSortingEnabled = theRibbonTray.SortingEnabled;
                // Read after the add so that Redo reinserts at the same slot; for example, a set
                // appended to a tray of three items gives 3.
                _redoIndex = theRibbonTray.Items.IndexOf(_setDescription.Id);
            }
        }


        public override void Undo()
        {
            // ActiveToolBarSetId is assigned before RestoreActiveRibbonSet runs, so the base call
            // follows the snapshot for this direction.
            ActiveToolBarSetId = _undoActiveSetId;
            RestoreActiveRibbonSet();

            // The sorting flag is restored before the removal, the same order Redo uses before its
            // add.
            GuiResources.ResourcesManager.Customizing_ToolBarSetSorting(_ribbonId, _undoSortingEnabled, false);
            GuiResources.ResourcesManager.Customizing_RemoveToolBarSet(_ribbonId, _setDescription.Id, true);
        }


        public override void Redo()
        {
            ActiveToolBarSetId = _redoActiveSetId;
            RestoreActiveRibbonSet();

            GuiResources.ResourcesManager.Customizing_ToolBarSetSorting(_ribbonId, _redoSortingEnabled, false);
            GuiResources.ResourcesManager.Customizing_AddToolBarSet(_ribbonId, _setDescription, _redoIndex, true);
        }


    }
}   // end namespace GuiElements.UICustomization
