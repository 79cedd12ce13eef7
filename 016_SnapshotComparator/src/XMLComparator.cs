/*
 * Compares recorded UI snapshots against played-back ones and collects the differences as error
 * records. CompareAll matches the zip files of a recorded and a played snapshot folder by file
 * name, reports missing or extra files, and hands each matching pair to an XMLComparator. That
 * comparator loads one XML tree from each archive and walks both trees together: element names
 * first, then attributes, then children, pairing children by position or, when their counts
 * differ, by a Uid key. Each difference becomes an Error grouped in an ErrorInfo under a logical
 * Uid built from the element's ancestors.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace SnapshotComparator
{
    public class XMLComparator : IXmlComparer
    {
        /// <summary>
        /// Caller-owned list that receives every ErrorInfo; the instance Compare clears it at the
        /// start of each file pair.
        /// </summary>
        private List<ErrorInfo> _errors;

        /// <summary>
        /// Attribute name used for Uid lookups; it depends on _isWPFSnapshot, which is reset for
        /// each file pair compared.
        /// </summary>
        public string Uid
        {
            get
            {
                return _isWPFSnapshot ? "UIElement_Uid" : "Uid";
            }
        }

        private bool _isWPFSnapshot = true;

        public XMLComparator(List<ErrorInfo> errors)
        {
            _errors = errors;
        }

        /// <summary>
        /// The played folder's name must parse as an integer snapshot number, and it is parsed
        /// before the folder's existence is checked. Only ErrorLists that actually hold errors are
        /// added to errLists.
        /// </summary>
        public static void CompareAll(string recSnapPath, string playSnapPath, List<ErrorList> errLists)
        {
            int playSnapNo = Convert.ToInt32(new DirectoryInfo(playSnapPath).Name);

            if (CheckSnapshotMismatch(playSnapPath, playSnapNo, errLists))
            {
                return;
            }

            // A missing recorded folder yields an empty list, so every played file is then
            // reported as extra and nothing is compared.
            IEnumerable<string> recFns = !System.IO.Directory.Exists(recSnapPath) ? Enumerable.Empty<string>() :
                    Directory.GetFiles(recSnapPath, "*.zip").Select(file => new FileInfo(file).Name);
            IEnumerable<string> playFns = Directory.GetFiles(playSnapPath, "*.zip").Select(file => new FileInfo(file).Name);
            IEnumerable<string> recPlayCommonFns = recFns.Intersect(playFns);

            // Missing and extra files are reported separately from the per-file comparisons that
            // follow.
            CheckSnapshotFilesCountMismatch(playSnapNo, recFns, playFns, errLists);

            foreach (string fn in recPlayCommonFns)
            {
                ErrorList errList = new ErrorList(Path.Combine(playSnapPath, fn));
                Compare(Path.Combine(recSnapPath, fn), errList);

                if (errList.HasErrors)
                {
                    errLists.Add(errList);
                }
            }
        }

        /// <summary>
        /// Returns true when the played folder is absent, after adding a single missing-snapshot
        /// entry; CompareAll then stops.
        /// </summary>
        private static bool CheckSnapshotMismatch(string playSnapPath, int snapshotNumber, List<ErrorList> allErrors)
        {
            if (!Directory.Exists(playSnapPath))
            {
                ErrorList missingSnapshotErr = new ErrorList("[SNAPSHOT_IS_MISSING]");

                missingSnapshotErr.AddMissingSnapshotError(snapshotNumber);

                allErrors.Add(missingSnapshotErr);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Example: recorded {a.zip, b.zip} and played {b.zip, c.zip} give one missing-files list
        /// naming a.zip and one extra-files list naming c.zip. Each list is added only when it is
        /// non-empty.
        /// </summary>
        private static void CheckSnapshotFilesCountMismatch(int snapNumber, IEnumerable<string> recFiles, IEnumerable<string> playFiles, List<ErrorList> allErrors)
        {
            IEnumerable<string> commonFiles = recFiles.Intersect(playFiles);

            if(commonFiles.Count() < recFiles.Count())
            {
                ErrorList missingSnapshotFilesErr = new ErrorList("[SNAPSHOT_MISSING_FILES]");
    
                foreach (string missingFile in recFiles.Except(commonFiles))
                {
                    missingSnapshotFilesErr.AddMissingSnapshotFileError(snapNumber, missingFile);
                }

                allErrors.Add(missingSnapshotFilesErr);
            }

            IEnumerable<string> extraFiles = playFiles.Except(recFiles);
            if(extraFiles.Count() != 0)
            {
                ErrorList extraSnapshotFilesErr = new ErrorList("[SNAPSHOT_EXTRA_FILES]");

                foreach (string extraFile in extraFiles)
                {
                    extraSnapshotFilesErr.AddExtraSnapshotFileError(snapNumber, extraFile);
                }

                allErrors.Add(extraSnapshotFilesErr);
            }
        }

        /// <summary>
        /// The comparator writes into errList.Errors, so the recorded file is passed as file1 and
        /// the played snapshot file as file2.
        /// </summary>
        private static void Compare(string recFile, ErrorList errList)
        {
            new XMLComparator(errList.Errors).Compare(recFile, errList.SnapshotFile);
        }
        /// <summary>
        /// Every entry in each archive is parsed in turn and only the root of the last entry is
        /// kept. Character checking is off, so characters that are not valid XML do not stop the
        /// load.
        /// </summary>
        public void Compare(string file1, string file2)
        {
            _errors.Clear();
            XElement rootElement1 = null, rootElement2 = null;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CheckCharacters = false;

            using (var archive = System.IO.Compression.ZipFile.OpenRead(file1))
            {
                foreach (ZipArchiveEntry file in archive.Entries)
                {
                    using (XmlReader rd = XmlReader.Create(new StreamReader(file.Open(), Encoding.UTF8), settings))
                    {
                        rootElement1 = XElement.Load(rd);
                    }
                }
            }
            using (var archive = System.IO.Compression.ZipFile.OpenRead(file2))
            {
                foreach (ZipArchiveEntry file in archive.Entries)
                {
                    using (XmlReader rd = XmlReader.Create(new StreamReader(file.Open(), Encoding.UTF8), settings))
                    {
                        rootElement2 = XElement.Load(rd);
                    }
                }
            }

            //All the UIElements we used to generate snapshot have property "UIElement_Uid". But UIElements whose Uid contains "unstable"
            //may not have such a property. So if this attribute doesn't exist. We set _isWPFSnapshot to false. In this case we will always
            //ignore the Uid whose string value contains "unstable".
            _isWPFSnapshot = true; //Set back _isWPFSnapshot for each file.
            // A played root carrying a plain Uid attribute switches Uid lookups from UIElement_Uid
            // to Uid for this pair.
            if (rootElement2 != null && rootElement2.HasAttributes)
            {
                if (rootElement2.Attribute("Uid") != null)
                    _isWPFSnapshot = false;
            }

            Compare(rootElement1, rootElement2);
        }
        /// <summary>
        /// element1 is the recorded side and element2 the played side. The logical Uid is always
        /// built from the played element.
        /// </summary>
        private void Compare(XElement element1, XElement element2)
        {
            string logicalUid = ConstructLogicalUid(element2);
            //Error type means: NodeType/Attribute missing from recorded file, NodeType/Attribute missing from played file
            if (element1.Name.LocalName != element2.Name.LocalName)
            {
                Error error = new Error(element1.Name.LocalName, "[TYPE]", element1.Name.LocalName, element2.Name.LocalName);
                //The element1.Name.LocalName not equal to element2.Name.LocalName cause element2's attribute havn't been compared 
                //yet. So we need to add this error message manully. The parent's check is to exclude the situation when the 
                //element2's parent doesn't have attribute(Like the root menu "DATA" not found).
                if (element2.Parent != null && element2.Parent.HasAttributes)
                    _errors.Add(new ErrorInfo() { LogicalElement = logicalUid, Errors = new Error[] { error } });

                // On a name mismatch the attributes and children of this pair are not compared at
                // all.
                return;
            }

            // The display name prefers UIElement_VirtualUid and falls back to the current Uid
            // attribute. An element with neither shows as "Name (Uid=)".
            string rawUid = element2.Attribute("UIElement_VirtualUid")?.Value;
            if (rawUid == null)
            {
                rawUid = element2.Attribute(Uid)?.Value;
            }

            string name = string.Format("{0} (Uid={1})", element2.Name.LocalName, rawUid == null ? string.Empty : rawUid);
            CheckAttributes(logicalUid, name, element1, element2);
            CheckChildren(logicalUid, name, element1.Elements(), element2.Elements());
        }
        /// <summary>
        /// Collapses each run of newline, tab, space and carriage-return characters into one space
        /// and drops leading whitespace; a trailing run leaves one space. Example: "\n a\t\n b "
        /// gives "a b ".
        /// </summary>
        private static string ConvertToSingleLine(string srcString)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in srcString)
            {
                switch (ch)
                {
                    case '\n':
                    case '\t':
                    case ' ':
                    case '\r':
                        if (sb.Length > 0 && sb[sb.Length-1] != ' ')
                        {
                            sb.Append(' ');
                        }
                        break;
                    default:
                        sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Only attributes of element1 are visited. Attributes found only in element2 are never
        /// reported, and an attribute of element1 that element2 lacks is skipped too. All
        /// mismatches for one element go into a single ErrorInfo.
        /// </summary>
        private void CheckAttributes(string logicalName, string rawName, XElement element1, XElement element2)
        {
            XAttribute[] attrs1 = element1.Attributes().ToArray();
            Error[] errors = new Error[0];
            int count = (attrs1).Count();
            for (int i = 0; i < count; i++)
            {
                if (attrs1[i].Name.LocalName == "Uid" || attrs1[i].Name.LocalName == "UIElement_VirtualUid" || attrs1[i].Name.LocalName == "UIElement_Uid")
                    continue;

                XAttribute attr2 = element2.Attribute(attrs1[i].Name.LocalName);
                if (attr2 != null)
                {
                    // For these font attributes, a value that splits into exactly two parts on '#'
                    // is replaced by the part after '#'. Example: "fonts/#Body" becomes "Body".
                    // The new value is written back into the loaded trees.
                    if (attrs1[i].Name.LocalName == "ToolButton_IconFont" || attrs1[i].Name.LocalName == "TextElement_FontFamily" 
                        || attrs1[i].Name.LocalName == "ToolButton_IconAccentFont" || attrs1[i].Name.LocalName == "ToolButton_IconColor1Font"
                        || attrs1[i].Name.LocalName == "ToolButton_IconColor2Font")
                    {
                        var tmpAttr1 = attrs1[i].Value.Split('#');
                        if (tmpAttr1.Length == 2)
                            attrs1[i].Value = tmpAttr1[1];

                        var tmpAttr2 = attr2.Value.Split('#');
                        if (tmpAttr2.Length == 2)
                            attr2.Value = tmpAttr2[1];
                    }

                    // Image sources are cut to start at the first "/sys/", matched without regard
                    // to case. Example: "C:/x/SYS/a.png" becomes "/SYS/a.png", so differing
                    // install roots compare equal.
                    if (attrs1[i].Name.LocalName == "PixelWiseImage_Source")
                    {
                        var beginOption1 = attrs1[i].Value.IndexOf("/sys/", StringComparison.InvariantCultureIgnoreCase);
                        if (beginOption1 != -1)
                            attrs1[i].Value = attrs1[i].Value.Substring(beginOption1);

                        var beginOption2 = attr2.Value.IndexOf("/sys/", StringComparison.InvariantCultureIgnoreCase);
                        if (beginOption2 != -1)
                            attr2.Value = attr2.Value.Substring(beginOption2);
                    }

                    if (attrs1[i].Value != attr2.Value)
                    {
                        string value1 = attrs1[i].Value;
                        string value2 = attr2.Value;
                        // Style sheets count as equal when they match after whitespace is
                        // collapsed; the error then shows the collapsed values.
                        if (attrs1[i].Name.LocalName == "styleSheet")
                        {
                            value1 = ConvertToSingleLine(value1);
                            value2 = ConvertToSingleLine(value2);
                            if (value1 == value2)
                                continue;
                        }
                        Error error = new Error(rawName, attrs1[i].Name.LocalName, value1, value2);
                        // The array grows by one slot per mismatch, so the errors keep attribute
                        // order.
                        Array.Resize(ref errors, errors.Length + 1);
                        errors[errors.Length - 1] = error;
                    }
                }
            }

            if (errors.Length != 0)
                _errors.Add(new ErrorInfo() { LogicalElement = logicalName, Errors = errors });
        }
        /// <summary>
        /// Equal counts pair children by index. Unequal counts record a [CHILDREN_COUNT] error,
        /// then pair children by Uid value. Children of the longer list that find no partner are
        /// not compared.
        /// </summary>
        private void CheckChildren(string logicalName, string rawName, IEnumerable<XElement> elements1, IEnumerable<XElement> elements2)
        {
            List<XElement> childList1 = elements1.ToList<XElement>();
            List<XElement> childList2 = elements2.ToList<XElement>();

            if (childList1.Count == childList2.Count)
            {
                for (int i = 0; i < childList1.Count; i++)
                {
                    Compare(childList1[i], childList2[i]);
                }
                return;
            }

            Error error = new Error(rawName, "[CHILDREN_COUNT]", childList1.Count.ToString(), childList2.Count.ToString());
            _errors.Add(new ErrorInfo() { LogicalElement = logicalName, Errors = new Error[] { error } });

            // list1 is the shorter list and list2 the longer one. swapped is true when the
            // recorded side is the shorter, which keeps the recorded element as the first argument
            // of Compare below.
            List<XElement> list1 = childList1.Count > childList2.Count ? childList2 : childList1;
            List<XElement> list2 = childList1.Count > childList2.Count ? childList1 : childList2;
            bool swapped = childList1.Count <= childList2.Count;

            string UidString;
            //First Level Child might havn't UIElement_Uid attribute.
            if (list1.Count > 0 && list1[0].Attribute("UIElement_VirtualUid") != null && list2[0].Attribute("UIElement_VirtualUid") != null)
            {
                UidString = "UIElement_VirtualUid";
            }
            else
            {
                UidString = Uid;
            }

            // Uids containing "Unstable" are keyed by element name instead, and missing Uids all
            // share the empty key. The first child with a given key wins.
            Dictionary<string, XElement> uidCache = new Dictionary<string, XElement>();
            foreach (XElement list1Ele in list1)
            {
                XAttribute uidAttr = list1Ele.Attribute(UidString);
                string uidValue = uidAttr == null ? string.Empty : uidAttr.Value;
                if (uidValue.Contains("Unstable"))
                    uidValue = list1Ele.Name.LocalName;

                if (!uidCache.ContainsKey(uidValue))
                    uidCache.Add(uidValue, list1Ele);
            }

            for (int i = 0; i < list2.Count; i++)
            {
                XAttribute uidAttr = list2[i].Attribute(UidString);
                string uidValue = uidAttr == null ? string.Empty : uidAttr.Value;
                if (uidValue.Contains("Unstable"))
                    uidValue = list2[i].Name.LocalName;

                if (uidCache.ContainsKey(uidValue))
                {
                    if (swapped)
                        Compare(uidCache[uidValue], list2[i]);
                    else
                        Compare(list2[i], uidCache[uidValue]);

                    // Removing the key means each child of the shorter list is matched at most
                    // once.
                    uidCache.Remove(uidValue);
                }
            }
        }

        /// <summary>
        /// Walks up from the element, taking the first non-empty Uid that does not contain
        /// "Unstable". While the text built so far starts with '|', an ancestor Uid ending in '|'
        /// is put in front. Example: a child "|Save" under a parent "File|" gives "File||Save", and
        /// the walk then stops because the first character is no longer '|'.
        /// </summary>
        private static string ConstructLogicalUid(XElement element)
        {
            StringBuilder sb = new StringBuilder();
            for (XElement currentElement = element;
                    currentElement != null && (sb.Length == 0 || sb[0] == '|');
                    currentElement = currentElement.Parent)
            {
                string rawUid = currentElement.Attribute("UIElement_VirtualUid")?.Value;
                if (rawUid == null)
                {
                    rawUid = currentElement.Attribute("UIElement_Uid")?.Value ?? currentElement.Attribute("Uid")?.Value;
                }
                string partialUid = rawUid;
                if (!string.IsNullOrEmpty(partialUid) && !partialUid.Contains("Unstable"))
                {
                    if (sb.Length == 0)
                        sb.Append(partialUid);
                    else if (partialUid.Last() == '|')
                        sb.Insert(0, partialUid);
                }
            }

            return sb.ToString();
        }

        private static bool StringBuilderContains(StringBuilder sb, char ch)
        {
            for (int i=0; i<sb.Length; i++)
            {
                if (sb[i] == ch) {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// One difference: where it was found, what kind it is (an attribute name or a bracketed tag),
    /// and the recorded and played values.
    /// </summary>
    public class Error
    {
        public string ErrorSource;
        public string ErrorType;
        public string ExpectedValue;
        public string ActualValue;

        public Error(string errorSource, string errorType, string expectedValue, string actualValue)
        {
            ErrorSource = errorSource;
            ErrorType = errorType;
            ExpectedValue = expectedValue;
            ActualValue = actualValue;
        }
    }

    public class ErrorInfo
    {
        /// <summary>
        /// Starts with an empty error array, so Errors is non-null until it is replaced.
        /// </summary>
        public ErrorInfo()
        {
            Errors = new Error[0];
        }
        public ErrorInfo(string logicalElement, Error err)
        {
            Errors = new[] { err };
            LogicalElement = logicalElement;
        }
        public string LogicalElement { get; set; }
        public Error[] Errors { get; set; }
    }

    /// <summary>
    /// Declares a mapping from a logical element Uid to a human-readable string.
    /// </summary>
    public interface IElementInfoProvider
    {
        string ProvideHumanString(string logicalElementUid);
    }

    /// <summary>
    /// Compares two snapshot archives, recorded first and played second.
    /// </summary>
    interface IXmlComparer
    {
        void Compare(string file1, string file2);
    }
}
