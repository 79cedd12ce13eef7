/*
 * Makes the removal of a toolbar from a toolbar set undoable. Undo re-adds a copy of the toolbar
 * and Redo removes it again; each then replays an optional layout snapshot and refreshes the
 * ribbon.
 */
using GuiElements.LayoutManager;
using GuiResources;
using GuiUtils;
using RibbonTabDescription = GuiResources.RibbonTabDescription;
using ToolBarDescription = GuiResources.ToolBarDescription;

namespace GuiElements.UICustomization
{
	internal class RemoveToolBarOperation : RibbonUndoOperation
	{
		private string _setId;
		private ToolBarDescription _toolBarDescription;
		private ToolBarSetLayoutOperation _undoLayoutOperation;
		private ToolBarSetLayoutOperation _redoLayoutOperation;
		
		public RemoveToolBarOperation(string setId, string toolBarId, LayoutManager.LayoutManager layoutManager)
			: base(UndoOperationType.RemoveToolBarOperation)
		{
			ToolBarDescription toolBarDescription = ResourcesManager.ResourcesData.GetToolBar(toolBarId);
			// Fields stay null unless the set id is non-empty, the toolbar exists and a layout
			// manager is given; the clone keeps the toolbar as it is now, for Undo.
			if (!string.IsNullOrEmpty(setId) && toolBarDescription != null && layoutManager != null)
			{
				LayoutManager = layoutManager;
				ActiveToolBarSetId = layoutManager?.CurrentDataContext?.LastActiveToolBarSetId;
				_toolBarDescription = toolBarDescription.Clone();
				_setId = setId;
			}
		}


		/// <summary>
		/// Both snapshots are nested, so Undo and Redo here do the ribbon-set restore and UI
		/// refresh; a snapshot that was never captured is skipped.
		/// </summary>
		public void AddUndo()
		{
			_undoLayoutOperation = new ToolBarSetLayoutOperation(LayoutManager);
			_undoLayoutOperation.IsNestedOperation = true;
			_undoLayoutOperation.AddUndo();
		}

		public void AddRedo()
		{
			_redoLayoutOperation = new ToolBarSetLayoutOperation(LayoutManager);
			_redoLayoutOperation.IsNestedOperation = true;
			_redoLayoutOperation.AddUndo();
		}
		public override void Undo()
		{
			ResourcesManager.Customizing_AddToolBar(_setId, _toolBarDescription, LayoutManager);
			_undoLayoutOperation?.Undo();
			RestoreActiveRibbonSet();
			ResourcesManager.UpdateUI();
		}

		public override void Redo()
		{
			ResourcesManager.Customizing_RemoveToolBar(_setId, _toolBarDescription?.Id, LayoutManager);
			_redoLayoutOperation?.Undo();
			RestoreActiveRibbonSet();
			ResourcesManager.UpdateUI();
		}
	}
}
