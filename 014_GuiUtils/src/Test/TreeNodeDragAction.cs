using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// Starts a tree-node drag from the centre of the element with the given Uid.
    /// </summary>
    internal class TreeNodeDragAction : IAction
    {
        private string _uid;
        public TreeNodeDragAction(string uid)
        {
            _uid = uid;
        }

        public ActionInfo Info { get; set; }

        public bool Play()
        {
            var control = TestUtil.FindElementEverywhere(_uid);
            var point = new System.Windows.Point();
            point = control.PointToScreen(point);
            // Centre is the top-left screen point plus half the render size, e.g. (100,50) with
            // size 40x20 gives (120,60).
            WinAPI.SetCursorPos((int)(point.X + control.RenderSize.Width * 0.5), (int)(point.Y + control.RenderSize.Height * 0.5));
            Player.Instance.DragTreeNode(_uid);
            return true;
        }

        public void AddToXml(XmlDocument doc)
        {
            XmlNode actionNode = doc.CreateNode(XmlNodeType.Element, GetType().Name, string.Empty);
            XmlAttribute actionNodeUidAttr = doc.CreateAttribute("Uid");
            actionNodeUidAttr.Value = _uid;
            actionNode.Attributes.Append(actionNodeUidAttr);
            XmlElement actionsNode = doc.DocumentElement;
            actionsNode.AppendChild(actionNode);
        }
    }
}
