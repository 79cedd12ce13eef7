using System.Windows.Controls;
namespace GuiElements.ToolBarTray
{
	public class ShrinkableTray : Panel { }
	public class ShrinkableSegment : BaseSegment { }
}
