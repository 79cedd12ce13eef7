using GuiUtils.Debug;

namespace GuiElements.Utils
{
    using System;
    using System.Xml;

    /// <summary>
    /// Утилита работы с Xml.
    /// </summary>
    public static class XmlUtil
    {
        /// <summary>
        /// Открыть Xml и вернуть объект-представление содержимого.
        /// </summary>
        /// <param name="path">Путь к файлу.</param>
        /// <returns>Объект-представление содержимого.</returns>
        public static XmlDocument OpenXmlFile(string path)
        {
            XmlDocument resultDocument = null;

            try
            {
                var settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                // Reading path errors, missing files and malformed XML all go to the catch.
                using (XmlReader xmlReader = XmlReader.Create(path, settings))
                {
                    // If Load fails after this line, the partly built document is discarded
                    // and null is returned.
                    resultDocument = new XmlDocument();
                    resultDocument.Load(xmlReader);
                }
            }
            catch (Exception e)
            {
                // Failure is logged as critical and swallowed; callers must handle a null result.
                resultDocument = null;
                Logger.Instance.Log(
                    System.Diagnostics.TraceEventType.Critical,
                    string.Format("Не удалось прочитать xml файл {0}; Exception: {1}", path, e));
            }

            return resultDocument;
        }

        /// <summary>
        /// Возвратить значение атрибута.
        /// </summary>
        /// <param name="xmlNode">Узел Xml.</param>
        /// <param name="attributeName">Наименование атрибута.</param>
        /// <param name="optional">Атрибут необязательный (если false и атрибут не найден, то сообщение в лог).</param>
        /// <returns>Значение атрибута, если не найден, то пустая строка.</returns>
        public static string GetStringAttribute(XmlNode xmlNode, string attributeName, bool optional)
        {
            string result = string.Empty;

            // The null-conditional covers nodes without attributes, such as text nodes; a null
            // xmlNode still throws.
            XmlAttribute xmlAttribute = xmlNode.Attributes?[attributeName];
            if (xmlAttribute != null)
            {
                result = xmlAttribute.Value;
            }
            else
            {
                // Missing required attributes are logged but still return an empty string, so
                // callers cannot tell missing from empty.
                if (!optional)
                {
                    Logger.Instance.Log(
                        System.Diagnostics.TraceEventType.Error,
                        string.Format("Не найден атрибут {0}; Файл: {1} Строка: {2}", attributeName, xmlNode.BaseURI, xmlNode.OuterXml));
                }
            }

            return result;
        }
    }
}
