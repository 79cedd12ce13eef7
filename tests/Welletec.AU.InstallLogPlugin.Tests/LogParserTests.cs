using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Xunit;

// SearchInfoProduct imports the plug-in's window namespace, which holds only WPF windows.
namespace Welletec.AU.InstallLogPlugin.SdControls { }

namespace Welletec.AU.InstallLogPlugin.Tests
{
    public class LogParserTests : IDisposable
    {
        // Main product of the 64-bit table (the tests run on a 64-bit system).
        private const string UpgradeCode = "0146A633-6714-43C0-9C89-71BFFB619700";
        private readonly string dir = Directory.CreateTempSubdirectory("msilog").FullName;
        private readonly CultureInfo culture = CultureInfo.CurrentCulture;

        public LogParserTests()
        {
            // The log stamps are read in the culture of the machine that wrote them.
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
            Directory.Delete(dir, true);
        }

        private async Task<ObservableCollection<ProductLogFile>> Parse(string text)
        {
            string path = Path.Combine(dir, "MSI1a2b3.LOG");
            File.WriteAllText(path, text.Replace("\r\n", "\n"));
            return await new SearchInfoProduct().ProductDefinition(path, "-", new ObservableCollection<ProductLogFile>(), false);
        }

        [Fact]
        public async Task FailedInstallationLogIsParsed()
        {
            var products = await Parse(
@"=== Verbose logging started: 10.03.2024  14:05:11  Build type: SHIP UNICODE 5.00.10011.00  Calling process: C:\Windows\system32\msiexec.exe ===
MSI (c) (A0:B4) [14:05:11:123]: Resetting cached policy values
Property(S): UpgradeCode = {" + UpgradeCode + @"}
Property(S): ProductCode = {11111111-2222-3333-4444-555555555555}
Property(S): ProductName = Test Product
Property(S): ProductVersion = 22.0.1
MSI (s) (A0:B4) [14:06:00:000]: Product: Test Product -- Error 1311. Source file not found: C:\data1.cab
MSI (s) (A0:B4) [14:07:29:000]: MainEngineThread is returning 1603
=== Verbose logging stopped: 10.03.2024  14:07:30 ===
");

            ProductLogFile log = Assert.Single(products);
            Assert.Equal("Test Product", log.Name);
            Assert.Equal(UpgradeCode, log.UpgradeCode);
            Assert.Equal("11111111-2222-3333-4444-555555555555", log.ProductCode);
            Assert.Equal("22.0.1", log.Version);
            Assert.Equal("5.00.10011.00", log.MsiInstallerVersion);
            Assert.Equal("Installation", log.Status);
            Assert.Equal("1603", log.FinalState);
            Assert.Equal(new DateTime(2024, 3, 10, 14, 5, 11), log.StartRecording);
            Assert.Equal(new DateTime(2024, 3, 10, 14, 7, 30), log.EndRecording);
            Assert.Contains(log.Error, e => e.Contains("Error 1311"));
        }

        [Fact]
        public async Task UpdateLogTakesTheUpdateVersion()
        {
            // An update log: the found product line names the installed version, ProductVersion
            // the update's.
            var products = await Parse(
@"=== Verbose logging started: 11.03.2024  09:00:00  Build type: SHIP UNICODE 5.00.10011.00  Calling process: C:\Windows\system32\msiexec.exe ===
Property(S): UpgradeCode = {" + UpgradeCode + @"}
Property(S): ProductCode = {11111111-2222-3333-4444-555555555555}
Property(S): ProductName = Test Product
MSI (s) (A0:B4) [09:00:10:000]: SequencePatches starts.
Property(S): ProductVersion = 22.0.5
MSI (s) (A0:B4) [09:01:00:000]: MainEngineThread is returning 0
=== Verbose logging stopped: 11.03.2024  09:01:01 ===
Найден продукт: Test Product V22.0.1");

            ProductLogFile log = Assert.Single(products);
            Assert.Equal("Installing the update", log.Status);
            Assert.Equal("22.0.5", log.Version);
        }

        [Theory]
        [InlineData("\n")]
        [InlineData("\r\n")]
        public void FoundProductLineInsideTheLogGivesTheVersion(string newline)
        {
            // An installation log, read as it is on disk: the found product line is not the last.
            string text = string.Join(newline,
                "=== Verbose logging started: 12.03.2024  10:00:00  Build type: SHIP UNICODE 5.00.10011.00 ===",
                "Найден продукт: Test Product V22.0.1",
                "Property(S): ProductVersion = 22.0.5",
                "=== Verbose logging stopped: 12.03.2024  10:01:00 ===",
                "");
            var log = new ProductLogFile();

            log.SearchStatus(text);
            log.SearchVersion(text);

            Assert.Equal("Installation", log.Status);
            Assert.Equal("22.0.1", log.Version);
        }

        [Fact]
        public void RemovalOfComponentsInsideTheLogIsFound()
        {
            string text = string.Join("\r\n",
                "=== Verbose logging started: 12.03.2024  10:00:00  Build type: SHIP UNICODE 5.00.10011.00 ===",
                "MSI (s) (A0:B4) [10:00:01:000]: Command Line: REMOVE=Feature1",
                "=== Verbose logging stopped: 12.03.2024  10:01:00 ===",
                "");
            var log = new ProductLogFile();

            log.SearchStatus(text);

            Assert.Equal("Removing components", log.Status);
        }

        [Fact]
        public void RemovedUpdateInsideTheLogIsNamed()
        {
            string text = string.Join("\r\n",
                "=== Verbose logging started: 12.03.2024  10:00:00  Build type: SHIP UNICODE 5.00.10011.00 ===",
                "MSI (s) (A0:B4) [10:00:01:000]: Command Line: MSIPATCHREMOVE=C:\\Update.msp",
                "MSI (s) (A0:B4) [10:00:02:000]: SequencePatches starts.",
                "MSI (s) (A0:B4) [10:00:03:000]: PatchRegister: Update v22.0.5 NewState=1,OldState=2",
                "=== Verbose logging stopped: 12.03.2024  10:01:00 ===",
                "");
            var log = new ProductLogFile();

            log.SearchStatus(text);

            Assert.Equal("Removing an update 22.0.5", log.Status.TrimEnd());
        }

        [Fact]
        public void AdjacentErrorLinesAreAllCollected()
        {
            var log = new ProductLogFile();

            log.SearchErrorMessages(string.Join("\n",
                "=== Verbose logging started: 12.03.2024  10:00:00 ===",
                "MSI (s) (A0:B4) [10:00:01:000]: Product: Test Product -- Error 1311. Source file not found",
                "MSI (s) (A0:B4) [10:00:02:000]: Product: Test Product -- Error 1335. Cabinet file is corrupt",
                "MSI (s) (A0:B4) [10:00:03:000]: Product: Test Product -- Error 1603.",
                ""));

            Assert.Equal(3, log.Error.Count);
        }

        [Fact]
        public void ProductCodeIsFoundWithoutUpgradeCode()
        {
            // No upgrade code line and no masked table code in the log.
            string text = string.Join("\n",
                "=== Verbose logging started: 12.03.2024  10:00:00 ===",
                "Property(S): ProductCode = {11111111-2222-3333-4444-555555555555}",
                "");
            var log = new ProductLogFile();

            log.SearchUpgrade(text);
            log.SearchCode(text);

            Assert.Equal("11111111-2222-3333-4444-555555555555", log.ProductCode);
        }

        [Fact]
        public async Task LogOfAnotherProductIsSkipped()
        {
            var products = await Parse(
@"=== Verbose logging started: 10.03.2024  14:05:11  Build type: SHIP UNICODE 5.00.10011.00 ===
Property(S): UpgradeCode = {99999999-8888-7777-6666-555555555555}
Property(S): ProductName = Other
=== Verbose logging stopped: 10.03.2024  14:07:30 ===
");

            Assert.Empty(products);
        }
    }
}
