using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using GuiUtils.Memory;
using GuiUtils.Test;
using GuiUtils.WhatsWrongDataBaseReader;
using SnapshotComparator;
using Xunit;

namespace GuiUtils.Tests
{
    public sealed class TempDir : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "guiutils-tests-" + Guid.NewGuid().ToString("N"));

        public TempDir()
        {
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            Directory.Delete(Path, true);
        }
    }

    public class PropertyFilterTests
    {
        [Fact]
        public void BlackFilterExcludesListedPropertiesByControlOwnerAndAll()
        {
            using (var dir = new TempDir())
            {
                var file = Path.Combine(dir.Path, "Filter.xml");
                File.WriteAllText(file,
                    "<Filter>" +
                    "<Property Name=\"Width\"><Button/></Property>" +
                    "<Property Name=\"ActualHeight\"><All/></Property>" +
                    "<Control Name=\"TextBlock\"><Foreground/><Width/></Control>" +
                    "</Filter>");
                var filter = new PropertyFilter();
                filter.LoadBlackFilter(file);

                Assert.False(filter.IsValidProperty("Width", "Button", "FrameworkElement"));
                Assert.False(filter.IsValidProperty("Width", "TextBlock", "FrameworkElement"));
                Assert.True(filter.IsValidProperty("Width", "Border", "FrameworkElement"));
                Assert.False(filter.IsValidProperty("Foreground", "Label", "TextBlock"));
                Assert.False(filter.IsValidProperty("ActualHeight", "Grid", "FrameworkElement"));
                Assert.True(filter.IsValidProperty("Height", "Button", "FrameworkElement"));
            }
        }

        [Fact]
        public void MissingFilterFileLeavesEveryPropertyValid()
        {
            var filter = new PropertyFilter();
            filter.LoadBlackFilter(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));
            Assert.True(filter.IsValidProperty("Width", "Button", "FrameworkElement"));
        }
    }

    public class TestOptionsTests
    {
        [Fact]
        public void OptionsStringAllowsOnlyTheListedParts()
        {
            var options = TestOptions.GetOptionsFromString("QuickPanelControl|;Inner_VarTree;;");
            Assert.Equal(new[] { "QuickPanelControl|", "Inner_VarTree" }, options.AllowedNames);
            Assert.True(options.IsNameAllow("Inner_VarTree"));
            Assert.False(options.IsNameAllow("Inner_GroupHost"));
        }

        [Fact]
        public void ManifestNodesGiveSnapshotUidsAndFeatureNames()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<manifest><snapshots><quickpanel/><workarea/><unknown/><doctabs/></snapshots>" +
                        "<features><feature name=\"Sketch\"/><feature/></features></manifest>");
            var snapshots = TestOptions.GetSnapshotsOptionsFromNode(doc.SelectSingleNode("//snapshots"));
            var features = TestOptions.GetTestableFeaturesFromNode(doc.SelectSingleNode("//features"));

            Assert.Equal(new[] { "QuickPanelControl|", @"\WorkArea.bin", "Inner_DocTabPanel|" }, snapshots);
            Assert.Equal(new[] { "Sketch", string.Empty }, features);
        }

        [Fact]
        public void HashTagsDropSpacesEmptiesAndRepeats()
        {
            var options = new TestOptions();
            Assert.Null(options.GetHashTags());
            options.SetHashTags("#ui test #ui##smoke");
            Assert.Equal(new[] { "uitest", "ui", "smoke" }, options.GetHashTags());
        }
    }

    public class SnapshotWriterTests
    {
        private static SnapshotNode Window(string okContent)
        {
            var root = new SnapshotNode("Window");
            var uid = new SnapshotNodeAttribute("UIElement_Uid") { Value = "MainWindow" };
            root.AddAttribute(uid);
            var button = new SnapshotNode("Button");
            button.AddAttribute(new SnapshotNodeAttribute("UIElement_Uid") { Value = "|OkButton" });
            button.AddAttribute(new SnapshotNodeAttribute("ContentControl_Content") { Value = okContent });
            root.AddChild(button);
            root.AddChild(new SnapshotNode("Border"));
            return root;
        }

        [Fact]
        public void AttributeValuesAreEscapedSoTheSnapshotParses()
        {
            var sb = new StringBuilder();
            Window("<A & \"B\" 'C'>\0").Save(0, sb);

            var xml = XElement.Parse(sb.ToString());
            Assert.Equal("Window", xml.Name.LocalName);
            Assert.Equal("<A & \"B\" 'C'>", xml.Element("Button").Attribute("ContentControl_Content").Value);
            Assert.Empty(xml.Element("Border").Elements());
        }

        [Fact]
        public void SavedSnapshotsAreComparedByTheComparator()
        {
            using (var dir = new TempDir())
            {
                var rec = Path.Combine(dir.Path, "rec", "3");
                var play = Path.Combine(dir.Path, "play", "3");
                var recTree = new SnapshotTree("Window");
                recTree.Root.AddChild(Window("OK"));
                recTree.Save(Path.Combine(rec, "Window.xml"));
                var playTree = new SnapshotTree("Window");
                playTree.Root.AddChild(Window("Cancel"));
                playTree.Save(Path.Combine(play, "Window.xml"));

                var errors = new List<ErrorList>();
                XMLComparator.CompareAll(rec, play, errors);

                var all = errors.SelectMany(l => l.Errors).SelectMany(i => i.Errors.Select(e => (i.LogicalElement, e))).ToList();
                var diff = Assert.Single(all);
                Assert.Equal("ContentControl_Content", diff.e.ErrorType);
                Assert.Equal("OK", diff.e.ExpectedValue);
                Assert.Equal("Cancel", diff.e.ActualValue);
            }
        }
    }

    public class WhatsWrongDBReaderTests
    {
        [Fact]
        public void EntryIsFoundByNumberWithItsLinkedEntry()
        {
            using (var dir = new TempDir())
            {
                var db = Path.Combine(dir.Path, "WhatsWrong.db");
                using (var connection = new SQLiteConnection($"Data Source={db};Version=3;"))
                {
                    connection.Open();
                    foreach (var sql in new[]
                    {
                        "CREATE TABLE Ids (id INTEGER, Name TEXT);",
                        "CREATE TABLE WhatsWrong (Id TEXT, Desc TEXT, Image TEXT, Fix TEXT, Link TEXT, LinkId TEXT);",
                        "INSERT INTO Ids VALUES (1, 'SKETCH_OPEN'), (2, 'SKETCH_CLOSED');",
                        "INSERT INTO WhatsWrong VALUES ('SKETCH_OPEN', 'Контур разомкнут', 'open.png', 'Замкните контур', 'Эскизы', 'SKETCH_CLOSED');"
                    })
                    {
                        using (var cmd = new SQLiteCommand(sql, connection))
                            cmd.ExecuteNonQuery();
                    }
                }

                var data = new WhatsWrongDBReader(db).GetDataById(1);

                Assert.Equal(1, data.id);
                Assert.Equal("SKETCH_OPEN", data.idName);
                Assert.Equal("Контур разомкнут", data.description);
                Assert.Equal("Замкните контур", data.fix);
                Assert.Equal("Эскизы", data.link);
                Assert.Equal(2, data.linkId);
                Assert.Null(new WhatsWrongDBReader(db).GetDataById(7).description);
            }
        }

        [Fact]
        public void MissingDatabaseGivesAnEmptyEntry()
        {
            var data = new WhatsWrongDBReader(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db")).GetDataById(1);
            Assert.Equal(0, data.id);
            Assert.Null(data.description);
        }
    }

    public class MemoryLeakLogTests
    {
        /// <summary>
        /// The block MemoryControlRegionEnd writes through 016's LogErrors is the one the leak
        /// extractor returns, up to the next scenario block.
        /// </summary>
        [Fact]
        public void LeakBlockWrittenByTheRegionEndIsExtracted()
        {
            using (var dir = new TempDir())
            {
                var log = Path.Combine(dir.Path, "log.txt");
                var leak = new List<ErrorInfo>
                {
                    new ErrorInfo("Managed memory", new SnapshotComparator.Error("GuiElements.Panels.GroupHost", "Objects count", "3", "5"))
                };
                var scenario = new List<ErrorInfo>
                {
                    new ErrorInfo("TestCase", new SnapshotComparator.Error("TestCase", "[NO_ELEMENT]", "Элемент видим на экране", "Элемент невидим на экране"))
                };
                SnapshotComparator.TestUtil.LogErrors(log, "Утечки памяти", leak);
                SnapshotComparator.TestUtil.LogErrors(log, "Ошибки сценария", scenario);

                var lines = SnapshotComparator.TestUtil.ExtractManagedLeakErrors(log);

                Assert.Equal("Утечки памяти", lines.First());
                Assert.Contains("  Ошибки в элементе управления: Managed memory", lines);
                Assert.Contains("    Детализация ошибок (GuiElements.Panels.GroupHost):", lines);
                Assert.Contains("          Реальное значение: 5", lines);
                Assert.DoesNotContain(lines, l => l.Contains("Ошибки сценария") || l.Contains("[NO_ELEMENT]"));
            }
        }
    }

    public class WeakTargetEventTests
    {
        private class Subscriber
        {
            public WeakTargetEvent Event;
            public int Calls;

            public void Handle()
            {
                Calls++;
                Event -= (Action)Handle;
            }
        }

        [Fact]
        public void HandlerThatUnsubscribesItselfDuringRaiseDoesNotStopTheOthers()
        {
            var ev = new WeakTargetEvent();
            var first = new Subscriber { Event = ev };
            var second = new Subscriber { Event = ev };
            ev += (Action)first.Handle;
            ev += (Action)second.Handle;

            ev.Raise();
            ev.Raise();

            Assert.Equal(1, first.Calls);
            Assert.Equal(1, second.Calls);
        }

        private class PointSubscriber
        {
            public WeakTargetEvent<WeakAction<int>> Event;
            public int Calls;

            public void Handle(int point)
            {
                Calls++;
                Event -= (Action<int>)Handle;
            }
        }

        [Fact]
        public void TypedHandlerThatUnsubscribesItselfDuringRaiseDoesNotStopTheOthers()
        {
            var ev = new WeakTargetEvent<WeakAction<int>>();
            var first = new PointSubscriber { Event = ev };
            var second = new PointSubscriber { Event = ev };
            ev += (Action<int>)first.Handle;
            ev += (Action<int>)second.Handle;

            ev.Raise(1);
            ev.Raise(2);

            Assert.Equal(1, first.Calls);
            Assert.Equal(1, second.Calls);
        }
    }
}
