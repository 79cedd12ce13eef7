using System.ComponentModel;

namespace GuiThemes
{
    public enum HighlightColorEnum
    {
        [Description("Turquoise")]
        Turquoise,
        [Description("Violet")]
        Violet,
        [Description("Green")]
        Green,
        [Description("Orange")]
        Orange,
        /// <summary>
        /// Members number implicitly from 0, so adding a colour before Undefined renumbers it.
        /// </summary>
        [Description("Undefined")]
        Undefined,
        /// <summary>
        /// Appended after Undefined so that stored numbers keep their meaning.
        /// </summary>
        [Description("White")]
        White,
        [Description("Standard")]
        Standard
    }
}
