/*
 * Classifies diagnostic reports by how they were collected and where they are stored; each value
 * carries its Russian display text in a Description attribute.
 */
using System.ComponentModel;

namespace Welletec.AU.DiagnosticNotificationPlugin.ViewModels
{
    public enum DiagnosticCollectionType
    {
        [Description("Автоматически")]
        Automatic,
        [Description("Вручную")]
        Manual,
    }

    public enum DiagnosticServerType
    {
        [Description("Ftp-сервер")]
        Ftp,
        [Description("Локальное хранилище")]
        Local,
    }
}
