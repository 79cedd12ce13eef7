/*
 * Holds one process-wide settings proxy that any code can replace. It starts as an in-memory
 * FakeProxy whose theme properties just store values and whose highlight and scale stay at their
 * enum defaults.
 */
using GuiThemes.SettingsProxy;

namespace GuiThemes
{
    public static class AppSettings
    {
        static AppSettings()
        {
            Proxy = new FakeProxy();
        }

        public static ISettingsProxy Proxy { get; set; }
    }

    class FakeProxy : ISettingsProxy
    {
        public ThemeEnum CurrentTheme { get; set; }
        public ThemeEnum InternalTheme { get; set; }
        public ThemeEnum PrevSessionTheme { get; set; }
        public HighlightColorEnum CurrentHighlight { get; }
        public ScaleModeEnum CurrentScale { get; }
    }
}
