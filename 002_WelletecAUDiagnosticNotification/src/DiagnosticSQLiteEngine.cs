using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    /// <summary>
    /// Предоставляет возможность вызывать функцию REGEXP на подключениях SQLite
    /// </summary>
    public class DiagnosticSQLiteEngine
    {
        /// <summary>
        /// Строка подключения
        /// </summary>
        private string DatabaseConnectionString => $"Data Source={DatabasePath}";

        /// <summary>
        /// Путь к файлу базы данных
        /// </summary>
        private string DatabasePath { get; } = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                @"Welletec.AU.MetaData",
                @"DiagnosticReport_Database.sqlite");


        /// <summary>
        /// Создаёт базу данных и таблицы, если их не существует
        /// </summary>
        public DiagnosticSQLiteEngine()
        {
            // The report table is created only together with a new file.
            if (!File.Exists(DatabasePath))
            {
                SQLiteConnection.CreateFile(DatabasePath);
                ExecuteNonQuery(Properties.Resources.Database_CreateReportTable);
            }

            // These three scripts run on every construction, so they must succeed when their
            // tables and rows already exist.
            ExecuteNonQuery(Properties.Resources.Database_CreateErrorTable);
            ExecuteNonQuery(Properties.Resources.Database_CreateMessageTable);
            ExecuteNonQuery(Properties.Resources.Database_PreFillMessageTable);
        }

        /// <summary>
        /// Выполняет запрос к SQLite Базе Данных
        /// </summary>
        /// <param name="Query">Строка запроса</param>
        /// <param name="QueryParameters">Параметры запроса</param>
        /// <returns>Количество затронутых строк</returns>
        public int ExecuteNonQuery(string Query, params SQLiteParameter[] QueryParameters)
        {
            // Every call opens its own connection, and REGEXP is bound again because a binding
            // belongs to a single connection.
            using (var cnn = new SQLiteConnection(DatabaseConnectionString))
            {
                cnn.Open();
                cnn.BindFunction(new RegExSQLiteFunction());

                using (SQLiteCommand command = cnn.CreateCommand())
                {
                    command.CommandText = Query;
                    if (QueryParameters != null)
                    {
                        command.Parameters.AddRange(QueryParameters);
                    }

                    // Returns the number of rows changed by the statement.
                    return command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Выполняет запрос к SQLite Базе Данных
        /// </summary>
        /// <param name="Query">Строка запроса</param>
        /// <param name="QueryParameters">Параметры запроса</param>
        public DataTable ExecuteReader(string Query, params SQLiteParameter[] QueryParameters)
        {
            // Same connection setup as ExecuteNonQuery.
            using (var cnn = new SQLiteConnection(DatabaseConnectionString))
            {
                cnn.Open();
                cnn.BindFunction(new RegExSQLiteFunction());

                using (SQLiteCommand command = cnn.CreateCommand())
                {
                    command.CommandText = Query;
                    if (QueryParameters != null)
                    {
                        command.Parameters.AddRange(QueryParameters);
                    }

                    // Выполняем запрос
                    SQLiteDataReader result = command.ExecuteReader();
                    // Создаём таблицу данных
                    DataTable dataTable = new DataTable();
                    // Load reads every row before the connection is disposed, so the returned
                    // table stays usable afterwards.
                    dataTable.Load(result);

                    return dataTable;
                }
            }
        }

        /// <summary>
        /// Выполняет запрос к SQLite Базе Данных
        /// </summary>
        /// <param name="Query">Строка запроса</param>
        /// <param name="QueryParameters">Параметры запроса</param>
        public object ExecuteScalar(string Query, params SQLiteParameter[] QueryParameters)
        {
            // Same connection setup as ExecuteNonQuery.
            using (var cnn = new SQLiteConnection(DatabaseConnectionString))
            {
                cnn.Open();
                cnn.BindFunction(new RegExSQLiteFunction());

                using (SQLiteCommand command = cnn.CreateCommand())
                {
                    command.CommandText = Query;
                    if (QueryParameters != null)
                    {
                        command.Parameters.AddRange(QueryParameters);
                    }

                    // Returns the first column of the first row, or null when there are no rows.
                    return command.ExecuteScalar();
                }
            }
        }
    }
}
