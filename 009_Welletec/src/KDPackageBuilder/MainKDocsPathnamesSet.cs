/*
 * Holds the main document paths as a set that compares case-insensitively and accepts only paths
 * whose file exists when Add is called. Enumeration follows the hash set's order, not the order of
 * adding.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Welletec.KDPackageBuilder
{
    public class MainKDocsPathnamesSet : IEnumerable<string>
    {
        private HashSet<string> _mainKDocsPathnamesSet;

        public MainKDocsPathnamesSet()
        {
            _mainKDocsPathnamesSet = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Returns false both for a missing file and for a path already present in any letter case.
        /// </summary>
        public bool Add(string Pathname)
        {
            if (!File.Exists(Pathname))
            {
                return false;
            }
            return _mainKDocsPathnamesSet.Add(Pathname);
        }

        public int Count
        {
            get { return _mainKDocsPathnamesSet.Count; }
        }

        public void Clear()
        {
            _mainKDocsPathnamesSet.Clear();
        }

        public bool Remove(string pathname)
        {
            return _mainKDocsPathnamesSet.Remove(pathname);
        }

        public IEnumerator<string> GetEnumerator()
        {
            foreach (var pathname in _mainKDocsPathnamesSet)
            {
                yield return pathname;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
