using System.IO;
using Welletec.BraverioRPC;
using Welletec.KDPackageBuilder;
using KDPackageBuilder_MainApp.Properties;

namespace KDPackageBuilder_MainApp
{
	/// <summary>
	/// The builder settings of the program: the name prefixes, the time stamp and the timeouts come from the
	/// application settings, the report stylesheet from the engine's file beside the program, and the exit
	/// titles are the messages that end a build.
	/// </summary>
	public class BuilderSettingsHelper : BuilderSettings
	{
		/// <summary>
		/// The report stylesheet that the engine (Welletec.KDPackageBuilder) ships beside the program.
		/// </summary>
		public const string ReportXSLTFilename = "KDPackageBuilderReport.xslt";

		public BuilderSettingsHelper()
		{
			PackageBuilder_LogNamePrefix = Settings.Default.LogNamePrefix;
			Package_ArchiveNamePrefix = Settings.Default.PackageArchiveNamePrefix;
			BraverioRPC_ControllerTracer_LogNamePrefix = Settings.Default.BraverioRPC_ControllerTracer_LogNamePrefix;
			BraverioRPC_ServerTracer_LogNamePrefix = Settings.Default.BraverioRPC_ServerTracer_LogNamePrefix;
			LogName_DateTimeStampFormat = Settings.Default.DateTimeStampFormat;
			BraverioRPC_WaitStartTimeoutInSec = Settings.Default.BraverioRPC_WaitStartTimeoutInSec;
			BraverioRPC_WaitExitTimeoutInSec = Settings.Default.BraverioRPC_WaitExitTimeoutInSec;

			ReportXSLTrasformation = File.ReadAllText(Path.Combine(App.AppDirectory, ReportXSLTFilename));

			NormallyExitMessagesTitles.Add(MessageType.KDPackageBuilder_complete_normally.ToString());
			AbnormallyExitMessagesTitles.Add(MessageType.KDPackageBuilder_complete_abnormally.ToString());
			AbnormallyExitMessagesTitles.Add(MessageType.BraverioRpcServer_complete_abnormally.ToString());
		}
	}
}
