/*
 * Holds the comparison errors found for one snapshot file and offers helpers that record
 * file-level problems: an expected snapshot file that is absent, an unexpected extra file, or a
 * missing snapshot. Each helper wraps one Error in an ErrorInfo labelled with the snapshot number,
 * and HasErrors reports whether anything has been added.
 */
using System.Collections.Generic;

namespace SnapshotComparator
{
    public class ErrorList
    {
        public ErrorList(string snapshotFile)
        {
            _errList = new List<ErrorInfo>();
            _snapshotFile = snapshotFile;
        }

        /// <summary>
        /// Returns the live list, so callers can add or clear entries directly and HasErrors
        /// reflects those changes.
        /// </summary>
        public List<ErrorInfo> Errors
        {
            get { return _errList; }
        }

        public string SnapshotFile
        {
            get { return _snapshotFile; }
        }

        public bool HasErrors
        {
            get { return Errors.Count > 0; }
        }

        public void AddMissingSnapshotFileError(int snapshotNumber, string snapshotFile)
        {
            var error = new Error("TestCase", snapshotFile, "Файл существует", "Файл отсутствует");
            _errList.Add(new ErrorInfo($"Снимок {snapshotNumber}", error));
        }

        public void AddExtraSnapshotFileError(int snapshotNumber, string snapshotFile)
        {
            // The two status texts are in the opposite order to AddMissingSnapshotFileError.
            var error = new Error("TestCase", snapshotFile, "Файл отсутствует", "Файл существует");
            _errList.Add(new ErrorInfo($"Снимок {snapshotNumber}", error));
        }

        public void AddMissingSnapshotError(int snapshotNumber)
        {
            var error = new Error("TestCase", $"Снимок {snapshotNumber}", "Снимок существует", "Снимок отсутствует");
            _errList.Add(new ErrorInfo($"Снимок {snapshotNumber}", error));
        }

        #region Private fields

        private List<ErrorInfo> _errList;
        private string _snapshotFile;

        #endregion
    }
}
