/*
 * Loads command help text from the "Help" table of a read-only SQLite file into a map keyed by
 * command id, and serves localized descriptions from it. A single lazily created instance is
 * shared. Braverio commands are answered from this map, so FillFrom must run before their
 * descriptions are asked for. Other commands use the description stored with the command itself.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Data.SQLite;
using GuiResources;
using GuiUtils.Debug;
using System.Windows;
using GuiElements.Localization.Provider;

namespace GuiElements
{
    internal class DescReader
    {
        private static DescReader _instance;
        /// <summary>
        /// The instance is created on first access.
        /// </summary>
        internal static DescReader Instance => _instance ?? (_instance = new DescReader());
        /// <summary>
        /// Maps a real command's Id to its raw, unlocalized help text. FillFrom replaces the whole
        /// contents.
        /// </summary>
        private readonly Dictionary<string, string> _data = new Dictionary<string, string>();

        private DescReader()
        {

        }

        public string GetDescription(string commandId)
        {
            // An unknown command id gives an empty string.
            var pr = ResourcesManager.ResourcesData.GetCommand(commandId);
            if (pr != null)
            {
                // Braverio commands without a stored row fall through to an empty string and never
                // use their own description.
                if (pr.AppId == "Braverio")
                {
                    if (_data.ContainsKey(commandId))
                    {
                        return GuiElements.Localization.Provider.Utils.LocText(_data[commandId], "Braverio");
                    }
                }
                else
                {
                    // Localized using the command's own AppId rather than "Braverio".
                    return GuiElements.Localization.Provider.Utils.LocText(pr.Description, pr.AppId);
                }
            }
            return string.Empty;
        }

        public void FillFrom(string dbFile)
        {
            // Cleared first, so a missing or empty path, or a file that fails to open, leaves no
            // stale entries.
            _data.Clear();

            try
            {
                if (dbFile.Length != 0 && File.Exists(dbFile))
                {
                    using (SQLiteConnection connection = new SQLiteConnection($"Data Source={dbFile};Version=3;Read Only=True;", true))
                    {
                        connection.Open();
                        SQLiteDataReader reader = null;

                        try
                        {
                            // If this query fails, reader stays null and no rows are read, but the
                            // connection is still closed.
                            reader = new SQLiteCommand($"SELECT * FROM '{"Help"}';", connection).ExecuteReader();
                        }
                        catch (Exception)
                        {
                            Logger.Instance.Log(TraceEventType.Warning, "Не нашли таблицу с пояснением к командам");
                        }

                        if (reader != null)
                        {
                            foreach (DbDataRecord record in reader) //ASSUMPTION: есть комманды с одним id, но разными context
                            {
                                uint cmd = uint.Parse(record["id"].ToString());
                                // One row fills every real command whose Cmd equals its id. For
                                // example, a row with id 5 and two commands with Cmd 5 gives two
                                // entries. A later row with the same number overwrites the text.
                                ResourcesManager.RealCommands.Values.Where(realCommand => realCommand.Cmd == cmd).ToList().ForEach(realCommand => _data[realCommand.Id] = record["help"].ToString());
                            }
                        }

                        connection.Close();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, such as a non-numeric id, stops loading but keeps the entries
                // already added.
                Logger.Instance.Log(TraceEventType.Warning, "Не удалось открыть базу пояснений к командам");
            }
        }
    }
}
