/*
 * Enumerations shared by the GUI's layout, docking, drag-and-drop, roaming-window, icon-brush and
 * test-recorder code. Most of them list Undefined or undef first, so a default-initialized value
 * reads as that member.
 */
namespace GuiElements.Common
{
	public enum DocTypeEnum
	{
		Undefined,
		m3d,
		a3d,
		cdw,
		frw,
		kdw,
		spw,
		t3d
	}

	internal enum DockingPermittedType
	{
		/// <summary>
		/// Permitted has the value 0, so a DockingPermittedType left at its default reports docking
		/// as permitted.
		/// </summary>
		Permitted,
		Impossible,
		NotEnoughSpace,
		Forbidden
	}

	internal enum DragObjectType
	{
		Undefined,
		Panel,
		ToolBar,
		Button,
		SetSelector
	}

	public enum IconBrushEnum
	{
		Undefined,
		GreenBrush,
		RedBrush,
		BlueBrush
	}

	public enum LayoutDockEnum
	{
		Undefined,
		Roaming,
		ToolBarTray,
		LeftHub,
		TopHub,
		RightHub,
		BottomHub
	}

	public enum LayoutObjectAdoptionEnum
	{
		Programmatic,
		Drop
	}

	public enum RoamingPositionEnum
	{
		Undefined,
		LeftTop,
		LeftBottom,
		RightTop,
		RightBottom,
		BottomStratched
	}

	public enum RoamingWindowShowPolicy
	{
		undef,
		cursor,
		screen
	}

	public enum TestRecorderEnum
	{
		Rec,
		Playback
	}

	internal enum WndGripEnum
	{
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		BottomLeft
	}
}
