/*
 * Plain serializable holder for four font names, one accent and three numbered colors, each
 * defaulting to an empty string.
 */
namespace GuiResources
{
    using System;

    [Serializable]
    public class ColorFonts
    {
        public string AccentFont { get; set; } = string.Empty;

        public string Color1Font { get; set; } = string.Empty;

        public string Color2Font { get; set; } = string.Empty;

        public string Color3Font { get; set; } = string.Empty;
    }
}
