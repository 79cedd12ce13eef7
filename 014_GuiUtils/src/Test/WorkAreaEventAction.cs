/*
 * A recorded test action for a work-area event. It keeps the raw event text, writes it as CDATA
 * inside an element named after the runtime type under the document's root, and on playback passes
 * it to the player and always reports success.
 */
using System.Xml;
using System.Windows;

namespace GuiUtils.Test
{
    public class WorkAreaEventAction : IAction
    {
        private string _eventInfo;

        public WorkAreaEventAction(string eventInfo)
        {
            _eventInfo = eventInfo;
        }

        public ActionInfo Info { get; set; }

        public void AddToXml(XmlDocument doc)
        {
            // Named by GetType, so subclasses write their own element name; the document must
            // already have a root element for the append below.
            XmlNode node = doc.CreateNode(XmlNodeType.Element, this.GetType().Name, string.Empty);
            // CDATA keeps the event text as written, without escaping its markup characters.
            XmlCDataSection data = doc.CreateCDataSection(_eventInfo);
            node.AppendChild(data);
            doc.DocumentElement.AppendChild(node);
        }

        public bool Play()
        {
            Player.Instance.WorkAreaClick(_eventInfo);
            return true;
        }
    }
}
