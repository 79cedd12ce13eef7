/*
 * Configures the zones variant of the feature tree: visibility mode is on, a checked
 * visibility-mode toggle is inserted first in the menu, search is off, and it never reports itself
 * as a rollback tree.
 */
namespace GuiElements.ApplicationModels
{
	public sealed class ZonesTreeModel : FeatureTreeModel
	{
		public ZonesTreeModel()
			: base(TreeKindEnum.ZonesTree)
		{
            layoutObjectID = "LOBJ_ZONES_TREE"; 
			isVisibilityModeEnabled = true;
			menuVisibilityMode = new Common.Models.MenuItem
			{
				Command = new Commands.WpfCommandParams((uint)MENU_ID_VISIBILITY_MODE, 0, ""),
				Text = Localization.Provider.Utils.LocText(Properties.Resources.FeatureTree_MenuAttrVisibility, "Braverio"),
				CheckStyle = Common.Models.MenuItemStyleEnum.Checkable,
				IsChecked = isVisibilityModeEnabled
			};
			InsertMenuItem(0, menuVisibilityMode);
			// The handler is attached after IsChecked is set, so the initial state raises nothing.
			menuVisibilityMode.PropertyChanged += VisibilityModeMenu_PropertyChanged;

			EnableSearch = false;

		}

		public override bool IsRollbackTree { get { return false; } }
	}
}
