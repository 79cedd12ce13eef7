/*
 * Opens a memory-control region identified by a numeric id. The constructor turns a
 * semicolon-separated type list into names, and Play stores the snapshot of those names as the
 * reference that the matching end action compares against.
 */
using SnapshotComparator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GuiUtils.Test
{
    class MemoryControlRegionStart : IAction
    {
        private Dictionary<string, int> _referenceValue;
        private List<string> _typesToControl;
        private int _id;

        public MemoryControlRegionStart(string typesToControl, string id)
        {
            var splitted = typesToControl.Split(';');
            // Entries are trimmed and blanks dropped, so "A; B;;" yields ["A", "B"].
            _typesToControl = splitted.Select(t => t.Trim()).Where(t => !string.IsNullOrEmpty(t)).ToList();
            _id = int.Parse(id);
        }


        public ActionInfo Info { get; set; }

        /// <summary>
        /// Null until Play has run.
        /// </summary>
        public Dictionary<string, int> ReferenceValue
        {
            get
            {
                return _referenceValue;
            }
        }

        public int Id
        {
            get
            {
                return _id;
            }
        }

        public void AddToXml(System.Xml.XmlDocument doc)
        {
            // экшн находится в векторе только для реализации логики слоумошн плеера
            // поэтому запись в хмл не нужна
        }

        public bool Play()
        {
            _referenceValue = MemoryRoutine.GetSnapshot(_typesToControl);
            return true;
        }
    }
}
