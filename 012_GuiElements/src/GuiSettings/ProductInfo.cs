using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using GuiElements.Properties;
using GuiElements.Utils;
using GuiUtils.Debug;

namespace GuiElements.GuiSettings
{
    /// <summary> Информация о продукте поверяющем UI. </summary>
    public static class ProductInfo
    {
        #region const

        private const string ConfigNode = "config";
        private const string ProductInfoNode = "productInfo";
        private const string UiNode = "ui";
        private const string ResourcesVersionAttr = "resourcesDataVersion";
        private const string LayoutDataVersionAttr = "layoutDataVersion";
        private const string KsetVersionAttr = "ksetVersion";
        private const string VersionAttr = "version";
        private const string NameAttr = "name";

        #endregion

        #region private fields

        /// <summary>
        /// The edition defaults to SPDS until SetInfo is called.
        /// </summary>
        private static ProductVersionEnum _productVersion = ProductVersionEnum.SPDS;
        /// <summary>
        /// Stays null until SetInfo runs; CreateVersionXml and DefaultCultureName read it and fail
        /// before that.
        /// </summary>
        private static Version _version;
        private static string _buildInfo;

        private static bool _isPrerelease = false;

        #endregion

        #region Properties

        public static string AppDataName
        {
            get
            {
                switch (_productVersion)
                {
                case ProductVersionEnum.Default:
                case ProductVersionEnum.Home:
                case ProductVersionEnum.Study:
                    // The product name format string takes one argument, empty for most editions
                    // and " Viewer" for the viewer.
                    return String.Format(GuiElements.Properties.Internal.String_ProductName, String.Empty);
                case ProductVersionEnum.Viewer:
                    return String.Format(GuiElements.Properties.Internal.String_ProductName, " Viewer");
                case ProductVersionEnum.SPDS:
                    return string.Format(Internal.ProductName_SPDS);
                default:
                    return String.Format(GuiElements.Properties.Internal.String_ProductName, String.Empty);
                }
            }
        }

        /// <summary>
        /// These short names are the ones matched against the versions attribute in help link
        /// files.
        /// </summary>
        public static string ProductName
        {
            get
            {
                switch (_productVersion)
                {
                case ProductVersionEnum.Default:
                    return "BRAVERIO";
                case ProductVersionEnum.Viewer:
                    return "kViewer";
                case ProductVersionEnum.SPDS:
                    return "kSPDS";
                case ProductVersionEnum.Home:
                    return "kHome";
                case ProductVersionEnum.Study:
                    return "kStudy";
                default:
                    return "BRAVERIO";
                }
            }
        } 

        /// <summary> Версия приложения. </summary>
        public static Version Version
        {
            get { return _version; }
        }

        /// <summary> Получает или задает информацию о сборке. </summary>
        public static string BuildInfo
        {
            get { return _buildInfo; }
            set { _buildInfo = value; }
        }

        /// <summary> Признак того, что запущен Default продукт. </summary>
        public static bool IsProVersion
        {
            get { return _productVersion == ProductVersionEnum.Default; }
        }

        /// <summary> Признак того, что запущен Viewer продукт. </summary>
        public static bool IsViewerVersion
        {
            get { return _productVersion == ProductVersionEnum.Viewer; }
        }

        /// <summary> Признак того, что запущен SPDS продукт. </summary>
        public static bool IsSPDSVersion
        {
            get { return _productVersion == ProductVersionEnum.SPDS; }
        }

        // Признак того, что запущен Home продукт.
        public static bool IsHomeVersion
        {
            get { return _productVersion == ProductVersionEnum.Home; }
        }

        // Признак того, что запущен Study продукт.
        public static bool IsStudyVersion
        {
            get { return _productVersion == ProductVersionEnum.Study; }
        }

        /// <summary>
        ///  Признак того, что запущен в тестовом режиме.
        /// </summary>
        public static bool IsTestMode
        {
            get { return GuiUtils.TestModels.TestModel.IsTestMode; }
        }

        /// <summary> Признак того, что запущен в будущей версии. </summary>
        public static bool IsPrerelease
        {
            get { return _isPrerelease; }
            set { _isPrerelease = value; }
        }

        #endregion
        
        /// <summary> Устанавливает информацию о версии продукта. </summary>
        /// <param name="productVersion">Вариант выпуска продукта.</param>
        /// <param name="majorVersion">Major-номер версии продукта.</param>
        /// <param name="minorVersion">Minor-номер версии продукта.</param>
        /// <param name="patchVersion">Сборочный номер продукта.</param>
        /// <param name="testMode">Признак того, что запущен в тестовом режиме.</param>
        public static void SetInfo(ProductVersionEnum productVersion, int majorVersion, int minorVersion, int patchVersion, bool testMode)
        {
            // The test-mode flag is stored in the shared test model so IsTestMode reflects it
            // everywhere.
            GuiUtils.TestModels.TestModel.IsTestMode = testMode;
            _productVersion = productVersion;
            // Only three parts are given, so Version.ToString yields "major.minor.build", e.g.
            // 21.0.5.
            _version = new Version(majorVersion, minorVersion, patchVersion);
        }

        /// <summary> Сохраняет информацию о сборке в указанную директорию. </summary>
        /// <param name="dirPath">Путь к папке для сохранения информации о сборке.</param>
        public static void SaveBuildInfo(string dirPath)
        {
            try
            {
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                using (var sw = new StreamWriter(Path.Combine(dirPath, Internal.File_BuildInfo)))
                {
                    sw.Write(BuildInfo);
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Log(TraceEventType.Critical, $"Ошибка записи файла: {Internal.File_BuildInfo} Exception: {exception.Message}");
            }
        }

        /// <summary> Сохраняет информацию о сборке в указанный архив. </summary>
        /// <param name="archive">Архив для сохранения информации о сборке.</param>
        public static void SaveBuildInfo(ZipArchive archive)
        {
            // An existing entry is removed first because CreateEntry would otherwise add a second
            // entry with the same name.
            var oldBuildEntry = archive.GetEntry(Internal.File_BuildInfo);
            oldBuildEntry?.Delete();

            var buildEntry = archive.CreateEntry(Internal.File_BuildInfo);
            using (var buildWriter = new StreamWriter(buildEntry.Open()))
            {
                buildWriter.Write(BuildInfo);
            }
        }

        /// <summary> Сохраняет информацию о версии продукта в xml-файл в указанную директорию. </summary>
        /// <param name="dirPath">Путь к папке для сохранения информации о версии продукта.</param>
        public static void SaveVersion(string dirPath)
        {
            try
            {
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                // The file is overwritten each time; write errors are logged, not thrown.
                using (var writer = new XmlTextWriter(Path.Combine(dirPath, Internal.File_Version), Encoding.UTF8) { Formatting = Formatting.Indented, Indentation = 4 })
                {
                    var document = CreateVersionXml();

                    writer.WriteStartDocument();
                    document.WriteTo(writer);
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Log(TraceEventType.Critical, $"Ошибка записи файла: {Internal.File_Version} Exception: {exception.Message}");
            }
        }

        /// <summary> Сохраняет информацию о версии продукта в указанный архив. </summary>
        /// <param name="archive">Архив для сохранения информации о версии продукта.</param>
        public static void SaveVersion(ZipArchive archive)
        {
            var oldVersionEntry = archive.GetEntry(Internal.File_Version);
            oldVersionEntry?.Delete();
            
            var versionEntry = archive.CreateEntry(Internal.File_Version);
            using (var versionWriter = new StreamWriter(versionEntry.Open()))
            {
                CreateVersionXml().Save(versionWriter);
            }
        }

        ///<summary> Читает номер версии ресурсов, данных схемы размещения и описания команд из Version.xml . </summary>
        /// <param name="dirPath">Полный путь к папке с файлом Version.xml</param>
        /// <param name="versionType"> Номер версии какого типа нужно считать </param>
        /// <returns>Номер версии</returns>
        public static int ReadUIVersion(string dirPath, UIVersionEnum versionType)
        {
            var uiVersion = 0; 
            try
            {
                // A missing or unreadable file gives a null document and the result stays 0.
                var doc = XmlUtil.OpenXmlFile(Path.Combine(dirPath, Internal.File_Version));
                if (doc != null)
                {
                    foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                    {
                        if (node.Name == UiNode)
                        {
                            var version = string.Empty;

                            
                            // This check is not part of the following if/else chain, so
                            // resourcesData is matched on its own and then fails both later
                            // conditions.
                            if (versionType == UIVersionEnum.resourcesData)
                            {
                                version = XmlUtil.GetStringAttribute(node, ResourcesVersionAttr, false);
                            }
                            if (versionType == UIVersionEnum.layoutData)
                            {
                                version = XmlUtil.GetStringAttribute(node, LayoutDataVersionAttr, false);
                            }
                            else if (versionType == UIVersionEnum.kset)
                            {
                                version = XmlUtil.GetStringAttribute(node, KsetVersionAttr, false);
                            }
                            if (!string.IsNullOrEmpty(version))
                            {
                                // Only the major part is returned, e.g. "8.0" gives 8; an
                                // unparsable string throws and is logged, leaving 0.
                                uiVersion = new Version(version).Major;
                                // Stops at the first ui node that carries the requested attribute.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Log(TraceEventType.Critical, $"Ошибка чтения файла: {Internal.File_Version} Exception: {exception.Message}");
            }

            return uiVersion;
        }

        private static XmlDocument CreateVersionXml()
        {
            var document = new XmlDocument();

            var configElement = document.CreateElement(ConfigNode);
            document.AppendChild(configElement);

            var productInfoElement = document.CreateElement(ProductInfoNode);
            configElement.AppendChild(productInfoElement);
            productInfoElement.SetAttribute(NameAttr, ProductName);
            // Throws if SetInfo has not been called, since Version is still null.
            productInfoElement.SetAttribute(VersionAttr, Version.ToString());

            var uiElement = document.CreateElement(UiNode);
            configElement.AppendChild(uiElement);
            // These UI data versions are fixed in code; ReadUIVersion returns their major parts,
            // 8, 1 and 1.
            uiElement.SetAttribute(ResourcesVersionAttr, new Version(8, 0).ToString());
            uiElement.SetAttribute(LayoutDataVersionAttr, new Version(1, 0).ToString());
            uiElement.SetAttribute(KsetVersionAttr, new Version(1, 0).ToString());

            return document;
        }
    }
}
