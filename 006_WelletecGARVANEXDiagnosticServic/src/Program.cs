using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Welletec.GARVANEX.DiagnosticService.Setup
{
	public static class Program
	{
		// The service's package ships beside this program.
		private const string PackageName = "Welletec.GARVANEX.DiagnosticService.msi";

		internal static MsiInstallation pi;

		internal static bool Uninstall;

		internal static int ExitCode;

		internal static List<string> filesinuse = new List<string>();

		[STAThread]
		public static int Main(string[] args)
		{
			foreach (string arg in args)
			{
				// "/uninstall" or "-uninstall" removes the service instead of installing it.
				if (arg.TrimStart('/', '-').Equals("uninstall", StringComparison.OrdinalIgnoreCase))
				{
					Uninstall = true;
				}
			}
			pi = new MsiInstallation(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PackageName), Uninstall);
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
			return ExitCode;
		}
	}
}
