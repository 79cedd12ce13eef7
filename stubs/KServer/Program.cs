// Stand-in for the K-Server: the CAD application's invisible RPC server (ksInvisible.exe), a host program that is
// not rebuilt here. It is started by Welletec.BraverioRPC.KController as a child process and exchanges one XML
// message per line over standard input and output. It does a plain version of the package work: it copies each
// main document into the package folder under the naming mask. A stand-in document is a text file; its lines
// "Identifier=..." and "Title=..." give its properties (the file name stands in for a missing one).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace KServer
{
	internal static class Program
	{
		private const string Version = "ksInvisible stand-in 1.0";

		/// <summary>
		/// Characters the CAD application's file system does not allow in a file name.
		/// </summary>
		private static readonly char[] s_illegalChars = "\"<>|:*?\\/".ToCharArray().Concat(Enumerable.Range(0, 32).Select(i => (char)i)).ToArray();

		private static readonly BlockingCollection<XElement> s_jobs = new BlockingCollection<XElement>();
		private static readonly object s_outputLock = new object();
		private static TextWriter s_output;
		private static StreamWriter s_trace;
		private static volatile bool s_cancel;

		private static int Main(string[] args)
		{
			foreach (var arg in args)
			{
				if (arg.StartsWith("-trace="))
					s_trace = new StreamWriter(arg.Substring("-trace=".Length), true, new UTF8Encoding(false));
			}
			if (s_trace != null)
				s_trace.AutoFlush = !args.Contains("-traceBuffering");

			s_output = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true };
			var input = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));
			new Thread(() => ReadInput(input)) { IsBackground = true }.Start();

			Send(new XElement("BraverioRPCServer_version_of_used_ksInvisible", new XElement("str_ksInvisible_version_info", Version)));
			foreach (var job in s_jobs.GetConsumingEnumerable())
				Build(job);
			return 0;
		}

		private static void ReadInput(TextReader input)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				Trace("< " + line);
				XElement message;
				try
				{
					message = XElement.Parse(line);
				}
				catch (System.Xml.XmlException)
				{
					continue;
				}
				switch (message.Name.LocalName)
				{
					case "rpc_cancel":
						s_cancel = true;
						break;
					case "rpc_shutdown":
						Exit();
						break;
					case "KDPackageBuilder":
						s_jobs.Add(message);
						break;
				}
			}
			Exit();
		}

		private static void Exit()
		{
			if (s_trace != null)
				lock (s_trace)
					s_trace.Flush();
			Environment.Exit(0);
		}

		private static void Send(XElement message)
		{
			var line = message.ToString(SaveOptions.DisableFormatting).Replace("\r", "&#xD;").Replace("\n", "&#xA;");
			Trace("> " + line);
			lock (s_outputLock)
				s_output.WriteLine(line);
		}

		private static void Send(string type, params object[] fields)
		{
			Send(new XElement(type, fields));
		}

		private static void Trace(string text)
		{
			if (s_trace != null)
				lock (s_trace)
					s_trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + text);
		}

		private static bool Flag(XElement job, string name)
		{
			return (string)job.Element(name) == "true";
		}

		private static bool Canceled()
		{
			if (!s_cancel)
				return false;
			Send("KDPackageBuilder_complete_abnormally", new XElement("str_What", "CanceledByUser"));
			return true;
		}

		private static void Build(XElement job)
		{
			var watch = Stopwatch.StartNew();
			Send("KDPackageBuilder_build_start");
			var documents = job.Elements("list_MainKDocsFullFilename").Elements("item").Select(e => e.Value).ToList();
			var packageFolder = (string)job.Element("str_PackageFolderPathname");
			if (documents.Count == 0 || string.IsNullOrEmpty(packageFolder) || !Directory.Exists(packageFolder))
			{
				Send("KDPackageBuilder_complete_abnormally", new XElement("str_What", "IncompleteSourceData"));
				return;
			}
			var mask = (string)job.Element("str_Structure_of_package_filename") ?? "SrcFilename";
			var keepStructure = Flag(job, "bool_Enable_keep_directory_structure_in_package");
			var replacement = ((string)job.Element("str_Char_for_replacement_illegal_chars_in_filenames") ?? "@").FirstOrDefault('@');
			var commonFolder = CommonFolder(documents);

			Send("KDPackageBuilder_ballast_register_start");
			Send("KDPackageBuilder_ballast_register_complete", new XElement("uint_NumberOfFiles", 0));
			Send("KDPackageBuilder_main_kdoc_processing_start");
			var placed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var problems = 0;
			foreach (var document in documents)
			{
				if (Canceled())
					return;
				Send("KDPackageBuilder_KDoc_processing_start", new XElement("str_SourceKDocPathname", document));
				try
				{
					var name = PackageFilename(document, mask);
					var cleanName = new string(name.Select(c => s_illegalChars.Contains(c) ? replacement : c).ToArray());
					var folder = keepStructure && commonFolder != null ? Path.Combine(packageFolder, Path.GetRelativePath(commonFolder, Path.GetDirectoryName(document))) : packageFolder;
					var target = Path.GetFullPath(Path.Combine(folder, cleanName + Path.GetExtension(document)));
					if (cleanName != name)
						Send("KDPackageBuilder_incorrect_characters_in_properties_were_replaced",
							 new XElement("str_SourceKDocPathname", document), new XElement("str_PackageKDocPathname", target));
					// Two documents may not become one file in the package.
					if (placed.Contains(target))
						throw new IOException("A document with the same name is already in the package: " + target);
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					File.Copy(document, target, true);
					placed.Add(target);
					Send("KDPackageBuilder_KDoc_processing_complete",
						 new XElement("str_SourceKDocPathname", document), new XElement("str_PackageKDocPathname", target));
				}
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
				{
					problems++;
					Trace("problem: " + e.Message);
				}
				Send("KDPackageBuilder_package_intermediate_statistics", new XElement("uint_Number_of_KDocs_in_package", placed.Count));
			}
			Send("KDPackageBuilder_main_kdoc_processing_end");
			if (Canceled())
				return;
			var elapsed = watch.Elapsed;
			Send("KDPackageBuilder_complete_normally",
				 new XElement("uint_Elapsed_time_hours", (int)elapsed.TotalHours),
				 new XElement("uint_Elapsed_time_minutes", elapsed.Minutes),
				 new XElement("uint_Elapsed_time_seconds", elapsed.Seconds),
				 new XElement("uint_Number_of_files_in_package", placed.Count),
				 new XElement("uint_Number_of_problem_files", problems));
		}

		/// <summary>
		/// The file name (without extension) that the mask gives: SrcFilename, or the mask with Identifier and
		/// Title replaced by the document's properties.
		/// </summary>
		private static string PackageFilename(string document, string mask)
		{
			var sourceName = Path.GetFileNameWithoutExtension(document);
			if (mask.Contains("SrcFilename"))
				return sourceName;
			string identifier = null, title = null;
			foreach (var line in File.ReadLines(document))
			{
				if (line.StartsWith("Identifier="))
					identifier = line.Substring("Identifier=".Length).Trim();
				else if (line.StartsWith("Title="))
					title = line.Substring("Title=".Length).Trim();
			}
			return Regex.Replace(mask, "Identifier|Title",
								 m => (m.Value == "Identifier" ? identifier : title) is string value && value.Length > 0 ? value : sourceName);
		}

		private static string CommonFolder(List<string> documents)
		{
			var common = Path.GetDirectoryName(Path.GetFullPath(documents[0]));
			foreach (var document in documents)
			{
				var folder = Path.GetDirectoryName(Path.GetFullPath(document));
				while (common != null && !(folder + Path.DirectorySeparatorChar).StartsWith(common.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
					common = Path.GetDirectoryName(common);
			}
			return common;
		}
	}
}
