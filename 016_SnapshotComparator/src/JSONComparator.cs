/*
 * Loads two JSON snapshots, each a dictionary from a string key to a RemainedObject record, and
 * reports their differences as an ErrorList named after the play snapshot path. Compare first
 * checks that both files exist and, if one is absent, returns a single missing-snapshot error for
 * it. Otherwise it deserializes both files with Newtonsoft.Json and passes them to CompareEntries.
 * CompareEntries flags a differing entry count, keys present in only one snapshot, and counts
 * outside the tolerance band. The recorded snapshot is the baseline: only its DriftingCount sets
 * the allowed band.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SnapshotComparator
{
    /// <summary>
    /// Compare managed objects from json snapshots 
    /// </summary>
    public class JSONComparator
    {
        /// <summary>
        /// Compare two snapshots
        /// </summary>
        /// <param name="recJson">Recorded snapshot</param>
        /// <param name="playJson">Play snapshot</param>
        /// <returns>Error list</returns>
        public static ErrorList Compare(string recJson, string playJson)
        {
            // The recorded file is checked first, so when both files are missing only the recorded
            // path is reported.
            if (!System.IO.File.Exists(recJson))
            {
                return CreateSnapshotMissingError(recJson);
            }
            if (!System.IO.File.Exists(playJson))
            {
                return CreateSnapshotMissingError(playJson);
            }

            Dictionary<string, RemainedObject> recRemainedObjectsDict = new Dictionary<string, RemainedObject>();
            Dictionary<string, RemainedObject> playRemainedObjectsDict = new Dictionary<string, RemainedObject>();
            var serializer = new Newtonsoft.Json.JsonSerializer();
            using (System.IO.StreamReader sr = System.IO.File.OpenText(recJson))
            {
                object recRoor = serializer.Deserialize(sr, typeof(Dictionary<string, RemainedObject>));
                recRemainedObjectsDict = recRoor as Dictionary<string, RemainedObject>;
            }
            using (System.IO.StreamReader sr = System.IO.File.OpenText(playJson))
            {
                object playRoot = serializer.Deserialize(sr, typeof(Dictionary<string, RemainedObject>));
                playRemainedObjectsDict = playRoot as Dictionary<string, RemainedObject>;
            }

            // The play path is passed on so that the resulting ErrorList is labelled with it.
            return CompareEntries(recRemainedObjectsDict, playRemainedObjectsDict, playJson);
        }

        static ErrorList CreateSnapshotMissingError(string snapshot)
        {
            ErrorInfo Err = new ErrorInfo("TestCase", new Error("Managed memory", "[SNAPSHOT_IS_MISSING]", "Снимок существует", "Снимок отсутствует"));
            return new ErrorList(snapshot) { Errors = { Err } };
        }

        static ErrorList CompareEntries(Dictionary<string, RemainedObject> first, Dictionary<string, RemainedObject> second, string snapshotFile)
        {
            ErrorList errors = new ErrorList(snapshotFile);

            // This error is added alongside the per-key NEW_OBJECT and OBJECT_GONE errors below,
            // so one extra key yields two errors.
            if (first.Count != second.Count)
            {
                ErrorInfo err = new ErrorInfo("Managed memory", new Error("Managed memory", "[OBJECTS_COUNT]", first.Count.ToString(), second.Count.ToString()));
                errors.Errors.Add(err);
            }

            // These keys exist only in the play snapshot.
            foreach (var key in second.Keys.Except(first.Keys))
            {
                ErrorInfo err = new ErrorInfo("Managed memory", new Error(key, "[NEW_OBJECT]", "Empty", key));
                errors.Errors.Add(err);
            }

            foreach (var item in first)
            {
                if (!second.Keys.Contains(item.Key))
                {
                    ErrorInfo err = new ErrorInfo("Managed memory", new Error(item.Key, "[OBJECT_GONE]", item.Key, "Empty"));
                    errors.Errors.Add(err);
                    continue;
                }

                // The tolerance comes from the recorded entry only; a DriftingCount of 0 requires
                // an exact count match.
                var driftingCount = item.Value.DriftingCount;
                var countFromRec = item.Value.Count;
                var countFromPlay = second[item.Key].Count;

                // Bounds are inclusive: with a recorded count of 10 and a drift of 2, play counts
                // from 8 to 12 pass, while 7 or 13 add an error.
                if ((countFromPlay < countFromRec - driftingCount) || (countFromPlay > countFromRec + driftingCount))
                {
                    ErrorInfo err = new ErrorInfo("Managed memory", new Error(item.Key, "Count", item.Value.Count.ToString(), second[item.Key].Count.ToString()));
                    errors.Errors.Add(err);
                    continue;
                }
            }
            
            return errors;
        }
    }
}
