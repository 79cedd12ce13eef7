using System;
using System.Diagnostics;
using System.Windows;
using GuiElements;
using GuiElements.Common.Models;
using GuiUtils.Debug;
using GuiResources;

namespace GuiResources
{
    /// <summary>
    /// Cтруктура для описания настроек команды
    /// </summary>
    [Serializable]
    public class CommandDescription
    {
        /// <summary>
        /// Создает объект CommandDescription
        /// </summary>
        /// <param name="id">Id команды</param>
        /// <param name="appId">Id приложения</param>
        public CommandDescription(string id, string appId)
        {
            // Empty id or appId is only logged as critical; construction still goes on, so the
            // object may end up with an Id like "_Save".
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(appId))
                Logger.Instance.Log(TraceEventType.Critical, 
                    string.Format("Ошибка создания обьекта CommandDescription", new object[0]));

            // Commands of the "Braverio" application keep the bare id; any other application gets
            // "appId_id", so equal ids from different applications stay distinct. Example: id
            // "Save", appId "Editor" gives "Editor_Save".
            if (appId == "Braverio")
                Id = id;
            else
                Id = appId + "_" + id;

            AppId = appId;

            // Text fields start as empty strings rather than null so display code can use them
            // directly; IconSymbol and IconColorFonts are left null.
            Header = string.Empty;
            ShowHeader = true;
            IconFont = string.Empty;
            IconColorFonts = null;
            CheckIcon = string.Empty;
            UncheckIcon = string.Empty;
            HotKey = string.Empty;
            HotKeyGroup = string.Empty;
            Description = string.Empty;

            // New commands are available until something turns them off.
            IsAvailable = true;
        }

        public string Id { get; set; }

        public string AppId { get; set; }

        public uint RealCommandId { get; set; }

        public string Header { get; set; }

        public bool ShowHeader { get; set; }

        public string Description { get; set; }

        public string IconSymbol { get; set; }

        public string CheckIcon { get; set; }

        public string UncheckIcon { get; set; }

        public string IconFont { get; set; }

        public ColorFonts IconColorFonts { get; set; }

        /// <summary>
        /// Сочетание клавиш для вызова
        /// </summary>
        public string HotKey { get; set; }

        /// <summary>
        /// Группа в которой выполняется операция, (может быть не уникальной на всех приложениях)
        /// </summary>
        public string HotKeyGroup { get; set; }

        /// <summary>
        /// Признак системного сочетания клавиш, по которому будет отключен перехват
        /// </summary>
        public bool IsSystemHotKey { get; set; }

        /// <summary>
        /// Доступна ли команда
        /// </summary>
        public bool IsAvailable { get; set; }

        /// <summary>
        /// Признак того, что команда неактивна не показывается в панели быстрого доступа
        /// </summary>
        public bool HideDisabledInQuickPanel { get; set; }

        /// <summary>
        /// Стиль оформления команды по умолчанию в меню
        /// </summary>
        public MenuItemStyleEnum MenuItemStyle { get; set; }

        /// <summary>
        /// True for every application other than "Braverio", matching the prefixing rule in the
        /// constructor.
        /// </summary>
        public bool IsAppCommand 
        { 
            get { return AppId != "Braverio"; } 
        }

        public override string ToString()
        {
            return string.Format("Команда: {0}, {1}", Id, Header);
        }
    }
}
