using System.IO;
using GuiResources;
using Xunit;

namespace GuiElements.Tests
{
    [Collection(GuiEnvironmentCollection.Name)]
    public class ResourcesDataMergeTests
    {
        private readonly GuiEnvironment _env;

        public ResourcesDataMergeTests(GuiEnvironment env)
        {
            _env = env;
        }

        [Fact]
        public void Merging_an_additional_resource_file_keeps_its_context_panels()
        {
            // An additional *.bin beside the default resources, as LoadDefault reads and merges it.
            var additional = new ResourcesData();
            additional.AddContextPanel(new ContextPanelDescription("addon_panel", "addon"));
            string file = Path.Combine(_env.Root, "merge", "addon.bin");
            additional.Serialize(file);

            ResourcesData merged = null;
            Assert.True(ResourcesData.Deserialize(file, ref merged));
            var data = new ResourcesData();
            data.AddContextPanel(new ContextPanelDescription("main_panel", "Braverio"));
            data.Merge(merged);

            Assert.NotNull(data.GetContextPanel("main_panel"));
            Assert.Equal("addon", data.GetContextPanel("addon_panel")?.AppId);
        }
    }
}
