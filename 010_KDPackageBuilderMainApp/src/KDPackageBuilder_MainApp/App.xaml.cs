using System;
using System.Globalization;
using System.IO;
using System.Windows;
using KDPackageBuilder_MainApp.Localization;
using KDPackageBuilder_MainApp.Properties;

namespace KDPackageBuilder_MainApp
{
	/// <summary>
	/// Логика взаимодействия для App.xaml
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// The folder of the program file. The language folders (<c>ru-RU</c>, <c>en-US</c>...) with the .dic and
		/// .chm files lie in it.
		/// </summary>
		public static string AppDirectory { get; } = Path.GetDirectoryName(Environment.ProcessPath);

		/// <summary>
		/// The program file name without its extension, also the name of its .dic and .chm files.
		/// </summary>
		public static string AppFilenameWithoutExtension { get; } = Path.GetFileNameWithoutExtension(Environment.ProcessPath);

		public Localizer Localizer { get; private set; }

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			// The dictionary is loaded before MainWindow is created, since its texts are translated through it.
			Localizer = new Localizer(CultureInfo.CurrentUICulture.Name, Settings.Default.DefaultLanguage);
			new MainWindow().Show();
		}
	}
}
