/*
 * Snapshots the layout of every toolbar in one toolbar set, the set active when the operation is
 * created, as child ToolBarLayoutOperation entries of a combined operation.
 */
using System.Linq;
using GuiElements.LayoutManager;
using GuiUtils;
using GuiElements.ToolBarTray.Model;
using GuiResources;

namespace GuiElements.UICustomization
{
	internal class ToolBarSetLayoutOperation : CombinedOperation
	{
		private string _setId; //контроллируем изменения для данного сета

		public ToolBarSetLayoutOperation(LayoutManager.LayoutManager layoutManager) : base(layoutManager)
		{
			_setId = LayoutManager?.CurrentDataContext.ToolBarTrayModel.ActiveSet.SetID;
		}


		public void AddUndo()
		{
			UpdateLayoutData();
			ToolBarSetDescription setDescription = ResourcesManager.ResourcesData.GetToolBarSet(_setId);
			if (setDescription != null)
			{
				foreach (string toolBarId in setDescription.Items)
				{
					string id = ToolBarSetModel.GetSegmentUniqueID(setDescription.Id, toolBarId);
					//формируем Имя = toolbarset id и id панели инструментов
					var operation = new ToolBarLayoutOperation(LayoutManager, id, true);
					operation.AddUndo();
					Add(operation);
				}
			}
		}

		public void AddRedo()
		{
			UpdateLayoutData();
			// AddRedo only extends the children that AddUndo created; a toolbar added to the set
			// afterwards gets no entry.
			foreach(var operation in OperationsList.OfType<ToolBarLayoutOperation>())
				operation.AddRedo();
		}
	}
}
