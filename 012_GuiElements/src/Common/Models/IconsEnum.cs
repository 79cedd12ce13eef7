namespace GuiElements.Common.Models
{
	/// <summary>
	/// Glyphs of the auxiliary tool bar's buttons (TEST_AuxModel), as code points of the icon font.
	/// No code point is given anywhere in the sources: the names follow in declaration order.
	/// </summary>
	public enum IconsEnum
	{
		Wrench,
		Settings,
		Info,
		QuestionCircle,
		Exit
	}
}
