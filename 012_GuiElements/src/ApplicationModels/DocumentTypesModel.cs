using GuiElements.Common.Models;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Process-wide model shared by every document context; Model is the only way to obtain it.
    /// </summary>
    public class DocumentTypesModel : BaseModel
    {
        private static DocumentTypesModel _instance;

        private DocumentTypesModel() { }

        internal static DocumentTypesModel Model => _instance ?? (_instance = new DocumentTypesModel());
    }
}
