using System.IO;
using GuiElements.Common.Shortcuts;
using GuiElements.GuiSettings;
using Xunit;

namespace GuiElements.Tests
{
    [Collection(GuiEnvironmentCollection.Name)]
    public class ShortcutsMapTests
    {
        public ShortcutsMapTests(GuiEnvironment env)
        {
        }

        private static void UserFile(params string[] shortcuts)
        {
            File.WriteAllText(FilePath.ShortcutsFileName, "<shortcuts>" + string.Concat(shortcuts) + "</shortcuts>");
        }

        private static string Current(ShortcutsMap map, string id) => map.GetCurrent(id)?.ToString();

        [Fact]
        public void Saved_user_bindings_are_merged_over_the_defaults_and_saved_back()
        {
            UserFile("<shortcut id='VIEW_ZOOM' current='Ctrl+S' system='False' group='main'/>",
                     "<shortcut id='FILE_OPEN' current='' system='False' group='main'/>",
                     "<shortcut id='UNKNOWN' current='Ctrl+A' system='False' group='main'/>");
            ShortcutsMap map = GuiElements.GuiSettings.GuiSettings.Instance.Shortcuts;

            map.Load();
            map.Save();
            var reloaded = new ShortcutsMap();
            reloaded.Load();

            foreach (ShortcutsMap m in new[] { map, reloaded })
            {
                Assert.Equal("Ctrl+S", Current(m, "VIEW_ZOOM"));
                Assert.Equal("", Current(m, "FILE_SAVE"));
                Assert.Equal("", Current(m, "FILE_OPEN"));
                Assert.Equal("Ctrl+Z", Current(m, "SYS_UNDO"));
                Assert.Null(m.GetCurrent("UNKNOWN"));
            }
            Assert.True(map.IsSystemShortcut(new KeyShortcut("Ctrl+Z")));
            Assert.False(File.Exists(FilePath.ShortcutsFileName + ".bak"));
        }

        [Fact]
        public void System_keys_stay_and_a_damaged_file_is_dropped()
        {
            UserFile("<shortcut id='VIEW_ZOOM' current='Ctrl+Z' system='False' group=''/>",
                     "<shortcut id='SYS_UNDO' current='F5' system='True' group=''/>",
                     "<shortcut id='FILE_OPEN' current='Ctrl+S' system='False' group='other'/>");
            var map = new ShortcutsMap();
            map.Load();
            Assert.Null(map.GetCurrent("VIEW_ZOOM"));
            Assert.Equal("Ctrl+Z", Current(map, "SYS_UNDO"));
            Assert.Equal(("Ctrl+S", "Ctrl+S"), (Current(map, "FILE_OPEN"), Current(map, "FILE_SAVE")));

            UserFile("<shortcut id='FILE_SAVE' current='Ctrl+O'/>");
            map.Load();
            Assert.Equal("Ctrl+S", Current(map, "FILE_SAVE"));
            Assert.False(File.Exists(FilePath.ShortcutsFileName));

            Assert.Equal("Ctrl+Shift+NumPad+", new KeyShortcut("Shift+Ctrl+NumPad+").ToString());
        }

        [Fact]
        public void A_backslash_shortcut_is_read_back_as_the_same_key()
        {
            var saved = new KeyShortcut(System.Windows.Input.Key.Oem5, System.Windows.Input.ModifierKeys.Control);

            Assert.Equal("Ctrl+\\", saved.ToString());
            Assert.Equal(saved, new KeyShortcut(saved.ToString()));
        }
    }
}
