using System.IO;
using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// Records a fresh reference snapshot instead of comparing: writes it into the scenario
    /// directory and the report directory.
    /// </summary>
    class OnlySnapshotAction : GuiUtils.Test.IAction
    {
        public OnlySnapshotAction(string snapshotPath)
        {
            _snapshotPath = snapshotPath;
        }
        #region IAction Members
        public ActionInfo Info { get; set; }

        public void AddToXml(XmlDocument doc)
        {
            // Saved as a SnapshotAction element, so later runs compare against the snapshot
            // recorded here.
            XmlNode snapNode = doc.CreateNode(XmlNodeType.Element, typeof(SnapshotAction).Name, string.Empty);
            XmlAttribute snapAttr = doc.CreateAttribute("SnapshotPath");
            snapAttr.Value = _snapshotPath.ToString();
            snapNode.Attributes.Append(snapAttr);
            XmlElement actionsNode = doc.DocumentElement;
            actionsNode.AppendChild(snapNode);
        }

        public bool Play()
        {
            Player player = Player.Instance;
            _playSnapshotPath = System.IO.Path.Combine(Player.Instance.ReportDir, _snapshotPath);
            _recSnapshotPath = System.IO.Path.Combine(Player.Instance.Test.AllCasesDir, _snapshotPath);
            // Both directories are wiped first so no files from an earlier snapshot remain.
            DeleteAllOldSnapshots();
            TestUtil.MoveAwayMouseFromControl();
            VisualTree.TakeSnapshot(player.MainWindow, _recSnapshotPath, player.Test.Options, true);
            // The report copy is taken after the snapshot is written into the scenario directory.
            TestUtil.CopyDir(_recSnapshotPath, _playSnapshotPath, true, "*.*");
            TestUtil.Screenshot(_playSnapshotPath, "Screenshot.png");
            CopyScreenshot();
            return true;
        }

        /// <summary>
        /// The screenshot from the report directory is copied to the originals subfolder and to the
        /// scenario directory, overwriting existing files.
        /// </summary>
        private void CopyScreenshot()
        {
            string sourceScreenshot = System.IO.Path.Combine(_playSnapshotPath, GuiUtils.Properties.Internal.ScreenshotFileName);
            CopyScreenshotToOriginals(sourceScreenshot);
            CopyScreenshotToTest(sourceScreenshot);
        }

        private void CopyScreenshotToOriginals(string sourceScreenshot)
        {
            string sourceDir = System.IO.Path.Combine(_playSnapshotPath, GuiUtils.Properties.Internal.OriginalsDir);
            Directory.CreateDirectory(sourceDir);
            File.Copy(sourceScreenshot, System.IO.Path.Combine(sourceDir, GuiUtils.Properties.Internal.ScreenshotFileName), true);
        }

        private void CopyScreenshotToTest(string sourceScreenshot)
        {
            string sourceDir = _recSnapshotPath;
            File.Copy(sourceScreenshot, System.IO.Path.Combine(sourceDir, GuiUtils.Properties.Internal.ScreenshotFileName), true);
        }

        private void DeleteAllOldSnapshots()
        {
            if (Directory.Exists(_playSnapshotPath))
            {
                Directory.Delete(_playSnapshotPath, true);
            } 
            if (Directory.Exists(_recSnapshotPath))
            {
                Directory.Delete(_recSnapshotPath, true);
            }
        }
        #endregion
        private string _snapshotPath;
        private string _playSnapshotPath;
        private string _recSnapshotPath;
    }
}
