/*
 * Saves and restores column settings keyed by VarHeaderEnum as an XML file at
 * FilePath.VarTreeColumnsPath. Serialize writes one Column element per dictionary entry with its
 * id, index, width and old width. Deserialize reads those elements back into the caller's
 * dictionary and maps ids through ConvertHeader. Both methods log failures through Logger instead
 * of throwing, and a failed read leaves the dictionary empty.
 */
using GuiElements.GuiSettings;
using GuiUtils.Debug;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GuiElements.Properties;
using GuiElements.VarTree;

namespace GuiElements.Common.Serialization
{
    public struct ColumnParamsSerialization
    {
        /// <summary>
        /// These names are shared by both methods, so changing one makes files written with the old
        /// name unreadable.
        /// </summary>
        public static readonly string _XML_ROOT = "ColumnParams";
        public static readonly string _XML_COLUMN = "Column";
        public static readonly string _XML_ID = "ID";
        public static readonly string _XML_INDEX = "Index";
        public static readonly string _XML_WIDTH = "Width";
        public static readonly string _XML_OLD_WIDTH= "OldWidth";

        public static void Serialize(Dictionary<VarHeaderEnum, VarHeaderItemModel> columnParams)
        {
            // Null or empty input returns early and leaves any existing file untouched.
            if (columnParams == null || columnParams.Count == 0) return;

            try
            {
                if (!Directory.Exists(FilePath.UiConfigDirectory))
                {
                    Directory.CreateDirectory(FilePath.UiConfigDirectory);
                }

                var xmlDocument = new XmlDocument();
                var rootElement = xmlDocument.CreateElement(_XML_ROOT);
                xmlDocument.AppendChild(rootElement);

                XmlElement columnParamItem = null;

                foreach (var item in columnParams)
                {
                    columnParamItem = xmlDocument.CreateElement(_XML_COLUMN);
                    columnParamItem.SetAttribute(_XML_ID, item.Key.ToString());
                    // Numbers are written in the current culture's format, which is the format the
                    // Convert calls in Deserialize expect.
                    columnParamItem.SetAttribute(_XML_INDEX, item.Value.Index.ToString());
                    columnParamItem.SetAttribute(_XML_WIDTH, item.Value.Width.ToString());
                    columnParamItem.SetAttribute(_XML_OLD_WIDTH, item.Value.OldWidth.ToString());
                    rootElement.AppendChild(columnParamItem);
                }

                // The file is overwritten with four-space indented XML, and the using block closes
                // it even if writing fails.
                using (XmlTextWriter writer = new XmlTextWriter(FilePath.VarTreeColumnsPath, Encoding.UTF8) { Formatting = Formatting.Indented, Indentation = 4 })
                {
                    xmlDocument.WriteTo(writer);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(TraceEventType.Error, $"{Internal.Error_VarTree_SerializationFailed} Exception: {ex.Message}");
            }
        }

        public static void Deserialize(Dictionary<VarHeaderEnum, VarHeaderItemModel> columnParams)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();

                using (FileStream stream = File.OpenRead(FilePath.VarTreeColumnsPath))
                {
                    xmlDocument.Load(stream);
                    stream.Close();
                }

                // An empty root leaves columnParams as it was; the dictionary is cleared only when
                // there is at least one child to read.
                if (xmlDocument.DocumentElement != null && xmlDocument.DocumentElement.ChildNodes.Count > 0)
                {
                    columnParams.Clear();

                    foreach (XmlElement item in xmlDocument.DocumentElement.ChildNodes.OfType<XmlElement>())
                    {
                        // Elements with any other name are skipped, and so are comments and text,
                        // because OfType keeps only elements.
                        if (string.CompareOrdinal(item.LocalName, _XML_COLUMN) == 0)
                        {
                            // An unknown or missing id falls back to VarHeaderEnum.Name.
                            VarHeaderEnum id = ConvertHeader(item.GetAttribute(_XML_ID));

                            VarHeaderItemModel itemModel = new VarHeaderItemModel(id);

                            string atrIndex = item.GetAttribute(_XML_INDEX);
                            // A missing attribute comes back as an empty string, and
                            // Convert.ToInt32 throws on it, which sends control to the catch
                            // block.
                            itemModel.Index = Convert.ToInt32(atrIndex);

                            string atrWidth = item.GetAttribute(_XML_WIDTH);
                            itemModel.Width = Convert.ToDouble(atrWidth);

                            string atrOldWidth = item.GetAttribute(_XML_OLD_WIDTH);
                            itemModel.OldWidth = Convert.ToDouble(atrOldWidth);

                            // Add throws on a repeated key. For example, two elements with unknown
                            // ids both map to Name, and the second Add throws.
                            columnParams.Add(id, itemModel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing file, clears the entries read so far, so the
                // caller never gets a partial layout.
                columnParams.Clear();
                Logger.Instance.Log(TraceEventType.Error, $"{Internal.Error_VarTree_DeserializationFailed} Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "comment" returns Name.
        /// </summary>
        private static VarHeaderEnum ConvertHeader(string header)
        {
            if (header == "Expression") return VarHeaderEnum.Expression;
            if (header == "CalculatedValue") return VarHeaderEnum.CalculatedValue;
            if (header == "RecalculatedValue") return VarHeaderEnum.RecalculatedValue;
            if (header == "Deviation") return VarHeaderEnum.Deviation;
            if (header == "ParameterDescription") return VarHeaderEnum.ParameterDescription;
            if (header == "Comment") return VarHeaderEnum.Comment;

            return VarHeaderEnum.Name;
        }
    }
}
