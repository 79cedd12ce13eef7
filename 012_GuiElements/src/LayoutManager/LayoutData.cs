using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GuiElements.Common;
using GuiUtils.Debug;

namespace GuiElements.LayoutManager
{
    /// <summary>
    /// Saved arrangement of the layout objects: one entry per panel or ribbon segment, keyed by
    /// its layout object id. It is kept in an XML file (the UI layout configuration).
    /// </summary>
    public class LayoutData
    {
        private readonly List<LayoutObjectRepresentative> _layoutObjects = new List<LayoutObjectRepresentative>();

        public List<LayoutObjectRepresentative> LayoutObjects
        {
            get { return _layoutObjects; }
        }

        /// <summary>
        /// Adds an entry; an entry with the same id is replaced.
        /// </summary>
        public void Add(LayoutObjectRepresentative layoutObject)
        {
            Remove(layoutObject.LayoutObjectID);
            _layoutObjects.Add(layoutObject);
        }

        public void Remove(string layoutObjectId)
        {
            _layoutObjects.RemoveAll(n => string.CompareOrdinal(n.LayoutObjectID, layoutObjectId) == 0);
        }

        /// <summary>
        /// Drops the entries of an application (its ribbon segments) when it is unloaded.
        /// </summary>
        public void RemoveApplication(string appId)
        {
            _layoutObjects.RemoveAll(n => string.CompareOrdinal(n.AppId, appId) == 0);
        }

        public ILayoutObject GetLayoutObject(string layoutObjectId)
        {
            return _layoutObjects.FirstOrDefault(n => string.CompareOrdinal(n.LayoutObjectID, layoutObjectId) == 0);
        }

        /// <summary>
        /// Reads the file; null when it does not exist or cannot be read.
        /// </summary>
        public static LayoutData Load(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }

            try
            {
                using (var stream = File.OpenRead(path))
                {
                    var entries = (LayoutDataEntry[])new XmlSerializer(typeof(LayoutDataEntry[]), new XmlRootAttribute("LayoutData")).Deserialize(stream);
                    var data = new LayoutData();
                    foreach (var entry in entries)
                    {
                        data.Add(new LayoutObjectRepresentative(entry.Id, entry.AppId, entry.Default, entry.Custom, entry.IsAvailable, null));
                    }

                    return data;
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Log(TraceEventType.Error, e.Message);
                return null;
            }
        }

        public void Save(string path)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var entries = _layoutObjects.Select(n => new LayoutDataEntry
                {
                    Id = n.LayoutObjectID,
                    AppId = n.AppId,
                    Default = n.DefaultLayoutParameters,
                    Custom = n.CustomLayoutParameters,
                    IsAvailable = n.IsAvailable
                }).ToArray();

                using (var stream = File.Create(path))
                {
                    new XmlSerializer(typeof(LayoutDataEntry[]), new XmlRootAttribute("LayoutData")).Serialize(stream, entries);
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Log(TraceEventType.Error, e.Message);
            }
        }

        /// <summary>
        /// Form of one entry in the file.
        /// </summary>
        [XmlType("LayoutObject")]
        public class LayoutDataEntry
        {
            [XmlAttribute]
            public string Id { get; set; }

            [XmlAttribute]
            public string AppId { get; set; }

            [XmlAttribute]
            public bool IsAvailable { get; set; }

            public LayoutParameters Default { get; set; }

            public LayoutParameters Custom { get; set; }
        }
    }
}
