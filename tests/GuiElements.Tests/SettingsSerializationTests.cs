using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.Trees;
using GuiThemes;
using Xunit;

namespace GuiElements.Tests
{
    [Collection(GuiEnvironmentCollection.Name)]
    public class SettingsSerializationTests
    {
        public SettingsSerializationTests(GuiEnvironment env)
        {
        }

        [Fact]
        public void Settings_are_saved_to_their_files_and_read_back()
        {
            Settings.Deserialize();
            Assert.Equal("en-US", Settings.Language);
            Assert.Equal(ThemeEnum.Light, Settings.Theme);

            Settings.Theme = ThemeEnum.Dark;
            Settings.Highlight = HighlightColorEnum.White;
            Settings.SaveLatestCommand = true;
            Settings.Serialize();
            Settings.Theme = ThemeEnum.Light;
            Settings.Deserialize();

            Assert.Equal((ThemeEnum.Dark, HighlightColorEnum.White, true), (Settings.Theme, Settings.Highlight, Settings.SaveLatestCommand));
            Assert.Equal("en-US", Settings.Language);
            Assert.False(File.Exists(FilePath.ThemeFileName + ".bak"));
        }

        [Fact]
        public void A_damaged_settings_file_is_deleted_and_its_default_used()
        {
            File.WriteAllText(FilePath.ThemeFileName, "<theme>Purple</theme>");
            File.WriteAllText(FilePath.ScaleFileName, "<scale");

            Settings.Deserialize();

            Assert.Equal(ThemeEnum.Light, Settings.Theme);
            Assert.Equal(ScaleModeEnum.Default, Settings.Scale);
            Assert.False(File.Exists(FilePath.ThemeFileName));
            Assert.False(File.Exists(FilePath.ScaleFileName));
        }

        private class Panel : BaseModel, IMenuProvider, ILayoutObject
        {
            public Panel(params bool[] states)
            {
                MenuItems = new ReadOnlyObservableCollection<MenuItem>(new ObservableCollection<MenuItem>(
                    states.Select((s, i) => new MenuItem { Command = new CommandParams(273, 10u + (uint)i, 0, "", MessageTargetEnum.window), IsChecked = s })
                          .Append(new MenuItem { IsChecked = true })));
            }

            public ReadOnlyObservableCollection<MenuItem> MenuItems { get; }
            public string LayoutObjectID { get; set; } = "TreePanel";
            public bool[] States => MenuItems.Select(i => i.IsChecked).ToArray();
        }

        [Fact]
        public void Panel_menu_check_states_are_kept_per_document_type_and_panel()
        {
            File.Delete(FilePath.PanelSettingsPath);
            PanelSettingsSerializer.Serialize(new Panel(true, false), "part");
            PanelSettingsSerializer.Serialize(new Panel(false, true), "assembly");
            PanelSettingsSerializer.Serialize(new Panel(false, false) { LayoutObjectID = "Groups" }, "part");
            PanelSettingsSerializer.Serialize(new Panel(false, true, true), "part");

            var part = new Panel(true, true, false);
            PanelSettingsSerializer.Deserialize(part, "part");
            var assembly = new Panel(true, false, false);
            PanelSettingsSerializer.Deserialize(assembly, "assembly");
            var drawing = new Panel(true, false);
            PanelSettingsSerializer.Deserialize(drawing, "drawing");

            Assert.Equal(new[] { false, true, true, true }, part.States);
            Assert.Equal(new[] { false, true, false, true }, assembly.States);
            Assert.Equal(new[] { true, false, true }, drawing.States);
        }

        [Fact]
        public void A_damaged_panel_settings_file_is_rebuilt()
        {
            File.WriteAllText(FilePath.PanelSettingsPath, "<PanelSettings><DocType");
            var panel = new Panel(false);
            PanelSettingsSerializer.Deserialize(panel, "part");
            Assert.Equal(new[] { false, true }, panel.States);

            PanelSettingsSerializer.Serialize(new Panel(true), "part");
            PanelSettingsSerializer.Deserialize(panel, "part");
            Assert.Equal(new[] { true, true }, panel.States);
        }
    }
}
