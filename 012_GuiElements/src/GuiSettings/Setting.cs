/*
 * Keeps one typed UI setting in memory and persists it as a one-element XML file whose root text
 * holds the value. LoadValue parses that text according to T. It falls back to the default
 * provider when the file is absent or unreadable, and it deletes an unreadable file. Save backs up
 * the old file, writes the value, then calls LoadValue to check the round trip before it restores
 * or discards the backup. A failed check therefore leaves the default value in memory while the
 * previous file comes back on disk.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;
using GuiUtils.Debug;

namespace GuiElements.GuiSettings
{
    /// <summary> Класс представляет настройку. </summary>
    /// <typeparam name="T">Тип значения настройки.</typeparam>
    class Setting<T>
    {
        /// <summary>
        /// Every LoadValue call overwrites this, either with the parsed file content or with the
        /// default provider's result.
        /// </summary>
        private T _value;
        private readonly string _xmlTag;
        private readonly string _fileName;
        /// <summary>
        /// Called only when loading yields no value, so it decides the value on a first run or
        /// after a bad file; the constructor's value argument is replaced by any load.
        /// </summary>
        private readonly Func<T> _defaultValueProvider;

        /// <summary> Создает экземпляр настройки. </summary>
        /// <param name="value">Начальное значение настройки.</param>
        /// <param name="tag"> Тег настройки в xml.</param>
        /// <param name="fileName"> Файл конфигурации, в котором хранится настройка. </param>
        public Setting(T value, string tag, string fileName, Func<T> defaultValueProvider)
        {
            _value = value;
            _xmlTag = tag;
            _fileName = fileName;
            _defaultValueProvider = defaultValueProvider;
        }

        /// <summary> Возвращает или задает значение настройки. </summary>
        public T Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary> Загружает значение из фвйла. </summary>
        /// <returns> Признак удачной загрузки. </returns>
        public bool LoadValue()
        {
            try
            {
                if (File.Exists(_fileName))
                {
                    var xmlDocument = new XmlDocument();
                    using(var reader = File.OpenRead(_fileName))
                    {
                        xmlDocument.Load(reader);
                    }

                    // Enum values are saved by name through ToString, so Enum.Parse reads them
                    // back: Light is stored as the text Light. An unknown name throws and takes
                    // the catch path.
                    if (typeof(T).IsEnum)
                    {
                        _value = (T)Enum.Parse(typeof(T), xmlDocument.DocumentElement.InnerText);
                        return true;
                    }
                    // Rectangle has no Convert.ChangeType support, so it goes through the
                    // invariant RectangleConverter, the same one Save uses, which keeps the four
                    // comma-separated numbers culture-independent.
                    if (typeof(T) == typeof(Rectangle))
                    {
                        _value = (T) new RectangleConverter().ConvertFromInvariantString(xmlDocument.DocumentElement.InnerText);
                        return true;
                    }

                    // Remaining types such as string and bool use Convert.ChangeType; a bool saved
                    // as True parses back to true.
                    _value = (T)Convert.ChangeType(xmlDocument.DocumentElement.InnerText, typeof(T));
                    return true;
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Log(
                    TraceEventType.Error,
                    $"Deserialization failed: {exception.Message}, file: {_fileName}");

                if (ProductInfo.IsPrerelease && !ProductInfo.IsTestMode)
                {
                    FilePath.ShowConfigErrorMessage(
                        FilePath.LoadErrorCaption,
                        _fileName,
                        exception.Message);
                }

                // Если файл поврежден - удаляем его
                if (File.Exists(_fileName))
                {
                    File.Delete(_fileName);
                }
            }

            // Reached both when the file does not exist and after a failed load; both cases return
            // false.
            _value = _defaultValueProvider();
            return false;
        }

        /// <summary> Сохраняет значение в фвйл. </summary>
        public void Save()
        {
            try
            {
                // Ensures the shared UI config directory exists before the file is written.
                if (!Directory.Exists(FilePath.UiConfigDirectory))
                {
                    Directory.CreateDirectory(FilePath.UiConfigDirectory);
                }

                var document = new XmlDocument();
                var mainNode = document.CreateElement(_xmlTag);
                document.AppendChild(mainNode);
                // ToString gives the stored text for every type except Rectangle, whose text is
                // replaced below so that LoadValue can parse it back.
                mainNode.InnerText = _value.ToString();

                if (typeof(T) == typeof(Rectangle))
                {
                    mainNode.InnerText = new RectangleConverter().ConvertToInvariantString(_value);
                }

                // The previous file is kept aside until the new content has been read back
                // successfully.
                FilePath.MakeBackup(_fileName);
                var writer = new XmlTextWriter(_fileName, Encoding.UTF8) { Formatting = Formatting.Indented, Indentation = 4 };
                using (writer)
                {
                    document.Save(writer);
                }

                // Reads the written file back. On failure LoadValue has already deleted it and
                // reset the value to the default, so restoring the backup brings back the previous
                // file.
                if (!LoadValue())
                {
                    FilePath.RestoreBackup(_fileName);
                }
                else
                {
                    FilePath.DeleteBackup(_fileName);
                }
            }
            catch(Exception exception)
            {
                Logger.Instance.Log(
                    TraceEventType.Error,
                    $"Serialization failed: {exception.Message}, file: {_fileName}");

                if (ProductInfo.IsPrerelease && !ProductInfo.IsTestMode)
                {
                    FilePath.ShowConfigErrorMessage(
                        FilePath.SaveErrorCaption,
                        _fileName,
                        exception.Message);
                }
            }
        }
        
    }
}
