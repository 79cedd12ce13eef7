/*
 * Saves and restores user-set column widths of the left and right hubs in an XML file. The file
 * has a root holding LeftHub and RightHub elements, each with Column elements that carry ColumnID
 * and Width attributes. Saving rebuilds the whole document from the two dictionaries, backs up the
 * old file, writes the new one and then loads it back through DeserializeLeftRightWidth, restoring
 * the backup if that check fails. Loading fills the caller's dictionaries in place. Errors are
 * logged and shown only in prerelease builds outside test mode, and a file that fails to load is
 * deleted.
 */
using System.Windows;
using System.Xml;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using GuiElements.GuiSettings;
using GuiUtils.Debug;
using GuiElements.Common;
using System.Collections.Generic;
using System;
using GuiElements.UIControls;
using System.Linq;


namespace GuiElements.Common.Serialization
{
    public struct HubColumnsWidthSerialization
    {
        public static readonly string _XML_ROOT = "HubColumnsWidth";
        public static readonly string _XML_LEFT_HUB_ID = "LeftHub";
        public static readonly string _XML_RIGHT_HUB_ID = "RightHub";
        public static readonly string _XML_COLUMN = "Column";
        public static readonly string _XML_COLUMN_ID = "ColumnID";
        public static readonly string _XML_WIDTH = "Width";

        #region ШИРИНА КОЛОНОК ХАБА
        /// <summary>
        /// Сериализация ширины колонок хабов
        /// </summary>
        public static void SerializeLeftRightWidth(Dictionary<int, double> leftHubWidths,
                                               Dictionary<int, double> rightHubWidths)
        {
            // If either dictionary is null, nothing is written and the existing file stays as it
            // is.
            if (leftHubWidths == null || rightHubWidths == null)
                return;

            try
            {
                if (!Directory.Exists(FilePath.UiConfigDirectory))
                    Directory.CreateDirectory(FilePath.UiConfigDirectory);

                // The document is built from scratch, so columns absent from the dictionaries
                // disappear from the file.
                XmlDocument xDoc = new XmlDocument();

                // Делаем корневой элемент
                XmlElement xRoot = xDoc.CreateElement(_XML_ROOT);
                xDoc.AppendChild(xRoot);

                // Делаем элемент левого хаба
                XmlElement xLeftHub = xDoc.CreateElement(_XML_LEFT_HUB_ID);
                xRoot.AppendChild(xLeftHub);
                SerializeWidthDictionary(leftHubWidths, xLeftHub);

                // Делаем элемент правого хаба
                XmlElement xRightHub = xDoc.CreateElement(_XML_RIGHT_HUB_ID);
                xRoot.AppendChild(xRightHub);
                SerializeWidthDictionary(rightHubWidths, xRightHub);

                // The backup is taken before the file is overwritten, so RestoreBackup below can
                // bring back the previous contents.
                FilePath.MakeBackup(FilePath.HubColumnsWidthFileName);
                // Сохраняем данные в файл.
                using (var xmlW = new XmlTextWriter(FilePath.HubColumnsWidthFileName, Encoding.UTF8) { Formatting = Formatting.Indented, Indentation = 4 })
                    xDoc.Save(xmlW);

                // The check reads the file back into the same dictionaries, replacing their values
                // with the rounded widths just written. A failed read has already deleted the file
                // before the backup is restored.
                if (!DeserializeLeftRightWidth(leftHubWidths, rightHubWidths))
                    FilePath.RestoreBackup(FilePath.HubColumnsWidthFileName);
                else
                    FilePath.DeleteBackup(FilePath.HubColumnsWidthFileName);
            }
            catch (Exception ex)
            {
                // Only the message is logged; the exception is not rethrown, so callers cannot
                // tell that the save failed.
                Logger.Instance.Log(TraceEventType.Error,
                                    "Serialization failed: " + ex.Message + ", file: " +
                                    FilePath.HubColumnsWidthFileName);

                //Показать сообщение об ошибке
                if (ProductInfo.IsPrerelease && !ProductInfo.IsTestMode)
                    FilePath.ShowConfigErrorMessage(FilePath.SaveErrorCaption, FilePath.HubColumnsWidthFileName, ex.Message);
            }
        }

        private static void SerializeWidthDictionary(Dictionary<int, double> widthsDic, XmlElement hubElem )
        {
            foreach(var dicItem in widthsDic)
            {
                // Запоминение установленной пользователем ширины
                XmlElement xColumnElem = hubElem.OwnerDocument.CreateElement(_XML_COLUMN);
                xColumnElem.SetAttribute(_XML_COLUMN_ID, dicItem.Key.ToString());
                // Widths are rounded with Math.Round's default to-even rule and written in
                // invariant culture. Key 3 with width 120.6 gives ColumnID "3" and Width "121",
                // while 120.5 gives "120".
                xColumnElem.SetAttribute(_XML_WIDTH, Math.Round(dicItem.Value).ToString(CultureInfo.InvariantCulture));
                hubElem.AppendChild(xColumnElem);
            }
        }

        /// <summary>
        /// Десериализация ширины колонок хабов
        /// </summary>
        public static bool DeserializeLeftRightWidth(Dictionary<int, double> leftHubWidths,
                                                 Dictionary<int, double> rightHubWidths)
        {
            // With nothing to fill, the call reports success without touching the file.
            if (leftHubWidths == null || rightHubWidths == null)
                return true;

            try
            {
                // A missing file falls through to the final false, though nothing is logged or
                // deleted in that case.
                if (File.Exists(FilePath.HubColumnsWidthFileName))
                {
                    XmlDocument xDoc = new XmlDocument();

                    // Загружем весь ХМЛ-документ
                    using (var xmlFile = File.OpenRead(FilePath.HubColumnsWidthFileName))
                        xDoc.Load(xmlFile);

                    // Загружаем корневой элемент
                    if (xDoc.DocumentElement != null && xDoc.DocumentElement.ChildNodes.Count > 0)
                    {

                        // Only direct children named exactly LeftHub or RightHub, compared
                        // ordinally and case-sensitively, are read; other elements are skipped.
                        foreach(var node in xDoc.DocumentElement.ChildNodes.OfType<XmlElement>())
                        {
                            if (string.CompareOrdinal(node.LocalName, _XML_LEFT_HUB_ID) == 0)
                            {
                                // Dictionaries are updated, not cleared, so columns missing from
                                // the file keep the values the caller already had.
                                DeserializeWidthDictionary(leftHubWidths, node);
                            }
                            else if (string.CompareOrdinal(node.LocalName, _XML_RIGHT_HUB_ID) == 0)
                            {
                                DeserializeWidthDictionary(rightHubWidths, node);
                            }
                        }
                    }


                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(TraceEventType.Error,
                                    "Deserialization failed: " + ex.Message + ", file: " +
                                    FilePath.HubColumnsWidthFileName);

                //Показать сообщение об ошибке
                if (ProductInfo.IsPrerelease && !ProductInfo.IsTestMode)
                    FilePath.ShowConfigErrorMessage(FilePath.LoadErrorCaption, FilePath.HubColumnsWidthFileName, ex.Message);

                //Удаляем испорченный файл
                if (File.Exists(FilePath.HubColumnsWidthFileName))
                    File.Delete(FilePath.HubColumnsWidthFileName);
            }
            // Reached when the file is missing or loading threw.
            return false;
        }

        private static void DeserializeWidthDictionary(Dictionary<int, double> widthsDic, XmlElement hubElem)
        {
            // Columns lacking either attribute are skipped. When a ColumnID repeats, the later
            // element's width wins through the indexer.
            foreach(var node in hubElem.ChildNodes.OfType<XmlElement>())
            {
                // Запоминение установленной пользователем ширины
                if (string.CompareOrdinal(node.LocalName, _XML_COLUMN) == 0)
                {
                    string idValue = node.GetAttribute(_XML_COLUMN_ID);
                    if (idValue != string.Empty)
                    {
                        string widthValue = node.GetAttribute(_XML_WIDTH);
                        // The comma is turned into a dot first, so "120,5" parses as 120.5 and
                        // rounds to 120. A non-numeric ID or width throws and sends the caller
                        // into its catch, which deletes the file.
                        if (widthValue != string.Empty)
                            widthsDic[Convert.ToInt32(idValue)] = Math.Round(double.Parse(widthValue.Replace(',', '.'), CultureInfo.InvariantCulture));
                    }
                }
            }
        }

        #endregion ШИРИНА КОЛОНОК ХАБА        

    }
}
