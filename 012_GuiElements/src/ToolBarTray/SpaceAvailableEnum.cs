/*
 * Whether space is available, and which segment change is needed when it is not.
 */
namespace GuiElements.ToolBarTray
{
	internal enum SpaceAvailableEnum
	{
		No,
		Yes,
		NeedFitSegment,
		NeedExpandSegment
	}
}
