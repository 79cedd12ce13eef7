/*
 * Compares two zipped XML snapshots structurally and records each difference into an error list
 * owned by the caller. The public Compare unzips both files and loads their XML, then walks the
 * trees recursively. At each level it checks element names, then attributes by local name and
 * value, then children. Children are paired by position after sorting by name, or by name when the
 * counts differ. After the walk, each recorded error gets a prefix on its LogicalElement so its
 * source shows in the log.
 */
using System;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;

namespace SnapshotComparator
{
    class PlainXmlComparator : IXmlComparer
    {
        /// <summary>
        /// The list is kept by reference; each Compare call clears and refills it, so the caller
        /// reads the results from its own list.
        /// </summary>
        public PlainXmlComparator(List<ErrorInfo> errors)
        {
            _errors = errors;
        }

        public void Compare(string file1, string file2)
        {
            _errors.Clear();

            XElement firstElement = null;
            XElement secondElement = null;

            // With CheckCharacters off, the reader accepts characters that are illegal in XML
            // instead of throwing.
            var settings = new XmlReaderSettings()
            {
                CheckCharacters = false
            };


            using (ZipArchive archive = ZipFile.OpenRead(file1))
            {
                // Each entry is loaded in turn, so when an archive holds several entries only the
                // last one is compared.
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    using (XmlReader xmlStreamReader = XmlReader.Create(new StreamReader(entry.Open(), System.Text.Encoding.UTF8), settings))
                    {
                        firstElement = XElement.Load(xmlStreamReader);
                    }
                }
            }
            using (ZipArchive archive = ZipFile.OpenRead(file2))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    using (XmlReader xmlStreamReader = XmlReader.Create(new StreamReader(entry.Open(), System.Text.Encoding.UTF8), settings))
                    {
                        secondElement = XElement.Load(xmlStreamReader);
                    }
                }
            }

            Compare(firstElement, secondElement);
            // The prefix is added once, after the whole recursion has finished, so nested calls do
            // not stack it.
            _errors.ForEach(e => e.LogicalElement = "[api xml comparator] " + e.LogicalElement);
        }

        private void Compare(XElement element1, XElement element2)
        {
            var logicalElementName = element2.Name.LocalName;
            var rawElementName = element2.Name.LocalName;

            // On a name mismatch the subtree is not examined further. The error is recorded only
            // when element2 has a parent with attributes, so a differing root, or a child of an
            // element without attributes, is not reported.
            if (element1.Name.LocalName != element2.Name.LocalName)
            {
                var error = new Error(element1.Name.LocalName, "[TYPE]", element1.Name.LocalName, element2.Name.LocalName);

                if (element2.Parent != null)
                    if (element2.Parent.HasAttributes)
                        _errors.Add(new ErrorInfo() { LogicalElement = logicalElementName, Errors = new Error[] { error } });    

                return;
            }

            CheckAttributes(logicalElementName, rawElementName, element1, element2);
            CheckChildren(logicalElementName, rawElementName, element1.Elements(), element2.Elements());
        }

        private void CheckAttributes(string logicalName, string rawName, XElement element1, XElement element2)
        {
            // The name sets come from Except, which is set-based, so duplicate names collapse.
            // Example: element1 with a=1 b=2 against element2 with a=3 c=4 gives missing b, excess
            // c, and one value error for a (1 vs 3).
            var element1Attributes = element1.Attributes().ToArray();
            var element1AttributesNames = element1Attributes.Select(attr => attr.Name.LocalName);
            var element2AttributesNames = element2.Attributes().Select(attr => attr.Name.LocalName);
            var missingAttributes = element1AttributesNames.Except(element2AttributesNames);
            var excessAttributes = element2AttributesNames.Except(element1AttributesNames);

            if (missingAttributes.Any())
            {
                var error = new Error(rawName, "[ATTRIBUTES_MISSING]", string.Join(", ", missingAttributes)??"", "Пропали некоторые аттрибуты");
                _errors.Add(new ErrorInfo() { LogicalElement = rawName, Errors = new Error[] { error } });
            }

            if (excessAttributes.Any())
            {
                var error = new Error(rawName, "[ATTRIBUTES_EXCESS]", "Нет лишних аттрибутов", string.Join(", ", excessAttributes) ?? "");
                _errors.Add(new ErrorInfo() { LogicalElement = rawName, Errors = new Error[] { error } });
            }


            // Value differences are checked only for attributes present on both sides, and they
            // are reported together in a single ErrorInfo.
            var errs = new Error[0];
            var size = element1Attributes.Count();
            for (var i = 0; i < size; i++)
            {
                var elementAttr2 = element2.Attribute(element1Attributes[i].Name.LocalName);
                if (elementAttr2 != null)
                {
                    if (element1Attributes[i].Value != elementAttr2.Value)
                    {
                        var err = new Error(rawName, element1Attributes[i].Name.LocalName, element1Attributes[i].Value, elementAttr2.Value);
                        Array.Resize(ref errs, errs.Length + 1);
                        errs[errs.Length - 1] = err;
                    }
                }
            }

            if (errs.Length != 0)
                _errors.Add(new ErrorInfo() { LogicalElement = logicalName, Errors = errs });
        }

        private void CheckChildren(string logicalName, string rawName, IEnumerable<XElement> elements1, IEnumerable<XElement> elements2)
        {
            // OrderBy is stable, so siblings with the same name keep document order. With equal
            // counts, pairing by position after sorting ignores reordering across names but not
            // within one name.
            var firstElements = elements1.OrderBy(element => element.Name.LocalName).ToList();
            var secondElements = elements2.OrderBy(element => element.Name.LocalName).ToList();

            if (firstElements.Count == secondElements.Count)
            {
                for (int i = 0; i < firstElements.Count; i++)
                {
                    Compare(firstElements[i], secondElements[i]);
                }
                return;
            }
            var err = new Error(rawName, "[CHILDREN_COUNT]", firstElements.Count.ToString(), secondElements.Count.ToString());
            _errors.Add(new ErrorInfo() { LogicalElement = logicalName, Errors = new Error[] { err } });

            // Signatures list attributes in their written order, so the same attributes in a
            // different order count as both missing and excess.
            var firstNames = firstElements.Select(element => "<" + element.Name.LocalName + " " + PrintAttributes(element) + ">");
            var secondNames = secondElements.Select(element => "<" + element.Name.LocalName + " " + PrintAttributes(element) + ">");
            var missingElements = firstNames.Except(secondNames);
            var excessElements = secondNames.Except(firstNames);

            if (missingElements.Any())
            {
                var error = new Error(rawName, "[SUBNODES_MISSING]", string.Join(", ", missingElements) ?? "", "Дочерние элементы не найдены");
                _errors.Add(new ErrorInfo() { LogicalElement = rawName, Errors = new Error[] { error } });
            }

            if (excessElements.Any())
            {
                var error = new Error(rawName, "[SUBNODES_EXCESS]", "Нет лишних дочерних элементов", string.Join(", ", excessElements) ?? "");
                _errors.Add(new ErrorInfo() { LogicalElement = rawName, Errors = new Error[] { error } });
            }

            // Compare elements with the same name even if the node
            // sequences are different
            var biggerList = firstElements.Count > secondElements.Count ? secondElements : firstElements;
            // biggerList receives the list with fewer children and smallerList the one with more.
            // isSmallerListFirst is true when the first list is the shorter one, and it keeps
            // file1's element as the first Compare argument.
            var smallerList = firstElements.Count > secondElements.Count ? firstElements : secondElements;
            var isSmallerListFirst = firstElements.Count <= secondElements.Count;

            // The map keeps only the first element per name from the shorter list, and a name is
            // removed once it is paired, so each name is compared at most once. Example: first [a,
            // b, b] against second [a, b]: the map holds second's a and b, first's a and first b
            // are compared with them, and the last b finds no entry.
            var smallerListHashTable = new Dictionary<string, XElement>();
            foreach (var element in biggerList)
            {
                var name = element.Name.LocalName;
                if (!smallerListHashTable.ContainsKey(name))
                    smallerListHashTable.Add(name, element);
            }
            for (int i = 0; i < smallerList.Count; i++)
            {
                var elementName = smallerList[i].Name.LocalName;
                if (smallerListHashTable.ContainsKey(elementName))
                {
                    if (isSmallerListFirst)
                        Compare(smallerListHashTable[elementName], smallerList[i]);
                    else
                        Compare(smallerList[i], smallerListHashTable[elementName]);
                    smallerListHashTable.Remove(elementName);
                }
            }
        }

        /// <summary>
        /// Yields space-separated name=value pairs with unescaped values; it is used only to build
        /// child signatures.
        /// </summary>
        private string PrintAttributes(XElement element)
        {
            return string.Join(" ", element.Attributes().Select(attr => attr.Name.LocalName + "=" + attr.Value));
        }

        #region Private fields
        private List<ErrorInfo> _errors;
        #endregion
    }
}
