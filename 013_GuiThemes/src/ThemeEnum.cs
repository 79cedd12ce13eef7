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
    }
}
