using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Localization.Provider;

namespace GuiElements.Common
{
    /// <summary>
    /// Токен поиска в меню
    /// </summary>
    public class SearchMenuItemToken : SearchToken
    {

        /// <summary>
        /// Конструктор.
        /// </summary>
        public SearchMenuItemToken()
        {
           // New tokens start with plain menu style.
           checkStyle = MenuItemStyleEnum.PlainStyle;
        }

        /// <summary>
        /// Путь до команды меню.
        /// </summary>
        public string ItemPath { get; set; }

        /// <summary>
        /// Строка поиска.
        /// </summary>
        public override string SearchString { get; set; }
        
        /// <summary>
        /// Возвращает результат поиска. Если токен не существует, то возвращает пустую строку.
        /// </summary>
        public override string Selection
        {
            get
            {
                // The getter returns whatever was stored, so with no match it is empty only if
                // _selection was set to an empty string.
                return _selection;
            }
            set
            {
                _selection = value;
            }
        }

    }
}
