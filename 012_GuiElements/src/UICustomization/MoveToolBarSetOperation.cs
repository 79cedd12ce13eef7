/*
 * Records a reordering of toolbar sets within one ribbon tray. The constructor fixes the active
 * set id once. AddUndo and AddRedo are called before and after the move, and each copies the
 * tray's sorting flag and full item order into its own list. Undo and Redo then reapply one of the
 * two snapshots as a whole, sorting flag first and item order second, so no single move is tracked
 * on its own.
 */
using System.Collections.Generic;

using GuiElements.LayoutManager;

namespace GuiElements.UICustomization
{
    internal class MoveToolBarSetOperation : RibbonUndoOperation
    {
        private string        _ribbonId;
        private bool          _undoSortingEnabled;
        private bool          _redoSortingEnabled;
        /// <summary>
        /// Filled by appending and never cleared, so each of AddUndo and AddRedo is meant to run
        /// once per operation; a second call would repeat the ids.
        /// </summary>
        private List<string>  _undoOrder = new List<string>();
        private List<string>  _redoOrder = new List<string>();


        public MoveToolBarSetOperation(string ribbonId, LayoutManager.LayoutManager layoutManager)
            : base(UndoOperationType.MoveToolBarSet)
        {
            _ribbonId = ribbonId;
            LayoutManager = layoutManager;
            // Taken once here, so Undo and Redo both restore the same active set.
            ActiveToolBarSetId = LayoutManager?.CurrentDataContext.LastActiveToolBarSetId;
        }


        public void AddUndo()
        {
            var theRibbonTray = GuiResources.ResourcesManager.ResourcesData.GetToolBarTray(_ribbonId);
            if (theRibbonTray != null)
            {
                _undoSortingEnabled = theRibbonTray.SortingEnabled;
                // Ids are copied into this operation's own list, so later changes to the tray's
                // list do not alter the snapshot; if the tray is not found, the list stays empty.
                foreach (string theItem in theRibbonTray.Items)
                {
                    _undoOrder.Add(theItem);
                }
            }
        }


        public void AddRedo()
        {
            var theRibbonTray = GuiResources.ResourcesManager.ResourcesData.GetToolBarTray(_ribbonId);
            if (theRibbonTray != null)
            {
                _redoSortingEnabled = theRibbonTray.SortingEnabled;
                foreach (string theItem in theRibbonTray.Items)
                {
                    _redoOrder.Add(theItem);
                }
            }
        }


        public override void Undo()
        {
            RestoreActiveRibbonSet();

            GuiResources.ResourcesManager.Customizing_ToolBarSetSorting(_ribbonId, _undoSortingEnabled, false);
            // The whole saved order is passed, and the sorting flag set just before it is the one
            // from the same snapshot.
            GuiResources.ResourcesManager.Customizing_MoveToolBarSet(_ribbonId, _undoOrder, true);
        }


        public override void Redo()
        {
            RestoreActiveRibbonSet();

            GuiResources.ResourcesManager.Customizing_ToolBarSetSorting(_ribbonId, _redoSortingEnabled, false);
            GuiResources.ResourcesManager.Customizing_MoveToolBarSet(_ribbonId, _redoOrder, true);
        }



    }
}   // end namespace GuiElements.UICustomization
