using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// A recorded scenario: the folder of one case with its Test.xml (the options on the root
    /// element, one child element per step, named after the step's class) and its reference
    /// snapshots in the Snapshots subfolder. Steps are handed out one by one through GetNext.
    /// </summary>
    public class TestCase
    {
        public const string TestFileName = "Test.xml";
        public const string SnapshotsDirName = "Snapshots";
        private const string RootName = "TestCase";
        private const string DocumentsNodeName = "OpenedDocuments";

        private List<IAction> _actions = new List<IAction>();
        private int _next;
        private Dictionary<int, string> _documents = new Dictionary<int, string>();

        public TestCase(string caseDir, TestOptions options)
        {
            CaseDir = caseDir.TrimEnd('\\', '/');
            Options = options ?? new TestOptions(new List<string>());
            IsPassed = true;
        }

        #region Properties
        public string CaseDir { get; }

        public string CaseName => Path.GetFileName(CaseDir);

        /// <summary>
        /// The folder holding all cases; snapshot paths of the steps are relative to it.
        /// </summary>
        public string AllCasesDir => Path.GetDirectoryName(CaseDir);

        public string SnapshotsDir => Path.Combine(CaseDir, SnapshotsDirName);

        public string Comment { get; set; }

        public TestOptions Options { get; set; }

        /// <summary>
        /// Cleared by every logged scenario error and by each snapshot comparison that finds differences.
        /// </summary>
        public bool IsPassed { get; set; }

        public List<IAction> Actions => _actions;

        /// <summary>
        /// Called by Save(true) with the new and the old document; it copies the old steps in.
        /// </summary>
        public Action<XmlDocument, XmlDocument> ResaveFunc { get; set; }

        /// <summary>
        /// Documents that were open when the recording started, by their place in the document
        /// tabs; the host reopens them before playback.
        /// </summary>
        public Dictionary<int, string> Documents
        {
            get => _documents;
            set => _documents = value ?? new Dictionary<int, string>();
        }
        #endregion

        #region Loading
        /// <summary>
        /// Loads a case from its folder or from its Test.xml. Options, when given, replace the
        /// ones stored in the file.
        /// </summary>
        public static TestCase Load(string path, TestOptions options = null)
        {
            var file = Directory.Exists(path) ? Path.Combine(path, TestFileName) : path;
            var doc = new XmlDocument();
            doc.Load(file);
            var root = doc.DocumentElement;
            var test = new TestCase(Path.GetDirectoryName(Path.GetFullPath(file)), options ?? ReadOptions(root));
            test.Comment = root.GetAttribute("Comment");
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                if (node.Name == DocumentsNodeName)
                {
                    foreach (XmlElement doc1 in node.ChildNodes.OfType<XmlElement>())
                        test._documents[int.Parse(doc1.GetAttribute("Index"), CultureInfo.InvariantCulture)] = doc1.GetAttribute("Path");
                    continue;
                }
                var action = CreateAction((XmlElement)node);
                if (action == null)
                    continue;
                if (action.Info == null)
                    action.Info = new ActionInfo(node);
                test._actions.Add(action);
            }
            foreach (var end in test._actions.OfType<MemoryControlRegionEnd>())
                end.BindWithStart(test._actions);
            return test;
        }

        private static TestOptions ReadOptions(XmlElement root)
        {
            var options = TestOptions.GetOptionsFromString(root.GetAttribute("Options"));
            options.TestableFeatures = root.GetAttribute("Features").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            options.WorkAreaOptions = root.GetAttribute("WorkAreaOptions");
            options.BraverioOptions = root.GetAttribute("BraverioOptions");
            options.Scale = root.GetAttribute("Scale");
            options.SetHashTags(root.GetAttribute("HashTags"));
            return options;
        }

        /// <summary>
        /// Builds the step an element describes, from the attributes its AddToXml writes; null for
        /// an unknown element.
        /// </summary>
        internal static IAction CreateAction(XmlElement node)
        {
            string A(string name) => node.HasAttribute(name) ? node.GetAttribute(name) : null;
            double D(string name) => double.Parse(A(name), NumberStyles.Float, CultureInfo.CurrentCulture);
            switch (node.Name)
            {
                case nameof(MouseAction):
                    return new MouseAction(A("Uid"), (MouseActionType)Enum.Parse(typeof(MouseActionType), A("MouseActionType")), A("Hint") ?? string.Empty);
                case nameof(ClickAction):
                    {
                        var down = (MouseActionType)Enum.Parse(typeof(MouseActionType), A("MouseActionType") ?? nameof(MouseActionType.LeftMouseDown));
                        var up = down == MouseActionType.RightMouseDown ? MouseActionType.RightMouseUp : MouseActionType.LeftMouseUp;
                        return new ClickAction(new MouseAction(A("Uid"), down, A("Hint") ?? string.Empty), new MouseAction(A("Uid"), up, A("Hint") ?? string.Empty));
                    }
                case nameof(KeyAction):
                    return new KeyAction((KeyCode)Enum.Parse(typeof(KeyCode), A("Key")), (KeyActionType)Enum.Parse(typeof(KeyActionType), A("KeyActionType")));
                case nameof(SnapshotAction):
                    return new SnapshotAction(A("SnapshotPath"));
                case nameof(OnlySnapshotAction):
                    return new OnlySnapshotAction(A("SnapshotPath"));
                case nameof(MouseOverSnapshotAction):
                    return new MouseOverSnapshotAction(A("Uid"), A("SnapshotPath"));
                case nameof(VersionAction):
                    return new VersionAction(A("UIOptions"), A("WorkAreaOptions"));
                case nameof(WaitAction):
                    return new WaitAction(A("Delay"));
                case nameof(PythonAction):
                    return new PythonAction(A("FileName"), A("Args") ?? string.Empty);
                case nameof(ResizeAction):
                    return new ResizeAction(A("ResizeUid"), D("NewWidth"), D("NewHeight"), new Point(D("NewLeftTopX"), D("NewLeftTopY")));
                case nameof(ColumnsResizeAction):
                    return new ColumnsResizeAction(A("Uid"), ColumnsResizeAction.ParseWidths(A("Widths")));
                case nameof(SlidingAction):
                    return new SlidingAction(A("DragUid"), int.Parse(A("DropIndex")));
                case nameof(TreeNodeDragAction):
                    return new TreeNodeDragAction(A("Uid"));
                case nameof(TreeNodeDropAction):
                    return new TreeNodeDropAction(A("Uid"));
                case nameof(FeedbackDragAction):
                    return new FeedbackDragAction(A("Uid"), new Point(double.Parse(A("X"), CultureInfo.InvariantCulture), double.Parse(A("Y"), CultureInfo.InvariantCulture)));
                case nameof(SetFinSplitterAction):
                    return new SetFinSplitterAction(A("Uid"));
                case nameof(SwitchLangAction):
                    return new SwitchLangAction((Language)Enum.Parse(typeof(Language), A("Lang")));
                case nameof(WorkAreaEventAction):
                    return new WorkAreaEventAction(node.InnerText);
                case nameof(OpenFilesAction):
                    return new OpenFilesAction(FilesAction.ParsePaths(A("Paths")), int.Parse(A("Command") ?? "0"), A("FileData"));
                case nameof(SaveFilesAction):
                    return new SaveFilesAction(FilesAction.ParsePaths(A("Paths")), int.Parse(A("Command") ?? "0"), int.Parse(A("FilterIndex") ?? "0"));
                case nameof(SlowMotionAction):
                    return new SlowMotionAction();
                case nameof(ResetAction):
                    return new ResetAction();
                case nameof(MirageAction):
                    return new MirageAction();
                case nameof(RunWithRulesAction):
                    return new RunWithRulesAction(A("RulesFile"));
                case nameof(MemoryControlRegionStart):
                    return new MemoryControlRegionStart(A("Types") ?? string.Empty, A("Id"));
                case nameof(MemoryControlRegionEnd):
                    return new MemoryControlRegionEnd(A("Id"));
                default:
                    return null;
            }
        }
        #endregion

        #region Playing
        /// <summary>
        /// The next step, or null at the end. The step is marked as the one playing next for the
        /// slow-motion window, and the mark moves on with each call.
        /// </summary>
        public IAction GetNext()
        {
            foreach (var action in _actions)
                if (action.Info != null)
                    action.Info.IsPlayNext = false;
            if (_next >= _actions.Count)
                return null;
            var current = _actions[_next++];
            if (_next < _actions.Count && _actions[_next].Info != null)
                _actions[_next].Info.IsPlayNext = true;
            return current;
        }

        public bool CheckNextType(Type type)
        {
            return _next < _actions.Count && _actions[_next].GetType() == type;
        }

        public bool IsNextActionBreakpoint()
        {
            return CheckNextType(typeof(SlowMotionAction));
        }

        /// <summary>
        /// True when the next step clicks the same button on the same element as the given click.
        /// </summary>
        public bool IsNextActionSame(ClickAction click)
        {
            return click != null && _next < _actions.Count && click.IsSame(_actions[_next] as ClickAction);
        }

        /// <summary>
        /// Merges each foldable step with the step after it where the two form a pair, such as a
        /// press and a release into one click.
        /// </summary>
        public void FoldPairs()
        {
            var folded = new List<IAction>();
            for (int i = 0; i < _actions.Count; i++)
            {
                if (_actions[i] is IFoldable foldable && i + 1 < _actions.Count)
                {
                    var pair = foldable.FoldTwo(_actions[i], _actions[i + 1]);
                    if (pair != null)
                    {
                        folded.Add(pair);
                        i++;
                        continue;
                    }
                }
                folded.Add(_actions[i]);
            }
            _actions = folded;
            _next = 0;
        }

        /// <summary>
        /// Replaces the steps with the edited ones of the slow-motion window and saves the case;
        /// steps already played stay played.
        /// </summary>
        public void RewriteTestActions(List<IAction> actions)
        {
            _actions = actions;
            _next = Math.Min(_next, _actions.Count);
            Save(false);
        }
        #endregion

        #region Saving
        /// <summary>
        /// Writes Test.xml. With resave set and a ResaveFunc given, the steps are copied from the
        /// file as it is (migrating old elements); otherwise every step writes itself.
        /// </summary>
        public void Save(bool resave)
        {
            var file = Path.Combine(CaseDir, TestFileName);
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            var root = doc.CreateElement(RootName);
            doc.AppendChild(root);
            root.SetAttribute("Options", string.Concat((Options.AllowedNames ?? new List<string>()).Select(n => n + ";")));
            root.SetAttribute("Features", string.Join(";", Options.TestableFeatures ?? new List<string>()));
            root.SetAttribute("WorkAreaOptions", Options.WorkAreaOptions ?? string.Empty);
            root.SetAttribute("BraverioOptions", Options.BraverioOptions ?? string.Empty);
            root.SetAttribute("Scale", Options.Scale ?? string.Empty);
            root.SetAttribute("HashTags", string.Concat((Options.GetHashTags() ?? Enumerable.Empty<string>()).Select(t => "#" + t)));
            root.SetAttribute("Comment", Comment ?? string.Empty);
            if (_documents.Count > 0)
            {
                var docs = doc.CreateElement(DocumentsNodeName);
                foreach (var d in _documents)
                {
                    var node = doc.CreateElement("Document");
                    node.SetAttribute("Index", d.Key.ToString(CultureInfo.InvariantCulture));
                    node.SetAttribute("Path", d.Value);
                    docs.AppendChild(node);
                }
                root.AppendChild(docs);
            }

            if (resave && ResaveFunc != null && File.Exists(file))
            {
                var oldDoc = new XmlDocument();
                oldDoc.Load(file);
                ResaveFunc(doc, oldDoc);
            }
            else
            {
                foreach (var action in _actions)
                    action.AddToXml(doc);
            }
            Directory.CreateDirectory(CaseDir);
            doc.Save(file);
        }

        /// <summary>
        /// Writes the versions of the loaded UI assemblies next to the log of the run.
        /// </summary>
        public void SaveAppInfo()
        {
            var lines = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetName())
                .Where(n => n.Name.StartsWith("Gui") || n.Name == "SnapshotComparator")
                .Select(n => $"{n.Name} {n.Version}");
            File.WriteAllLines(Path.Combine(ReportCaseDir, "AppInfo.txt"), lines);
        }

        /// <summary>
        /// Writes what the snapshots depend on: machine, system, screen size and scale.
        /// </summary>
        public void SaveMachineInfo()
        {
            var lines = new[]
            {
                "Machine: " + Environment.MachineName,
                "OS: " + Environment.OSVersion,
                "Screen: " + SystemParameters.PrimaryScreenWidth + "x" + SystemParameters.PrimaryScreenHeight,
                "Scale: " + (TestUtil.GetCurrentScale?.Invoke()?.ToString() ?? string.Empty),
                "Culture: " + CultureInfo.CurrentCulture.Name
            };
            File.WriteAllLines(Path.Combine(ReportCaseDir, "MachineInfo.txt"), lines);
        }

        /// <summary>
        /// Has the host reopen the documents that were open when the case was recorded, in their
        /// tab order.
        /// </summary>
        public void LoadHostOptions()
        {
            foreach (var d in _documents.OrderBy(d => d.Key))
                Player.Instance.OpenFile(ExpandCasePath(d.Value));
        }

        /// <summary>
        /// Saved document paths relative to the case folder are made absolute.
        /// </summary>
        private string ExpandCasePath(string path)
        {
            return Path.IsPathRooted(path) ? path : Path.Combine(CaseDir, path);
        }

        public string GetReportSnapshotsDir(string reportDir)
        {
            return Path.Combine(reportDir, CaseName, SnapshotsDirName);
        }

        private string ReportCaseDir => Path.Combine(Player.Instance.ReportDir, CaseName);
        #endregion
    }
}
