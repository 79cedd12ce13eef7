using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using GuiUtils.ThreadDataBaseReader;
using GuiUtils.ToleranceDataBaseReader;
using Xunit;

namespace GuiElements.Dialogs.Tests
{
    /// <summary>
    /// The thread and tolerance handbooks that ThreadDlg and ToleranceDlg read, on SQLite files
    /// made here.
    /// </summary>
    public class HandbookReaderTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "gedlg-" + Guid.NewGuid().ToString("N"));

        public HandbookReaderTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        private string MakeDb(string name, params string[] sql)
        {
            string path = Path.Combine(_dir, name);
            using (var connection = new SQLiteConnection($"Data Source={path};Version=3;"))
            {
                connection.Open();
                foreach (var statement in sql)
                    using (var cmd = new SQLiteCommand(statement, connection))
                        cmd.ExecuteNonQuery();
            }
            return path;
        }

        private string ThreadDb() => MakeDb("thread.db",
            "CREATE TABLE Patterns(Name TEXT, IsConic INTEGER, TableName TEXT);",
            "CREATE TABLE ParamDescriptions(Param TEXT, Description TEXT);",
            "CREATE TABLE Metric(d REAL, p REAL);",
            "CREATE TABLE Pipe(d REAL, p REAL);",
            "INSERT INTO Patterns VALUES('M', 0, 'Metric'), ('Tr', 0, 'Missing'), ('R', 1, 'Pipe');",
            "INSERT INTO ParamDescriptions VALUES('d', 'Диаметр'), ('p', 'Шаг');",
            "INSERT INTO Metric VALUES(8, 1.25), (10, 1.5);");

        [Fact]
        public void ThreadReader_ListsPatternsByKindAndReadsThePatternTable()
        {
            var reader = new ThreadDBReader(ThreadDb());

            Assert.Equal(new[] { "M", "Tr" }, reader.GetPatternsNames(false));
            Assert.Equal(new[] { "R" }, reader.GetPatternsNames(true));
            Assert.Contains(Tuple.Create("p", "Шаг"), reader.GetPatternsParamDescription());

            var table = reader.GetTableByPatternName("M");
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(1.5, (double)table.Rows[1]["p"]);
        }

        [Fact]
        public void ThreadReader_UnknownPatternBrokenTableOrMissingFileGiveNothing()
        {
            var reader = new ThreadDBReader(ThreadDb());
            Assert.Null(reader.GetTableByPatternName("x' OR '1'='1"));
            Assert.Null(reader.GetTableByPatternName("Tr"));

            var missing = new ThreadDBReader(Path.Combine(_dir, "none.db"));
            Assert.Empty(missing.GetPatternsNames(false));
            Assert.Null(missing.GetTableByPatternName("M"));
        }

        private string ToleranceDb() => MakeDb("tolerance.db",
            "CREATE TABLE Tolerances(Range TEXT, Kind TEXT, Category TEXT, Field TEXT, Upper REAL, Lower REAL);",
            "INSERT INTO Tolerances VALUES('3_6', 'shaft', 'pref', 'h7', 0, -0.012), ('3_6', 'hole', 'base', 'H7', 0.012, 0)," +
            " ('3_6', 'hole', 'odd', 'X1', 1, 1), ('6_10', 'shaft', 'pref', 'h7', 0, -0.015);");

        [Fact]
        public void ToleranceReader_FillsTheCategoryDictionariesOfTheRange()
        {
            var reader = new ToleranceDBReader(ToleranceDb());
            Assert.True(reader.IsGood());
            Assert.Equal(new[] { "3_6", "6_10" }, reader.NominalRanges);

            Dictionary<string, Tuple<double, double>> ps = null, bs = null, ads = null, os = null, ph = null, bh = null, ah = null, oh = null;
            reader.FillToleranceDictionaries(Tuple.Create(3, 6), ref ps, ref bs, ref ads, ref os, ref ph, ref bh, ref ah, ref oh);

            Assert.Equal(Tuple.Create(0.0, -0.012), ps["h7"]);
            Assert.Equal(Tuple.Create(0.012, 0.0), bh["H7"]);
            Assert.Single(ps);
            Assert.Empty(bs);
            Assert.Empty(ph);
            Assert.Empty(oh);
        }

        [Fact]
        public void ToleranceReader_MissingFileIsNotGoodAndFillsEmptyDictionaries()
        {
            var reader = new ToleranceDBReader(Path.Combine(_dir, "none.db"));
            Assert.False(reader.IsGood());
            Assert.Empty(reader.NominalRanges);

            Dictionary<string, Tuple<double, double>> ps = new Dictionary<string, Tuple<double, double>> { ["old"] = null };
            Dictionary<string, Tuple<double, double>> bs = null, ads = null, os = null, ph = null, bh = null, ah = null, oh = null;
            reader.FillToleranceDictionaries(Tuple.Create(3, 6), ref ps, ref bs, ref ads, ref os, ref ph, ref bh, ref ah, ref oh);
            Assert.Empty(ps);
            Assert.NotNull(oh);
        }
    }
}
