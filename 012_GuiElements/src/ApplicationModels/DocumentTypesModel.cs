using System.Collections.ObjectModel;
using GuiElements.Common.Models;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Process-wide model shared by every document context; Model is the only way to obtain it.
    /// The document types the host can create, as items of the new-document menu.
    /// </summary>
    public class DocumentTypesModel : BaseModel
    {
        private static DocumentTypesModel _instance;
        private readonly ObservableCollection<MenuItem> _menuItems = new ObservableCollection<MenuItem>();

        private DocumentTypesModel() { }

        internal static DocumentTypesModel Model => _instance ?? (_instance = new DocumentTypesModel());

        public ObservableCollection<MenuItem> MenuItems
        {
            get { return _menuItems; }
        }

        /// <summary>
        /// Adds a type; choosing it sends DOCUMENT_NEW with the type in SParam.
        /// </summary>
        public MenuItem AddType(string type, string header, string iconSymbol)
        {
            var command = new Commands.WmCommandParams(MainWindowCommands.DOCUMENT_NEW);
            command.SParam = type;
            var item = new MenuItem
            {
                Text = header,
                IconSymbol = iconSymbol,
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                Command = command
            };
            _menuItems.Add(item);
            return item;
        }
    }
}
