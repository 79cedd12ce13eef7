using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Welletec.GARVANEX.DiagnosticService.Setup.Tests
{
	// Runs the setup program (Program.Main and MainForm) under Mono and Xvfb against the msi.dll
	// stand-in, through the test driver that closes the window when it has finished.
	public class SetupTests : IDisposable
	{
		private const string ProductCode = "{6F0B3E1A-5C2D-4E7B-9A41-2D8C7B5E3F10}";
		private const string OldProductCode = "{0D7C9B2E-8A14-4F3C-B6E5-7A2F1C9D4E03}";

		private readonly string root = Path.Combine(Path.GetTempPath(), "setup-tests-" + Guid.NewGuid().ToString("N"));

		private string Home => Path.Combine(root, "home");

		private string Registration(string code) => Path.Combine(Home, ".msi-standin", "Products", code + ".ini");

		private string InstalledFile => Path.Combine(Home, ".msi-standin", "ProgramFiles", "WELLETEC", "GARVANEX", "DiagnosticService", "Welletec.GARVANEX.DiagnosticService.exe");

		private string TempFolder => Path.Combine(root, "tmp", "Welletec.GARVANEX.DiagnosticService.Setup");

		public SetupTests()
		{
			Directory.CreateDirectory(Path.Combine(root, "tmp"));
			Directory.CreateDirectory(Home);
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		// Runs the setup program from its own folder (holding the given package); returns the exit code and output.
		private (int ExitCode, string Output) Run(string answer, string package = null, params string[] args)
		{
			string setup = Path.Combine(AppContext.BaseDirectory, "setup");
			string folder = Path.Combine(root, "run-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			foreach (string file in Directory.GetFiles(setup))
			{
				File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
			}
			if (package != null)
			{
				File.WriteAllText(Path.Combine(folder, "Welletec.GARVANEX.DiagnosticService.msi"), package);
			}
			var start = new ProcessStartInfo("xvfb-run") { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
			foreach (string arg in new[] { "-a", "-s", "-screen 0 800x600x24", "mono", "--debug", Path.Combine(folder, "Welletec.GARVANEX.DiagnosticService.Setup.TestDriver.exe"), answer }.Concat(args))
			{
				start.ArgumentList.Add(arg);
			}
			start.Environment["HOME"] = Home;
			start.Environment["TMPDIR"] = Path.Combine(root, "tmp");
			start.Environment["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
			using (Process process = Process.Start(start))
			{
				var output = process.StandardOutput.ReadToEndAsync();
				var error = process.StandardError.ReadToEndAsync();
				if (!output.Wait(TimeSpan.FromSeconds(90)) || !process.WaitForExit(10000))
				{
					process.Kill(true);
					Assert.Fail("The setup program did not end.");
				}
				return (process.ExitCode, output.Result + error.Result);
			}
		}

		// Main's return value, and what is left of it as the status of a Linux process.
		private static void AssertExitCode(int expected, (int ExitCode, string Output) run)
		{
			Assert.Contains("exit: " + expected, run.Output);
			Assert.Equal(expected & 0xFF, run.ExitCode);
		}

		private static string Package => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "setup", "Welletec.GARVANEX.DiagnosticService.msi"));

		private static string OldPackage => Package.Replace(ProductCode, OldProductCode).Replace("ProductVersion=1.0.0.0", "ProductVersion=0.9.0.0");

		[Fact]
		public void Install_then_same_version_then_uninstall()
		{
			var install = Run("ok");
			Assert.Equal(0, install.ExitCode);
			Assert.Contains("label: Установка завершена успешно.", install.Output);
			Assert.Contains("ProductVersion=1.0.0.0", File.ReadAllText(Registration(ProductCode)));
			Assert.True(File.Exists(InstalledFile));
			// The log goes beside the extracted package, which the close button deletes.
			Assert.Contains("Installation completed with status: 0", File.ReadAllText(Path.Combine(TempFolder, "Welletec.GARVANEX.DiagnosticService_1.0.0.0_Install.log")));
			Assert.False(File.Exists(Path.Combine(TempFolder, "Welletec.GARVANEX.DiagnosticService.msi")));

			var again = Run("ok");
			Assert.Equal(0, again.ExitCode);
			Assert.Contains("label: Установка не требуется, продукт той же версии уже установлен.", again.Output);

			var uninstall = Run("ok", null, "/uninstall");
			Assert.Equal(0, uninstall.ExitCode);
			Assert.Contains("label: Удаление завершено успешно.", uninstall.Output);
			Assert.False(File.Exists(Registration(ProductCode)));
			Assert.False(File.Exists(InstalledFile));
		}

		[Fact]
		public void Uninstall_when_not_installed_does_not_call_the_installer()
		{
			var run = Run("ok", null, "-uninstall");
			Assert.Equal(0, run.ExitCode);
			Assert.Contains("label: Программа не установлена. Удаление не требуется.", run.Output);
			Assert.Empty(Directory.GetFiles(TempFolder, "*.log"));
		}

		[Fact]
		public void Pending_restart_stops_before_installing_with_3010()
		{
			// Mono keeps HKLM under MONO_REGISTRY_PATH, one folder per key, in lower case.
			Directory.CreateDirectory(Path.Combine(root, "registry", "LocalMachine", "software", "microsoft", "windows", "currentversion", "component based servicing", "rebootpending"));
			var run = Run("ok");
			AssertExitCode(3010, run);
			Assert.Contains("Требуется перезагрузка компьютера.", run.Output);
			Assert.Contains("Обслуживание компонентов Windows (CBS) ожидает перезагрузки.", run.Output);
			Assert.False(File.Exists(Registration(ProductCode)));
		}

		[Fact]
		public void Install_removes_the_old_version_first()
		{
			Assert.Equal(0, Run("ok", OldPackage).ExitCode);
			Assert.True(File.Exists(Registration(OldProductCode)));

			var run = Run("ok");
			Assert.Equal(0, run.ExitCode);
			Assert.Contains("label: Установка завершена успешно.", run.Output);
			Assert.False(File.Exists(Registration(OldProductCode)));
			Assert.True(File.Exists(Registration(ProductCode)));
		}

		[Fact]
		public void Failed_removal_of_the_old_version_ends_with_3010()
		{
			Assert.Equal(0, Run("ok", OldPackage).ExitCode);
			// Without its cached package the old version cannot be removed (1612).
			File.Delete(Path.Combine(Home, ".msi-standin", "Installer", OldProductCode + ".msi"));

			var run = Run("ok");
			AssertExitCode(3010, run);
			Assert.Contains("Невозможно обновить предыдущую версию.", run.Output);
			Assert.True(File.Exists(Registration(OldProductCode)));
			Assert.False(File.Exists(Registration(ProductCode)));
		}

		[Fact]
		public void Files_in_use_are_listed_and_cancel_stops_the_uninstall()
		{
			Assert.Equal(0, Run("ok").ExitCode);
			using (Process holder = Process.Start("sh", new[] { "-c", "exec 3<\"$0\"; exec sleep 60", InstalledFile }))
			{
				try
				{
					System.Threading.Thread.Sleep(300);
					var run = Run("cancel", null, "/uninstall");
					Assert.Contains("dialog: Файлы используются:", run.Output);
					Assert.Contains($"sleep ({holder.Id})", run.Output);
					Assert.Contains("InstallCanceledException", run.Output);
					Assert.True(File.Exists(Registration(ProductCode)));
				}
				finally
				{
					holder.Kill();
				}
			}
		}

		[Fact]
		public void Cancelled_uninstall_returns_the_installer_error_code()
		{
			Assert.Equal(0, Run("ok").ExitCode);
			using (Process holder = Process.Start("sh", new[] { "-c", "exec 3<\"$0\"; exec sleep 60", InstalledFile }))
			{
				try
				{
					System.Threading.Thread.Sleep(300);
					var run = Run("cancel", null, "/uninstall");
					Assert.Contains("InstallCanceledException", run.Output);
					// 1602: the user cancelled the installation (ERROR_INSTALL_USEREXIT).
					AssertExitCode(1602, run);
					Assert.True(File.Exists(Registration(ProductCode)));
				}
				finally
				{
					holder.Kill();
				}
			}
		}
	}
}
