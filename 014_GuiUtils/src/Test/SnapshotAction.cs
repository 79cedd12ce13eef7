using SnapshotComparator;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// Takes a snapshot during replay, compares it with the recorded one, logs differences and sets
    /// the test's pass state.
    /// </summary>
    public class SnapshotAction : GuiUtils.Test.IAction
    {
        public SnapshotAction(string snapshotPath, bool ignoreMouseMove = false, bool ignoreToolTips = true)
        {
            _snapshotPath = snapshotPath;
            _allTestErrors = new List<ErrorList>();
            _ignoreMouseMove = ignoreMouseMove;
            _ignoreToolTips = ignoreToolTips;
        }
        #region IAction Members
        public ActionInfo Info { get; set; }

        public void AddToXml(XmlDocument doc)
        {
            XmlNode snapNode = doc.CreateNode(XmlNodeType.Element, GetType().Name, string.Empty);
            XmlAttribute snapAttr = doc.CreateAttribute("SnapshotPath");
            snapAttr.Value = _snapshotPath;
            snapNode.Attributes.Append(snapAttr);
            XmlElement actionsNode = doc.DocumentElement;
            actionsNode.AppendChild(snapNode);
        }

        public bool Play()
        {
            if (Player.Instance.SkipSnapshots)
            {
                return true;
            }
            // Keyboard input is blocked while snapshots and screenshots are taken so typing cannot
            // change the captured state.
            TestUtil.DisableKeyboardInput();
            TestOptions options = Player.Instance.Test.Options;
            _playSnapshotPath = System.IO.Path.Combine(Player.Instance.ReportDir, _snapshotPath);
            _recSnapshotPath = System.IO.Path.Combine(Player.Instance.Test.AllCasesDir, _snapshotPath);
            if (!_ignoreMouseMove)
            {
                TestUtil.MoveAwayMouseFromControl();
            }
            // The clean screenshot goes to the originals folder before error adorners are drawn.
            TestUtil.Screenshot(System.IO.Path.Combine(_playSnapshotPath, GuiUtils.Properties.Internal.OriginalsDir), "Screenshot.png");
            var set = VisualTree.TakeSnapshot(Player.Instance.MainWindow, _playSnapshotPath, options, _ignoreToolTips);
            // Work-area comparison runs only when allowed by the options and the snapshot call
            // returned true.
            if (options.IsNameAllow(SnapshotComparator.NamesOfSnapshots.WorkAreaName) && set)
            {
                FindWorkAreaErrors();
            }
            FindApiErrors();
            FindErrorsOfSnapshots(_recSnapshotPath, _playSnapshotPath);
            LogErrors();
            // The pass flag is cleared when this action's error list is not empty.
            if (_allTestErrors.Count != 0)
            {
                Player.Instance.Test.IsPassed = false;
            }
            TestUtil.AdornAllErrors(_allTestErrors);
            // This screenshot is taken with the adorners shown, so it marks the differing
            // controls; the adorners are removed afterwards.
            TestUtil.Screenshot(_playSnapshotPath, "Screenshot.png");
            TestUtil.RemoveAllControlAdorners(_allTestErrors);
            TestUtil.Wait();
            TestUtil.EnableKeyboardInput();
            return true;
        }

        private void FindWorkAreaErrors()
        {
            string recWorkAreaSnapshotPath = System.IO.Path.Combine(_recSnapshotPath, NameResources.WorkAreaSnapshotName);
            string playWorkAreaShapshotPath = System.IO.Path.Combine(_playSnapshotPath, NameResources.WorkAreaSnapshotName);
            ErrorList wareaErrList = new ErrorList(System.IO.Path.Combine(_playSnapshotPath, GuiUtils.Properties.Internal.WorkAreaSnapshotName));
            Player.Instance.CompareWorkAreaSnapshot(recWorkAreaSnapshotPath, playWorkAreaShapshotPath, wareaErrList.Errors);
            if (wareaErrList.HasErrors)
            {
                _allTestErrors.Add(wareaErrList);
            }
        }

        private void FindApiErrors()
        {
            ErrorList apiErrList = new ErrorList("API");
            Player.Instance.CompareApiSnapshot(_recSnapshotPath, _playSnapshotPath, apiErrList.Errors);
            if (apiErrList.HasErrors)
            {
                _allTestErrors.Add(apiErrList);
            }
        }

        private void FindErrorsOfSnapshots(string recSnapshotPath, string playSnapshotPath)
        {            
            SnapshotComparator.XMLComparator.CompareAll(recSnapshotPath, playSnapshotPath, _allTestErrors);
        }

        private void LogErrors()
        {
            // The log and detail files go under the report directory in a subfolder named after
            // the case.
            string logFileName = System.IO.Path.Combine(Player.Instance.ReportDir, Player.Instance.Test.CaseName, NameResources.LogFileName);
            string detailedFileName = System.IO.Path.Combine(Player.Instance.ReportDir, Player.Instance.Test.CaseName, NameResources.UidDetailsFileName);
            SnapshotComparator.TestUtil.LogAllErrors(logFileName, _allTestErrors, new LogErrorFormatters.ElementInfoProvider(), detailedFileName);
        }        
        #endregion
        public override string ToString()
        {
            return "SnapshotAction, path=" + _snapshotPath;
        }        

        private string _snapshotPath;
        private string _playSnapshotPath;
        private string _recSnapshotPath;
        private List<ErrorList> _allTestErrors;
        private bool _ignoreMouseMove;
        private bool _ignoreToolTips;
    }    
}
