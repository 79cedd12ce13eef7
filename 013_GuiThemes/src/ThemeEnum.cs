using System.ComponentModel;

namespace GuiThemes
{
	public enum ThemeEnum
    {
		[Description("Light")]
        Light,
		[Description("Dark")]
        Dark,
		/// <summary>
		/// Unlike the other theme enums, ThemeEnum has no Undefined member.
		/// </summary>
		[Description("Auto")]
        Auto,
		/// <summary>
		/// Names the callers use, appended so that stored numbers keep their meaning: System
		/// follows the system setting, like Auto.
		/// </summary>
		[Description("System")]
		System = Auto,
		[Description("Default")]
		Default,
		[Description("Blue")]
		Blue,
    }
}
