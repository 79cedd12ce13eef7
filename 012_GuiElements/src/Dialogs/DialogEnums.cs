/*
 * Dialog command kinds and resize directions. ResizeDirection starts at 1, so its default value of
 * 0 names no member.
 */
namespace GuiElements.Dialogs
{
	internal enum DialogCommandEnum
	{
		Cancel,
		Affirmative,
		Negative,
		Close
	}

	public enum ResizeDirection
	{
		Left = 1,
		Right = 2,
		Top = 3,
		TopLeft = 4,
		TopRight = 5,
		Bottom = 6,
		BottomLeft = 7,
		BottomRight = 8
	}
}
