/*
 * Keeps the per-command shortcut table and persists it to the shortcuts XML file in the UI config
 * directory. Load rebuilds the table from the hotkeys declared on commands in the cumulative
 * context and then overlays the user's file. Save and Reset write it back. Every write is checked
 * by reading the file again, and a backup is restored if that read fails. When the file is
 * applied, a combination taken from another command in the same group is moved to the new command,
 * unless that command is system. A separate table maps "simular" command ids to the id of their
 * original command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GuiElements.ApplicationCommands;
using GuiElements.GuiSettings;
using GuiResources;

namespace GuiElements.Common.Shortcuts
{
    public class ShortcutsMap
    {
        #region Private members

        private const string _SHORTCUTS_TAG = "shortcuts";
        private const string _SHORTCUT_TAG = "shortcut";
        private const string _ID_ATTR = "id";
        private const string _CURRENT_ATTR = "current";
        private const string _SYSTEM_ATTR = "system";
        private const string _GROUP_ATTR = "group";

        /// <summary>
        /// Command id to its shortcut record; ExecutableShortcutsMap and the getters here read from
        /// it.
        /// </summary>
        private Dictionary<string, CommandShortcuts> _shortcuts = new Dictionary<string, CommandShortcuts>();
        /// <summary>
        /// Simular command id to original command id; the first registration for an id wins.
        /// </summary>
        private Dictionary<string, string> _simularCommands = new Dictionary<string, string>();

        #endregion

        #region Methods

        /// <summary>
        /// Clearing first drops user entries that are no longer in the file before the defaults and
        /// the file are applied again.
        /// </summary>
        public void Load()
        {
            _shortcuts.Clear();
            FillDefaultShortcuts();

            Deserialize();
        }

        /// <summary>
        /// Applies the file on top of the current table without resetting to defaults, then writes
        /// the merged result back.
        /// </summary>
        public void LoadImport()
        {
            Deserialize();
            Serialize();
        }

        internal void Save()
        {
            Serialize();
        }

        /// <summary>
        /// Replaces every user change with the declared defaults and persists them, then signals
        /// that the main menu changed so displayed shortcuts refresh.
        /// </summary>
        internal void Reset()
        {
            _shortcuts.Clear();
            FillDefaultShortcuts();

            Serialize();

            GuiCommands.ProcessMainMenuChanged.Execute();
        }

        internal CommandShortcuts GetCommandShortcuts(string id)
        {
            if (_shortcuts.ContainsKey(id))
                return _shortcuts[id];
            return null;
        }

        /// <summary>
        /// Looks for the first record whose default combination matches. When none does,
        /// FirstOrDefault yields a pair with a null Value and the result is false.
        /// </summary>
        internal bool IsSystemShortcut(KeyShortcut shortcut)
        {
            var pair = _shortcuts.FirstOrDefault(n => n.Value.Default == shortcut);
            CommandShortcuts commandShortcut = pair.Value;
            if (commandShortcut == null)
                return false;

            return commandShortcut.IsSystem;
        }

        /// <summary>
        /// Changes memory only; nothing is written until Save. An unknown id with a non-empty
        /// combination gets a new non-system record with an empty default and the command's hotkey
        /// group. Ids that resolve to no command, and empty combinations for unknown ids, are
        /// ignored. For system records the setter drops the new value.
        /// </summary>
        public void SetCurrent(string id, KeyShortcut shortcut)
        {
            if (!_shortcuts.ContainsKey(id))
            {
                if (!shortcut.IsEmpty)
                {
                    var command = ResourcesManager.ResourcesData.GetCommand(id);
                    if (command != null)
                        Add(id, new CommandShortcuts(id, new KeyShortcut(), shortcut, false, command.HotKeyGroup));
                }
            }
            else if (_shortcuts[id].Current != shortcut)
            {
                _shortcuts[id].Current = shortcut;
            }
        }

        public KeyShortcut GetCurrent(string id)
        {
            CommandShortcuts commandShortcut = GetCommandShortcuts(id);
            return commandShortcut == null ? null : commandShortcut.Current;
        }

        internal void RemoveAppShortcuts(string appId)
        {
            CommandContext appContext = ResourcesManager.ResourcesData.CommandSource.ContextList.GetContext(appId);
            if (appContext != null)
            {
                foreach (CommandDescription commandDesc in appContext.Commands)
                {
                    if (commandDesc.IsAppCommand)
                        Remove(commandDesc.Id);
                }
            }
        }

        /// <summary>
        /// An existing id keeps its record, so the first source that adds an id wins.
        /// </summary>
        private void Add(string id, CommandShortcuts commandShortcut)
        {
            if (!_shortcuts.ContainsKey(id))
                _shortcuts.Add(id, commandShortcut);
        }

        private void Remove(string id)
        {
            if (_shortcuts.ContainsKey(id))
                _shortcuts.Remove(id);
        }

        /// <summary>
        /// Only commands with a non-empty HotKey string get a record, with default and current both
        /// parsed from that string.
        /// </summary>
        private void FillDefaultShortcuts()
        {
            foreach (CommandDescription command in ResourcesManager.ResourcesData.CommandSource.ContextList.CumulativeContext.Commands)
            {
                if (String.IsNullOrEmpty(command.HotKey))
                    continue;
                
                CommandShortcuts shortcut = new CommandShortcuts(command.Id, command.HotKey, 
                                                                             command.HotKey, 
                                                                             command.IsSystemHotKey, 
                                                                             command.HotKeyGroup);
                Add(command.Id, shortcut);
            }
        }



        #endregion

        #region Serialization

        /// <summary>
        /// Exceptions are logged and, only in prerelease builds outside test mode, also shown to
        /// the user. They are not rethrown.
        /// </summary>
        private void Serialize()
        {
            try
            {
                if (!Directory.Exists(FilePath.UiConfigDirectory))
                    Directory.CreateDirectory(FilePath.UiConfigDirectory);

                XmlDocument doc = new XmlDocument();
                XmlElement shortcutsElement = doc.CreateElement(_SHORTCUTS_TAG);
                doc.AppendChild(shortcutsElement);

                XmlElement shortcutElement = null;
                foreach (KeyValuePair<string, CommandShortcuts> kvp in _shortcuts)
                {
                    // Records whose command is not in the cumulative context are not written.
                    bool hasTool = ResourcesManager.ResourcesData.CommandSource.ContextList.CumulativeContext.Commands.FirstOrDefault(n => n.Id == kvp.Key) != null;
                    if (!hasTool)
                        continue;
                    
                    // A record that has both default and current empty is left out, because it
                    // carries nothing to restore.
                    if ((!kvp.Value.Default.IsEmpty) || (!kvp.Value.Current.IsEmpty))
                    {
                        shortcutElement = doc.CreateElement(_SHORTCUT_TAG);
                        shortcutElement.SetAttribute(_ID_ATTR, kvp.Key);
                        shortcutElement.SetAttribute(_CURRENT_ATTR, kvp.Value.Current.ToString());
                        shortcutElement.SetAttribute(_SYSTEM_ATTR, kvp.Value.IsSystem.ToString());
                        shortcutElement.SetAttribute(_GROUP_ATTR, kvp.Value.Group);
                        shortcutsElement.AppendChild(shortcutElement);
                    }
                }

                // The backup lets a write that cannot be read back be undone. Deserialize also
                // reapplies the file to the table, and when it fails it has already deleted the
                // file before the backup is restored.
                FilePath.MakeBackup(FilePath.ShortcutsFileName);

                using (XmlTextWriter writer = new XmlTextWriter(FilePath.ShortcutsFileName, Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 4;

                    doc.Save(writer);
                }

                if (!Deserialize())
                {
                    FilePath.RestoreBackup(FilePath.ShortcutsFileName);
                }
                else
                {
                    FilePath.DeleteBackup(FilePath.ShortcutsFileName);
                }
            }
            catch (Exception ex)
            {
                GuiUtils.Debug.Logger.Instance.Log(TraceEventType.Error, "Serialization failed: " + ex.Message + ", file: " + FilePath.ShortcutsFileName);
                if ((ProductInfo.IsPrerelease) && (!ProductInfo.IsTestMode))
                    FilePath.ShowConfigErrorMessage(FilePath.SaveErrorCaption, FilePath.ShortcutsFileName, ex.Message);
            }
        }

        /// <summary>
        /// Returns true when the file is missing or is applied without an exception. On any
        /// exception it logs, may show an error, deletes the file and returns false, leaving the
        /// table partly updated.
        /// </summary>
        private bool Deserialize()
        {
            try
            {
                if (File.Exists(FilePath.ShortcutsFileName))
                {
                    XmlDocument doc = new XmlDocument();
                    using (FileStream stream = File.OpenRead(FilePath.ShortcutsFileName))
                    {
                        doc.Load(stream);
                    }

                    if ((doc.DocumentElement != null) && (doc.DocumentElement.ChildNodes.Count > 0))
                    {
                        var commands = ResourcesManager.ResourcesData.CommandSource.ContextList.CumulativeContext.Commands;

                        foreach (XmlElement shortcutElement in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
                        {
                            if (String.CompareOrdinal(shortcutElement.LocalName, _SHORTCUT_TAG) == 0)
                            {
                                // An element without one of these attributes gets a null from the
                                // indexer, and reading Value throws, which fails the whole load.
                                string commandId = shortcutElement.Attributes[_ID_ATTR].Value;
                                string shortcut = shortcutElement.Attributes[_CURRENT_ATTR].Value;
                                string group = shortcutElement.Attributes[_GROUP_ATTR].Value;

                                bool hasTool = commands.FirstOrDefault(n => n.Id == commandId) != null;
                                if (!hasTool)
                                    continue;
                                
                                KeyShortcut xmlKeyShortcut = new KeyShortcut(shortcut);
                                CommandShortcuts originalShortcut = GetCommandShortcuts(commandId);
                                
                                CommandShortcuts xmlShortcut = null;
                                if (!xmlKeyShortcut.IsEmpty)
                                {
                                    // Conflict search: another record in the same group whose
                                    // current combination equals the one from the file. Empty
                                    // combinations never conflict.
                                    var pair = _shortcuts.FirstOrDefault(n => n.Key != commandId && n.Value.Group == group && n.Value.Current.Equals(xmlKeyShortcut));
                                    xmlShortcut = pair.Value;
                                }
                                // Example: the file gives A = Ctrl+S in group G, and B in G
                                // currently has Ctrl+S. If B is not system, A takes Ctrl+S and B
                                // is cleared; if B is system, A is left out or unchanged. Records
                                // that are already system ignore the file.
                                if (originalShortcut == null)
                                {
                                    if (xmlShortcut == null)
                                    {
                                        Add(commandId, new CommandShortcuts(commandId, string.Empty, shortcut, false, group));
                                    }
                                    // XML-файл можно редактировать
                                    //
                                    // Проверка должна быть выполнена двухуровневая:
                                    // Бессмысленно проверять самый XML-файл, его назначения могут отличаться от стандартных
                                    // Необходимо дополнительно проверять назначения по умолчанию
                                    else if (!xmlShortcut.IsSystem)
                                    {
                                        Add(commandId, new CommandShortcuts(commandId, string.Empty, shortcut, false, group));
                                        xmlShortcut.Current = new KeyShortcut();
                                    }
                                }
                                else if (!originalShortcut.IsSystem)
                                {
                                    // XML-файл можно редактировать
                                    //
                                    // Проверка должна быть выполнена двухуровневая:
                                    // Бессмысленно проверять самый XML-файл, его назначения могут отличаться от стандартных
                                    // Необходимо дополнительно проверять назначения по умолчанию
                                    if (xmlShortcut != null)
                                    {
                                        if (!xmlShortcut.IsSystem)
                                        {
                                            originalShortcut.Current = xmlKeyShortcut;
                                            xmlShortcut.Current = new KeyShortcut();
                                        }
                                    }
                                    // XML-файл можно вернуть к исходному состоянию {без хоткеев пользователя}.
                                    else
                                    {
                                        // With no conflict, the file's value replaces the current
                                        // one, and an empty value clears it.
                                        if (!originalShortcut.Current.Equals(xmlKeyShortcut))
                                            originalShortcut.Current = xmlKeyShortcut;
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                GuiUtils.Debug.Logger.Instance.Log(TraceEventType.Error, "Deserialization failed: " + ex.Message + ", file: " + FilePath.ShortcutsFileName);
                if ((ProductInfo.IsPrerelease) && (!ProductInfo.IsTestMode))
                    FilePath.ShowConfigErrorMessage(FilePath.LoadErrorCaption, FilePath.ShortcutsFileName, ex.Message);

                // The unreadable file is removed, so a later Load starts from defaults only.
                if (File.Exists(FilePath.ShortcutsFileName))
                    File.Delete(FilePath.ShortcutsFileName);
            }
            return false;
        }
        #endregion

        #region Simular Commands

        /// <summary>
        /// Both numeric command codes are resolved to ids through the first RealCommand with that
        /// Cmd. If either code is unknown, nothing is recorded.
        /// </summary>
        public void AddSimularCommands(int originalCommand, int simularCommand)
        {
            RealCommand command = ResourcesManager.RealCommands.Values.Where(realCommand => realCommand.Cmd == originalCommand).FirstOrDefault();
            if (command == null)
                return;
            string originalId = command.Id;

            command = ResourcesManager.RealCommands.Values.Where(realCommand => realCommand.Cmd == simularCommand).FirstOrDefault();
            if (command == null)
                return;
            string simularId = command.Id;

            if (!_simularCommands.ContainsKey(simularId))
                _simularCommands.Add(simularId, originalId);
        }

        public void ClearSimularCommands()
        {
            _simularCommands.Clear();
        }

        /// <summary>
        /// Returns the id unchanged when it has no mapping.
        /// </summary>
        internal string GetOriginalCommand(string simularCommand)
        {
            if (_simularCommands.ContainsKey(simularCommand))
                return _simularCommands[simularCommand];

            return simularCommand;
        }

        #endregion Simular Commands
    }
}
