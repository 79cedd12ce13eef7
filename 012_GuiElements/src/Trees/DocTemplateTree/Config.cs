/*
 * Persists the template tree's user folders and favorite templates as indented UTF-8 XML at one
 * fixed path. Save writes the file, then reads it back through Load, and keeps the new file only
 * if it deserializes; otherwise it restores the backup it took first. Load returns null when the
 * file is absent or unreadable, and in the unreadable case it also deletes the file. Failures in
 * either method are logged and, in prerelease builds outside test mode, shown to the user instead
 * of being thrown.
 */
using GuiElements.GuiSettings;
using GuiUtils.Debug;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace GuiElements.Trees.DocTemplateTree
{
    /// <summary>Параметры отображения древа шаблонов</summary>
    [Serializable]
    public class Config
    {
        /// <summary>Пользовательские папки</summary>
        public List<string> UserTemplateDirectories { get; set; }

        /// <summary>Избранные шаблоны</summary>
        public List<string> FavoriteTemplates { get; set; }

        /// <summary>Сохранить конфиг на диск</summary>
        public void Save()
        {
            try
            {
                if (!Directory.Exists(FilePath.UiConfigDirectory))
                    Directory.CreateDirectory(FilePath.UiConfigDirectory);

                // The backup must exist before the writer opens the path, because the writer
                // overwrites the current file and the check below may need to put it back.
                FilePath.MakeBackup(FilePath.DocTemplateTreeConfigPath);
                using (XmlTextWriter wr = new XmlTextWriter(FilePath.DocTemplateTreeConfigPath, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented, Indentation = 4 })
                {
                    XmlSerializer ser = new XmlSerializer(typeof(Config));
                    ser.Serialize(wr, this);
                }

                // This is the read-back check. A written file that fails to deserialize is deleted
                // inside Load, which returns null, so the backup taken above replaces it;
                // otherwise the backup is no longer needed.
                if (Load() == null)
                {
                    FilePath.RestoreBackup(FilePath.DocTemplateTreeConfigPath);
                }
                else
                {
                    FilePath.DeleteBackup(FilePath.DocTemplateTreeConfigPath);
                }
            }
            catch (Exception exc)
            {
                // Exceptions stop here, so a caller of Save cannot tell from the call whether the
                // file was written.
                Logger.Instance.Log(TraceEventType.Error, "Serialization failed: " + exc.Message + ", file: " + FilePath.DocTemplateTreeConfigPath);
                if (ProductInfo.IsPrerelease && !ProductInfo.IsTestMode)
                    FilePath.ShowConfigErrorMessage(FilePath.SaveErrorCaption, FilePath.DocTemplateTreeConfigPath, exc.Message);
            }
        }

        /// <summary>Загрузить конфиг с диска</summary>
        /// <returns>Конфиг</returns>
        public static Config Load()
        {
            Config conf = null;
            // A missing file is not an error: conf stays null and nothing is logged.
            if (File.Exists(FilePath.DocTemplateTreeConfigPath))
            {
                try
                {
                    using (FileStream fs = File.OpenRead(FilePath.DocTemplateTreeConfigPath))
                    {
                        XmlSerializer ser = new XmlSerializer(typeof(Config));
                        conf = ser.Deserialize(fs) as Config;
                    }

                    // Walks backwards so RemoveAt does not shift the indices still to visit. Only
                    // rooted paths are checked against the disk; unrooted entries such as document
                    // ids are kept as they are. A file without a FavoriteTemplates element gives
                    // an empty list.
                    for (int i = conf.FavoriteTemplates.Count - 1; i >= 0; i--)
                    {
                        if (Path.IsPathRooted(conf.FavoriteTemplates[i]) && !File.Exists(conf.FavoriteTemplates[i]))
                            conf.FavoriteTemplates.RemoveAt(i);
                    }
                }
                catch (Exception exc)
                {
                    Logger.Instance.Log(TraceEventType.Error, "Deserialization failed: " + exc.Message + ", file: " + FilePath.DocTemplateTreeConfigPath);
                    if (ProductInfo.IsPrerelease && !ProductInfo.IsTestMode)
                        FilePath.ShowConfigErrorMessage(FilePath.LoadErrorCaption, FilePath.DocTemplateTreeConfigPath, exc.Message);

                    // Because the unreadable file is deleted, the next Load finds no file and
                    // returns null quietly.
                    if (File.Exists(FilePath.DocTemplateTreeConfigPath))
                        File.Delete(FilePath.DocTemplateTreeConfigPath);
                }
            }

            return conf;
        }

        /// <summary>Существует ли файл с сохраненным конфигом</summary>
        public static bool Exists()
        {
            return File.Exists(FilePath.DocTemplateTreeConfigPath);
        }
    }
}
