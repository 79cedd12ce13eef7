/*
 * Configures the WPF application process-wide. The constructor sets shutdown, tooltip,
 * assembly-resolve and exception-reporting behavior and starts a half-second timer that refreshes
 * command state. For theme calls, System is resolved to the Windows light or dark setting read
 * from the registry, both when a theme is applied and when Windows reports a general preference
 * change. Init picks the language from settings and copies the resolved culture to the current
 * thread. The test members forward record and playback control to the Recorder and Player
 * singletons, choosing between them by whether playback is running.
 */
using GuiElements.Common;
using GuiElements.GuiSettings;
using GuiElements.Localization.Provider;
using GuiThemes;
using GuiUtils.Test;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GuiElements
{
	public class App : Application
	{
		private static bool _isTesting = false;
		private string _testDir;
		private string _testOutDir;

		private const string _registryKeyPathTheme = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
		private const string _registryValueNameTheme = "AppsUseLightTheme";

		public App()
		{
			// Overriding the UIElement default makes tooltips show on disabled controls
			// everywhere, unless a control sets its own value.
			ToolTipService.ShowOnDisabledProperty.OverrideMetadata(typeof(UIElement), new FrameworkPropertyMetadata(true));
			// The process keeps running after the last window closes, until Shutdown is called
			// explicitly.
			ShutdownMode = ShutdownMode.OnExplicitShutdown;
			AppDomain.CurrentDomain.AssemblyResolve += CustomResolve;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			DispatcherUnhandledException += App_DispatcherUnhandledException;
			Microsoft.Win32.SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
			ThemesHelper.SubscribeOnThemeChanged(ForceUpdateHighlight);
			var timer = new DispatcherTimer();
			timer.Tick += ForceUpdateCanExecute;
			// Nothing stops this 500 ms timer, so command state is refreshed for the application's
			// whole lifetime.
			timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
			timer.Start();
		}

		public void Init()
		{
			// CultureName is assigned before CurrentCultureInfo is read, so the thread cultures
			// below follow Settings.Language.
			DictionaryProvider.Instance.CultureName = Settings.Language;
			DescReader.Instance.FillFrom(Path.Combine(GuiSettings.GuiSettings.Instance.SysPath, GuiSettings.GuiSettings.Instance.CmdDescDbFileName));
			var culture = DictionaryProvider.Instance.CurrentCultureInfo;
			CultureInfo.CurrentUICulture = culture;
			CultureInfo.CurrentCulture = culture;
		}

		public void ApplyBaseValues()
		{
			ThemesHelper.ApplyBaseValues(ProductInfo.IsTestMode);
		}

		public void ApplyThemeResources(ThemeEnum theme)
		{
			// System is resolved here to the registry value at call time.
			if (theme == ThemeEnum.System)
			{
				ThemesHelper.ApplyThemeResources(GetWindowsTheme());
			}
			else
			{
				ThemesHelper.ApplyThemeResources(theme);
			}
		}

		public void SetTheme(ThemeEnum theme, bool notify = true)
		{
			// The unresolved choice, including System, is stored, so
			// SystemEvents_UserPreferenceChanged can tell whether to follow Windows changes.
			AppSettings.Proxy.CurrentTheme = theme;
			if (theme == ThemeEnum.System)
			{
				ThemesHelper.SetThemeIfDiffer(GetWindowsTheme(), notify);
			}
			else
			{
				ThemesHelper.SetThemeIfDiffer(theme, notify);
			}
		}

		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			var exception = e.ExceptionObject as Exception;
			if (exception == null)
			{
				// A thrown object that is not an Exception is shown through a string cast.
				MessageBox.Show((string)e.ExceptionObject, GuiElements.Properties.Internal.Error_Non_UI_thread_exception, MessageBoxButton.OK);
			}
			else
			{
				MessageBox.Show(exception.Message, GuiElements.Properties.Internal.Error_Non_UI_thread_exception, MessageBoxButton.OK);
			}
		}

		private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			MessageBox.Show(string.Format("{0}\n\n{1}", e.Exception.Message, e.Exception.StackTrace), "UI thread exception", MessageBoxButton.OK);
		}

		public string TestDir
		{
			get
			{
				return _testDir;
			}
			set
			{
				if (_testDir != value)
				{
					_testDir = value;
				}
			}
		}

		public string TestOutDir
		{
			get
			{
				return _testOutDir;
			}
			set
			{
				if (_testOutDir != value)
				{
					_testOutDir = value;
				}
			}
		}

		public string TestOptionsFile { get; set; }
		public TestCase Test { get; set; }
		public string FilterPath { get; set; }

		public bool IsPlayMode
		{
			get { return Player.Instance.Playing; }
		}

		public string GetTestArtefactsDir()
		{
			// During playback, artefacts go to a folder named after the case under the report
			// directory; otherwise they go to the recorder's case folder.
			if (IsPlayMode)
			{
				return Path.Combine(Player.Instance.ReportDir, Player.Instance.Test.CaseName);
			}
			return Recorder.Instance.Test.CaseDir;
		}

		public void GetTestableFeatures(out System.Collections.Generic.List<string> features)
		{
			// Outside test mode the caller gets a new empty list. In test mode it gets the
			// Player's or Recorder's own list object.
			features = new System.Collections.Generic.List<string>();
			if (ProductInfo.IsTestMode)
			{
				features = IsPlayMode ? Player.Instance.TestableFeatures : Recorder.Instance.TestableFeatures;
			}
		}

		public void PauseRecord()
		{
			Recorder.Instance.Pause();
		}

		public void ResumeRecord()
		{
			Recorder.Instance.Resume();
		}

		public void PauseTestPlayback()
		{
			Player.Instance.Pause();
		}

		public void ResumeTestPlayback()
		{
			Player.Instance.Resume();
		}

		public void RunTestToBreakpoint()
		{
			Player.Instance.RunToBreakpoint();
		}

		internal static bool IsTesting
		{
			get
			{
				return _isTesting;
			}
			set
			{
				_isTesting = value;
			}
		}

		public bool InitialInvisible { get; set; }

		#region private

		private static Assembly CustomResolve(object sender, ResolveEventArgs args)
		{
			string libName = args.Name.Split(',')[0] + ".dll";

			if (libName.StartsWith("OGLHost.dll") || libName.StartsWith("MDIHost.dll"))
			{
				string dllDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				// In a 64-bit process this yields the executing assembly's folder plus
				// x64\OGLHost.dll.
				string dllPath = Path.Combine(dllDir, Environment.Is64BitProcess ? "x64" : "x86", libName);
				if (File.Exists(dllPath))
				{
					return Assembly.LoadFile(dllPath);
				}
			}
			// Returning null leaves the assembly unresolved by this handler.
			return null;
		}

		private void ForceUpdateCanExecute(object sender, EventArgs e)
		{
			// Command CanExecute is not always re-queried after window content changes,
			// so CanExecute is re-evaluated periodically.
			Property.Count = 0;
			var windows = Application.Current.Windows.OfType<IWindow>();
			foreach (IWindow window in windows)
			{
				// For minimized windows CommandManager.RequerySuggested doesn't updates state of commands, 
				// so we excludes this case.
				if (((Window)window).WindowState != WindowState.Minimized)
				{
					// One invalidation re-queries every command, so the loop stops at the first
					// window that is not minimized. If all windows are minimized, nothing is
					// invalidated.
					CommandManager.InvalidateRequerySuggested();
					break;
				}
			}
		}

		private void ForceUpdateHighlight(object sender, EventArgs e)
		{
			ThemesHelper.SetHighlight(Settings.Highlight);
		}

		private static ThemeEnum GetWindowsTheme()
		{
			using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_registryKeyPathTheme))
			{
				// A missing key and a missing value both fall back to Light.
				var value = key?.GetValue(_registryValueNameTheme);
				if (value == null)
				{
					// Default Windows 10 theme
					return ThemeEnum.Light;
				}

				// A positive value selects Light; zero selects Dark.
				return (int)value > 0 ? ThemeEnum.Light : ThemeEnum.Dark;
			}
		}

		private void SystemEvents_UserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
		{
			// Window's theme changed.
			if (e.Category == Microsoft.Win32.UserPreferenceCategory.General && AppSettings.Proxy.CurrentTheme == ThemeEnum.System)
			{
				SetTheme(Settings.Theme);
			}
		}
		#endregion
	}
}
