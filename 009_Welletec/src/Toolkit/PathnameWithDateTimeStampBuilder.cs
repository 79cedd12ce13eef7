using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;

namespace Welletec.Toolkit
{
    /// <summary>
    /// PathnameWithDateTimeStampBuilder constructs pathname with DateTimeStamp to construct unique pathname.
    /// This class is not thread-safe.
    /// </summary>
    /// <remarks>
    /// Pathname formats:     &lt;path&gt;\&lt;NamePrefix&gt;&lt;dateTimeFilestamp&gt;&lt;Ext&gt;
    /// </remarks>
    internal class PathnameWithDateTimeStampBuilder
    {
        /// <summary>
        /// Indexes into m_pathnameParts; the order must match the {0}{1}{2} format used in
        /// ToString, and _NumElem sizes the array.
        /// </summary>
        private enum PathnamePartIndex
        {
            iFilenamePrefix = 0,
            iDateTimeStamp,
            iExtWithDot,
            _NumElem
        }

        /// <summary>
        /// Destination directory.
        /// </summary>
        private string m_path;

        /// <summary>
        /// Buffer for building the filename.
        /// </summary>
        private StringBuilder m_buffer;

        /// <summary>
        /// Parts of the filename: prefix, date time stamp and extension.
        /// </summary>
        private string[] m_pathnameParts;

        /// <summary>
        /// Constructs instance of PathnameWithDateTimeStampBuilder with specified properties.
        /// </summary>
        /// <param name="path">Destination directory.</param>
        /// <param name="filenamePrefix">The filename prefix.</param>
        /// <param name="dateTimeStampFormat">The date time stamp format. {dd-MM-yyyy}_{HH-mm-ss}</param>
        /// <param name="extWithDot">The filename extension - file extension with dot.</param>
        public PathnameWithDateTimeStampBuilder(string path, string filenamePrefix, string extWithDot, string dateTimeStampFormat = "{dd-MM-yyyy}_{HH-mm-ss}")
        {
            m_path = path;
            m_buffer = new StringBuilder(256);
            m_pathnameParts = new string[(int)PathnamePartIndex._NumElem];
            m_pathnameParts[(int)PathnamePartIndex.iFilenamePrefix] = filenamePrefix;
            // The stamp is fixed at construction, so every pathname built from one instance shares
            // the same time. Example: prefix "_Log_", ext ".xml" and 05-03-2021 14:07:09 give
            // "_Log_{05-03-2021}_{14-07-09}.xml"; the braces are literal text in the format.
            m_pathnameParts[(int)PathnamePartIndex.iDateTimeStamp] = DateTime.Now.ToString(dateTimeStampFormat);
            m_pathnameParts[(int)PathnamePartIndex.iExtWithDot] = extWithDot;
        }

        /// <summary>
        /// Sets the filename prefix.
        /// </summary>
        /// <value>The filename prefix.</value>
        public string FilenamePrefix
        {
            set { m_pathnameParts[(int)PathnamePartIndex.iFilenamePrefix] = value; }
        }

        /// <summary>
        /// Sets the filename extension with dot.
        /// </summary>
        /// <value>The filename extension with dot.</value>
        public string ExtWithDot
        {
            set { m_pathnameParts[(int)PathnamePartIndex.iExtWithDot] = value; }
        }

        /// <summary>
        /// Builds the pathname and returns.
        /// </summary>
        /// <returns>Pathname.</returns>
        public override string ToString()
        {
            m_buffer.Clear();
            // The string array is passed as the params object array, so its three elements fill
            // {0}, {1} and {2} in order.
            m_buffer.AppendFormat("{0}{1}{2}", m_pathnameParts);
            return Path.Combine(m_path, m_buffer.ToString());
        }
    }
}
