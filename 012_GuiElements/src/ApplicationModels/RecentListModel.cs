using GuiElements.Common.Models;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Process-wide model shared by every document context; Model is the only way to obtain it.
    /// </summary>
    public class RecentListModel : BaseModel
    {
        private static RecentListModel _instance;

        private RecentListModel() { }

        internal static RecentListModel Model => _instance ?? (_instance = new RecentListModel());
    }
}
