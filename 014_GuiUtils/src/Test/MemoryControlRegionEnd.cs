/*
 * Closes a memory-control region. When played, it takes a new snapshot for the keys recorded by
 * the start action with the same id, then logs each entry whose count changed as a managed-memory
 * error and marks the test failed. BindWithStart has to run before Play, because Play reads
 * _start's reference values.
 */
using SnapshotComparator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GuiUtils.Test
{
    class MemoryControlRegionEnd : IAction
    {
        private MemoryControlRegionStart _start;
        private int _id;

        public MemoryControlRegionEnd(string id)
        {
            // int.Parse throws on a non-numeric id, so a bad scenario value fails when the action
            // is built.
            _id = int.Parse(id);
        }

        public ActionInfo Info { get; set; }

        public void AddToXml(System.Xml.XmlDocument doc)
        {
            // экшн находится в векторе только для реализации логики слоумошн плеера
            // поэтому запись в хмл не нужна
        }

        public bool Play()
        {
            var referenceValues = _start.ReferenceValue;
            var snapshot = MemoryRoutine.GetSnapshot(referenceValues.Keys.ToList());
            // Except compares whole key/value pairs, so a key remains only when its count differs.
            // For example, reference {A: 3} and snapshot {A: 5} give one error with expected "3"
            // and actual "5".
            var diff = snapshot.Except(referenceValues);
            if (diff.Count() > 0)
            {
                var errorsInfo = new List<SnapshotComparator.ErrorInfo>();
                foreach (var item in diff)
                {
                    var e = new SnapshotComparator.Error(item.Key, "Objects count", $"{referenceValues[item.Key]}", $"{item.Value}");
                    errorsInfo.Add(new SnapshotComparator.ErrorInfo("Managed memory", e));
                }
                SnapshotComparator.TestUtil.LogErrors(Path.Combine(Player.Instance.ReportDir, Player.Instance.Test.CaseName, NameResources.LogFileName), "Утечки памяти", errorsInfo);
                Player.Instance.Test.IsPassed = false;
            }
            // A leak does not stop playback; it is reported only through the log and IsPassed.
            return true;
        }

        public void BindWithStart(List<IAction> actions)
        {
            // First throws when no start action has a matching id.
            _start = actions.OfType<MemoryControlRegionStart>().First(a => a.Id == _id);
        }
    }
}
