using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SnapshotComparator;
using Xunit;

namespace SnapshotComparator.Tests
{
    public class SnapshotComparatorTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("snapcmp").FullName;

        public void Dispose() => Directory.Delete(_dir, true);

        private void Zip(string folder, string name, string xml)
        {
            Directory.CreateDirectory(folder);
            using var archive = ZipFile.Open(Path.Combine(folder, name), ZipArchiveMode.Create);
            using var writer = new StreamWriter(archive.CreateEntry("snapshot.xml").Open());
            writer.Write(xml);
        }

        [Fact]
        public void CompareAll_ReportsMissingExtraFilesChildrenAndAttributes()
        {
            var rec = Path.Combine(_dir, "rec", "3");
            var play = Path.Combine(_dir, "play", "3");
            Zip(rec, "Window.xml.zip", "<Window UIElement_Uid='Main|'><GroupHost UIElement_Uid='Inner_GroupHost'><Button UIElement_Uid='OkButton' ContentControl_Content='OK'/><Button UIElement_Uid='B2'/></GroupHost></Window>");
            Zip(play, "Window.xml.zip", "<Window UIElement_Uid='Main|'><GroupHost UIElement_Uid='Inner_GroupHost'><Button UIElement_Uid='OkButton' ContentControl_Content='Cancel'/><Button UIElement_Uid='B2'/><Button UIElement_Uid='B3'/></GroupHost></Window>");
            Zip(rec, "Popup.xml.zip", "<Popup/>");
            Zip(play, "ActiveDialog.xml.zip", "<Dialog/>");

            var lists = new List<ErrorList>();
            XMLComparator.CompareAll(rec, play, lists);

            Assert.Equal(new[] { "[SNAPSHOT_MISSING_FILES]", "[SNAPSHOT_EXTRA_FILES]", Path.Combine(play, "Window.xml.zip") }, lists.Select(l => l.SnapshotFile));
            Assert.Equal("Popup.xml.zip", lists[0].Errors.Single().Errors.Single().ErrorType);
            Assert.Equal("ActiveDialog.xml.zip", lists[1].Errors.Single().Errors.Single().ErrorType);
            var diffs = lists[2].Errors.SelectMany(e => e.Errors.Select(x => (e.LogicalElement, x.ErrorType, x.ExpectedValue, x.ActualValue))).ToList();
            Assert.Contains(("Inner_GroupHost", "[CHILDREN_COUNT]", "2", "3"), diffs);
            Assert.Contains(("OkButton", "ContentControl_Content", "OK", "Cancel"), diffs);

            var missing = new List<ErrorList>();
            XMLComparator.CompareAll(rec, Path.Combine(_dir, "absent", "4"), missing);
            Assert.Equal("[SNAPSHOT_IS_MISSING]", missing.Single().SnapshotFile);
        }

        [Fact]
        public void JsonCompare_ReportsNewGoneAndCountsOutsideTheDrift()
        {
            var rec = Path.Combine(_dir, "rec.json");
            var play = Path.Combine(_dir, "play.json");
            File.WriteAllText(rec, "{\"String\":{\"Count\":100,\"DriftingCount\":5},\"Foo\":{\"Count\":3},\"Baz\":{\"Count\":10}}");
            File.WriteAllText(play, "{\"String\":{\"Count\":105},\"Bar\":{\"Count\":1},\"Baz\":{\"Count\":11}}");

            var errors = JSONComparator.Compare(rec, play).Errors.Select(e => e.Errors.Single()).Select(e => (e.ErrorSource, e.ErrorType)).ToList();

            Assert.Equal(new[] { ("Bar", "[NEW_OBJECT]"), ("Foo", "[OBJECT_GONE]"), ("Baz", "Count") }, errors);
            Assert.Equal("[SNAPSHOT_IS_MISSING]", JSONComparator.Compare(Path.Combine(_dir, "none.json"), play).Errors.Single().Errors.Single().ErrorType);
        }

        private class Provider : IElementInfoProvider
        {
            public string ProvideHumanString(string uid) => "Кнопка \"" + uid + "\"";
        }

        [Fact]
        public void LoggedErrors_AreWrittenAndTheWorkareaBlockIsExtractedWhole()
        {
            var log = Path.Combine(_dir, "errors.log");
            var details = Path.Combine(_dir, "details.json");
            File.WriteAllText(log, "Начало теста" + Environment.NewLine);
            var window = new ErrorList(@"C:\play\3\Window.xml.zip");
            window.Errors.Add(new ErrorInfo("Main|Ok", new Error("Button (Uid=Ok)", "Width", "10", "12")));
            var workarea = new ErrorList(@"C:\play\3\WorkArea.bin");
            workarea.Errors.Add(new ErrorInfo("WorkArea", new Error("WorkArea", "Pixels", "1", "2")));

            TestUtil.LogAllErrors(log, new List<ErrorList> { window, new ErrorList("empty"), workarea }, new Provider(), details);

            var lines = File.ReadAllLines(log);
            Assert.Equal("Начало теста", lines[0]);
            Assert.Equal(@"Ошибки в файле снимка: C:\play\3\Window.xml.zip", lines[1]);
            Assert.Contains("      Тип ошибки или имя свойства: Width", lines);
            Assert.DoesNotContain(lines, l => l.Contains("empty"));
            Assert.Contains("\"Main|Ok\" : \"Кнопка \\\"Main|Ok\\\"\"", File.ReadAllText(details));

            // The .bin block is the log's last block: its last line must be kept.
            var extracted = TestUtil.ExtractWorkareaErrors(log);
            Assert.Equal(@"Ошибки в файле снимка: C:\play\3\WorkArea.bin", extracted.First());
            Assert.Equal(lines.SkipWhile(l => !l.EndsWith(".bin")), extracted);
        }

        [Fact]
        public void ExtractWorkareaErrors_EndsWhenTheLastLineIsABinHeader()
        {
            var log = Path.Combine(_dir, "tail.log");
            File.WriteAllLines(log, new[] { "Ошибки в файле снимка: a.bin", "  x", "Ошибки в файле снимка: b.xml.zip", "  y", "Ошибки в файле снимка: c.bin" });

            Assert.Equal(new[] { "Ошибки в файле снимка: a.bin", "  x", "Ошибки в файле снимка: c.bin" }, TestUtil.ExtractWorkareaErrors(log));
        }

        [Fact]
        public void ComparatorRules_LoadDefaultAndSnapshotRules_AndDropABrokenFile()
        {
            var rules = Path.Combine(_dir, "rules.xml");
            File.WriteAllText(rules, "<Rules IgnoreTrayButtonGlyph='true'><AttributeName Value='Width' Control='Button'/><AttributeName/><ReferenceRule File='ref.zip' Uid='Tray' IgnoreButtonCheck='false'/></Rules>");
            var broken = Path.Combine(_dir, "broken.xml");
            File.WriteAllText(broken, "<Rules><AttributeName Value='Left'/><ReferenceRule File='x.zip'/></Rules>");
            File.WriteAllText(Path.Combine(_dir, "3Rules.xml"), "<Rules><AttributeName Value='Height'/></Rules>");

            var loaded = new ComparatorRules(new List<string> { rules, Path.Combine(_dir, "missing.xml") });
            loaded.ReadSnapshotRules(Path.Combine(_dir, "3.zip"));

            Assert.Equal(("Width", "Button"), (loaded.AttributeDiffRules.Single().AttributeName, loaded.AttributeDiffRules.Single().ControlName));
            Assert.Equal("Tray", loaded.ReferenceRules.Single().Uid);
            Assert.Equal("Height", loaded.SnapshotAttributeRules.Single().AttributeName);
            // A broken later file drops only its own rules, not those of earlier files.
            var kept = new ComparatorRules(new List<string> { rules, broken });
            Assert.Equal(("Width", "Tray"), (kept.AttributeDiffRules.Single().AttributeName, kept.ReferenceRules.Single().Uid));
        }

        private static Process StartRulesScript(string script)
        {
            var info = new ProcessStartInfo("/bin/sh") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add("-c");
            info.ArgumentList.Add(script);
            return Process.Start(info);
        }

        [Fact]
        public void ApplyRules_ReportsFailureWhenTheOutputEndsWithoutDoneOrException()
        {
            using var done = StartRulesScript("read log; echo checked; echo DONE");
            Assert.True(TestUtil.ApplyRules(done, "errors.log").succeded);

            using var ended = StartRulesScript("read log; echo checked");
            Assert.False(TestUtil.ApplyRules(ended, "errors.log").succeded);
        }
    }
}
