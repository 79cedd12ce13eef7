using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// Replays a version header: applies the recorded options to the running test and resaves the
    /// scenario, migrating old entries through ResaveFunction.
    /// </summary>
    class VersionAction : GuiUtils.Test.IAction
    {
        public VersionAction(string uiOptions, string workAreaOptions) 
        {
            _uiOptions = uiOptions;
            // A null work-area option string is stored as empty so the options object never
            // receives null.
            _workAreaOptions = (workAreaOptions == null) ? string.Empty : workAreaOptions;
        }
        #region IAction Members
        public ActionInfo Info { get; set; }

        /// <summary>
        /// Writes nothing, so the resaved document holds no VersionAction element of its own.
        /// </summary>
        public void AddToXml(XmlDocument doc)
        {            
        }
        
        public bool Play()
        {
            Player.Instance.Test.Options = TestOptions.GetOptionsFromString(_uiOptions);
            Player.Instance.Test.Options.WorkAreaOptions = _workAreaOptions;
            // The resave callback must be set before Save so the migration runs during this save.
            Player.Instance.Test.ResaveFunc = ResaveFunction;
            Player.Instance.Test.Save(true);
            return true;
        }

        /// <summary>
        /// Copies every top-level child of the old document into the new one, in order, rewriting
        /// OnlySnapshotAction as SnapshotAction and dropping VersionAction elements.
        /// </summary>
        private void ResaveFunction(XmlDocument newDoc, XmlDocument oldDoc)
        {
            XmlElement oldDocElement = oldDoc.DocumentElement;
            XmlNode newDocElement = newDoc.DocumentElement;
            foreach (XmlNode childNode in oldDocElement.ChildNodes)
            {
                if (childNode.Name == "OnlySnapshotAction")
                {
                    // Throws if an OnlySnapshotAction element lacks a SnapshotPath attribute.
                    string snapshotAction = childNode.Attributes["SnapshotPath"].Value;
                    XmlNode newSnapNode = newDoc.CreateNode(XmlNodeType.Element, "SnapshotAction", string.Empty);
                    XmlAttribute newSnapAttr = newDoc.CreateAttribute("SnapshotPath");
                    newSnapAttr.Value = snapshotAction;
                    newSnapNode.Attributes.Append(newSnapAttr);
                    newDocElement.AppendChild(newSnapNode);
                }
                else if (childNode.Name != "VersionAction") 
                {
                    // ImportNode is required because a node from another XmlDocument cannot be
                    // appended directly.
                    XmlNode imported = newDocElement.AppendChild(newDoc.ImportNode(childNode, true));
                }
            }
        }
        #endregion

        private string _uiOptions;
        private string _workAreaOptions;
    }
}
