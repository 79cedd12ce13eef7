using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace GuiUtils.ToleranceDataBaseReader
{
    /// <summary>
    /// Reads the limits-and-fits handbook, a read-only SQLite file with one table
    /// Tolerances(Range, Kind, Category, Field, Upper, Lower): Range is a nominal size range
    /// "lower_upper" in whole millimetres, Kind "shaft" or "hole", Category "pref", "base", "add"
    /// or "other", Field the tolerance field (h7, H7, ...) and Upper/Lower its deviations.
    /// </summary>
    public class ToleranceDBReader
    {
        private SQLiteConnection _connection;

        public ToleranceDBReader(string pathToDB)
        {
            if (File.Exists(pathToDB))
            {
                _connection = new SQLiteConnection($"Data Source={pathToDB};Version=3;Read Only=True;", true);
                NominalRanges = ReadNominalRanges();
            }
            else
            {
                NominalRanges = new List<string>();
            }
        }

        /// <summary>
        /// The nominal size ranges of the handbook, "lower_upper".
        /// </summary>
        public List<string> NominalRanges { get; }

        /// <summary>
        /// True when the handbook could be opened and holds at least one range.
        /// </summary>
        public bool IsGood()
        {
            return _connection != null && NominalRanges.Count > 0;
        }

        /// <summary>
        /// Fills new dictionaries, field name to (upper, lower) deviation, with the shaft and hole
        /// fields of the range, one per category.
        /// </summary>
        public void FillToleranceDictionaries(Tuple<int, int> nominalRange,
            ref Dictionary<string, Tuple<double, double>> prefShaft,
            ref Dictionary<string, Tuple<double, double>> baseShaft,
            ref Dictionary<string, Tuple<double, double>> addShaft,
            ref Dictionary<string, Tuple<double, double>> otherShaft,
            ref Dictionary<string, Tuple<double, double>> prefHole,
            ref Dictionary<string, Tuple<double, double>> baseHole,
            ref Dictionary<string, Tuple<double, double>> addHole,
            ref Dictionary<string, Tuple<double, double>> otherHole)
        {
            var dictionaries = new Dictionary<string, Dictionary<string, Tuple<double, double>>>
            {
                ["shaft pref"] = prefShaft = new Dictionary<string, Tuple<double, double>>(),
                ["shaft base"] = baseShaft = new Dictionary<string, Tuple<double, double>>(),
                ["shaft add"] = addShaft = new Dictionary<string, Tuple<double, double>>(),
                ["shaft other"] = otherShaft = new Dictionary<string, Tuple<double, double>>(),
                ["hole pref"] = prefHole = new Dictionary<string, Tuple<double, double>>(),
                ["hole base"] = baseHole = new Dictionary<string, Tuple<double, double>>(),
                ["hole add"] = addHole = new Dictionary<string, Tuple<double, double>>(),
                ["hole other"] = otherHole = new Dictionary<string, Tuple<double, double>>(),
            };
            if (_connection == null)
                return;
            try
            {
                _connection.Open();
                using (var cmd = new SQLiteCommand("SELECT Kind, Category, Field, Upper, Lower FROM Tolerances WHERE Range=@range;", _connection))
                {
                    cmd.Parameters.AddWithValue("@range", $"{nominalRange.Item1}_{nominalRange.Item2}");
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (dictionaries.TryGetValue($"{reader["Kind"]} {reader["Category"]}", out var dictionary))
                                dictionary[reader["Field"].ToString()] = Tuple.Create(Convert.ToDouble(reader["Upper"]), Convert.ToDouble(reader["Lower"]));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _connection.Close();
            }
        }

        private List<string> ReadNominalRanges()
        {
            var ranges = new List<string>();
            try
            {
                _connection.Open();
                using (var cmd = new SQLiteCommand("SELECT DISTINCT Range FROM Tolerances;", _connection))
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        ranges.Add(reader["Range"].ToString());
            }
            catch (Exception)
            {
            }
            finally
            {
                _connection.Close();
            }
            return ranges;
        }
    }
}
