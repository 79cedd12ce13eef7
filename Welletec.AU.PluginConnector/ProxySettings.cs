using System;
using System.Net;
using Microsoft.Win32;

namespace Welletec.AU.PluginConnector
{
    /// <summary>
    /// Настройки прокси-сервера приложения «Сервисы», общие для всех плагинов.
    /// Хранятся в HKCU\SOFTWARE\WELLETEC\Welletec.Services\AU\Proxy:
    /// UseProxy, Address, Port, User, Password.
    /// </summary>
    public static class ProxySettings
    {
        private const string ProxyKeyPath = @"SOFTWARE\WELLETEC\Welletec.Services\AU\Proxy";

        /// <summary>
        /// Ключ настроек прокси (создаётся пустым, если его нет).
        /// </summary>
        public static RegistryKey DefaultProxyKey
        {
            get { return Registry.CurrentUser.CreateSubKey(ProxyKeyPath, false); }
        }

        /// <summary>
        /// Прокси по настройкам ключа; null, если прокси не используется или адрес не задан.
        /// </summary>
        public static WebProxy GetSettings(bool useProxy, RegistryKey key)
        {
            if (!useProxy || key == null)
                return null;

            string address = key.GetValue("Address")?.ToString();
            if (string.IsNullOrWhiteSpace(address))
                return null;

            int port = Convert.ToInt32(key.GetValue("Port", 0));
            WebProxy proxy = port > 0 ? new WebProxy(address, port) : new WebProxy(address);

            string user = key.GetValue("User")?.ToString();
            if (!string.IsNullOrEmpty(user))
                proxy.Credentials = new NetworkCredential(user, key.GetValue("Password")?.ToString());
            else
                proxy.UseDefaultCredentials = true;

            return proxy;
        }
    }
}
