using System.Collections.Generic;
using GuiElements.Common.Models;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// One model per layout manager (main window); Model(id) creates it on first use.
    /// </summary>
    public class DocumentsModel : BaseModel
    {
        private static readonly Dictionary<int, DocumentsModel> _instances = new Dictionary<int, DocumentsModel>();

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
    }
}
