/*
 * Identifies which product an installer log belongs to and parses it into a ProductLogFile.
 * ProductDefinition reads the file, extracts its upgrade code, and continues only if that code is
 * in the product table for the current OS bitness. SearchProductProperty then runs the field
 * searches and inserts the entry into the caller's collection, which is kept newest first by
 * BinarySearch. Errors are swallowed, so a log that cannot be read or parsed is simply not added.
 */
using Welletec.AU.InstallLogPlugin.SdControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


namespace Welletec.AU.InstallLogPlugin
{
	/// <summary>
	/// KitProduct fills the UI filter and also decides which logs get parsed, so both read the same
	/// table.
	/// </summary>
	public class SearchInfoProduct
	{
		private readonly Dictionary<string, string> x86 = new Dictionary<string, string>
						{
								{ "-", "Все журналы" },
								{ "B04189D2-AEC9-4FEF-9FCD-4E4D67B6AD80", "КОМПАС-3D" },
								{ "C62E411C-7A5F-4027-81A1-FBEF306C14B2", "КОМПАС-3D Home" },
								{ "78F6B5DB-0841-4E8D-AA3D-2A9EB26B4D66", "КОМПАС-3D Study" },
								{ "FF559816-3E72-47CC-BA3F-369ADB2FFCD3", "КОМПАС-3D Viewer" },
						};
		private readonly Dictionary<string, string> x64 = new Dictionary<string, string>
						{
								{ "-", "Все журналы" },
                                { "0146A633-6714-43C0-9C89-71BFFB619700", "КОМПАС-3D" },
                                { "644D58C8-D317-4E4C-8C36-810665E803E8", "КОМПАС-3D Home" },
                                { "AA8ACACA-ABBE-4CA7-BE5A-BB9C50624912", "КОМПАС-3D Study" },
                                { "F344813A-7FCF-4E35-8DE2-7019F5010D42", "КОМПАС-3D Viewer" },
                                { "E40A77B8-67E7-4EFC-BB8E-915DDCBAD0A9", "КОМПАС-3D: AEC" },
                                { "C0B12191-927F-46F8-A08E-DDFF27347875", "КОМПАС-3D: AEC Study" },
                                { "CB35A9A3-DB98-4FDD-AD9E-BE0B6907EE77", "КОМПАС-3D: AEC Home" },
                                { "8BEF7FBC-961B-4DF8-BC00-E16D42CAC0C5", "КОМПАС-3D: Каталоги Электроснабжение" },
                                { "EA0CDED5-CF49-4C3B-B568-D6A0618976C2", "КОМПАС-3D: Материалы и Сортаменты, Стандартные Изделия" },
                                { "9303B4DE-284C-4C07-B887-D00EABF1A933", "КОМПАС-3D: Средства разработки приложений" },
                                { "C8E37B27-8B97-4186-AE50-B5AF7DD69563", "КОМПАС-3D: Средства чтения проприетарных форматов Thesis" },
                                { "FE0B431B-A6CF-4FDA-B85A-D12F85A7D7D9", "КОМПАС-3D: Валы и механические передачи" },
                                { "9F04333F-ADD5-47B8-A716-BDBCA85B3F0B", "КОМПАС-3D: BraverioFlow, гидрогазодинамика" },
                                { "CE7CF38C-82E8-4599-B2C5-9601D9B00F9B", "КОМПАС-3D: Средства чтения проприетарных форматов" },
                                { "A4D1DF1A-1336-46A7-B3E4-027D899C2F60", "КОМПАС-3D: APM FЕМ, система прочностного анализа" },
                                { "EB51C09B-F00D-40BA-94F3-9BEF072B3C47", "КОМПАС-3D: Конвертер единиц измерения" },
                                { "BBD0BFD7-8D48-40BE-A032-E4E49C80B403", "КОМПАС-Invisible" },
                                { "FD1A8D5F-CE34-4591-9715-4B52303B7D86", "Система защиты документов" },
                        };
		/// <summary>
		/// Chooses the table by OS bitness. The setter ignores assignments.
		/// </summary>
		public Dictionary<string, string> KitProduct
		{
			get => Environment.Is64BitOperatingSystem ? x64 : x86;
			set { }
		}
		/// <summary>
		/// Returns the insert index that keeps the collection ordered by StartRecording, newest
		/// first, searching [left, right). With times 10, 8, 6, 4 and a new 7: middle 2 holds 6
		/// &lt; 7, so it searches (0,2). Middle 1 holds 8 &gt; 7, so it searches (2,2), which
		/// returns 2. The result reads 10, 8, 7, 6, 4. An empty collection returns 0.
		/// </summary>
		public static int BinarySearch(ObservableCollection<ProductLogFile> collection, ProductLogFile log, int left, int right)
		{
			var middle = left + ((right - left) / 2);

			if (left >= right)
				return left;

			// With two candidates, left either precedes the new item (if newer) or the item goes
			// at left.
			if (Math.Abs(left - right) == 1)
			{
				if (collection[left].StartRecording > log.StartRecording)
					return right;
				else
					return left;
			}

			if (collection[middle].StartRecording == log.StartRecording)
				return middle;
			else if (collection[middle].StartRecording < log.StartRecording)
				return BinarySearch(collection, log, left, middle);
			else
				return BinarySearch(collection, log, middle + 1, right);
		}
		/// <summary>
		/// Fills the remaining fields on a worker thread, then adds the product to the collection
		/// back on the caller's context.
		/// </summary>
		private async Task SearchProductProperty(ProductLogFile foundProduct, string allText, string filter, ObservableCollection<ProductLogFile> Collection, bool colExists)
		{
			try
			{
				await Task.Run(() =>
				{
					// SearchVersion reads Status, so SearchStatus runs first. The other searches run
					// at the same time on the same product object and the same text.
					foundProduct.SearchStatus(allText);
					Parallel.Invoke(
										() => foundProduct.SearchErrorMessages(allText),
										() => foundProduct.SearchFinalState(allText),
										() => foundProduct.SearchName(allText, KitProduct),
										() => foundProduct.SearchCode(allText),
										() => foundProduct.SearchVersion(allText),
										() => foundProduct.SearchMsiInstallerVersion(allText),
										() => foundProduct.SearchRecordingTime(allText)
										);
				});

				// Skips a product already present, so a repeated call does not add it twice.
				if (Collection.IndexOf(foundProduct) == -1)
				{
					// With a specific filter, an entry whose name contains the filter text is
					// appended at the end. Otherwise it is inserted in date order only when the
					// filter is "-" or the list had entries at start; any other case drops it.
					if (filter != "-" && foundProduct.Name.Contains(filter))
						Collection.Add(foundProduct);
					else if (filter == "-" | colExists)
					{
						int position = BinarySearch(Collection, foundProduct, 0, Collection.Count);
						Collection.Insert(position, foundProduct);
					}
				}
			}
			catch (OperationCanceledException)
			{ return; }
			catch (Exception)
			{ return; }
		}
		/// <summary>
		/// Returns the same collection it was given, changed in place, whether or not the log was
		/// added.
		/// </summary>
		public async Task<ObservableCollection<ProductLogFile>> ProductDefinition(string logLocation, string filter, ObservableCollection<ProductLogFile> Collection, bool colExists)
		{
			try
			{
				ProductLogFile foundProduct = new ProductLogFile();
				string allText = "";
				FileInfo fileInfo = new FileInfo(logLocation);
				// FileShare.ReadWrite lets the file open even while another process still holds it
				// open for writing.
				using (StreamReader sr = new StreamReader(fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				{ allText = sr.ReadToEnd(); }

				foundProduct.Location = logLocation;
				// The upgrade code is read first because it decides whether the rest of the log is
				// parsed at all.
				await Task.Run(() => foundProduct.SearchUpgrade(allText));
				// Skip(1) leaves out the first entry, the "-" all-logs key, so only real product
				// codes can match.
				foreach (KeyValuePair<string, string> pair in KitProduct.Skip(1))
				{
					if (pair.Key == foundProduct.UpgradeCode)
						await SearchProductProperty(foundProduct, allText, filter, Collection, colExists);
				}
			}
			catch (OperationCanceledException) { }
			catch (Exception) { }
			return Collection;
		}
	}
}
