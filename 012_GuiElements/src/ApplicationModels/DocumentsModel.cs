using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using GuiElements.Common.Models;
using GuiElements.DocumentTabControl;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// One model per layout manager (main window); Model(id) creates it on first use.
    /// Holds the open documents in tab order.
    /// </summary>
    public class DocumentsModel : BaseModel
    {
        private static readonly Dictionary<int, DocumentsModel> _instances = new Dictionary<int, DocumentsModel>();
        private readonly ObservableCollection<Document> _items = new ObservableCollection<Document>();
        private readonly Dictionary<int, string> _documentTypes = new Dictionary<int, string>();

        private DocumentsModel() { }

        internal static DocumentsModel Model(int layoutManagerId)
        {
            if (!_instances.TryGetValue(layoutManagerId, out DocumentsModel model))
            {
                model = new DocumentsModel();
                _instances[layoutManagerId] = model;
            }
            return model;
        }

        public ObservableCollection<Document> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Adds the document of a context as the last tab; display names are recomputed so that
        /// documents with the same file name stay apart.
        /// </summary>
        public Document Add(int contextId, string pathName)
        {
            var doc = new Document { ContextId = contextId, PathName = pathName };
            _items.Add(doc);
            ResetDisplayNames(doc);
            return doc;
        }

        public void Insert(int index, object document)
        {
            var doc = document as Document;
            if (doc == null || _items.Contains(doc))
                return;
            if (index < 0 || index > _items.Count)
                index = _items.Count;
            _items.Insert(index, doc);
            ResetDisplayNames(doc);
        }

        public int IndexOf(Document document)
        {
            return _items.IndexOf(document);
        }

        public void Move(int oldIndex, int newIndex)
        {
            if (oldIndex < 0 || oldIndex >= _items.Count || newIndex < 0 || newIndex >= _items.Count || oldIndex == newIndex)
                return;
            _items.Move(oldIndex, newIndex);
        }

        /// <summary>
        /// Removes the tab of the document context; an unknown id is ignored.
        /// </summary>
        public void Remove(int contextId)
        {
            var doc = _items.FirstOrDefault(d => d.ContextId == contextId);
            if (doc != null)
            {
                _items.Remove(doc);
                ResetDisplayNames(doc);
            }
        }

        /// <summary>
        /// Marks the document of the context as active and every other one as inactive.
        /// </summary>
        public void Activate(int contextId)
        {
            foreach (var doc in _items)
                doc.Active = doc.ContextId == contextId;
        }

        public void SetDocumentType(int contextId, string type)
        {
            _documentTypes[contextId] = type;
        }

        public string GetDocumentType(int contextId)
        {
            _documentTypes.TryGetValue(contextId, out string type);
            return type;
        }

        /// <summary>
        /// Recomputes the tab names of every window's documents that share the file name of doc:
        /// a unique file name is shown alone, a repeated one with its folder.
        /// </summary>
        public static void ResetDisplayNames(Document doc)
        {
            string name = Path.GetFileName(doc?.PathName ?? string.Empty);
            var all = _instances.Values.SelectMany(m => m._items).ToList();
            var same = all.Where(d => string.Equals(Path.GetFileName(d.PathName ?? string.Empty), name, System.StringComparison.OrdinalIgnoreCase)).ToList();
            if (doc != null && !all.Contains(doc))
                doc.DisplayName = name;
            foreach (var d in same)
            {
                string fileName = Path.GetFileName(d.PathName ?? string.Empty);
                if (same.Count > 1)
                {
                    string folder = Path.GetFileName(Path.GetDirectoryName(d.PathName ?? string.Empty) ?? string.Empty);
                    d.DisplayName = string.IsNullOrEmpty(folder) ? fileName : Path.Combine(folder, fileName);
                }
                else
                {
                    d.DisplayName = fileName;
                }
            }
        }

        /// <summary>
        /// The open documents as the test recorder stores them: their paths in tab order.
        /// </summary>
        public object GetSerializableData()
        {
            return _items.Select(d => d.PathName).ToList();
        }
    }
}
