// Stand-in for the native CAD program, which hosts the user interface through the C++/CLI bridge
// (017). It starts the interface as that program does: its data (command numbers, descriptions,
// dictionaries) and GuiElements.App with its settings, theme and scale; the splash; the UI
// description; the main window (GuiMainWindow.ChromeWindow) with the host's callbacks and the MDI
// host; the data contexts handed to the window's LayoutManager; every window event and host hook
// answered with a log line. A document is "opened" as a document context with an empty feature
// tree; nothing is modelled or drawn.
//
//   CADHost [--test <case folder> --out <report folder> [--filter <black filter xml>]]
//
// With --test the interface starts in test mode; with --out too, ChromeWindow.InitTestMode plays
// the case (GuiUtils.Test.Player) into the report folder.
using System;
using System.Collections.Generic;
using System.IO;
using GuiElements;
using GuiElements.ApplicationModels;
using GuiElements.GuiSettings;
using GuiMainWindow;
using GuiThemes;
using GuiUtils.Test;

namespace CADHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var options = ReadArguments(args);
            string testDir, outDir, filter;
            options.TryGetValue("--test", out testDir);
            options.TryGetValue("--out", out outDir);
            options.TryGetValue("--filter", out filter);

            // Product and folders first: the settings (Settings) are read from the folder the
            // product version names, and App.Init reads the command descriptions from SysPath
            // (mapped through the host's command numbers) and the dictionaries of the language.
            ProductInfo.SetInfo(ProductVersionEnum.Default, 1, 0, 0, testDir != null);
            Host.PrepareData();

            var app = new App();
            app.Init();
            app.ApplyBaseValues();
            app.ApplyThemeResources(Settings.Theme);
            app.SetTheme(Settings.Theme, false);
            ScaleHelper.SetScale((ScaleMode)Settings.StartScale);
            Host.ShowSplash();
            Host.LoadUIDescription();

            if (testDir != null)
            {
                app.TestDir = Path.GetFullPath(testDir);
                app.TestOutDir = outDir == null ? null : Path.GetFullPath(outDir);
                app.FilterPath = filter;
                app.Test = TestCase.Load(app.TestDir);
            }

            // The splash came first, so the main window is named as the application's own.
            var window = new ChromeWindow();
            app.MainWindow = window;
            window.IsAppInit = true;
            ChromeWindow.CloseActiveForeignDialog = () => false;
            ChromeWindow.ActiveForeignDialogSnapshot = dir => false;
            var host = new Host(window);
            window.SaveOpenedDocuments = host.SaveOpenedDocuments;
            window.EnsureMDIHost();
            host.Start();

            window.ContentRendered += (s, e) => Host.CloseSplash();
            window.Closed += (s, e) => app.Shutdown();
            window.Show();
            return app.Run();
        }

        /// <summary>"--name value" pairs; a name with no value maps to an empty string.</summary>
        private static Dictionary<string, string> ReadArguments(string[] args)
        {
            var result = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--"))
                {
                    bool hasValue = i + 1 < args.Length && !args[i + 1].StartsWith("--");
                    result[args[i]] = hasValue ? args[++i] : string.Empty;
                }
            }
            return result;
        }
    }
}
