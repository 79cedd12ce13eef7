using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace GuiUtils.ThreadDataBaseReader
{
    /// <summary>
    /// Reads the thread handbook, a read-only SQLite file: the table Patterns(Name, IsConic,
    /// TableName) lists the thread patterns and the table holding each one's rows, and the table
    /// ParamDescriptions(Param, Description) names the columns for display. A missing file reads as
    /// an empty handbook.
    /// </summary>
    public class ThreadDBReader
    {
        private SQLiteConnection _connection;

        public ThreadDBReader(string pathToDB)
        {
            if (File.Exists(pathToDB))
                _connection = new SQLiteConnection($"Data Source={pathToDB};Version=3;Read Only=True;", true);
        }

        /// <summary>
        /// Pairs of column name and its description.
        /// </summary>
        public List<Tuple<string, string>> GetPatternsParamDescription()
        {
            var result = new List<Tuple<string, string>>();
            Read("SELECT Param, Description FROM ParamDescriptions;", null, reader =>
                result.Add(Tuple.Create(reader["Param"].ToString(), reader["Description"].ToString())));
            return result;
        }

        /// <summary>
        /// Names of the conic or of the cylindrical thread patterns, in table order.
        /// </summary>
        public List<string> GetPatternsNames(bool isConic)
        {
            var result = new List<string>();
            Read("SELECT Name FROM Patterns WHERE IsConic=@isConic;", cmd => cmd.Parameters.AddWithValue("@isConic", isConic ? 1 : 0),
                reader => result.Add(reader["Name"].ToString()));
            return result;
        }

        /// <summary>
        /// The rows of the pattern's table; null when the pattern is unknown or cannot be read.
        /// </summary>
        public DataTable GetTableByPatternName(string patternName)
        {
            string tableName = null;
            Read("SELECT TableName FROM Patterns WHERE Name=@name;", cmd => cmd.Parameters.AddWithValue("@name", patternName),
                reader => tableName = reader["TableName"].ToString());
            if (string.IsNullOrEmpty(tableName))
                return null;

            DataTable table = null;
            try
            {
                _connection.Open();
                // A table name cannot be a parameter; it comes from the handbook's own Patterns
                // table and is quoted as an identifier.
                using (var adapter = new SQLiteDataAdapter($"SELECT * FROM \"{tableName.Replace("\"", "\"\"")}\";", _connection))
                {
                    table = new DataTable(patternName);
                    adapter.Fill(table);
                }
            }
            catch (Exception)
            {
                table = null;
            }
            finally
            {
                _connection.Close();
            }
            return table;
        }

        private void Read(string sql, Action<SQLiteCommand> bind, Action<SQLiteDataReader> row)
        {
            if (_connection == null)
                return;
            try
            {
                _connection.Open();
                using (var cmd = new SQLiteCommand(sql, _connection))
                {
                    bind?.Invoke(cmd);
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read())
                            row(reader);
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
    }
}
