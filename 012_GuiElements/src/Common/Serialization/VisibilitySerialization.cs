/*
 * Stores per-panel visibility in an XML file, grouped by document type. The PanelVisibility root
 * holds DocType elements identified by ID, each holding Panel elements with ID and IsVisible
 * attributes. Saving merges one panel's state into the existing file, creating DocType and Panel
 * elements as needed, then backs up the old file, writes the new one and verifies it by reading it
 * back with DeserializeVisibilityBase. Both methods set IsCustomAvailability on the object when
 * they store or apply a value.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GuiElements.GuiSettings;
using GuiUtils.Debug;

namespace GuiElements.Common.Serialization
{
    public struct VisibilitySerialization
    {
        public static readonly string _XML_ROOT = "PanelVisibility";
        public static readonly string _XML_DOC_TYPE = "DocType";
        public static readonly string _XML_PANEL = "Panel";
        public static readonly string _XML_ID = "ID";
        public static readonly string _XML_IS_VISIBLE = "IsVisible";

        #region ВИДИМОСТЬ ПАНЕЛЕЙ

        /// <summary>
        ///     Сериализация видимости панели.
        /// </summary>
        public static void SerializeVisibilityBase(ILayoutObject obj, string docType)
        {
            // An empty document type or a null object skips saving entirely.
            if (string.IsNullOrEmpty(docType) || obj == null)
                return;

            try
            {
                if (!Directory.Exists(FilePath.UiConfigDirectory))
                    Directory.CreateDirectory(FilePath.UiConfigDirectory);

                XmlDocument xDoc = new XmlDocument();
                // The existing file is loaded so that other document types and panels are kept;
                // only the one panel entry is replaced.
                if (File.Exists(FilePath.PanelVisibilityFileName))
                {
                    try
                    {
                        //Загружаем имеющийся xml-документ
                        using (var xmlFile = File.OpenRead(FilePath.PanelVisibilityFileName))
                            xDoc.Load(xmlFile);
                    }
                    catch (Exception ex)
                    {
                        // A file that cannot be loaded is logged and deleted, and the save then
                        // carries on with the document as it stands instead of aborting.
                        Logger.Instance.Log(TraceEventType.Error,
                                            "Deserialization failed: " + ex.Message + ", file: " +
                                            FilePath.PanelVisibilityFileName);

                        //Показать сообщение об ошибке
                        if (ProductInfo.IsPrerelease && !ProductInfo.IsTestMode)
                            FilePath.ShowConfigErrorMessage(FilePath.LoadErrorCaption,
                                                            FilePath.PanelVisibilityFileName,
                                                            ex.Message);

                        //Удаляем испорченный файл
                        if (File.Exists(FilePath.PanelVisibilityFileName))
                            File.Delete(FilePath.PanelVisibilityFileName);
                    }
                }

                XmlElement xRoot = null;
                XmlElement xDocElem = null;
                //Загружаем корневой элемент из файла
                if (xDoc.DocumentElement != null && xDoc.DocumentElement.ChildNodes.Count > 0)
                {
                    xRoot = xDoc.DocumentElement;

                    foreach (var node in xDoc.DocumentElement.ChildNodes.OfType<XmlElement>())
                    {
                        // DocType elements are matched by exact local name and by an ID attribute
                        // equal to docType; the first match is used.
                        if (string.CompareOrdinal(node.LocalName, _XML_DOC_TYPE) != 0 ||
                            node.GetAttribute(_XML_ID) != docType)
                            continue;

                        //Текущий ХМЛ-элемент
                        xDocElem = node;
                        break;
                    }
                }
                else
                {
                    xRoot = xDoc.CreateElement(_XML_ROOT);
                    xDoc.AppendChild(xRoot);
                }

                // The first save for a document type adds its DocType element at the end of the
                // root.
                if (xDocElem == null)
                {
                    xDocElem = xDoc.CreateElement(_XML_DOC_TYPE);
                    xDocElem.SetAttribute(_XML_ID, docType);

                    xRoot.AppendChild(xDocElem);
                }

                XmlElement xPanelElem = null;
                //По тегу текст видимость и ID текстовой панели ищем
                foreach (var node in xDocElem.ChildNodes.OfType<XmlElement>())
                {
                    if (string.CompareOrdinal(node.LocalName, _XML_PANEL) != 0)
                        continue;

                    string id = node.GetAttribute(_XML_ID);
                    // Panels with an empty ID, or with an ID different from the object's
                    // LayoutObjectID, are skipped.
                    if (id == string.Empty || id != obj.LayoutObjectID)
                        continue;
                    //запоминает позицию текстовой панели в элементе
                    xPanelElem = node;
                    break;
                }
                if (xPanelElem == null)
                    xPanelElem = xDoc.CreateElement(_XML_PANEL);

                //запоминает ID панели в ХМЛ-элементе
                xPanelElem.SetAttribute(_XML_ID, obj.LayoutObjectID.ToString());
                //запоминает видимость текстовой панели
                xPanelElem.SetAttribute(_XML_IS_VISIBLE, obj.IsAvailable.ToString());
                // AppendChild on a node already in the tree moves it, so an existing panel is
                // relocated to the end of its DocType element rather than duplicated.
                xDocElem.AppendChild(xPanelElem);

                // The flag is set before the file is written, so it stays set even if writing
                // fails afterwards.
                obj.IsCustomAvailability = true;
                FilePath.MakeBackup(FilePath.PanelVisibilityFileName);
                using (var xmlW = new XmlTextWriter(FilePath.PanelVisibilityFileName, Encoding.UTF8) {Formatting = Formatting.Indented, Indentation = 4})
                    xDoc.Save(xmlW);

                //Проверим сериализованный файл
                if (!DeserializeVisibilityBase(obj, docType))
                    FilePath.RestoreBackup(FilePath.PanelVisibilityFileName);
                else
                    FilePath.DeleteBackup(FilePath.PanelVisibilityFileName);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(TraceEventType.Error,
                                    "Serialization failed: " + ex.Message + ", file: " +
                                    FilePath.PanelVisibilityFileName);

                //Показать сообщение об ошибке
                if (ProductInfo.IsPrerelease && !ProductInfo.IsTestMode)
                    FilePath.ShowConfigErrorMessage(FilePath.SaveErrorCaption, FilePath.PanelVisibilityFileName, ex.Message);
            }
        }

        /// <summary>
        ///     Десериализация видимости панели.
        /// </summary>
        public static bool DeserializeVisibilityBase(ILayoutObject obj, string docType)
        {
            // Nothing to apply counts as success, leaving the object unchanged.
            if (string.IsNullOrEmpty(docType) || obj == null)
                return true;

            try
            {
                // A missing file falls through to the final false without logging.
                if (File.Exists(FilePath.PanelVisibilityFileName))
                {
                    XmlDocument xDoc = new XmlDocument();
                    //Загружем весь ХМЛ-документ
                    using (var xmlFile = File.OpenRead(FilePath.PanelVisibilityFileName))
                        xDoc.Load(xmlFile);

                    //Загружаем корневой элемент
                    XmlElement xDocElem = null;
                    if (xDoc.DocumentElement != null && xDoc.DocumentElement.ChildNodes.Count > 0)
                    {
                        foreach (var node in xDoc.DocumentElement.ChildNodes.OfType<XmlElement>())
                        {
                            if (string.CompareOrdinal(node.LocalName, _XML_DOC_TYPE) != 0 ||
                                node.GetAttribute(_XML_ID) != docType)
                                continue;

                            xDocElem = node;
                            break;
                        }
                    }
                    // An unknown document type or panel leaves the object untouched, and the
                    // method still returns true.
                    if (xDocElem != null)
                    {
                        //По тегу текст видимость и ID текстовой панели ищем
                        foreach (var node in xDocElem.ChildNodes.OfType<XmlElement>())
                        {
                            if (string.CompareOrdinal(node.LocalName, _XML_PANEL) != 0)
                                continue;

                            string id = node.GetAttribute(_XML_ID);
                            if (id == string.Empty || id != obj.LayoutObjectID)
                                continue;

                            //запоминает видимость данной текстовой панели из ХМЛ-файла
                            string strIsVisible = node.GetAttribute(_XML_IS_VISIBLE);
                            // An empty IsVisible attribute ends the search without changing the
                            // object.
                            if (strIsVisible == string.Empty)
                                break;
                            // Convert.ToBoolean accepts "True" or "False" in any letter case. Any
                            // other text throws, which deletes the file and returns false.
                            bool isVisible = Convert.ToBoolean(strIsVisible);
                            //наделяем выбранную панель её видимостью
                            obj.IsAvailable = isVisible;
                            obj.IsCustomAvailability = true;
                            break;
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and the unreadable file removed, so the next save starts
                // from an empty document.
                Logger.Instance.Log(TraceEventType.Error,
                                    "Deserialization failed: " + ex.Message + ", file: " +
                                    FilePath.PanelVisibilityFileName);

                //Показать сообщение об ошибке
                if (ProductInfo.IsPrerelease && !ProductInfo.IsTestMode)
                    FilePath.ShowConfigErrorMessage(FilePath.LoadErrorCaption, FilePath.PanelVisibilityFileName, ex.Message);

                //Удаляем испорченный файл
                if (File.Exists(FilePath.PanelVisibilityFileName))
                    File.Delete(FilePath.PanelVisibilityFileName);
            }
            // Reached when the file is missing or loading threw.
            return false;
        }

        #endregion ВИДИМОСТЬ ПАНЕЛЕЙ
    }
}
