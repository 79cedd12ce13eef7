// Stand-in for the native CAD program: its side of the main window. It hands the window's
// LayoutManager the data contexts (the start page, one per opened document), each filled from the
// UI description (ribbon, quick panel, main menu), a document's with its feature tree in the
// master/detail panel; keeps the recent-files list, switches contexts as the document tabs ask,
// runs the open (from the test player while it plays), exit and object-properties commands, and
// answers every public event of ChromeWindow and every GuiCommands hook with a log line; the hooks
// of UI customizing, theme, highlight and scale, recent documents, main-menu changes, keyboard
// settings, dragged files and a dragged tab's preview also get the host's answer. Host.Bridge.cs:
// the calls it makes into the bridge (017); Host.Data.cs: the data it ships.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using GuiElements;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Dialogs;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Dialogs.CustomDialogs;
using GuiElements.DocumentTabControl;
using GuiElements.LayoutManager;
using GuiElements.Localization.Provider;
using GuiElements.UICustomization;
using GuiMainWindow;
using GuiResources;
using GuiUtils.Test;

namespace CADHost
{
    public partial class Host
    {
        // WM_COMMAND and the command numbers the CAD program gives "open" and "exit".
        private const uint WM_COMMAND = 0x0111;
        private const uint ID_FILE_OPEN = 0xE101;
        private const uint ID_APP_EXIT = 0xE141;

        private readonly ChromeWindow _window;
        private readonly LayoutManager _layoutManager;
        private readonly DataContext _startPage;
        private readonly Dictionary<int, Document> _documents = new Dictionary<int, Document>();
        private readonly Dictionary<int, DataContext> _contexts = new Dictionary<int, DataContext>();
        private int _nextContextId = 1;
        private DataContext _customizing;
        private DataContext _beforeCustomizing;

        public Host(ChromeWindow window)
        {
            _window = window;
            _layoutManager = window.WindowLayoutManager;
            _startPage = NewContext(DataContextModeEnum.StartPage, 0);
        }

        /// <summary>
        /// Before the window is shown: every event and every GuiCommands hook gets its log line,
        /// the document events and the hooks the host answers their answers, the recent list its
        /// header, and the start page becomes the current context.
        /// </summary>
        public void Start()
        {
            foreach (var info in typeof(ChromeWindow).GetEvents(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                info.AddEventHandler(_window, LogHandler(info.Name, info.EventHandlerType));
            }
            foreach (var bind in typeof(GuiCommands).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.Name.StartsWith("Bind")))
            {
                bind.Invoke(null, new object[] { LogHandler(bind.Name, bind.GetParameters()[0].ParameterType) });
            }

            // A drop on the overlay's insert choice goes into the current document; any other drop opens the files.
            _window.DragDropEvent += (files, insert) =>
            {
                if (insert)
                    Log("insert", string.Join(";", files) + " into context " + _layoutManager.CurrentDataContext.Id);
                else
                    foreach (var file in files) OpenDocument(file);
            };
            _window.RecentFileOpened += OpenDocument;
            _window.RecentFileOpenedRecover += OpenDocument;
            _window.DocumentSelected += id => Activate(_contexts.TryGetValue(id, out var context) ? context : _startPage);
            _window.DocumentClosed += CloseDocument;
            _window.CloseAllDocumentsEvent += () => { foreach (var id in _documents.Keys.ToList()) CloseDocument(id); };
            _window.ActivateStartPage += _ => Activate(_startPage);
            _window.QueryEndSession += (hwnd, wParam, lParam, e) => e.Cancel = false;
            _window.CommandExecuted += PostCommand;
            _window.RecorderOpenFileEvent += OpenDocument;

            GuiCommands.BindOnUICustomizing(Customize);
            GuiCommands.BindOnChangeThemeEvent(theme => Redraw());
            GuiCommands.BindOnChangeHighlightEvent(highlight => Redraw());
            GuiCommands.BindOnScaleChangeEvent(scale => Redraw());
            GuiCommands.Bind_DeleteRecentDocs(RemoveRecent);
            GuiCommands.BindOnProcessMainMenuChangedEvent(FillMenus);
            GuiCommands.BindOnKeyboardSettingsEvent(ShowKeyboardShortcuts);
            // The window asks only for dragged files: they may be dropped, and inserted while a document is current.
            GuiCommands.BindOnDragDropRequest(args =>
            {
                args.CanDragDrop = args.FileNames != null;
                args.CanInsert = _layoutManager.CurrentDataContext.DataContextMode == DataContextModeEnum.Document;
            });
            // Nothing is drawn: a dragged tab's preview is a blank placeholder.
            GuiCommands.BindOnDocumentPreviewRequest(id => { if (_documents.TryGetValue(id, out var document)) document.Image ??= new System.Drawing.Bitmap(400, 300); });

            _startPage.RecentDocumentsModel.Header = "Последние документы".LocText();
            _layoutManager.CurrentDataContext = _startPage;
            StartBridge();
        }

        /// <summary>
        /// Test recording asks for the open documents: each one that exists is copied into the
        /// folder, and the copies are returned by tab number.
        /// </summary>
        public Dictionary<int, string> SaveOpenedDocuments(string folder)
        {
            var saved = new Dictionary<int, string>();
            Directory.CreateDirectory(folder);
            int index = 0;
            foreach (var path in _documents.Values.Select(document => document.PathName))
            {
                if (File.Exists(path))
                {
                    var copy = Path.Combine(folder, Path.GetFileName(path));
                    File.Copy(path, copy, true);
                    saved[index] = copy;
                }
                index++;
            }
            return saved;
        }

        private void OpenDocument(string path)
        {
            var context = NewContext(DataContextModeEnum.Document, _nextContextId++);
            // The feature tree is the master of master/detail panel 1, as the transparent tree expects.
            context.SetMasterModel(1, new FeatureTreeModel { Header = Path.GetFileName(path) });
            _contexts[context.Id] = context;
            _documents[context.Id] = context.OpenDocumentsModel(_layoutManager.Id).Add(context.Id, path);
            context.RecentDocumentsModel.Add(path);
            Log("open", path + " as context " + context.Id);
            Activate(context);
            Toast("Документ открыт: " + Path.GetFileName(path));
        }

        private void RunCommand(CommandParams command)
        {
            if (command == null || command.Message != WM_COMMAND)
            {
                return;
            }
            if (command.WParam == ID_FILE_OPEN)
            {
                // While a test plays, the player hands over the files recorded for this step;
                // otherwise the chosen files are recorded (when a recording runs).
                List<string> files;
                if (Player.Instance.Playing)
                {
                    _window.SendRequestOfGetFilesToPlayer(out files, out _, out _);
                }
                else
                {
                    var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true };
                    files = dialog.ShowDialog(_window) == true ? dialog.FileNames.ToList() : new List<string>();
                    _window.SendOpenFilePathsToRecorder(files, (int)ID_FILE_OPEN, string.Empty);
                }
                foreach (var file in files) OpenDocument(file);
            }
            else if (command.WParam == ID_APP_EXIT)
            {
                if (ConfirmExit())
                    _window.Close();
            }
            else if (command.WParam == ID_OBJECT_PROPERTIES)
            {
                ShowObjectProperties();
            }
        }

        /// <summary>A context filled from the UI description as the CAD program fills each one: ribbon, quick panel, main menu.</summary>
        private static DataContext NewContext(DataContextModeEnum mode, int id)
        {
            var context = new DataContext(mode, id);
            context.InflateToolBarTray(RibbonId, null);
            context.InflateQuickPanel(QuickPanelId);
            ResourcesManager.InflateMenu(MainMenuId, context.MainMenuModel);
            return context;
        }

        /// <summary>
        /// The UI customizing mode, entered and left through the interface menu: a customizing
        /// context with the working copy of the description (whose changes the undo stack records)
        /// and the customizing main menu replaces the current context until the mode ends.
        /// </summary>
        private void Customize(bool start, int layoutManagerId)
        {
            if (start)
            {
                _beforeCustomizing = _layoutManager.CurrentDataContext;
                _customizing = new DataContext(DataContextModeEnum.UICustomizing, _nextContextId++);
                ResourcesManager.BeginCustomizeMode(_customizing);
                _customizing.InflateToolBarTray(RibbonId, null);
                CustomizingModeMenu.InflateMainMenu(_customizing.MainMenuModel);
                _layoutManager.CurrentDataContext = _customizing;
            }
            else
            {
                ResourcesManager.EndCustomizeMode();
                Activate(_beforeCustomizing);
                _customizing.Free();
            }
        }

        /// <summary>The main menus after the shortcuts changed, and the executable shortcuts map with them.</summary>
        private void FillMenus()
        {
            foreach (var context in _contexts.Values.Append(_startPage))
            {
                ResourcesManager.InflateMenu(MainMenuId, context.MainMenuModel);
            }
            FillShortcuts();
        }

        /// <summary>
        /// The keyboard-shortcuts dialog over the commands of the description, each with its
        /// description; after OK the menus and the shortcuts map take the new shortcuts.
        /// </summary>
        private void ShowKeyboardShortcuts()
        {
            var dialog = new KeyboardShortcutsDlg();
            dialog.Fill(_layoutManager.CurrentDataContext.MainMenuModel);
            var builder = new DialogBuilder();
            builder.SetContent(dialog);
            builder.SetCaption("Сочетания клавиш");
            builder.SetPositiveButton("OK", true);
            builder.SetCancelButton("Отмена", false, true);
            var result = builder.ShowDialog(new WindowInteropHelper(_window).Handle);
            Log("KeyboardShortcutsDlg", result.ToString());
            if (result == Buttons.Positive)
                FillMenus();
        }

        /// <summary>Removes one entry of the recent-files list, or all of them for an empty path.</summary>
        private void RemoveRecent(string path)
        {
            var recent = _startPage.RecentDocumentsModel;
            var kept = recent.RecentItems.Select(item => item.PathName).Where(p => !string.IsNullOrEmpty(path) && p != path).ToList();
            recent.Clear();
            kept.ForEach(recent.Add);
            Log("recent", string.Join(";", kept));
        }

        /// <summary>The CAD program redraws its document views in the new theme, highlight or scale.</summary>
        private void Redraw()
        {
            Log("redraw", InvalidateRect(_window.MDIHost(), IntPtr.Zero, true).ToString());
        }

        private static async void Toast(string message)
        {
            Log("toast", message + ": " + await WindowsToastsManager.Instance.ShowAsync(message));
        }

        [DllImport("user32.dll")]
        private static extern bool InvalidateRect(IntPtr hwnd, IntPtr rect, bool erase);

        private void CloseDocument(int id)
        {
            if (!_contexts.TryGetValue(id, out var context))
            {
                return;
            }
            context.OpenDocumentsModel(_layoutManager.Id).Remove(id);
            _contexts.Remove(id);
            _documents.Remove(id);
            if (_layoutManager.CurrentDataContext == context)
            {
                Activate(_contexts.Values.LastOrDefault() ?? _startPage);
            }
            context.Free();
            Log("close", "context " + id);
        }

        private void Activate(DataContext context)
        {
            if (context.DataContextMode == DataContextModeEnum.Document)
            {
                context.OpenDocumentsModel(_layoutManager.Id).Activate(context.Id);
            }
            _layoutManager.CurrentDataContext = context;
        }

        /// <summary>A handler of the event's or hook's own delegate type that logs its name and arguments.</summary>
        private static Delegate LogHandler(string name, Type handlerType)
        {
            var parameters = handlerType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToList();
            var args = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
            var call = Expression.Call(typeof(Host).GetMethod(nameof(LogEvent), BindingFlags.NonPublic | BindingFlags.Static),
                Expression.Constant(name), args);
            return Expression.Lambda(handlerType, call, parameters).Compile();
        }

        private static void LogEvent(string name, object[] args)
        {
            Log(name, string.Join(", ", args.Select(a => a is Array array ? string.Join(";", array.Cast<object>()) : a?.ToString() ?? "null")));
        }

        private static void Log(string name, string text)
        {
            Console.WriteLine("{0:HH:mm:ss.fff} {1}({2})", DateTime.Now, name, text);
        }
    }
}
