/*
 * Keeps two static string lists exposed through read-only properties. The static constructor
 * creates both lists before first use and fills StringsToReplace with network share path prefixes,
 * some given in both lower-case and upper-case host forms.
 */
using System.Collections.Generic;

namespace SnapshotComparator
{
    public class PathRoutine
    {

        #region Public methods

        /// <summary>
        /// The getter returns the shared list itself, so a change made by any caller is seen by
        /// every other caller.
        /// </summary>
        public static List<string> StringsToReplace
        {
            get { return _stringsToReplace; }
        }

        public static List<string> ReplacementStrings
        {
            get { return _replacementStrings; }
        }

        #endregion

        #region Private members

        private static List<string> _stringsToReplace;
        private static List<string> _replacementStrings;

        static PathRoutine()
        {
            _stringsToReplace = new List<string>();
            _replacementStrings = new List<string>();

            _stringsToReplace.Add(@"\\shareone.example\AutoTestsModels");
            _stringsToReplace.Add(@"\\SHAREONE.example\AutoTestsModels");
            _stringsToReplace.Add(@"\\sharetwo.example\models");
            _stringsToReplace.Add(@"\\SHARETWO.example\models");
            _stringsToReplace.Add(@"\\sharetwo.example\nodes_models\MainPool");
            _stringsToReplace.Add(@"\\sharetwo.example\nodes_models\ReplayPool");
        }

        #endregion
    }
}
