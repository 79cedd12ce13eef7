using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Welletec.KDPackageBuilder;
using Xunit;

namespace Welletec.KDPackageBuilder.Tests
{
	/// <summary>
	/// Runs BackgroundKDPackageBuilder against the K-Server stand-in (ksInvisible), a child process.
	/// </summary>
	public class BuilderTests : IDisposable
	{
		private readonly string _folder = Directory.CreateTempSubdirectory("kdpb").FullName;

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		private string Document(string relativePathname, string content)
		{
			var pathname = Path.Combine(_folder, "docs", relativePathname);
			Directory.CreateDirectory(Path.GetDirectoryName(pathname));
			File.WriteAllText(pathname, content);
			return pathname;
		}

		private KDPackageBuildParameters Job(params string[] documents)
		{
			var job = new KDPackageBuildParameters();
			job.KDPackageSettings.PackageFolderPathname = Directory.CreateDirectory(Path.Combine(_folder, "package")).FullName;
			foreach (var document in documents)
				job.MainKDocsPathnamesSet.Add(document);
			return job;
		}

		private static BuilderSettings Settings()
		{
			var settings = new BuilderSettings();
			settings.ReportXSLTrasformation = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "KDPackageBuilderReport.xslt"));
			settings.NormallyExitMessagesTitles.Add("KDPackageBuilder_complete_normally");
			settings.AbnormallyExitMessagesTitles.Add("KDPackageBuilder_complete_abnormally");
			settings.AbnormallyExitMessagesTitles.Add("BraverioRpcServer_complete_abnormally");
			return settings;
		}

		/// <summary>
		/// Runs one build to its end; returns the worker's error and the progress messages.
		/// </summary>
		private static Exception Run(BackgroundKDPackageBuilder builder, KDPackageBuildParameters job, List<XElement> progress, bool cancel = false)
		{
			Exception error = null;
			using var done = new ManualResetEventSlim();
			builder.ProgressChanged += (s, e) => { lock (progress) progress.Add(XElement.Parse((string)e.UserState)); };
			builder.RunWorkerCompleted += (s, e) => { error = e.Error; done.Set(); };
			builder.RunWorkerAsync(job, Settings(), false);
			if (cancel)
				builder.CancelAsync();
			Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
			return error;
		}

		private XElement Log()
		{
			var log = Directory.GetFiles(Path.Combine(_folder, "package"), "_KDPackageBuilderLog_*.xml").Single();
			return XDocument.Load(log).Root;
		}

		[Fact]
		public void BuildsPackageWithLogReportAndArchive()
		{
			var first = Document("a.m3d", "Identifier=AB.01\nTitle=Plate: top\n");
			var second = Document("sub/b.cdw", "Title=Drawing\n");
			var job = Job(first, second);
			job.EnableArchiving = true;
			job.EnableTracer = true;
			job.KDPackageSettings.KDocFilenameStructure = "Identifier - Title";
			var builder = new BackgroundKDPackageBuilder();
			var progress = new List<XElement>();

			Assert.Null(Run(builder, job, progress));

			var package = job.KDPackageSettings.PackageFolderPathname;
			var log = Log();
			var placed = log.Elements("KDPackageBuilder_KDoc_processing_complete").Select(e => e.Element("str_PackageKDocPathname").Value).ToList();
			Assert.Equal(new[] { Path.Combine(package, "AB.01 - Plate@ top.m3d"), Path.Combine(package, "sub", "b - Drawing.cdw") }.OrderBy(p => p), placed.OrderBy(p => p));
			Assert.All(placed, p => Assert.True(File.Exists(p)));
			Assert.Equal("2", log.Element("KDPackageBuilder_complete_normally").Element("uint_Number_of_files_in_package").Value);

			Assert.True(File.Exists(builder.HtmlReportPathname));
			Assert.Contains("b - Drawing.cdw", File.ReadAllText(builder.HtmlReportPathname));

			var archive = Directory.GetFiles(package, "_KDPackageArchive_*.zip").Single();
			using (var zip = ZipFile.OpenRead(archive))
				Assert.Equal(new[] { "AB.01 - Plate@ top.m3d", "sub/b - Drawing.cdw" }, zip.Entries.Select(e => e.FullName.Replace('\\', '/')).OrderBy(n => n));
			Assert.Contains(progress, m => m.Name == "KDPackageBuilder_archive_start" && m.Element("uint_Number_of_files").Value == "2");
			// Both sides of the link wrote their trace.
			Assert.Contains("KDPackageBuilder_complete_normally", File.ReadAllText(Directory.GetFiles(package, "_KControllerTraceLog_*.txt").Single()));
			Assert.Contains("<KDPackageBuilder>", File.ReadAllText(Directory.GetFiles(package, "_KServerTraceLog_*.txt").Single()));
		}

		[Fact]
		public void CancelEndsWithCanceledByUser()
		{
			var documents = Enumerable.Range(0, 40).Select(i => Document("d" + i + ".m3d", "x")).ToArray();
			var job = Job(documents);
			job.EnableArchiving = true;
			var builder = new BackgroundKDPackageBuilder();
			var progress = new List<XElement>();

			// Cancelled at once: the cancellation follows the job message to the server.
			Assert.NotNull(Run(builder, job, progress, true));

			Assert.Contains(progress, m => m.Name == "BackgroundKDPackageBuilder_cancel_build_start");
			Assert.Contains(progress, m => m.Name == "KDPackageBuilder_complete_abnormally" && m.Element("str_What").Value == "CanceledByUser");
			// The server itself answered the cancellation with an abnormal exit, before finishing the job.
			var log = Log();
			Assert.Null(log.Element("KDPackageBuilder_complete_normally"));
			Assert.Equal("CanceledByUser", log.Element("KDPackageBuilder_complete_abnormally").Element("str_What").Value);
			Assert.Empty(Directory.GetFiles(job.KDPackageSettings.PackageFolderPathname, "*.html"));
			Assert.Empty(Directory.GetFiles(job.KDPackageSettings.PackageFolderPathname, "*.zip"));
		}

		[Fact]
		public void EmptyJobEndsAbnormally()
		{
			var job = Job();
			var builder = new BackgroundKDPackageBuilder();
			var progress = new List<XElement>();

			Assert.NotNull(Run(builder, job, progress));

			Assert.Contains(progress, m => m.Name == "KDPackageBuilder_complete_abnormally" && m.Element("str_What").Value == "IncompleteSourceData");
			Assert.Equal("", builder.HtmlReportPathname);
			// The log is closed and well formed.
			Assert.NotNull(Log().Element("KDPackageBuilder_complete_abnormally"));
		}
	}
}
