/*
 * Exposes theme settings: three read-write theme values, plus read-only highlight color and scale
 * mode.
 */
namespace GuiThemes.SettingsProxy
{
    public interface ISettingsProxy
    {
        ThemeEnum CurrentTheme { get; set; }
        ThemeEnum InternalTheme { get; set; }

        ThemeEnum PrevSessionTheme { get; set; }
        HighlightColorEnum CurrentHighlight { get; }
        ScaleModeEnum CurrentScale { get; }
    }
}
