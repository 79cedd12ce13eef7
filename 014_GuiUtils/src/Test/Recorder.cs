using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace GuiUtils.Test
{
    /// <summary>
    /// Singleton that records a scenario: mouse clicks on listened elements, keys, snapshots and
    /// the steps the controls and the host report through the Add* methods. StopRecord writes
    /// Test.xml into the case folder.
    /// </summary>
    public class Recorder
    {
        private static Recorder _instance;
        private TestCase _test;
        private Window _window;
        private bool _recording;
        private bool _paused;
        private readonly HashSet<UIElement> _mouseListened = new HashSet<UIElement>();
        private readonly HashSet<UIElement> _keyboardListened = new HashSet<UIElement>();

        private Recorder()
        {
        }

        public static Recorder Instance => _instance ?? (_instance = new Recorder());

        public TestCase Test => _test;

        public List<string> TestableFeatures => _test?.Options?.TestableFeatures ?? new List<string>();

        public bool Recording => _recording;

        /// <summary>
        /// Asks the host to write the work-area snapshot into the folder, with the test's
        /// work-area options.
        /// </summary>
        public event Action<string, string> WorkAreaSnapshotEvent;
        public event Action<ActionCategory> BeforeRecordEvent;
        public event Action RecordFinished;

        #region Start and stop
        /// <summary>
        /// Starts a new case in data.TestLocation (the case folder) with the given options. The
        /// documents open in the host are saved with the case, to be reopened before playback.
        /// </summary>
        public void StartRecord(Window window, RecordData data)
        {
            var caseDir = data.TestLocation;
            Directory.CreateDirectory(caseDir);
            _test = new TestCase(caseDir, data.Options) { Comment = data.Comment };
            if (string.IsNullOrEmpty(_test.Options.Scale))
                _test.Options.Scale = TestUtil.GetCurrentScale?.Invoke()?.ToString() ?? string.Empty;
            _test.Documents = TestUtil.SaveOpenedDocuments?.Invoke(caseDir);
            Begin(window);
        }

        /// <summary>
        /// Goes on recording the case in caseDir after its steps have been played.
        /// </summary>
        public void ResumeRecord(Window window, string caseDir)
        {
            _test = TestCase.Load(caseDir);
            Begin(window);
        }

        private void Begin(Window window)
        {
            _window = window;
            _recording = true;
            _paused = false;
            MouseListen(window);
            KeyboardListen(window);
        }

        public void StopRecord()
        {
            if (!_recording)
                return;
            _recording = false;
            foreach (var element in _mouseListened)
            {
                element.PreviewMouseDown -= Element_PreviewMouseButton;
                element.PreviewMouseUp -= Element_PreviewMouseButton;
            }
            foreach (var element in _keyboardListened)
            {
                element.PreviewKeyDown -= Element_PreviewKey;
                element.PreviewKeyUp -= Element_PreviewKey;
            }
            _mouseListened.Clear();
            _keyboardListened.Clear();
            _test.Save(false);
            RecordFinished?.Invoke();
        }

        public void Pause()
        {
            _paused = true;
        }

        public void Resume()
        {
            _paused = false;
        }

        private bool IsActive => _recording && !_paused;

        private void Add(ActionCategory category, IAction action)
        {
            if (!IsActive)
                return;
            BeforeRecordEvent?.Invoke(category);
            _test.Actions.Add(action);
        }
        #endregion

        #region Listening
        /// <summary>
        /// Records the mouse buttons pressed and released over the element (a window, a context
        /// menu) as steps on the named element under the mouse.
        /// </summary>
        public void MouseListen(UIElement element)
        {
            if (element == null || !_mouseListened.Add(element))
                return;
            element.PreviewMouseDown += Element_PreviewMouseButton;
            element.PreviewMouseUp += Element_PreviewMouseButton;
        }

        public void KeyboardListen(UIElement element)
        {
            if (element == null || !_keyboardListened.Add(element))
                return;
            element.PreviewKeyDown += Element_PreviewKey;
            element.PreviewKeyUp += Element_PreviewKey;
        }

        private void Element_PreviewMouseButton(object sender, MouseButtonEventArgs e)
        {
            if (!IsActive)
                return;
            var el = TestUtil.FindNearNamedElementByMouse();
            // Group containers, resizable wrappers and the known part uids are never click targets.
            if (el == null || el.Uid.Contains("Group_") || el.Uid.Contains("Resizable_") || UidResources.Contains(el.Uid))
                return;
            MouseActionType type;
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    type = e.ButtonState == MouseButtonState.Pressed ? MouseActionType.LeftMouseDown : MouseActionType.LeftMouseUp;
                    break;
                case MouseButton.Right:
                    type = e.ButtonState == MouseButtonState.Pressed ? MouseActionType.RightMouseDown : MouseActionType.RightMouseUp;
                    break;
                default:
                    return;
            }
            Add(ActionCategory.Mouse, new MouseAction(el.ConstructFullUid(), type, el.GetHint()));
        }

        private void Element_PreviewKey(object sender, KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            AddKeyAction((KeyCode)KeyInterop.VirtualKeyFromKey(key), e.IsDown, e.IsRepeat);
        }
        #endregion

        #region Snapshots
        /// <summary>
        /// Records a snapshot step and takes its reference snapshot now. With
        /// applyContainerIndent the snapshot is of the hover state of the named element under the
        /// mouse (a MouseOverSnapshotAction); otherwise of the whole UI.
        /// </summary>
        public void TakeSnapshot(bool applyContainerIndent)
        {
            if (!IsActive)
                return;
            var number = Directory.Exists(_test.SnapshotsDir) ? Directory.GetDirectories(_test.SnapshotsDir).Length + 1 : 1;
            var snapshotPath = Path.Combine(_test.CaseName, TestCase.SnapshotsDirName, number.ToString());
            var snapshotDir = Path.Combine(_test.AllCasesDir, snapshotPath);
            if (applyContainerIndent)
            {
                var element = TestUtil.FindNearNamedElementByMouse();
                if (element == null)
                    return;
                Add(ActionCategory.Snapshot, new MouseOverSnapshotAction(element.ConstructFullUid(), snapshotPath));
                VisualTree.TakeSnapshot(_window, snapshotDir, _test.Options, false);
            }
            else
            {
                Add(ActionCategory.Snapshot, new SnapshotAction(snapshotPath));
                TestUtil.MoveAwayMouseFromControl();
                VisualTree.TakeSnapshot(_window, snapshotDir, _test.Options);
            }
            TestUtil.Screenshot(snapshotDir, Properties.Internal.ScreenshotFileName);
        }

        public void WorkAreaSnapshot(string snapshotsDir, string options)
        {
            WorkAreaSnapshotEvent?.Invoke(snapshotsDir, options);
        }
        #endregion

        #region Steps reported by controls and the host
        /// <summary>
        /// Auto-repeated key-downs are not recorded; the first press stands for them.
        /// </summary>
        public void AddKeyAction(KeyCode key, bool isDown, bool isRepeat)
        {
            if (isRepeat)
                return;
            Add(ActionCategory.Keyboard, new KeyAction(key, isDown ? KeyActionType.KeyDown : KeyActionType.KeyUp));
        }

        public void AddResizeAction(UIElement element, double newWidth, double newHeight, Point newLeftTop)
        {
            Add(ActionCategory.Resize, new ResizeAction(element.ConstructFullUid(), newWidth, newHeight, newLeftTop));
        }

        public void AddColumnsResizeAction(string uid, List<double> widths)
        {
            Add(ActionCategory.Resize, new ColumnsResizeAction(uid, widths));
        }

        public void AddWaitAction(int delay)
        {
            Add(ActionCategory.Wait, new WaitAction(delay.ToString()));
        }

        public void AddTreeNodeDragAction(UIElement node)
        {
            Add(ActionCategory.Drag, new TreeNodeDragAction(node.ConstructFullUid()));
        }

        public void AddTreeNodeDropAction(UIElement node)
        {
            Add(ActionCategory.Drag, new TreeNodeDropAction(node.ConstructFullUid()));
        }

        public void AddSlidingAction(UIElement dragged, int dropIndex)
        {
            Add(ActionCategory.Drag, new SlidingAction(dragged.ConstructFullUid(), dropIndex));
        }

        public void AddSetFinSplitterAction(string uid)
        {
            Add(ActionCategory.Mouse, new SetFinSplitterAction(uid));
        }

        public void AddFeedbackDragAction(string uid, Point dropPoint)
        {
            Add(ActionCategory.Drag, new FeedbackDragAction(uid, dropPoint));
        }

        public void AddFilesOpenedAction(List<string> pathList, int command, string fileData)
        {
            Add(ActionCategory.Files, new OpenFilesAction(pathList, command, fileData));
        }

        public void AddFilesSavedAction(List<string> pathList, int command, int filterIndex)
        {
            Add(ActionCategory.Files, new SaveFilesAction(pathList, command, filterIndex));
        }

        public void AddWorkAreaEventAction(string eventInfo)
        {
            Add(ActionCategory.WorkArea, new WorkAreaEventAction(eventInfo));
        }
        #endregion
    }
}
