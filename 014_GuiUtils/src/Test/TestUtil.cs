using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Newtonsoft.Json;
using SnapshotComparator;

namespace GuiUtils.Test
{
    /// <summary>
    /// Routines of the UI-test recorder and player: finding elements by uid in every window and
    /// popup, the element under the mouse, screenshots, the test log, and the callbacks through
    /// which the host window takes part (they do nothing until the host sets them).
    /// </summary>
    public static partial class TestUtil
    {
        #region Host callbacks
        public static Action<string> ViewTestInfoCallback = s => { };
        public static Action<string> ViewUidInfoCallback = s => { };
        public static Action RoamingWindowsCallBack = () => { };
        public static Action ContextPanelCallBack = () => { };
        /// <summary>
        /// Lets the host snapshot a dialog of its own into the given folder; true when it did.
        /// </summary>
        public static Func<string, bool> ActiveForeignDialogSnapshotCallback = dir => false;
        public static Action<UIElement> AdornerCallback = el => { };
        public static Action<AdornerLayer, UIElement> RemoveTopAdornerCallBack = (layer, el) => { };
        public static Func<object> GetCurrentScale;
        public static Func<object> GetOpenedDocuments;
        /// <summary>
        /// Saves the open documents into the given case folder and returns their paths by tab.
        /// </summary>
        public static Func<string, Dictionary<int, string>> SaveOpenedDocuments;

        /// <summary>
        /// Windows and panels snapshotted into files of their own, by name; filled by the
        /// RoamingWindowsCallBack and ContextPanelCallBack before each snapshot.
        /// </summary>
        public static Dictionary<string, SnapshotEntity> ElementsForSnapshots = new Dictionary<string, SnapshotEntity>();
        #endregion

        #region Virtual uids
        /// <summary>
        /// A uid given to an element in code (popup bodies, generated items) that takes the place
        /// of its Uid in recorded scenarios.
        /// </summary>
        public static readonly DependencyProperty VirtualUidProperty = DependencyProperty.RegisterAttached(
            "VirtualUid", typeof(string), typeof(TestUtil), new PropertyMetadata(null));

        public static string GetVirtualUid(DependencyObject element)
        {
            return element?.GetValue(VirtualUidProperty) as string;
        }

        public static void SetVirtualUid(DependencyObject element, string value)
        {
            element.SetValue(VirtualUidProperty, value);
        }

        /// <summary>
        /// A tree item is told apart by its data rather than its template uid: its virtual uid when
        /// set, else its Uid followed by the text of its data, e.g. "|TreeItem_Деталь 1".
        /// </summary>
        public static string GetTreeItemVirtualUid(TreeViewItem item)
        {
            var virtualUid = GetVirtualUid(item);
            if (!string.IsNullOrEmpty(virtualUid))
                return virtualUid;
            var text = (item.DataContext ?? item.Header)?.ToString() ?? string.Empty;
            return item.Uid + "_" + text;
        }
        #endregion

        #region Finding elements
        /// <summary>
        /// Finds the element with the (compound) uid in the active dialog, the windows and the
        /// open popups; throws ArgumentException when there is none.
        /// </summary>
        public static UIElement FindElementEverywhere(string uid)
        {
            UIElement element;
            if (uid.IndexOf(CompoundUid.Separator) < 0)
            {
                element = SearchRoots().Select(root => VisualTreeHelper.FindUIElementByUid(root, uid)).FirstOrDefault(el => el != null);
            }
            else
            {
                var compoundUid = CompoundUid.GetCompositiveUid(uid);
                element = CompoundUid.FindElementByCompoundUid(compoundUid)
                    ?? EnumeratePopups(false).Select(p => FindInPopup(p, compoundUid)).FirstOrDefault(el => el != null);
            }
            if (element == null)
                throw new ArgumentException($"UIElement не найден: Uid={uid}");
            return element;
        }

        /// <summary>
        /// The popup content itself may carry the outer part of the uid.
        /// </summary>
        private static UIElement FindInPopup(UIElement popupContent, CompoundUid compoundUid)
        {
            UIElement found = popupContent;
            bool first = true;
            foreach (var part in compoundUid.ComUid.Where(p => p != string.Empty))
            {
                found = VisualTreeHelper.FindUIElementByUid(found, part, false, first);
                if (found == null)
                    return null;
                first = false;
            }
            return first ? null : found;
        }

        private static IEnumerable<UIElement> SearchRoots()
        {
            var dialog = FindActiveDialog();
            if (dialog != null)
                yield return dialog;
            foreach (var window in EnumerateWindows(true))
                yield return window;
            foreach (var popup in EnumeratePopups(false))
                yield return popup;
        }

        /// <summary>
        /// The window shown as a modal dialog over the main window, if any.
        /// </summary>
        public static UIElement FindActiveDialog()
        {
            if (Application.Current == null || !ComponentDispatcher.IsThreadModal)
                return null;
            return Application.Current.Windows.OfType<Window>()
                .LastOrDefault(w => w.IsVisible && w.IsActive && w != Application.Current.MainWindow
                    && w != Player.Instance.MainWindow && !(w is SlowMotionWindow));
        }

        /// <summary>
        /// The application's windows, the main window first; with onlyVisible, hidden ones are left
        /// out.
        /// </summary>
        public static IEnumerable<Window> EnumerateWindows(bool onlyVisible)
        {
            if (Application.Current == null)
                return Enumerable.Empty<Window>();
            return Application.Current.Windows.OfType<Window>()
                .Where(w => !onlyVisible || w.IsVisible)
                .Where(w => !(w is SlowMotionWindow))
                .OrderBy(w => w == Application.Current.MainWindow ? 0 : 1)
                .ToList();
        }

        /// <summary>
        /// The contents (Popup.Child) of the open popups of this thread, the newest last; tooltips
        /// are left out when ignoreToolTips is set.
        /// </summary>
        public static IEnumerable<UIElement> EnumeratePopups(bool ignoreToolTips)
        {
            return PresentationSource.CurrentSources.OfType<HwndSource>()
                .Where(s => !s.IsDisposed && s.Dispatcher == Dispatcher.CurrentDispatcher)
                .Select(s => s.RootVisual as UIElement)
                .Where(root => root != null && root.GetType().Name == "PopupRoot" && root.IsVisible)
                .Select(PopupContent)
                .Where(content => !ignoreToolTips || !(content is ToolTip))
                .ToList();
        }

        /// <summary>
        /// The element of a popup root whose logical parent is the Popup; the root itself when
        /// there is none.
        /// </summary>
        private static UIElement PopupContent(UIElement popupRoot)
        {
            return VisualTreeHelper.GetChildren<FrameworkElement>(popupRoot).FirstOrDefault(fe => fe.Parent is System.Windows.Controls.Primitives.Popup)
                ?? popupRoot;
        }

        public static UIElement FindPopup(bool ignoreToolTips)
        {
            return EnumeratePopups(ignoreToolTips).LastOrDefault();
        }

        /// <summary>
        /// Hit-tests the window under the cursor, so the result is right at once after SetCursorPos,
        /// before WPF has seen the mouse move.
        /// </summary>
        public static IInputElement GetControlUnderMouse()
        {
            WinAPI.GetCursorPos(out var cursor);
            var hwnd = WinAPI.WindowFromPoint(cursor);
            var source = HwndSource.FromHwnd(hwnd);
            var root = source?.RootVisual as UIElement;
            if (root == null)
                return null;
            var point = root.PointFromScreen(new Point(cursor.X, cursor.Y));
            return root.InputHitTest(point);
        }

        /// <summary>
        /// The nearest element with a uid at or above the element under the mouse.
        /// </summary>
        public static UIElement FindNearNamedElementByMouse()
        {
            var hit = GetControlUnderMouse() as DependencyObject;
            while (hit != null && !(hit is UIElement))
                hit = LogicalTreeHelper.GetParent(hit) ?? (hit as FrameworkContentElement)?.Parent;
            return (hit as UIElement)?.FindNamedParent();
        }

        /// <summary>
        /// Moves the cursor to the right edge of the primary screen, off the controls whose hover
        /// state would show in a snapshot.
        /// </summary>
        public static void MoveAwayMouseFromControl()
        {
            WinAPI.SetCursorPos(WinAPI.GetSystemMetrics(WinAPI.SystemMetric.SM_CXSCREEN) - 1,
                WinAPI.GetSystemMetrics(WinAPI.SystemMetric.SM_CYSCREEN) / 2);
            Wait();
        }
        #endregion

        #region Input
        private static bool _keyboardDisabled;

        public static void DisableKeyboardInput()
        {
            if (_keyboardDisabled)
                return;
            _keyboardDisabled = true;
            InputManager.Current.PreProcessInput += CancelKeyboardInput;
        }

        public static void EnableKeyboardInput()
        {
            if (!_keyboardDisabled)
                return;
            _keyboardDisabled = false;
            InputManager.Current.PreProcessInput -= CancelKeyboardInput;
        }

        private static void CancelKeyboardInput(object sender, PreProcessInputEventArgs e)
        {
            if (e.StagingItem.Input is KeyboardEventArgs)
                e.Cancel();
        }

        /// <summary>
        /// Lets the dispatcher finish all pending work, layout and rendering included.
        /// </summary>
        public static void Wait()
        {
            Dispatcher.CurrentDispatcher.Invoke(() => { }, DispatcherPriority.ApplicationIdle);
        }
        #endregion

        #region Log and report
        public static void LogErrors(string header, ErrorMessage error)
        {
            LogErrors(header, new List<ErrorMessage> { error });
        }

        /// <summary>
        /// Appends a block of scenario errors to the test log in 016's format and marks the test as
        /// failed.
        /// </summary>
        public static void LogErrors(string header, List<ErrorMessage> errors)
        {
            var infos = errors.Select(e => new ErrorInfo(e.LogicalElement,
                new SnapshotComparator.Error(e.ErrorSource, e.ErrorType, e.ExpectedValue, e.ActualValue))).ToList();
            SnapshotComparator.TestUtil.LogErrors(Player.Instance.LogFile, header, infos);
            Player.Log($"TestUtil.LogErrors: {header}: {errors.Count} error(s)");
            if (Player.Instance.Test != null)
                Player.Instance.Test.IsPassed = false;
        }

        public static void LogWarning(string warning)
        {
            File.AppendAllLines(Player.Instance.LogFile, new[] { "Предупреждение: " + warning, string.Empty });
            Player.Log("TestUtil.LogWarning: " + warning);
        }

        /// <summary>
        /// Logs an error the scenario cannot go on after, and ends the playback.
        /// </summary>
        public static void LogFatal(string header, string source, string actualValue)
        {
            LogErrors(header, new ErrorMessage
            {
                LogicalElement = "TestCase",
                ErrorType = "[FATAL]",
                ErrorSource = source,
                ExpectedValue = source,
                ActualValue = actualValue
            });
            Player.Instance.Stop(false);
            if (!Player.Instance.IsSlowMotion)
                Player.Instance.Terminate();
        }

        /// <summary>
        /// Saves a PNG of the whole virtual screen.
        /// </summary>
        public static void Screenshot(string dir, string fileName)
        {
            Directory.CreateDirectory(dir);
            var bounds = System.Windows.Forms.SystemInformation.VirtualScreen;
            using (var bitmap = new System.Drawing.Bitmap(bounds.Width, bounds.Height))
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                    g.CopyFromScreen(bounds.Left, bounds.Top, 0, 0, bounds.Size);
                bitmap.Save(Path.Combine(dir, fileName), System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        /// <summary>
        /// Writes what a step looked for as JSON next to its screenshot (path without extension).
        /// </summary>
        public static void WriteUidNotFoundInfo(UidNotFound info, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path + ".json", JsonConvert.SerializeObject(info, Formatting.Indented));
        }

        /// <summary>
        /// Sends the binding and resource errors of the UI to the file while the test plays.
        /// </summary>
        public static void StartErrorsListening(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var listener = new TextWriterTraceListener(new StreamWriter(file, true) { AutoFlush = true });
            foreach (var source in new[] { PresentationTraceSources.DataBindingSource, PresentationTraceSources.ResourceDictionarySource })
            {
                source.Listeners.Add(listener);
                source.Switch.Level = SourceLevels.Warning;
            }
        }

        /// <summary>
        /// Has the host mark every element a comparison found differences in.
        /// </summary>
        public static void AdornAllErrors(List<ErrorList> errors)
        {
            foreach (var element in ErrorElements(errors))
                AdornerCallback(element);
        }

        public static void RemoveAllControlAdorners(List<ErrorList> errors)
        {
            foreach (var element in ErrorElements(errors))
            {
                var layer = AdornerLayer.GetAdornerLayer(element);
                if (layer != null)
                    RemoveTopAdornerCallBack(layer, element);
            }
        }

        private static IEnumerable<UIElement> ErrorElements(List<ErrorList> errors)
        {
            foreach (var uid in errors.SelectMany(l => l.Errors).Select(e => e.LogicalElement).Distinct())
            {
                UIElement element = null;
                try
                {
                    element = FindElementEverywhere(uid);
                }
                catch (ArgumentException)
                {
                }
                if (element != null)
                    yield return element;
            }
        }

        /// <summary>
        /// Copies the files matching the pattern, and with recursive the subfolders too,
        /// overwriting files that exist.
        /// </summary>
        public static void CopyDir(string sourceDir, string destDir, bool recursive, string pattern)
        {
            Directory.CreateDirectory(destDir);
            foreach (var file in Directory.GetFiles(sourceDir, pattern))
                File.Copy(file, Path.Combine(destDir, Path.GetFileName(file)), true);
            if (!recursive)
                return;
            foreach (var dir in Directory.GetDirectories(sourceDir))
                CopyDir(dir, Path.Combine(destDir, Path.GetFileName(dir)), true, pattern);
        }
        #endregion
    }
}
