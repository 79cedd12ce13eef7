/*
 * Collects the inputs of a package build: the main document paths, the folders to search, the
 * package settings, and the archiving and tracing flags. The pathname constructor reads these from
 * a message file. Its XML root holds the two path lists and the archiving flag, with the settings
 * elements flat beside them. ToXml writes the same layout back.
 */
using System;
using System.Xml.Serialization;
using System.Configuration;
using System.IO;
using System.Xml.Linq;
using Welletec.BraverioRPC;

namespace Welletec.KDPackageBuilder
{
    [Serializable]
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class KDPackageBuildParameters
    {
        private MainKDocsPathnamesSet _mainKDocsPathnamesSet;

        private FoldersForSearchSet _foldersForSearchSet;

        private KDPackageSettings _kdPackageSettings;

        [XmlIgnore]
        public MainKDocsPathnamesSet MainKDocsPathnamesSet
        {
            get { return _mainKDocsPathnamesSet; }
        }

        [XmlIgnore]
        public FoldersForSearchSet FoldersForSearchSet
        {
            get { return _foldersForSearchSet; }
        }

        /// <summary>
        /// The setter stores default settings in place of null, so a value set through it is never
        /// null.
        /// </summary>
        public KDPackageSettings KDPackageSettings
        {
            get { return _kdPackageSettings; }
            set { _kdPackageSettings = value ?? new KDPackageSettings(); }
        }

        #region added v23.0.13
        [XmlElement("Enable_Archiving_KDPackage")]
        public bool EnableArchiving { get; set; }

        /// <summary>
        /// This and TraceBufferingMode are skipped by XmlSerializer and never read from the source
        /// file; every constructor sets both to false.
        /// </summary>
        [XmlIgnore]
        public bool EnableTracer { get; set; }

        [XmlIgnore]
        public bool TraceBufferingMode { get; set; }
        #endregion added v23.0.13

        public KDPackageBuildParameters(KDPackageSettings kdPackageSettings)
        {
            _mainKDocsPathnamesSet = new MainKDocsPathnamesSet();
            _foldersForSearchSet = new FoldersForSearchSet();
            KDPackageSettings = kdPackageSettings;
            EnableArchiving = false;

            EnableTracer = false;
            TraceBufferingMode = false;
        }

        public KDPackageBuildParameters()
        {
            _mainKDocsPathnamesSet = new MainKDocsPathnamesSet();
            _foldersForSearchSet = new FoldersForSearchSet();
            _kdPackageSettings = new KDPackageSettings();
            EnableArchiving = false;

            EnableTracer = false;
            TraceBufferingMode = false;
        }

        /// <summary>
        /// Throws if the message file cannot be loaded, fails its type check, or names no main
        /// document that exists on disk.
        /// </summary>
        public KDPackageBuildParameters(string pathname)
        {
            XMessage.LoadTypes();
            XMessage m = new XMessage();
            if (!m.LoadFromFile(pathname))
            {
                throw new System.Exception(string.Format("Error - Failure of reading file of source data"));
            }
            if (!m.CheckMessageForMatchItsType())
            {
                throw new System.Exception(string.Format("Error - Incorrect source data"));
            }
            var xroot = XDocument.Parse(m.XmlString);

            var element = xroot.Element("KDPackageBuilder");

            _mainKDocsPathnamesSet = new MainKDocsPathnamesSet();
            // Each item is kept only if its file exists, and case-insensitive duplicates collapse,
            // so the count checked below can be lower than the item count. A missing list element
            // ends in a NullReferenceException.
            var xMainKDocs = element.Element("list_MainKDocsFullFilename");
            foreach (var pathname_ in xMainKDocs.Elements())
            {
                _mainKDocsPathnamesSet.Add(pathname_.Value);
            }
            if (_mainKDocsPathnamesSet.Count == 0)
            {
                throw new System.Exception("Error - The empty list of the main documents...");
            }
            _foldersForSearchSet = new FoldersForSearchSet();
            var xPaths_for_search_kdocs = element.Element("list_Paths_for_search_kdocs");
            foreach (var pathname_ in xPaths_for_search_kdocs.Elements())
            {
                _foldersForSearchSet.Add(pathname_.Value);
            }
            // The explicit conversion throws if the element is absent or its text is not an XML
            // boolean.
            EnableArchiving = (bool) element.Element("bool_Enable_archiving_of_package_files");

            // This works on a copy. After the two lists are dropped and the root is renamed, the
            // remaining children form a KDPackageSettings document that XmlSerializer matches by
            // that class's XmlElement names.
            var xDocumentPackageSettings = XDocument.Parse(xroot.ToString());
            xDocumentPackageSettings.Element(element.Name).Element(xMainKDocs.Name).Remove();
            xDocumentPackageSettings.Element(element.Name).Element(xPaths_for_search_kdocs.Name).Remove();
            xDocumentPackageSettings.Element(element.Name).Name = "KDPackageSettings";
            XmlSerializer serializer = new XmlSerializer(typeof(KDPackageSettings));
            StringReader stringReader = new StringReader(xDocumentPackageSettings.ToString());
            _kdPackageSettings = (KDPackageSettings) serializer.Deserialize(stringReader);

            EnableTracer = false;
            TraceBufferingMode = false;
        }

        public XDocument ToXml()
        {
            var xKdPackageBuilder = new XElement("KDPackageBuilder");

            var xMainKDocs = new XElement("list_MainKDocsFullFilename");
            foreach (string pathname_ in _mainKDocsPathnamesSet)
            {
                xMainKDocs.Add(new XElement("item", pathname_));
            }
            xKdPackageBuilder.Add(xMainKDocs);

            var xPaths_for_search_kdocs = new XElement("list_Paths_for_search_kdocs");
            foreach (string pathname_ in _foldersForSearchSet)
            {
                xPaths_for_search_kdocs.Add(new XElement("item", pathname_));
            }
            xKdPackageBuilder.Add(xPaths_for_search_kdocs);

            xKdPackageBuilder.Add(new XElement("bool_Enable_archiving_of_package_files", EnableArchiving));

            // The settings are serialized under their own root, and only that root's children are
            // moved beside the path lists. Adding an already parented XElement copies it, so the
            // loop leaves the collection it walks unchanged.
            XmlSerializer serializer = new XmlSerializer(KDPackageSettings.GetType());
            var sw = new StringWriter();
            serializer.Serialize(sw, KDPackageSettings);
            var xPackageSettings = XElement.Parse(sw.ToString());
            foreach (var child_ in xPackageSettings.Elements())
            {
                xKdPackageBuilder.Add(child_);
            }

            var xDocument = new XDocument();
            xDocument.Add(xKdPackageBuilder);

            return xDocument;
        }

    }
}
