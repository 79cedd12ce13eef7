using System.IO;
using System.Linq;
using GuiElements.ToolBarTray.Model;
using GuiResources;
using Xunit;

namespace GuiElements.Tests
{
    [Collection(GuiEnvironmentCollection.Name)]
    public class ResourceParserTests
    {
        private readonly GuiEnvironment _env;

        public ResourceParserTests(GuiEnvironment env)
        {
            _env = env;
        }

        [Fact]
        public void Ui_description_xml_is_parsed_into_commands_groups_menus_and_contexts()
        {
            ResourcesData data = ResourcesManager.ResourcesData;
            Assert.True(_env.BraverioParsed);
            Assert.True(_env.AddonParsed);

            CommandDescription save = data.GetCommand("FILE_SAVE");
            Assert.Equal("Сохранить", save.Header);
            Assert.Equal("Ctrl+S", save.HotKey);
            Assert.Equal("main", save.HotKeyGroup);
            Assert.Null(data.GetCommand("NO_TITLE"));
            Assert.Equal(new[] { "FILE_SAVE", "FILE_OPEN" }, data.GetCommandsGroup("FILE_GROUP").Items);
            Assert.True(data.GetCommand("SYS_UNDO").IsSystemHotKey);

            MenuDescription menu = data.GetMenu("MAIN");
            Assert.Null(menu.Items[2].Id);
            Assert.Equal("VIEW_ZOOM", menu.Items.Single(i => i.SubMenuHeader == "Вид").Items[0].Id);

            CommandContext doc = data.CommandSource.ContextList.GetContext("doc");
            Assert.Equal(new[] { "FILE_SAVE", "FILE_OPEN", "VIEW_ZOOM", "SYS_UNDO" }, doc.CommandIds);
            Assert.Equal(new[] { "MAIN" }, doc.RelatedMenuIds);
            Assert.NotNull(data.CommandSource.ContextList.GetContext(CommandContext.UtilsContextId));
            Assert.Contains("SYS_UNDO", data.CommandSource.ContextList.CumulativeContext.CommandIds);

            CommandDescription part = data.GetCommand("addon_12");
            Assert.Equal((12u, "addon", "Создаёт деталь"), (part.RealCommandId, part.AppId, part.Description));
            Assert.Equal("Дополнение", data.CommandSource.ContextList.GetContext("addon").Title);
            Assert.Equal(_env.AddonPath, AppPaths.Instance.GetAppPath("addon"));
            Assert.Contains("FILE_SAVE", File.ReadAllText(Path.Combine(_env.Root, "log", "allCommands.xml")));
        }

        [Fact]
        public void The_cached_description_takes_the_host_command_numbers_when_loaded()
        {
            string cache = Path.Combine(_env.Root, "cache", "ResourcesData.bin");
            ResourcesManager.ResourcesData.Serialize(cache);
            ResourcesManager.RealCommands["VIEW_ZOOM"] = new RealCommand { Id = "VIEW_ZOOM", Cmd = 103, IsAvailable = false };

            ResourcesData loaded = null;
            Assert.True(ResourcesData.LoadCustomized(ref loaded, cache));

            CommandDescription zoom = loaded.GetCommand("VIEW_ZOOM");
            Assert.Equal((103u, false), (zoom.RealCommandId, zoom.IsAvailable));
            CommandDescription undo = loaded.GetCommand("SYS_UNDO");
            Assert.Equal((0u, true), (undo.RealCommandId, undo.IsAvailable));
        }

        [Fact]
        public void Incomplete_resources_fail_the_parse()
        {
            string dir = Path.Combine(_env.Root, "broken");
            GuiEnvironment.Write(dir, "commands/c.xml", "<commands><command id='A' title='A'/></commands>");
            // No tool bar, menu or context folders.
            Directory.CreateDirectory(Path.Combine(dir, "log"));
            Assert.False(ResourceParser.ParseBraverioResource(dir, Path.Combine(dir, "log"), new ResourcesData()));
            Assert.Contains("Парсинг ресурсов не завершен", File.ReadAllText(Path.Combine(dir, "log", "log.txt")));

            string app = GuiEnvironment.Write(dir, "untitled.xml", "<app id='untitled'><appCommand id='1' title='A'/></app>");
            var data = new ResourcesData();
            Assert.False(ResourceParser.ParseApplicationResource(Path.ChangeExtension(app, "rtw"), data));
            Assert.Null(data.GetCommand("untitled_1"));
        }

        [Fact]
        public void An_application_description_with_a_damaged_tail_is_not_loaded()
        {
            string dir = Path.Combine(_env.Root, "damaged");
            string app = GuiEnvironment.Write(dir, "damaged.xml", "<app id='damaged' title='D'><appCommand id='1' title='A'/></app><app");
            var data = new ResourcesData();

            Assert.False(ResourceParser.ParseApplicationResource(Path.ChangeExtension(app, "rtw"), data));
            Assert.Null(data.GetCommand("damaged_1"));
        }
    }
}
