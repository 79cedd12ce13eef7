// Stand-in for the native CAD program: its side of the main window. It hands the window's
// LayoutManager the data contexts (the start page, one per opened document, each with its main
// menu and its feature tree panel), keeps the recent-files list, switches contexts as the document
// tabs ask, runs the open, exit and object-properties commands, and answers every public event of
// ChromeWindow with a log line. Host.Bridge.cs: the calls it makes into the bridge (017).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.LayoutManager;
using GuiMainWindow;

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
        private readonly Dictionary<int, string> _documents = new Dictionary<int, string>();
        private readonly Dictionary<int, DataContext> _contexts = new Dictionary<int, DataContext>();
        private int _nextContextId = 1;

        public Host(ChromeWindow window)
        {
            _window = window;
            _layoutManager = window.WindowLayoutManager;
            _startPage = NewContext(DataContextModeEnum.StartPage, 0);
        }

        /// <summary>
        /// Before the window is shown: every event gets its log line, the document events their
        /// answers, and the start page becomes the current context.
        /// </summary>
        public void Start()
        {
            foreach (var info in typeof(ChromeWindow).GetEvents(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                info.AddEventHandler(_window, LogHandler(info));
            }

            _window.DragDropEvent += (files, _) => { foreach (var file in files) OpenDocument(file); };
            _window.RecentFileOpened += OpenDocument;
            _window.RecentFileOpenedRecover += OpenDocument;
            _window.DocumentSelected += id => Activate(_contexts.TryGetValue(id, out var context) ? context : _startPage);
            _window.DocumentClosed += CloseDocument;
            _window.CloseAllDocumentsEvent += () => { foreach (var id in _documents.Keys.ToList()) CloseDocument(id); };
            _window.ActivateStartPage += _ => Activate(_startPage);
            _window.QueryEndSession += (hwnd, wParam, lParam, e) => e.Cancel = false;
            _window.CommandExecuted += PostCommand;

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
            foreach (var path in _documents.Values)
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
            context.StoreNewModel(new FeatureTreeModel { Header = Path.GetFileName(path) }, 0, ParamPanelsDockingMode.LeftInside);
            _contexts[context.Id] = context;
            _documents[context.Id] = path;
            context.OpenDocumentsModel(_layoutManager.Id).Add(context.Id, path);
            context.RecentDocumentsModel.Add(path);
            Log("open", path + " as context " + context.Id);
            Activate(context);
        }

        private void RunCommand(CommandParams command)
        {
            if (command == null || command.Message != WM_COMMAND)
            {
                return;
            }
            if (command.WParam == ID_FILE_OPEN)
            {
                var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true };
                if (dialog.ShowDialog(_window) == true)
                {
                    foreach (var file in dialog.FileNames) OpenDocument(file);
                }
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

        /// <summary>A context with the main menu of the CAD program: File with Open, Object properties and Exit.</summary>
        private static DataContext NewContext(DataContextModeEnum mode, int id)
        {
            var context = new DataContext(mode, id);
            var file = new MenuItem { Header = "Файл" };
            file.MenuItems.Add(new MenuItem { Header = "Открыть...", Command = new CommandParams(WM_COMMAND, ID_FILE_OPEN, 0, CommandParams.BraverioAppId, MessageTargetEnum.window) });
            file.MenuItems.Add(new MenuItem { Header = "Свойства объекта...", Command = new CommandParams(WM_COMMAND, ID_OBJECT_PROPERTIES, 0, CommandParams.BraverioAppId, MessageTargetEnum.window) });
            file.MenuItems.Add(new MenuItem { Header = "Выход", Command = new CommandParams(WM_COMMAND, ID_APP_EXIT, 0, CommandParams.BraverioAppId, MessageTargetEnum.window) });
            context.MainMenuModel.MenuItems.Add(file);
            return context;
        }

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

        /// <summary>A handler of the event's own delegate type that logs its name and arguments.</summary>
        private static Delegate LogHandler(EventInfo info)
        {
            var parameters = info.EventHandlerType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToList();
            var args = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
            var call = Expression.Call(typeof(Host).GetMethod(nameof(LogEvent), BindingFlags.NonPublic | BindingFlags.Static),
                Expression.Constant(info.Name), args);
            return Expression.Lambda(info.EventHandlerType, call, parameters).Compile();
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
