using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;

namespace Welletec.GARVANEX.DiagnosticService.Setup
{
	internal class MsiInstallation
	{
		private readonly bool uninstall;

		public string Database { get; }

		public string ProductCode { get; }

		public string UpgradeCode { get; }

		public string ProductVersion { get; }

		// REMOVE=ALL makes InstallProduct remove the product.
		public string Arguments => uninstall ? "REMOVE=ALL" : string.Empty;

		public bool IsInstalled => new ProductInstallation(ProductCode).IsInstalled;

		// Uninstall needs the product; install is needed unless the same version is there.
		public bool IsApplicable => uninstall ? IsInstalled : !RelatedProducts().Any(p => p.ProductVersion == new Version(ProductVersion));

		// The package is extracted to its own temporary folder, where the install log goes too.
		public MsiInstallation(string package, bool uninstall)
		{
			this.uninstall = uninstall;
			string folder = Path.Combine(Path.GetTempPath(), "Welletec.GARVANEX.DiagnosticService.Setup");
			Directory.CreateDirectory(folder);
			Database = Path.Combine(folder, Path.GetFileName(package));
			File.Copy(package, Database, true);
			using (var db = new Microsoft.Deployment.WindowsInstaller.Database(Database, DatabaseOpenMode.ReadOnly))
			{
				ProductCode = db.ExecutePropertyQuery("ProductCode");
				UpgradeCode = db.ExecutePropertyQuery("UpgradeCode");
				ProductVersion = db.ExecutePropertyQuery("ProductVersion");
			}
		}

		private ProductInstallation[] RelatedProducts()
		{
			return ProductInstallation.GetRelatedProducts(UpgradeCode).ToArray();
		}

		// Removes the other versions of the product; returns the installer's error code, 0 when done.
		public int UnistallOldVersion()
		{
			foreach (ProductInstallation product in RelatedProducts())
			{
				if (product.ProductCode.Equals(ProductCode, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				try
				{
					Installer.ConfigureProduct(product.ProductCode, 0, InstallState.Absent, "REBOOT=ReallySuppress");
				}
				catch (InstallerException ex)
				{
					return ex.ErrorCode;
				}
			}
			return 0;
		}

		public void Delete()
		{
			File.Delete(Database);
		}

		public static PendingRestartSource GetRestartPending()
		{
			using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
			{
				using (RegistryKey key = hklm.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager"))
				{
					if (key?.GetValue("PendingFileRenameOperations") is string[] renames && renames.Any(s => s.Length > 0))
					{
						return PendingRestartSource.PendingFileRenameOperations;
					}
				}
				using (RegistryKey key = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired"))
				{
					if (key != null)
					{
						return PendingRestartSource.WindowsUpdate;
					}
				}
				using (RegistryKey key = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending"))
				{
					if (key != null)
					{
						return PendingRestartSource.ComponentBasedServicing;
					}
				}
			}
			return PendingRestartSource.None;
		}
	}
}
