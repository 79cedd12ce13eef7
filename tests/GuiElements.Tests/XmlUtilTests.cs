using System.IO;
using GuiElements.Utils;
using Xunit;

namespace GuiElements.Tests
{
    [Collection(GuiEnvironmentCollection.Name)]
    public class XmlUtilTests
    {
        private readonly GuiEnvironment _env;

        public XmlUtilTests(GuiEnvironment env)
        {
            _env = env;
        }

        [Fact]
        public void A_file_cut_off_before_its_end_tag_opens_as_null()
        {
            string path = GuiEnvironment.Write(Path.Combine(_env.Root, "xmlutil"), "Version.xml", "<version><ui resourcesData='2.0'/>");

            Assert.Null(XmlUtil.OpenXmlFile(path));
        }
    }
}
