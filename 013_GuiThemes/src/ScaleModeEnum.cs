using System.ComponentModel;

namespace GuiThemes
{
	public enum ScaleModeEnum
	{
		[Description("Default")]
		Default,
		[Description("Middle")]
		Middle,
		[Description("Large")]
		Large,
        /// <summary>
        /// Undefined is positional; members inserted before it shift its number.
        /// </summary>
        [Description("Undefined")]
        Undefined,
        /// <summary>
        /// Appended after Undefined so that stored numbers keep their meaning.
        /// </summary>
        [Description("scale_150")]
        scale_150
    }
}
