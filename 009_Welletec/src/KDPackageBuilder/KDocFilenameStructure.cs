/*
 * Describes how a package file name is built: from the source file name, from an identifier, from
 * a title, or from both joined by a delimiter. The String property turns Type and Delimiter into
 * text such as "Identifier - Title" and is the form serialized to XML. Setting String parses such
 * text back into Type and Delimiter. Delimiter only accepts entries from a fixed static list,
 * which GetEnumerator exposes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

namespace Welletec.KDPackageBuilder
{
    /// <summary>
    /// Implementation of the structure in file name
    /// </summary>
    public class KDocFilenameStructure
    {
        /// <summary>
        /// Structure types
        /// </summary>
        public enum TypeId { SrcFilename, Identifier, Title, Identifier_Title, Title_Identifier };

        /// <summary>
        /// Structure types titles
        /// </summary>
        static Dictionary<TypeId, string> structureTypesTitles = new Dictionary<TypeId, string>
        {
            { TypeId.SrcFilename, "SrcFilename" },
            { TypeId.Identifier, "Identifier" },
            { TypeId.Title, "Title" },
            { TypeId.Identifier_Title, "Identifier{0}Title" },
            { TypeId.Title_Identifier, "Title{0}Identifier" },
        };

        /// <summary>
        /// List of delimeters
        /// </summary>
        static StringCollection _delimiters = new StringCollection { " ", " - ", " _ ", " # " };

        /// <summary>
        /// String with delimiter
        /// </summary>
        string _delimiter;

        /// <summary>
        /// Structure types ID
        /// </summary>
        public TypeId Type { get; set; }

        /// <summary>
        /// List of items delimiters
        /// </summary>
        public StringEnumerator GetEnumerator()
        {
            return _delimiters.GetEnumerator();
        }

        /// <summary>
        /// Delimiter
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Delimiter
        {
            get
            {
                return _delimiter;
            }
            set
            {
                // A value not found in the list gives index -1 and falls back to the first entry,
                // a single space. Example: "-" without spaces is not listed, so the delimiter
                // becomes " ".
                int i = _delimiters.IndexOf(value);
                _delimiter = i < 0 ? _delimiters[0]
                                   : _delimiters[i];
            }
        }

        /// <summary>
        /// Structure of package filename
        /// </summary>
        [System.Xml.Serialization.XmlElement("str_Structure_of_package_filename")] //формат имени файла пакета
        public string String
        {
            get
            {
                // Starts from the SrcFilename title, so the SrcFilename type returns "SrcFilename"
                // without needing its own case.
                var str = structureTypesTitles[TypeId.SrcFilename];
                switch (this.Type)
                {
                    case TypeId.Identifier:
                    case TypeId.Title:
                        str = structureTypesTitles[Type];
                        break;
                    case TypeId.Identifier_Title:
                    case TypeId.Title_Identifier:
                        var builder = new StringBuilder(64);
                        // The delimiter fills the {0} slot. Example: Identifier_Title with " - "
                        // gives "Identifier - Title".
                        builder.AppendFormat(structureTypesTitles[Type], _delimiter);
                        str = builder.ToString();
                        break;
                }
                return str;
            }
            set
            {
                // Resets to the defaults first, so no Type or Delimiter from an earlier value
                // survives parsing.
                this.Type = TypeId.SrcFilename;
                this.Delimiter = " ";

                // SrcFilename wins whenever the text contains it, whatever else is present. Text
                // holding neither word, or only "Title", ends as Title. Text holding only
                // "Identifier" ends as Identifier. Matching is case-sensitive.
                if (value.Contains(structureTypesTitles[TypeId.SrcFilename]))
                    this.Type = TypeId.SrcFilename;
                else if (value.Contains(structureTypesTitles[TypeId.Identifier])
                       && value.Contains(structureTypesTitles[TypeId.Title]))
                {
                    int i;
                    // Whichever word comes first picks the type, and the text between the words
                    // becomes the delimiter.
                    if (value.IndexOf(structureTypesTitles[TypeId.Identifier]) < value.IndexOf(structureTypesTitles[TypeId.Title]))
                    {
                        this.Type = TypeId.Identifier_Title;
                        i = value.IndexOf(structureTypesTitles[TypeId.Identifier]) + structureTypesTitles[TypeId.Identifier].Length;
                        // Example: for "Identifier # Title", i = 10 and "Title" starts at 13, so
                        // the delimiter is " # ". Text not in the delimiter list falls back to "
                        // ".
                        this.Delimiter = value.Substring(i, value.IndexOf(structureTypesTitles[TypeId.Title]) - i);
                    }
                    else
                    {
                        this.Type = TypeId.Title_Identifier;
                        i = value.IndexOf(structureTypesTitles[TypeId.Title]) + structureTypesTitles[TypeId.Title].Length;
                        this.Delimiter = value.Substring(i, value.IndexOf(structureTypesTitles[TypeId.Identifier]) - i);
                    }
                }
                else
                    this.Type = value.Contains(structureTypesTitles[TypeId.Identifier])
                              ? TypeId.Identifier
                              : TypeId.Title;
            }
        }

        /// <summary>
        /// Initializes a new instance of the class KDocFilenameStructure
        /// </summary>
        public KDocFilenameStructure()
        {
            // With these defaults, String reads "Identifier Title".
            Type = TypeId.Identifier_Title;
            Delimiter = _delimiters[0];
        }
    }
}
