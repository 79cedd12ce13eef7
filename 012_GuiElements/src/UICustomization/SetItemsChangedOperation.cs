/*
 * Records adding a toolbar to a toolbar set, or removing one, so the change can be undone and
 * redone. The constructor keeps the set id and a clone of the toolbar description. AddUndo and
 * AddRedo each capture a SegmentsSetLayoutOperation of the active set, and both must run before
 * Undo or Redo, which read them. Undo and Redo first apply the resource change for the operation
 * type, then restore the captured layout and the active ribbon set, and finally refresh the UI.
 */
using System;
using System.Collections.Generic;
using GuiElements.Common;
using GuiElements.LayoutManager;
using GuiElements.ToolBarTray.Model;
using GuiResources;

namespace GuiElements.UICustomization
{
    internal abstract class SetItemsChangedOperation : RibbonUndoOperation
    {
        private string _setId;
        private ToolBarDescription _toolBarDescription;
        private SegmentsSetLayoutOperation _undoLayoutOperation;
        private SegmentsSetLayoutOperation _redoLayoutOperation;

        public SetItemsChangedOperation(string setId, ToolBarDescription toolBarDescription, UndoOperationType operationType, LayoutManager.LayoutManager layoutManager) : base(operationType)
        {
            if (layoutManager != null)
            {
                LayoutManager = layoutManager;
                ActiveToolBarSetId = layoutManager.CurrentDataContext.LastActiveToolBarSetId;
            }
            if (toolBarDescription != null)
            {
                // The description is cloned so that later edits to the caller's copy do not change
                // what undo and redo re-add. AddToolBar and RemoveToolBar require it to be
                // non-null.
                _toolBarDescription = toolBarDescription.Clone();
            }
            _setId = setId;
        }

        public void AddUndo()
        {
            _undoLayoutOperation = new SegmentsSetLayoutOperation(LayoutManager);
            _undoLayoutOperation.IsNestedOperation = true;
            _undoLayoutOperation.AddUndo();
        }

        public void AddRedo()
        {
            _redoLayoutOperation = new SegmentsSetLayoutOperation(LayoutManager);
            _redoLayoutOperation.IsNestedOperation = true;
            // This snapshot is captured the same way as the undo snapshot, and Redo later applies
            // it through its Undo call, returning the layout to this state.
            _redoLayoutOperation.AddUndo();
        }

        public override void Undo()
        {
            if (Type == UndoOperationType.AddToolBarOperation)
            {
                RemoveToolBar();
            }
            else if (Type == UndoOperationType.RemoveToolBarOperation)
            {
                AddToolBar(new Common.LayoutParameters());
            }

            // For operation types other than add and remove, only this layout restore and the
            // refresh below run.
            _undoLayoutOperation.Undo();
            RestoreActiveRibbonSet();

            ResourcesManager.UpdateUI();
        }

        public override void Redo()
        {
            if (Type == UndoOperationType.AddToolBarOperation)
            {
                AddToolBar(new Common.LayoutParameters());
            }
            else if (Type == UndoOperationType.RemoveToolBarOperation)
            {
                RemoveToolBar();
            }

            _redoLayoutOperation.Undo();
            RestoreActiveRibbonSet();

            ResourcesManager.UpdateUI();
        }

        public void AddToolBar(LayoutParameters layoutParams)
        {
            // The description is registered only when no toolbar with its id exists yet, so a
            // toolbar still known to the resources is reused.
            if (ResourcesManager.ResourcesData.GetToolBar(_toolBarDescription.Id) == null)
            {
                ResourcesManager.ResourcesData.AddToolBar(_toolBarDescription);
            }
            ResourcesManager.ResourcesData.GetToolBarSet(_setId).AddToolBar(_toolBarDescription.Id);

            var layoutObjectRepresentaiive = new LayoutObjectRepresentative(ToolBarSetModel.GetSegmentUniqueID(_setId, _toolBarDescription.Id), _toolBarDescription.AppId, layoutParams, layoutParams, true, null);
            LayoutManager.LayoutData.Add(layoutObjectRepresentaiive);
        }

        public void RemoveToolBar()
        {
            ResourcesManager.ResourcesData.GetToolBarSet(_setId).RemoveToolBar(_toolBarDescription.Id);
            LayoutManager.LayoutData.Remove(ToolBarSetModel.GetSegmentUniqueID(_setId, _toolBarDescription.Id));

            var toolBar = ResourcesManager.ResourcesData.GetToolBar(_toolBarDescription.Id);
            // Only user toolbars are deleted from the resources. Other toolbars stay registered
            // and are just taken out of the set.
            if (toolBar != null && toolBar.UserToolBar)
            {
                ResourcesManager.ResourcesData.RemoveToolBar(_toolBarDescription.Id);
            }
        }
    }
}
