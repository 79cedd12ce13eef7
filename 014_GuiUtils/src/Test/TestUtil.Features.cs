using System.Xml;

namespace GuiUtils.Test
{
    public static partial class TestUtil
    {
        /// <summary>
        /// The name of one feature of a manifest's testable-features list: its "name" attribute,
        /// or an empty string when it has none.
        /// </summary>
        public static string GetTestableFeatureName(XmlNode featureNode)
        {
            return featureNode.Attributes?["name"]?.Value ?? string.Empty;
        }
    }
}
