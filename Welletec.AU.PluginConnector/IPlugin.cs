using System;
using System.Windows.Controls;

namespace Welletec.AU.PluginConnector
{
    /// <summary>
    /// Контракт между приложением «Сервисы» (AU) и его плагином.
    /// Приложение создаёт плагин (открытый конструктор без параметров) в потоке UI,
    /// подписывается на уведомления, показывает GetPlugin() во вкладке DisplayName
    /// и вызывает Initialize(); при закрытии вызывает Terminate().
    /// </summary>
    public interface IPlugin
    {
        string DisplayName { get; set; }
        string Description { get; set; }
        string PluginID { get; set; }
        /// <summary>Код глифа значка (шрифт значков, диапазон U+E000).</summary>
        int DisplayIconCode { get; set; }
        string HelpLink { get; set; }

        string UpdateCommandDescription { get; set; }
        string ExpressPanelCommandDescription { get; set; }
        string Command1Description { get; set; }
        string Command2Description { get; set; }
        string Command3Description { get; set; }
        string Command4Description { get; set; }
        string Command5Description { get; set; }

        /// <summary>Запрос на показ всплывающего уведомления приложением.</summary>
        event EventHandler<ToastNotificationEventArgs> OnShowToastNotification;

        UserControl GetPlugin();
        void Initialize();
        void UpdateCommand();
        void ExpressPanelCommand();
        void Command1();
        void Command2();
        void Command3();
        void Command4();
        void Command5();
        /// <summary>Вызывается при закрытии приложения.</summary>
        void Terminate();
    }
}
