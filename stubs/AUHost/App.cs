// Stand-in for the AU updater host program ("Сервисы"), which is not part of this repository.
// It does what the plug-ins expect of their host: a WPF Application with a MainWindow, the folder
// %LocalAppData%\Welletec.AU.MetaData, every IPlugin found under <exe dir>\Plugins\<folder>\ created on
// the UI thread, its toasts shown, its panel in a tab named DisplayName, Initialize() after creation,
// Update/Express/Command1..5 buttons, and Terminate() on close.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Welletec.AU.PluginConnector;

namespace AUHost
{
    public class App : Application
    {
        private readonly List<AssemblyDependencyResolver> resolvers = new List<AssemblyDependencyResolver>();
        private readonly List<string> pluginDirs = new List<string>();

        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            DispatcherUnhandledException += (s, a) =>
            {
                Console.Error.WriteLine(a.Exception);
                a.Handled = true;
            };

            // Plug-ins keep their data here and expect the folder to exist.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Welletec.AU.MetaData"));

            string pluginsRoot = Path.Combine(AppContext.BaseDirectory, "Plugins");
            if (Directory.Exists(pluginsRoot))
                pluginDirs.AddRange(Directory.GetDirectories(pluginsRoot));
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
            AssemblyLoadContext.Default.ResolvingUnmanagedDll += ResolveNative;

            var window = new MainWindow();
            MainWindow = window;
            window.Show();

            foreach (string dir in pluginDirs)
            {
                foreach (string file in Directory.GetFiles(dir, "Welletec.AU.*.dll"))
                {
                    if (Path.GetFileName(file).Equals("Welletec.AU.PluginConnector.dll", StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (File.Exists(Path.ChangeExtension(file, ".deps.json")))
                        resolvers.Add(new AssemblyDependencyResolver(file));
                    foreach (IPlugin plugin in CreatePlugins(file))
                        window.AddPlugin(plugin);
                }
            }
        }

        /// <summary>
        /// Loads a plug-in assembly into the default context (keeps its pack URIs working) and
        /// creates each public IPlugin type with a parameterless constructor, on this (UI) thread.
        /// </summary>
        private static IEnumerable<IPlugin> CreatePlugins(string file)
        {
            var plugins = new List<IPlugin>();
            try
            {
                Assembly assembly = Assembly.LoadFrom(file);
                foreach (Type type in assembly.GetExportedTypes().Where(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                    plugins.Add((IPlugin)Activator.CreateInstance(type));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"{file}: {ex}");
            }
            return plugins;
        }

        private Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name);
            foreach (var resolver in resolvers)
            {
                string path = resolver.ResolveAssemblyToPath(name);
                if (path != null)
                    return Assembly.LoadFrom(path);
            }
            foreach (string dir in pluginDirs)
            {
                string path = Path.Combine(dir, name.Name + ".dll");
                if (File.Exists(path))
                    return Assembly.LoadFrom(path);
            }
            return null;
        }

        private IntPtr ResolveNative(Assembly assembly, string name)
        {
            foreach (var resolver in resolvers)
            {
                string path = resolver.ResolveUnmanagedDllToPath(name);
                if (path != null)
                    return NativeLibrary.Load(path);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// True while a plug-in holds its work marker (PluginMutex).
        /// </summary>
        public static bool IsPluginWorking()
        {
            if (Mutex.TryOpenExisting(PluginMutex.WorkMutexName, out Mutex marker))
            {
                marker.Dispose();
                return true;
            }
            return false;
        }
    }
}
