using System.Collections.Generic;
using GuiElements.Common.Models;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// One model per layout manager (main window); Model(id) creates it on first use.
    /// </summary>
    public class GlobalSearchModel : BaseModel
    {
        private static readonly Dictionary<int, GlobalSearchModel> _instances = new Dictionary<int, GlobalSearchModel>();

        private GlobalSearchModel() { }

        internal static GlobalSearchModel Model(int layoutManagerId)
        {
            if (!_instances.TryGetValue(layoutManagerId, out GlobalSearchModel model))
            {
                model = new GlobalSearchModel();
                _instances[layoutManagerId] = model;
            }
            return model;
        }
    }
}
