using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// Per-action playback flags attached to every recorded action.
    /// </summary>
    public class ActionInfo
    {
        public ActionInfo()
        {
        }

        /// <summary>
        /// Keeps the scenario element the action was read from or will be written as.
        /// </summary>
        public ActionInfo(XmlNode actionNode)
        {
            ActionNode = actionNode;
        }

        /// <summary>
        /// Parses one element given as XML text, e.g. "&lt;MouseAction Uid=\"a\" /&gt;".
        /// </summary>
        public ActionInfo(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            ActionNode = doc.DocumentElement;
        }

        /// <summary>
        /// Marks the action the slow-motion player will play next; TestableWindow looks it up to
        /// replace it.
        /// </summary>
        public bool IsPlayNext { get; set; }

        public XmlNode ActionNode { get; private set; }
    }
}
