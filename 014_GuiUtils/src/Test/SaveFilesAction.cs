/*
 * A save-files step. It keeps a path list inherited from FilesAction, plus a command number and a
 * filter index. It writes these as the Paths, Command and FilterIndex attributes, and does nothing
 * when played. Paths pass through the base ExpandTemp when read for playback and through
 * SubstituteTemp before being written.
 */
using GuiUtils.Test;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GuiUtils.Test
{
    public class SaveFilesAction : FilesAction, IAction
    {       
        private int _command;
        private int _filterIndex;
        public SaveFilesAction(List<string> pathList, int command, int filterIndex) : base(pathList)
        {
            _command = command;
            _filterIndex = filterIndex;
        }

        public ActionInfo Info { get; set; }

        public List<string> PathListForPlay
        {
            get
            {
                // ExpandTemp is called on every read of this property, before the list is
                // returned.
                ExpandTemp();
                return _pathList;
            }
        }

        public int Command
        {
            get
            {
                return _command;
            }
        }

        public int FilterIndex
        {
            get
            {
                return _filterIndex;
            }
        }

        public void AddToXml(System.Xml.XmlDocument doc)
        {
            // SubstituteTemp runs before _pathList is read, so the attribute holds the list as it
            // is after that call.
            SubstituteTemp();
            System.Xml.XmlNode actionNode = doc.CreateNode(System.Xml.XmlNodeType.Element, this.GetType().Name, string.Empty);
            System.Xml.XmlAttribute pathsAttr = doc.CreateAttribute("Paths");
            string pathAttrValue = string.Empty;
            foreach (var path in _pathList)
            {
                // Each path is followed by ';', so ["a", "b"] gives "a;b;" with a trailing
                // separator, and an empty list gives an empty value.
                pathAttrValue = pathAttrValue + path + ";";
            }
            pathsAttr.Value = pathAttrValue;
            actionNode.Attributes.Append(pathsAttr);
            var commandAttr = doc.CreateAttribute("Command");
            commandAttr.Value = _command.ToString();
            actionNode.Attributes.Append(commandAttr);
            var filterIndexAttr = doc.CreateAttribute("FilterIndex");
            filterIndexAttr.Value = _filterIndex.ToString();
            actionNode.Attributes.Append(filterIndexAttr);

            doc.DocumentElement.AppendChild(actionNode);
        }

        /// <summary>
        /// Playing this step has no effect and always reports success.
        /// </summary>
        public bool Play()
        {
            return true;
        }
    }
}
