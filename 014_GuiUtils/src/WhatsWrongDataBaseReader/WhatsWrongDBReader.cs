/*
 * Reads entries by numeric id from a read-only SQLite database. GetDataById resolves the id to a
 * name in the Ids table and loads the WhatsWrong row whose Id column holds that name. It then
 * turns that row's LinkId name back into a numeric id, again through Ids. The connection is
 * created once in the constructor and is opened and closed on each lookup.
 */
using System;
using System.Data.SQLite;
using System.IO;

namespace GuiUtils.WhatsWrongDataBaseReader
{
    public class WhatsWrongDBReader
    {
        private SQLiteConnection _connection;
        private string _pathToDB;

        public WhatsWrongDBReader(string pathToDB)
        {
            _pathToDB = pathToDB;
            // When the file does not exist, no connection is made, and every lookup returns a
            // default WhatsWrongData.
            CreateConnection();
        }

        /// <summary>
        /// Fields that are not set stay null for strings and 0 for ints. linkId stays 0 when the
        /// entry has no link or the link name is not found in Ids.
        /// </summary>
        public struct WhatsWrongData
        {
            public int id;
            public string idName;
            public string description;
            public string image;
            public string fix;
            public string link;
            public int linkId;
        };

        private void CreateConnection()
        {
            if (File.Exists(_pathToDB))
            {
                _connection = new SQLiteConnection($"Data Source={_pathToDB};Version=3;Read Only=True;", true);
            }
        }

        public WhatsWrongData GetDataById(int dataId)
        {
            // An unknown id or a missing WhatsWrong row leaves this struct at its defaults, and it
            // is still returned.
            var data = new WhatsWrongData();
            if (_connection != null)
            {
                try
                {
                    _connection.Open();
                    using (var cmdCheckIDName = new SQLiteCommand($"SELECT * FROM Ids WHERE id={dataId};",
                        _connection))
                    {
                        using (var dataReaderIdName = cmdCheckIDName.ExecuteReader())
                        {
                            // Example: id 5 maps to Name "A" in Ids, and the WhatsWrong row with
                            // Id "A" fills the text fields. Its LinkId "B" is then looked up by
                            // Name in Ids, so if that row has Id 9, linkId becomes 9.
                            if (dataReaderIdName != null && dataReaderIdName.Read())
                            {
                                var idName = dataReaderIdName["Name"].ToString();
                                using (var cmd =
                                    new SQLiteCommand("SELECT * FROM WhatsWrong WHERE Id=@idName;", _connection))
                                {
                                    cmd.Parameters.AddWithValue("@idName", idName);
                                    using (var dataReader = cmd.ExecuteReader())
                                    {
                                        if (dataReader != null && dataReader.Read())
                                        {
                                            data.id = dataId;
                                            data.idName = idName;
                                            data.description = dataReader["Desc"].ToString();
                                            data.image = dataReader["Image"].ToString();
                                            data.fix = dataReader["Fix"].ToString();
                                            data.link = dataReader["Link"].ToString();
                                            var linkIdName = dataReader["LinkId"].ToString();
                                            if (!String.IsNullOrEmpty(linkIdName))
                                            {
                                                using (var cmdCheckLinkID =
                                                    new SQLiteCommand(
                                                        "SELECT * FROM Ids WHERE Name=@linkIdName;",
                                                        _connection))
                                                {
                                                    cmdCheckLinkID.Parameters.AddWithValue("@linkIdName", linkIdName);
                                                    using (var dataReaderLinkId = cmdCheckLinkID.ExecuteReader())
                                                    {
                                                        if (dataReaderLinkId != null && dataReaderLinkId.Read())
                                                        {
                                                            // Convert.ToInt32 accepts whichever numeric type the
                                                            // reader returns for the column.
                                                            data.linkId = Convert.ToInt32(
                                                                dataReaderLinkId["Id"]);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Closing after each call leaves no connection open between lookups.
                    _connection.Close();
                }
                catch (Exception)
                {
                    // An exception ends the lookup here, so fields assigned before the failure are
                    // kept in the returned struct.
                    _connection.Close();
                }
            }

            return data;
        }
    }
}
