/*
 * Replays a recorded test case against the running WPF application, one action at a time. Play
 * prepares the report folder and logs, then drives a small state machine: a DispatcherTimer tick
 * picks the next action and its delay, and when the dispatcher next goes idle the action is
 * played. After a synchronous action the player returns to ticking, while an asynchronous action
 * pauses the player until Resume is called. Slow-motion mode instead steps actions on demand or
 * runs to a breakpoint. At the end of the test the player writes a completion marker, applies
 * rules, closes any dialogs and shuts the main window.
 */
using GuiUtils.Debug;
using GuiUtils.Properties;
using SnapshotComparator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace GuiUtils.Test
{
    /// <summary>
    /// Bundles the settings for a recording run: where the test goes, a comment, its options and
    /// two flags. Nothing in this class reads it.
    /// </summary>
    public struct RecordData
    {
        public string TestLocation { get; set; }
        public string Comment { get; set; }
        public TestOptions Options { get; set; }
        public bool NeedBraverioReg { get; set; }
        public bool IsResumeRecord { get; set; }
    }

    public class Player
    {
        #region Propeties
        
		public TestCase Test => _test;

        public string LogFile
        {
            get { return Path.Combine(Instance.ReportDir, _test.CaseName, NameResources.LogFileName); }
        }

        public string ReportDir
        {
            get => _reportDir;
            set
            {
                if (_reportDir == value)
                    return;

                _reportDir = value;
            }
        }

        public bool IsResumeRecord { get; set; }

        /// <summary>
        /// Tick runs the timer that picks the next action. Play waits for the dispatcher to go idle
        /// and then plays that action. Pause waits for an asynchronous action to finish and call
        /// Resume. Stop detaches both the timer and the idle hook.
        /// </summary>
        private enum State { Stop, Pause, Tick, Play }

        /// <summary>
        /// Closes windows one by one until TestUtil.FindActiveDialog returns nothing that is a
        /// Window. It returns true only if at least one window was closed, so callers can tell
        /// whether anything was dismissed.
        /// </summary>
        private bool CloseActiveNativeDialog()
        {
            var activeWindow = TestUtil.FindActiveDialog() as Window;
            if (activeWindow != null)
            {
                while (activeWindow != null)
                {
                    activeWindow.Close();
                    activeWindow = TestUtil.FindActiveDialog() as Window;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts as true so the first tick fetches an action. When it is false, the next tick
        /// skips GetNext and plays the same action again as a retry.
        /// </summary>
        private bool _currentActionResult = true;
        #endregion

        #region Constructor
        /// <summary>
        /// Delays are 150 ms between ordinary actions and 750 ms for slow or repeated ones. The
        /// timer is created stopped and starts only on entering Tick.
        /// </summary>
        private Player()
        {
            Debug.Logger.Player.SaveLog = true;
            _regularDelay = new TimeSpan(0, 0, 0, 0, 150);
            _nextActionDelay = _regularDelay;
            _longDelay = new TimeSpan(0, 0, 0, 0, 750);
            _timer = new DispatcherTimer { Interval = _regularDelay };
            PressedKeys = new HashSet<ushort>();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Prefixes each entry with a local timestamp to the millisecond, so the order and timing
        /// of actions can be read from the player log.
        /// </summary>
        public static void Log(string s)
        {
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ");
            Debug.Logger.Player.Log(TraceEventType.Information, now + s);
        }

        /// <summary>
        /// Returns false without touching anything when the state does not change. This keeps the
        /// timer and idle handlers from being subscribed twice. Each state leaves at most one of
        /// the two driving mechanisms attached, and removing a handler that is not attached has no
        /// effect.
        /// </summary>
        private bool MakeTransition(State newState)
        {
            if (newState == _state)
                return false;

            _state = newState;
            switch (newState)
            {
                case State.Tick:
                    MainWindow.Dispatcher.Hooks.DispatcherInactive -= Hooks_DispatcherInactive;
                    _timer.Tick += TimerTickHandler;
                    _timer.Start();
                    break;

                case State.Play:
                    MainWindow.Dispatcher.Hooks.DispatcherInactive += Hooks_DispatcherInactive;
                    _timer.Tick -= TimerTickHandler;
                    _timer.Stop();
                    break;

                case State.Stop:
                    MainWindow.Dispatcher.Hooks.DispatcherInactive -= Hooks_DispatcherInactive;
                    _timer.Tick -= TimerTickHandler;
                    _timer.Stop();
                    break;

                case State.Pause:
                    MainWindow.Dispatcher.Hooks.DispatcherInactive -= Hooks_DispatcherInactive;
                    _timer.Tick -= TimerTickHandler;
                    _timer.Stop();
                    break;

                default:
                    return false;
            }
            return true;
        }

		/// <summary>
		/// These actions finish later on their own. The player pauses while they run and relies on
		/// them to call Resume instead of re-entering Tick.
		/// </summary>
		private bool IsAsyncAction(IAction action)
        {
            return action is WorkAreaEventAction || action is PythonAction || action is MouseOverSnapshotAction || action is WaitAction;
        }

        public event Action<string, string, List<ErrorInfo>> CompareWorkAreaSnapshotEvent;
        public event Action<string, string, List<ErrorInfo>> CompareApiSnapshotEvent;
        public event Action<string> OpenFileEvent;
        public event Action<string> WorkAreaClickEvent;
        public event Action<string> SetFinSplitterEvent;
        public event Action<string> DragTreeNodeEvent;
        public event Action<string> DropTreeNodeEvent;
        public event Action ResetEvent;
        public event Action<string, string, string> PlayingStarted;
        public event Action<string, string, string> PlayingFinished;
        public event Action<string> PlayingStopForResumeRecord;
        public event Action SlowMotionPlayingStart;

        /// <summary>
        /// Called during Terminate after native dialogs. It must return true while it still finds a
        /// foreign dialog to close, or the closing loop never ends.
        /// </summary>
        public Func<bool> CloseActiveForeignDialogCallback;
        public Func<string, MouseActionType, bool> PlayForeignMouseActionCallback;
        public Action PlayingDrag;
        public Action<Point> PlayingDragMove;
        public Action<Point> PlayingDrop;

        /// <summary>
        /// The order matters: the report folder, log listener and emptied log file must exist
        /// before the first tick plays anything.
        /// </summary>
        public void Play(TestCase testCase, string reportDir)
        {
            PreparePlaying(testCase, reportDir);

            Log("Player.Play: Set 'playing' to true and enter Tick state");
            Playing = true;
            MakeTransition(State.Tick);
        }

        /// <summary>
        /// Slow-motion step for the F6 key. It plays the next action straight away, without the
        /// timer or idle hook. For synchronous actions it updates the status text from the result.
        /// When no action is left, it writes the completion marker and ends playing.
        /// </summary>
        public void PlayNext()
        {
            if (!Playing || !_isSlowMotion || _runToBreakpoint)
                return;
            _currentAction = _test?.GetNext();
            if (_currentAction != null)
            {
                Log($"Player.PlayNext: _currentAction is {_currentAction}");
                TestUtil.ViewTestInfoCallback("Действие воспроизводится...");
                var res = _currentAction.Play();
                if (!IsAsyncAction(_currentAction))
                {
                    TestUtil.ViewTestInfoCallback(res ? "F6 - следующее действие" : "Не удалось выполнить действие " + _currentAction.GetType().Name + ", F6 - следующее действие");
                }
            }
            else
            {
                Log("Player.PlayNext: No next action. It seems we have reached the end of the test");
                TestUtil.ViewTestInfoCallback("Действия закончились");
                CheckTestState();
                Playing = false;
            }
        }

        public void OnReset()
        {
            Log("Player.OnReset: Didn't expect to be here. What is this?");
            ResetEvent?.Invoke();
        }

        /// <summary>
        /// The state stays Pause until Resume, normally called by an asynchronous action once it is
        /// done.
        /// </summary>
        public void Pause()
        {
            if (!Playing)
                return;

            Log("Player.Pause: Enter Pause state. Will return to Tick state on Resume (if any)");
            MakeTransition(State.Pause);
            if (_isSlowMotion)
                TestUtil.ViewTestInfoCallback("Действие воспроизводится...");
        }

        /// <summary>
        /// In slow-motion stepping, Resume only updates the status text and leaves the state
        /// unchanged, because the next step waits for PlayNext. Outside slow motion, or while
        /// running to a breakpoint, it re-enters Tick.
        /// </summary>
        public void Resume()
        {
            if (!Playing)
                return;

            if (_isSlowMotion && !_runToBreakpoint)
                TestUtil.ViewTestInfoCallback("F6 - следующее действие");

            if (!_isSlowMotion || _runToBreakpoint)
            {
                Log("Player.Resume: Enter Tick state");
                MakeTransition(State.Tick);
            }
        }

        /// <summary>
        /// A slow-motion step has already loaded _currentAction. If that action is a
        /// SlowMotionAction marker, it is skipped. Entering Play directly lets the idle hook play
        /// the loaded action without waiting for a tick. Each later tick checks for a breakpoint.
        /// </summary>
        public void RunToBreakpoint()
        {
            if (!Playing || !_isSlowMotion || _runToBreakpoint)
                return;

            Log("Player.RunToBreakpoint: Should run to the next breakpoint");
            _runToBreakpoint = true;
            if (_currentAction.GetType() == typeof(SlowMotionAction))
                _currentAction = _test?.GetNext();
            Log($"Player.RunToBreakpoint: _currentAction is {_currentAction}. Enter Play state now");

            TestUtil.ViewTestInfoCallback("Действия воспроизводятся...");
            MakeTransition(State.Play);
        }

        /// <summary>
        /// Passing true freezes playback but keeps Playing set, so slow-motion commands such as
        /// PlayNext and RunToBreakpoint still work. Passing false ends the run.
        /// </summary>
        public void Stop(bool stayPlaying = false)
        {
            Log("Player.Stop: Enter Stop state");
            MakeTransition(State.Stop);

            if (_isSlowMotion)
            {
                TestUtil.ViewTestInfoCallback("F6 - следующее действие");
                if (_runToBreakpoint)
                    Log("Player.Stop: 'Run to breakpoint' mode stopped");
                _runToBreakpoint = false;
            }
            Log($"Player.Stop: playing={stayPlaying}");
            Playing = stayPlaying;
        }

        /// <summary>
        /// Replaces the test's actions with the list as edited in the slow-motion window.
        /// </summary>
        public void RewriteTestActions()
        {
            Log("Player.RewriteTestActions: Didn't expect to be here");
            Test.RewriteTestActions(SlowMotionActions.ToList());
        }

        /// <summary>
        /// This method and the next three pass their arguments straight to the event subscriber,
        /// which must be attached before an action calls them.
        /// </summary>
        public void CompareWorkAreaSnapshot(string snapshot1, string snapshot2, List<ErrorInfo> errors)
        {
            CompareWorkAreaSnapshotEvent(snapshot1, snapshot2, errors);
        }

        public void CompareApiSnapshot(string recDir, string playDir, List<ErrorInfo> errors)
        {
            CompareApiSnapshotEvent(recDir, playDir, errors);
        }

        public void OpenFile(string path)
        {
            OpenFileEvent(path);
        }

        public void WorkAreaClick(string eventInfo)
        {
            WorkAreaClickEvent(eventInfo);
        }

        public void SetFinSplitter(string finiteTreeUid)
        {
            SetFinSplitterEvent(finiteTreeUid);
        }

        public void DragTreeNode(string uid) => DragTreeNodeEvent?.Invoke(uid);

        public void DropTreeNode(string uid) => DropTreeNodeEvent?.Invoke(uid);

        /// <summary>
        /// Runs only in Tick state. It picks the action, chooses the delay for the following tick
        /// and hands off to the idle hook. For example, if a ClickAction marked as a long-delay
        /// item is followed by the same click, this tick sets the interval to 750 ms and also sets
        /// _nextActionDelay to 750 ms for the tick after it.
        /// </summary>
        private void TimerTickHandler(object sender, EventArgs e)
        {
            // This check runs before a new action is fetched, so the breakpoint action itself is
            // left unplayed.
            if (_runToBreakpoint && _test.IsNextActionBreakpoint())
            {
                Log("Player.TimerTickHandler: Should stop playback since the breakpoint has been reached");
                Stop(true);
                return;
            }

            if (_currentActionResult)
            {
                Log("Player.TimerTickHandler: Get next action");
                _currentAction = _test.GetNext();
                if (_currentAction != null)
                    Log($"Player.TimerTickHandler: _currentAction is {_currentAction}");
                else
                    Log("Player.TimerTickHandler: No next action. It seems we have reached the end of the test");
            }

            var currentActionMouse = _currentAction as MouseAction;
			var currentActionClick = _currentAction as ClickAction;
            // This interval takes effect when the timer next starts, that is, on the next return
            // to Tick.
            _timer.Interval = _nextActionDelay;
            if (currentActionMouse != null || currentActionClick != null)
            {
                if (currentActionMouse?.IsLongDelayItem == true || currentActionClick?.IsLongDelayItem == true)
                    _timer.Interval = _longDelay;
                _nextActionDelay = _test.IsNextActionSame(currentActionClick) ? _longDelay : _regularDelay;
            }

            Log("Player.TimerTickHandler: Enter Play state");
            MakeTransition(State.Play);
        }

        /// <summary>
        /// Runs only in Play state, once the UI has finished its pending work, so each action
        /// starts from a settled screen.
        /// </summary>
        private void Hooks_DispatcherInactive(object sender, EventArgs e)
        {
            // A null action means GetNext ran out. How the run ends depends on the mode: slow
            // motion only marks the log, a normal run finishes the application, and a
            // resume-record run hands the case folder to its subscriber.
            if (_currentAction == null)
            {
                Log("Player.Hooks_DispatcherInactive: No actions to play. Will stop playing now");
                if (_isSlowMotion)
                {
                    TestUtil.ViewTestInfoCallback("Действия закончились");
                    CheckTestState();
                }
                else if (!IsResumeRecord)
                    FinitApp();
                else
                    PlayingStopForResumeRecord?.Invoke(_test.CaseDir);

                Log("Player.Hooks_DispatcherInactive: Will call Stop method");
                Stop(false);
                return;
            }

            // Pausing before Play detaches the idle hook. Otherwise the hook could fire again
            // while the asynchronous action is still running.
            if (IsAsyncAction(_currentAction))
            {
                Log($"Player.Hooks_DispatcherInactive: _currentAction is {_currentAction}. Enter Pause state");
                MakeTransition(State.Pause);
                Log($"Player.Hooks_DispatcherInactive: Will call _currentAction.Play now");
                _currentAction.Play();
                return;
            }

            Log($"Player.Hooks_DispatcherInactive: _currentAction is {_currentAction}");
            Log("Player.Hooks_DispatcherInactive: Enter Stop state before calling Play method");
            // Entering Stop before Play detaches both the timer and the idle hook, so nothing
            // re-enters the player while the action runs.
            MakeTransition(State.Stop);

            Log("Player.Hooks_DispatcherInactive: Will call _currentAction.Play now");
            _currentActionResult = _currentAction.Play();
            if (_isSlowMotion)
            {
                var res = _currentActionResult ? "F6 - следующее действие" : "Что-то отвалилось в " + _currentAction.GetType().Name + ", F6 по-прежнему работает";
                TestUtil.ViewTestInfoCallback(res);
            }

            // After a SlowMotionAction the player stays stopped, which hands control to the
            // slow-motion commands.
            if (!(_currentAction is SlowMotionAction))
            {
                if (_currentActionResult)
                    Log($"Player.Hooks_DispatcherInactive: Play method returned {_currentActionResult}. Enter Tick state now");
                else
                {
                    Log($"Player.Hooks_DispatcherInactive: Play method returned {_currentActionResult}. Increase delay before retry and enter Tick state now");
                    // The failed action is retried on the next tick, because _currentActionResult
                    // is now false and the handler will not advance.
                    _timer.Interval = _longDelay;
                }

                if (Playing)
                    MakeTransition(State.Tick);
            }
        }

        /// <summary>
        /// Only a normal run that reaches the end gets here: it marks the log as finished, applies
        /// the rules to it and shuts down.
        /// </summary>
        private void FinitApp()
        {
            CheckTestState();
            // The rules file a RunWithRulesAction set starts the rules process, unless one runs.
            if (_rulesProcess == null && !string.IsNullOrEmpty(_test.Options.RulesFile))
                StartBasicRulesProcess(_test.Options.RulesFile);
            SnapshotComparator.TestUtil.ApplyRules(_rulesProcess, LogFile);
            Terminate();
        }

        /// <summary>
        /// Tears down everything Play set up: the rules process, the idle hook, any still-pressed
        /// keys, the timer, open dialogs, the exception handler and the log listeners.
        /// </summary>
        public void Terminate()
        {
            SnapshotComparator.TestUtil.StopRulesProcess(_rulesProcess);
            MainWindow.Dispatcher.Hooks.DispatcherInactive -= Hooks_DispatcherInactive;
            ReleaseKeys();

            _timer.Stop();

            // The second operand of each || runs only when no native dialog was closed. The loop
            // keeps going until neither closes anything. After dialogs are dismissed, the main
            // window is closed 2 s later through its dispatcher, because the continuation runs off
            // the UI thread.
            if (CloseActiveNativeDialog() || CloseActiveForeignDialogCallback())
            {
                while (CloseActiveNativeDialog() || CloseActiveForeignDialogCallback()) { };
                MainWindow.Activate();
                Task.Delay(2000).ContinueWith((t) =>
                {
                    MainWindow.Dispatcher.Invoke(() =>
                    {
                        CloseMainWindow();
                    });
                });
            }
            else
            {
                CloseMainWindow();
            }

            Application.Current.DispatcherUnhandledException -= Current_DispatcherUnhandledException;

            Debug.Logger.Player.Log(TraceEventType.Information, "Player.Terminate");
            foreach (TraceListener listener in Debug.Logger.Player.Listeners)
                listener.Dispose();
            Debug.Logger.Player.Listeners.Clear();
            Debug.Logger.Player.SaveLog = false;
        }

        /// <summary>
        /// Sends a key-up for every key still recorded as pressed, so no key stays held after the
        /// run. It loops over a copy, so PressedKeys may change during the loop without breaking
        /// enumeration.
        /// </summary>
        private void ReleaseKeys()
        {
            foreach (var key in PressedKeys.ToList())
            {
                var releaseAction = new KeyAction((KeyCode)key, KeyActionType.KeyUp);
                releaseAction.Play();
            }
        }

        /// <summary>
        /// Saves application info and removes error screenshots before PlayingFinished is raised,
        /// so subscribers see the final report folder.
        /// </summary>
        private void CloseMainWindow()
        {
            _timer.Stop();
            _test.SaveAppInfo();
            DeleteErrorScreenshots();
            PlayingFinished(_test.CaseName, _test.SnapshotsDir, _test.GetReportSnapshotsDir(_reportDir));
            MainWindow.Close();
        }

        /// <summary>
        /// Only passed tests lose these screenshots. Failed runs keep .png files whose names
        /// contain one of the three markers.
        /// </summary>
        private void DeleteErrorScreenshots()
        {
            if (_test.IsPassed)
            {
                var passedList = new List<string>();
                var filesToDelete = Directory.GetFiles(Path.Combine(_reportDir, _test.CaseName))
                    .Where(fName => Path.GetExtension(fName) == ".png"
                        && (Path.GetFileNameWithoutExtension(fName).Contains("outside_view_element")
                            || Path.GetFileNameWithoutExtension(fName).Contains("uid_not_found")
                            || Path.GetFileNameWithoutExtension(fName).Contains("cannot_switch_language"))).ToList();
                foreach (var fName in filesToDelete)
                    File.Delete(fName);
            }
        }

        /// <summary>
        /// Marks the log of a run that reached the end of its steps; a log without the marker
        /// belongs to a run that broke off.
        /// </summary>
        private void CheckTestState()
        {
            File.AppendAllLines(LogFile, new[] { TestFinishedMarker });
        }

        private const string TestFinishedMarker = "[ТЕСТ ЗАВЕРШЕН БЕЗ СБОЯ]";

        /// <summary>
        /// Creates or truncates the log file to empty at the start of a run. Until CheckTestState
        /// appends its marker, the log therefore reads as a failed run.
        /// </summary>
        private void MarkAsError()
        {
            using (var stream = File.Create(LogFile))
            {

            }
        }

        /// <summary>
        /// Removes the subfolders of the snapshot folder with all their contents. Files directly in
        /// the folder are kept, and a missing folder is ignored.
        /// </summary>
        private void ClearSnapshotsFolder(string snapshotsPath)
        {
            if (Directory.Exists(snapshotsPath))
            {
                string[] dirs = Directory.GetDirectories(snapshotsPath);
                foreach (string dir in dirs)
                    Directory.Delete(dir, true);
            }
        }
		
        private void PreparePlaying(TestCase testCase, string reportDir)
        {
            System.Windows.Clipboard.Clear();

            _test = testCase;
            _reportDir = reportDir;

            Directory.CreateDirectory(_reportDir + @"\" + _test.CaseName);
            // Opens Player.log in the case's report folder for appending, with AutoFlush on, so
            // entries written before a crash stay on disk.
            var logListener = new TextWriterTraceListener(new StreamWriter(Path.Combine(ReportDir, _test.CaseName, "Player.log"), true) { AutoFlush = true }) { Filter = new EventTypeFilter(SourceLevels.All) };
			Debug.Logger.Player.Listeners.Add(logListener);
			Debug.Logger.Player.Switch.Level = SourceLevels.All;
			
			MarkAsError();
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;

            // The list comes from the test options each time a run is prepared.
            TestableFeatures = _test.Options.TestableFeatures;

            _test.SaveMachineInfo();
            _test.LoadHostOptions();
            _test.FoldPairs();

            // Snapshots from an earlier run of this case are cleared before PlayingStarted reports
            // the folder.
            var recDir = testCase.GetReportSnapshotsDir(_reportDir);
            ClearSnapshotsFolder(recDir);

            PlayingStarted(testCase.CaseName, testCase.SnapshotsDir, recDir);
        }

        public List<string> TestableFeatures { get; private set; }

        /// <summary>
        /// Any unhandled UI exception ends the run with Playing set to false, and its details are
        /// logged as a warning. The exception is not marked as handled here.
        /// </summary>
        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Stop();
            Debug.Logger.Player.Log(TraceEventType.Warning, string.Format("Exception! Message: {0}, Source: {1}, Trace: {2}, Target: {3}", e.Exception.Message, e.Exception.Source, e.Exception.StackTrace, e.Exception.TargetSite));
        }

        public SlowMotionWindow SlowMotionWindow { get; set; }

        private bool _isScenarioEdited = false;
        /// <summary>
        /// Writes are ignored outside slow motion. Inside it, the value also enables or disables
        /// saving in SlowMotionWindow, which must be set by then.
        /// </summary>
        public bool IsScenarioEdited
        {
            get => _isScenarioEdited;
            set
            {
                if (!IsSlowMotion)
                    return;
                _isScenarioEdited = value;
                SlowMotionWindow.SetSaveEnable(value);
            }
        }

        /// <summary>
        /// The rules script is looked up in the rules folder next to the running assembly. The
        /// started process is kept so Terminate can stop it.
        /// </summary>
        public void StartBasicRulesProcess(string rules)
        {
            var exeLocation = Path.Combine(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Resources.RulesFolderName), Resources.BasicRulesScriptName);
            _rulesProcess = SnapshotComparator.TestUtil.StartBasicRulesProcess(exeLocation, rules);
        }

        #endregion

        #region Properties
        /// <summary>
        /// One shared player, created on first access. The constructor is private, so this is the
        /// only way to get an instance.
        /// </summary>
        public static Player Instance => _instance ?? (_instance = new Player());

        public bool Playing { get; private set; }

        public Window MainWindow { get; set; }

        #endregion

        #region Fields
        private string _reportDir;
        private readonly DispatcherTimer _timer;
        private static Player _instance;
        private TestCase _test;

        private TimeSpan _regularDelay;
        private TimeSpan _longDelay;
        private TimeSpan _nextActionDelay;

        private IAction _currentAction;

        private Process _rulesProcess;
        #endregion

        public bool IsSlowMotion => _isSlowMotion;

        private bool _isSlowMotion;
        private bool _runToBreakpoint;

        /// <summary>
        /// Stop(true) halts the automatic run but keeps Playing set, so stepping can continue from
        /// the current action. The actions are copied into an observable list the slow-motion
        /// window can edit and later save back through RewriteTestActions.
        /// </summary>
        public void EnterSlowMotionMode()
        {
            Log("Player.EnterSlowMotionMode: Setup 'Slow motion' mode");
            _isSlowMotion = true;
            Stop(true);
            SlowMotionActions = new ObservableCollection<IAction>(Test.Actions.ToList());
            SlowMotionPlayingStart?.Invoke();
        }

        public ObservableCollection<IAction> SlowMotionActions { get; private set; }

		public bool SkipSnapshots { get; set; }

        /// <summary>
        /// Key codes held down by played actions, released as KeyCode values in ReleaseKeys during
        /// Terminate.
        /// </summary>
        public HashSet<ushort> PressedKeys { get; private set; }

        private State _state;
    }
}
