using System;

namespace Welletec.AU.PluginConnector
{
    /// <summary>
    /// Вид всплывающего уведомления. Значения 2 и 3 совпадают с кодами значков
    /// ShowBalloonMessage.Icon службы диагностики (предупреждение, ошибка).
    /// </summary>
    public enum ToastNotificationType
    {
        Information = 0,
        Success = 1,
        Warning = 2,
        Error = 3
    }

    /// <summary>
    /// Данные уведомления, которое плагин просит показать приложение.
    /// </summary>
    public class ToastNotificationEventArgs : EventArgs
    {
        public string PluginID { get; }
        public string Title { get; }
        public string Message { get; }
        public TimeSpan ExpirationTime { get; }
        public ToastNotificationType Type { get; }

        public ToastNotificationEventArgs(string pluginId, string title, string message, TimeSpan expirationTime, ToastNotificationType type)
        {
            PluginID = pluginId;
            Title = title;
            Message = message;
            ExpirationTime = expirationTime;
            Type = type;
        }
    }
}
