/*
 * Groups several undo operations into one step: children are marked nested and replayed together,
 * and only a group that is not itself nested restores the active ribbon set and refreshes the UI.
 */
using System.Collections.Generic;
using GuiElements.LayoutManager;
using GuiElements.ToolBarTray.Model;
using GuiResources;
using GuiUtils;


namespace GuiElements.UICustomization
{
	internal class CombinedOperation : RibbonUndoOperation
	{
		readonly List<RibbonUndoOperation> _operationsList = new List<RibbonUndoOperation>();

		public CombinedOperation(LayoutManager.LayoutManager layoutManager) : base(UndoOperationType.CombinedOperation)
		{
			LayoutManager = layoutManager;
			// Recorded at creation; null when no layout manager is given.
			ActiveToolBarSetId = LayoutManager?.CurrentDataContext.LastActiveToolBarSetId;
		}

		public IReadOnlyList<RibbonUndoOperation> OperationsList => _operationsList;


		public void Add(RibbonUndoOperation operation)
		{
			operation.IsNestedOperation = true;
			_operationsList.Add(operation);
		}

		public override void Undo()
		{
			// Children are undone in reverse of the order they were added.
			for (int i = _operationsList.Count - 1; i >= 0; i--)
				_operationsList[i].Undo();
			
			if (!IsNestedOperation)
			{
				RestoreActiveRibbonSet();
				ResourcesManager.UpdateUI();
			}
		}

		/// <summary>
		/// Replays children in the order they were added, the reverse of Undo.
		/// </summary>
		public override void Redo()
		{
			foreach (var operation in _operationsList)
				operation.Redo();
			if (!IsNestedOperation)
			{
				RestoreActiveRibbonSet();
				ResourcesManager.UpdateUI();
			}
		}
	}
}
