using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Welletec.KDPackageBuilder
{
    /// <summary>
    /// Set of folder pathnames compared case-insensitively, so folders differing only in letter
    /// case count once.
    /// </summary>
    public class FoldersForSearchSet : IEnumerable<string>
    {
        /// <summary>
        /// HashSet with pathnames for searching
        /// </summary>
        private HashSet<string> _foldersForSearchSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Add a new item
        /// </summary>
        public Boolean Add(string Pathname)
        {
            // Returns false both for a folder that does not exist and for a duplicate.
            return Directory.Exists(Pathname) &&
            _foldersForSearchSet.Add(Pathname);
        }

        /// <summary>
        /// Add folders from pathnames of filenames
        /// </summary>
        public void AddFoldersFromPathnames(MainKDocsPathnamesSet mainKDocsPathnamesSet)
        {
            // Unlike Add, this skips the existence check and keeps each document's folder as is.
            foreach (string Pathname in mainKDocsPathnamesSet)
                _foldersForSearchSet.Add(Path.GetDirectoryName(Pathname));
        }

        /// <summary>
        /// Count elements from pathnames for searching 
        /// </summary>
        public Int32 Count
        {
            get { return _foldersForSearchSet.Count; }
        }

        /// <summary>
        /// Clear pathnames list
        /// </summary>
        public void Clear()
        {
            _foldersForSearchSet.Clear();
        }

        /// <summary>
        /// Remove the pathname
        /// </summary>
        public Boolean Remove(string pathname)
        {
            return _foldersForSearchSet.Remove(pathname);
        }

        public IEnumerator<string> GetEnumerator()
        {
            foreach (string Folder in _foldersForSearchSet)
                yield return Folder;
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
