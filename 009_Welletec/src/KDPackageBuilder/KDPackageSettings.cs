using System;
using System.Xml.Serialization;
using System.Collections.Specialized;
using System.Configuration;
using Welletec.Toolkit;

namespace Welletec.KDPackageBuilder
{
    /// <summary>
    /// Package options; each XmlElement name must match the element names in the builder file,
    /// since the file loads by name.
    /// </summary>
    [Serializable]
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class KDPackageSettings
    {
        private KDocFilenameStructure _kDocFilenameStructure = new KDocFilenameStructure();

        //если файлы будут переноситься в основную папку пакета - путь к ней
        [XmlElement("str_PackageFolderPathname")]
        public string PackageFolderPathname { get; set; }
        
        //если включена транслитерация  
        [XmlElement("bool_Enable_transliteration")]
        public bool EnableTransliteration { get; set; }

        //если нужно обрабатывать связи со спецификацией
        [XmlElement("bool_Enable_processing_SpcLink")]
        public bool EnableProcessing_SpcLink { get; set; }

        //если нужно сохранять структуру папок основных деталей проекта
        [XmlElement("bool_Enable_keep_directory_structure_in_package")]
        public bool EnableKeep_DirectoryStructureInPackage { get; set; }

        //если нужно переименовывать внешние документы 
        [XmlElement("bool_Enable_rename_external_KDocs")]
        public bool EnableRename_ExternalKDocs { get; set; }

        //если включено копирование внешних файлов поддержки - CompletePackage v23.0.08
        [XmlElement("bool_Enable_copying_SupportFiles")]
        public bool EnableCopying_SupportFiles { get; set; }

        //если включено копирование внешней геометрии
        [XmlElement("bool_Enable_copying_CopyExternalGeometry")]
        public bool EnableCopying_CopyExternalGeometry { get; set; }

        //если включено копирование внешней геометрии спецификаций
        [XmlElement("bool_Enable_copying_ExternalLayoutGeometry")]
        public bool EnableCopying_ExternalLayoutGeometry { get; set; }

        //если включено копирование внешних документов
        [XmlElement("bool_Enable_copying_external_KDocs")]
        public bool EnableCopying_ExternalKDocs { get; set; }
        
        //маска генерации имен файлов в пакете 
        [XmlElement("str_Structure_of_package_filename")]
        public string KDocFilenameStructure 
        {
            // The mask is stored inside a KDocFilenameStructure, so setting it may change what
            // Type and Delimiter return.
            get
            {
                return _kDocFilenameStructure.String;
            }
            set
            {
                _kDocFilenameStructure.String = value;  
            }
        }
        //получение указателя на перечисление делителей структуры имени файла пакета (фрагментов структуры)
        public StringEnumerator GetKDocFilenameStructureDelimitersEnumerator()
        {
            return _kDocFilenameStructure.GetEnumerator();
        }
        //возвращает или задает тип признака (KDocFilenameStructure.TypeId) структуры имени файла пакета
        [XmlIgnore]
        public KDocFilenameStructure.TypeId KDocFilenameStructureType
        {
            get
            {
                return _kDocFilenameStructure.Type;
            }
            set
            {
                _kDocFilenameStructure.Type = value;
            }
        }
        //возвращает или задает тип разделителя
        [XmlIgnore]
        public string KDocFilenameStructureDelimiter
        {
            get
            {
                return _kDocFilenameStructure.Delimiter;
            }
            set
            {
                _kDocFilenameStructure.Delimiter = value;
            }
        }

        //имя папки для внешних файлов (деталей)
        private string _externalFilesSubfolder;
        [XmlElement("str_External_files_subfolder")]
        public string ExternalFilesSubfolder 
        { 
            get
            {
                return _externalFilesSubfolder;
            }
            // Characters not allowed in a pathname are removed on every set, including during
            // deserialization, so a loaded value can differ from the file.
            set
            {
                _externalFilesSubfolder = InvalidPathnameChars.RemoveAllInvalidPathnameChars(value);    //пылесосим
            }
        }

        //если включен режим копирования файлов в отдельную папку
        [XmlElement("bool_Enable_UseExternalFilesSubFolder")]
        public bool Enable_UseExternalFilesSubFolder { get; set; }

        //если включен режим разложения файлов в папки по источнику
        [XmlElement("bool_Enable_group_external_files_by_source")]
        public bool EnableGroup_ExternalFilesBySource { get; set; }

        //префикс имен папок для внешних файлов
        private string _externalFilesGroup_NamesPrefix;
        [XmlElement("str_External_files_group_names_prefix")]
        public string ExternalFilesGroup_NamesPrefix {
            get
            {
                return _externalFilesGroup_NamesPrefix;
            }
            set
            {
                _externalFilesGroup_NamesPrefix = InvalidPathnameChars.RemoveAllInvalidPathnameChars(value);    //пылесосим
            }
        }
        
        //символ для замены недопустимых знаков в именах файлов
        private string _charForReplacementIllegalCharsInFilenames;
        [XmlElement("str_Char_for_replacement_illegal_chars_in_filenames")]
        public string CharForReplacementIllegalCharsInFilenames
        {

            get
            {
                return _charForReplacementIllegalCharsInFilenames;
            }
            // Only the first character is kept; null, an empty string or a character not allowed
            // in a pathname becomes "@". For example "#x" gives "#".
            set
            {
                _charForReplacementIllegalCharsInFilenames = value == null || value.Length == 0 || InvalidPathnameChars.IsInvalidPathnameChar(value[0]) ? "@" : value.Substring(0, 1);
            }
        }


        /// <summary>
        /// Defaults: all copying, renaming, transliteration and link processing are off; directory
        /// structure is kept; external files are grouped by source with the prefix "_".
        /// </summary>
        public KDPackageSettings()
        {
            EnableTransliteration = false;
            EnableCopying_SupportFiles = false;   //NEW CompletePackage v23.0.08
            EnableProcessing_SpcLink = false;
            EnableCopying_CopyExternalGeometry = false;
            EnableCopying_ExternalLayoutGeometry = false;
            EnableKeep_DirectoryStructureInPackage = true;
            EnableCopying_ExternalKDocs = false;
            EnableRename_ExternalKDocs = false;
            // "SrcFilename" is the default mask for names of files in the package.
            KDocFilenameStructure = "SrcFilename";
            ExternalFilesSubfolder = "";
            Enable_UseExternalFilesSubFolder = false;
            EnableGroup_ExternalFilesBySource = true;
            ExternalFilesGroup_NamesPrefix = "_";
            CharForReplacementIllegalCharsInFilenames = "@";
        }

    }
}
