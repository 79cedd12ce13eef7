using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Welletec.KDPackageBuilder;

namespace KDPackageBuilder.Example
{
	/// <summary>
	/// Builds a document package from a saved job file against the K-Server stand-in and prints the progress.
	/// Usage: KDPackageBuilder.Example job.xml [packageFolder document...]
	/// With a package folder and documents, the job file is first written from them (archiving on).
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// Runs the posted callbacks one after another on the main thread, so progress arrives in order.
		/// </summary>
		private sealed class OrderedContext : SynchronizationContext
		{
			public readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();

			public override void Post(SendOrPostCallback d, object state)
			{
				Queue.Add(() => d(state));
			}
		}

		private static int Main(string[] args)
		{
			if (args.Length == 0 || args.Length == 2)
			{
				Console.Error.WriteLine("Usage: KDPackageBuilder.Example job.xml [packageFolder document...]");
				return 2;
			}
			if (args.Length > 2)
			{
				var job = new KDPackageBuildParameters { EnableArchiving = true };
				job.KDPackageSettings.PackageFolderPathname = Path.GetFullPath(args[1]);
				foreach (var document in args.Skip(2))
					if (!job.MainKDocsPathnamesSet.Add(Path.GetFullPath(document)))
						Console.Error.WriteLine("Not found: " + document);
				Directory.CreateDirectory(job.KDPackageSettings.PackageFolderPathname);
				job.ToXml().Save(args[0]);
			}

			KDPackageBuildParameters parameters;
			try
			{
				parameters = new KDPackageBuildParameters(args[0]);
			}
			catch (Exception e)
			{
				// The job file's own checks: unreadable, not a job, or no main document on disk.
				Console.Error.WriteLine(e.Message);
				return 1;
			}
			var settings = BuilderSettings.Load(Path.Combine(AppContext.BaseDirectory, "KDPackageBuilderSettings.xml"));
			settings.ReportXSLTrasformation = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "KDPackageBuilderReport.xslt"));
			settings.NormallyExitMessagesTitles.Add("KDPackageBuilder_complete_normally");
			settings.AbnormallyExitMessagesTitles.Add("KDPackageBuilder_complete_abnormally");
			settings.AbnormallyExitMessagesTitles.Add("BraverioRpcServer_complete_abnormally");

			var context = new OrderedContext();
			SynchronizationContext.SetSynchronizationContext(context);
			var builder = new BackgroundKDPackageBuilder();
			var exitCode = 1;
			builder.ProgressChanged += (s, e) =>
			{
				var message = XElement.Parse((string)e.UserState);
				Console.WriteLine("{0} {1}", message.Name, string.Join(", ", message.Elements().Select(f => f.Name + "=" + f.Value)));
			};
			builder.RunWorkerCompleted += (s, e) =>
			{
				exitCode = e.Error == null ? 0 : 1;
				if (e.Error != null)
					Console.Error.WriteLine(e.Error.Message);
				context.Queue.CompleteAdding();
			};
			Console.CancelKeyPress += (s, e) =>
			{
				e.Cancel = true;
				builder.CancelAsync();
			};

			builder.RunWorkerAsync(parameters, settings, false);
			foreach (var action in context.Queue.GetConsumingEnumerable())
				action();

			Console.WriteLine(exitCode == 0 ? "Report: " + builder.HtmlReportPathname : "The build failed.");
			return exitCode;
		}
	}
}
