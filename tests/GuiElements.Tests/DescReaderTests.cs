using System.Data.SQLite;
using System.IO;
using GuiResources;
using Xunit;

namespace GuiElements.Tests
{
    [Collection(GuiEnvironmentCollection.Name)]
    public class DescReaderTests
    {
        private readonly GuiEnvironment _env;

        public DescReaderTests(GuiEnvironment env)
        {
            _env = env;
            // The host's real command numbers of the Braverio commands.
            ResourcesManager.RealCommands["FILE_SAVE"] = new RealCommand { Id = "FILE_SAVE", Cmd = 101, IsAvailable = true };
            ResourcesManager.RealCommands["FILE_OPEN"] = new RealCommand { Id = "FILE_OPEN", Cmd = 102, IsAvailable = true };
        }

        private string Db(string name, params string[] sql)
        {
            string path = Path.Combine(_env.Root, name);
            using (var connection = new SQLiteConnection($"Data Source={path};Version=3;"))
            {
                connection.Open();
                foreach (string statement in sql)
                    new SQLiteCommand(statement, connection).ExecuteNonQuery();
            }
            return path;
        }

        [Fact]
        public void Descriptions_come_from_the_help_table_and_the_localized_app_description()
        {
            DescReader.Instance.FillFrom(Db("help.db", "CREATE TABLE Help (id, help)", "INSERT INTO Help VALUES (101, 'Сохраняет документ')"));

            Assert.Equal("Saves the document", DescReader.Instance.GetDescription("FILE_SAVE"));
            Assert.Equal("", DescReader.Instance.GetDescription("VIEW_ZOOM"));
            Assert.Equal("Creates a part", DescReader.Instance.GetDescription("addon_12"));
            Assert.Equal("", DescReader.Instance.GetDescription("UNKNOWN"));
        }

        [Fact]
        public void Missing_or_damaged_databases_leave_no_stale_texts()
        {
            string good = Db("good.db", "CREATE TABLE Help (id, help)", "INSERT INTO Help VALUES (101, 'A')");
            DescReader.Instance.FillFrom(good);
            DescReader.Instance.FillFrom(Path.Combine(_env.Root, "missing.db"));
            Assert.Equal("", DescReader.Instance.GetDescription("FILE_SAVE"));

            DescReader.Instance.FillFrom(good);
            DescReader.Instance.FillFrom(Db("nohelp.db", "CREATE TABLE Other (id)"));
            Assert.Equal("", DescReader.Instance.GetDescription("FILE_SAVE"));

            // A non-numeric id ends loading; rows read before it stay.
            DescReader.Instance.FillFrom(Db("badid.db", "CREATE TABLE Help (id, help)",
                "INSERT INTO Help VALUES (101, 'A')", "INSERT INTO Help VALUES ('x', 'B')", "INSERT INTO Help VALUES (102, 'C')"));
            Assert.Equal("A", DescReader.Instance.GetDescription("FILE_SAVE"));
            Assert.Equal("", DescReader.Instance.GetDescription("FILE_OPEN"));
        }
    }
}
