using System;
using System.Windows;
using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// Finishes a tree-node drag by dropping onto the centre of the element with the given Uid.
    /// </summary>
    internal class TreeNodeDropAction : IAction
    {
        private string _uid;
        public TreeNodeDropAction(string uid)
        {
            _uid = uid;
        }

        public ActionInfo Info { get; set; }

        public bool Play()
        {            
            var control = TestUtil.FindElementEverywhere(_uid);
            var point = control.GetCenter();
            WinAPI.SetCursorPos(point.X, point.Y);
            Player.Instance.DropTreeNode(_uid);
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

        private void MouseMove(int x, int y)
        {
            WinAPI.INPUT Input = new WinAPI.INPUT();
            Input.Type = 0;
            Input.Data.Mouse.Flags = 0x8001;  // absolute move
            // Absolute SendInput coordinates use 0..65535 across the screen; with integer division
            // a 1920-pixel width gives 34 per pixel.
            Input.Data.Mouse.X = x * (65536 / WinAPI.GetSystemMetrics(WinAPI.SystemMetric.SM_CXSCREEN));
            Input.Data.Mouse.Y = y * (65536 / WinAPI.GetSystemMetrics(WinAPI.SystemMetric.SM_CYSCREEN));
            WinAPI.INPUT[] InputList = new WinAPI.INPUT[1] { Input };
            WinAPI.SendInput((uint)InputList.Length, InputList, System.Runtime.InteropServices.Marshal.SizeOf(Input));
            TestUtil.Wait();
        }
    }
}
