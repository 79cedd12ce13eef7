using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;

namespace Welletec.Toolkit
{
    /// <summary>
    /// Class can search invalid pathname characters and remove them.
    /// </summary>
    internal static class InvalidPathnameChars
    {
        /// <summary>
        /// Returns a value indicating whether char is an invalid character for a file system pathname.
        /// </summary>
        /// <param name="ch">The character to search.</param>
        /// <remarks>
        /// Combines the invalid characters from <paramref name="Path.GetInvalidPathChars"/> with
        /// those from <paramref name="Path.GetInvalidFileNameChars"/> to search a pathname.
        /// </remarks>
        public static bool IsInvalidPathnameChar(this char ch)
        {
            // Method group usable as a Predicate for List.RemoveAll in
            // RemoveAllInvalidPathnameChars.
            return m_charsSet.Contains(ch);
        }

        /// <summary>
        /// Returns a value indicating whether the string contains any invalid characters for a file system pathname.
        /// </summary>
        /// <param name="str">The string to search.</param>
        /// <remarks>
        /// Combines the invalid characters from <paramref name="Path.GetInvalidPathChars"/> with
        /// those from <paramref name="Path.GetInvalidFileNameChars"/> to search a pathname.
        /// </remarks>
        public static bool ContainsInvalidPathnameChar(this string str)
        {
            return -1 != str.IndexOfAny(m_chars);
        }

        /// <summary>
        /// Returns a copy of the string where any invalid characters have been removed.
        /// </summary>
        /// <param name="str">The string to search.</param>
        /// <remarks>
        /// Combines the invalid characters from <paramref name="Path.GetInvalidPathChars"/> with
        /// those from <paramref name="Path.GetInvalidFileNameChars"/> to search a pathname.
        /// </remarks>
        public static string RemoveAllInvalidPathnameChars(this string str)
        {
            // Characters are copied into a list so RemoveAll can drop every invalid one in a
            // single pass; the input string is not changed.
            var list = new List<char>(str);
            list.RemoveAll(IsInvalidPathnameChar);
            return new string(list.ToArray());
        }

        /// <summary>
        /// Initializes fields with existed symbols considered to be invalid:
        /// <para><paramref name="Path.GetInvalidPathChars"/></para>
        /// <para><paramref name="Path.GetInvalidFileNameChars"/></para>
        /// </summary>
        static InvalidPathnameChars()
        {
            // Both framework lists overlap, so a set keeps each character once before the array is
            // built.
            m_charsSet = new SortedSet<char>();

            foreach (var ch in Path.GetInvalidFileNameChars())
                m_charsSet.Add(ch);

            foreach (var ch in Path.GetInvalidPathChars())
                m_charsSet.Add(ch);

            m_chars = new char[m_charsSet.Count];
            // m_chars is the same content as m_charsSet in array form, because String.IndexOfAny
            // needs a char array.
            m_charsSet.CopyTo(m_chars);
        }

        /// <summary>
        /// Set of characters, which can't be in pathname
        /// </summary>
        static SortedSet<char> m_charsSet;

        /// <summary>
        /// Array of characters, which can't be in pathname
        /// </summary>
        static char[] m_chars;
    }
}
