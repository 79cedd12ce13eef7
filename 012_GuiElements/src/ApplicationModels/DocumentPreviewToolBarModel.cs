using System.Collections.ObjectModel;
using GuiElements.Common.Models;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Tool bar of the document preview: the buttons ResourcesManager.CreatePreviewToolBarModel
    /// builds from the tool-bar description.
    /// </summary>
    public class DocumentPreviewToolBarModel : BaseModel
    {
        private readonly ObservableCollection<StateAwareModel> _items = new ObservableCollection<StateAwareModel>();

        public ObservableCollection<StateAwareModel> Items
        {
            get { return _items; }
        }
    }
}
