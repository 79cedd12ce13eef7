/*
 * Enumerations for mirror reflection cover which components, the insertion way, tree item state
 * and result, all as uint. MirrorReflectionComponent alone gives explicit values, 0 to 2.
 */
namespace GuiElements.Trees
{
	public enum MirrorReflectionComponent : uint
	{
		All = 0,
		AllExceptLibrary = 1,
		Library = 2
	}

	public enum MirrorReflectionInsertWay : uint
	{
		None, 
		Mirror, 
		Symmetric
	}
                              
	public enum MirrorReflectionTreeItemState : uint
	{
		Normal,
		ParentItem,
		HasMirrorExecution,
		NonSymmetricComponent
	}

	public enum MirrorReflectionResult : uint
	{
		None,
		MirrorExecution,
		SaveToFile,
		MirrorView
	}
}
