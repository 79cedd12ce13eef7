/*
 * Records showing or hiding a toolbar set in a ribbon tray by taking snapshots of the tray's item
 * order. AddUndo and AddRedo are called before and after the change, and each copies the tray's
 * ids into its own list. The active set id is fixed once in the constructor. Undo and Redo both
 * make the same visibility call for the set with false and then reapply one of the two item-order
 * snapshots, so the direction is decided only by which list is passed.
 */
using System.Collections.Generic;

using GuiElements.LayoutManager;

namespace GuiElements.UICustomization
{
    internal class ToolBarSetVisibilityChangedOperation : RibbonUndoOperation
    {
        private string        _ribbonId;
        private string        _setId;
        /// <summary>
        /// Appended to and never cleared, so AddUndo is meant to run once per operation; if the
        /// tray is not found, the list stays empty and Undo passes that empty list on.
        /// </summary>
        private List<string>  _undoOrder = new List<string>();
        private List<string>  _redoOrder = new List<string>();


        public ToolBarSetVisibilityChangedOperation(string ribbonId, string setId, LayoutManager.LayoutManager layoutManager)
            : base(UndoOperationType.ToolBarSetVisibilityChanged)
        {
            LayoutManager = layoutManager;
            // Taken once here, so Undo and Redo both restore the same active set.
            ActiveToolBarSetId = LayoutManager?.CurrentDataContext.LastActiveToolBarSetId;
            _ribbonId = ribbonId;
            _setId = setId;
        }


        public void AddUndo()
        {
            var theRibbonTray = GuiResources.ResourcesManager.ResourcesData.GetToolBarTray(_ribbonId);
            if (theRibbonTray != null)
            {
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
                foreach (string theItem in theRibbonTray.Items)
                {
                    _redoOrder.Add(theItem);
                }
            }
        }


        public override void Undo()
        {
            RestoreActiveRibbonSet();

            // The visibility call comes first and the saved order is applied after it; Redo
            // repeats this same sequence with its own list.
            GuiResources.ResourcesManager.Customizing_ToolBarSetVisibility(_ribbonId, _setId, false);
            GuiResources.ResourcesManager.Customizing_MoveToolBarSet(_ribbonId, _undoOrder, true);
        }


        public override void Redo()
        {
            RestoreActiveRibbonSet();

            GuiResources.ResourcesManager.Customizing_ToolBarSetVisibility(_ribbonId, _setId, false);
            GuiResources.ResourcesManager.Customizing_MoveToolBarSet(_ribbonId, _redoOrder, true);
        }


    }
}   // end namespace GuiElements.UICustomization
