/*
 * Holds connection settings and checks whether the update server answers. GetConnectionOptions
 * reads the server address from the current user's registry, creating the key when it is missing,
 * and reads the proxy settings through PluginConnector.ProxySettings. GetConnection then posts a
 * form-encoded request through that proxy. It records any web error in HTTPError, whose setter
 * keeps IsHTTPError in step.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Windows;

namespace Welletec.AU.Announce
{
    public class ConnectionModel : INotifyPropertyChanged
    {
        public static int NewsCounter { get; set; } = 10;

        #region ContentLocalPath

        private static string PathToNewsCache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Welletec.AU.MetaData", "news.cache");
        private static string PathToMetaDataNews = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Welletec.AU.MetaData", "News");

        #endregion  

        #region NotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Properties 

        private string httperror;
        /// <summary>
        /// Any non-empty message sets IsHTTPError, while null or empty clears it; GetConnection
        /// relies on this to reset the flag before each attempt.
        /// </summary>
        public string HTTPError
        {
            get => httperror;
            set
            {
                httperror = value;
                IsHTTPError = !string.IsNullOrEmpty(value);
                OnPropertyChanged("HTTPError");
            }
        }
        private bool ishttperror;
        public bool IsHTTPError
        {
            get => ishttperror;
            set
            {
                ishttperror = value;
                OnPropertyChanged("IsHTTPError");
            }
        }
        private string agentid;
        public string AgentID
        {
            get => agentid;
            set
            {
                agentid = value;
                OnPropertyChanged("AgentID");
            }
        }
        private string serveraddress;
        public string ServerAddress
        {
            get => serveraddress;
            set
            {
                serveraddress = value;
                OnPropertyChanged("ServerAddress");
            }
        }
        private bool useproxy;
        public bool UseProxy
        {
            get => useproxy;
            set
            {
                useproxy = value;
                OnPropertyChanged("UseProxy");
            }
        }
        private WebProxy proxy;
        public WebProxy Proxy
        {
            get => proxy;
            set
            {
                proxy = value;
                OnPropertyChanged("Proxy");
            }
        }
        #endregion

        /// <summary>
        /// Newtonsoft converter for dates written as day.month.year, 24-hour hours and minutes, and
        /// a UTC offset such as +03:00.
        /// </summary>
        public class CustomDateTimeConverter : IsoDateTimeConverter
        {
            public CustomDateTimeConverter()
            {
                DateTimeFormat = "dd.MM.yyyy HH:mm zzz";
            }
        }

        #region Methods

        /// <summary>
        /// Failures while opening are swallowed. If the key could not be opened, because it is
        /// missing or opening failed, it is created writable and read, so defaults apply on a fresh
        /// profile. If GetSettings throws after the key was opened, the key is non-null and no
        /// second read happens.
        /// </summary>
        public void GetConnectionOptions()
        {
            RegistryKey AURegistryKey = null;

            try
            {
                AURegistryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default).OpenSubKey("SOFTWARE\\WELLETEC\\Welletec.Services\\AU");
                if (AURegistryKey != null)
                {
                    GetSettings(AURegistryKey);
                }
            }
            catch (Exception) { }

            if (AURegistryKey == null)
            {
                AURegistryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default).CreateSubKey("SOFTWARE\\WELLETEC\\Welletec.Services\\AU", true);
                GetSettings(AURegistryKey);
            }
        }

        public void GetSettings(RegistryKey AURegistryKey)
        {
            // Falls back to the built-in address when the value is absent.
            ServerAddress = AURegistryKey.GetValue("ServerAddress", "https://update.vendor.example").ToString();
            // Convert.ToBoolean returns false for a null value, so a missing setting means no
            // proxy.
            UseProxy = Convert.ToBoolean(PluginConnector.ProxySettings.DefaultProxyKey.GetValue("UseProxy"));
            Proxy = PluginConnector.ProxySettings.GetSettings(UseProxy, PluginConnector.ProxySettings.DefaultProxyKey);
        }

        /// <summary>
        /// Returns true only when a response body was read, and the text itself is not used. The
        /// ServerAddress and AgentID parameters shadow the properties of the same names.
        /// </summary>
        public bool GetConnection(string ServerAddress, string AgentID)
        {
            HttpWebRequest httpWebRequest = null;
            WebResponse httpWebResponse = null;
            // Clears the previous error, and through its setter IsHTTPError, before the attempt.
            HTTPError = null;
            bool result = false;
            try
            {
                httpWebRequest = (HttpWebRequest)WebRequest.Create(ServerAddress);
                httpWebRequest.Method = "POST";
                httpWebRequest.Proxy = Proxy;
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                httpWebRequest.UserAgent = string.Format("WelletecServices/{0}", System.Reflection.Assembly.GetEntryAssembly().GetName().Version);
                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    // The request body is AgentID=<id>&Operation=GetConnection.
                    streamWriter.Write("AgentID=" + AgentID + "&");
                    streamWriter.Write("Operation=GetConnection");
                    streamWriter.Flush();
                    streamWriter.Close();
                }
                // ServerCertificateValidationCallback is process-wide, so the handler is added
                // only around this request and removed in finally. Delegate equality compares
                // target and method, so the new delegate built there removes this one.
                ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(ValidateServerCertificate);
                httpWebResponse = httpWebRequest.GetResponse();
                using (var sr = httpWebResponse.GetResponseStream())
                {
                    using (var sr1 = new StreamReader(sr))
                    {
                        var responseText = sr1.ReadToEnd();
                        result = true;
                    }
                }
            }
            catch (WebException e)
            {
                // Web failures such as name lookup errors, timeouts or HTTP error statuses keep
                // their message in HTTPError. Any other exception returns false and leaves
                // HTTPError null.
                HTTPError = e.Message;
                return result;
            }
            catch (Exception)
            {
                return result;

            }
            finally
            {
                // Abort and Close release the connection whether the call succeeded or not.
                if (httpWebRequest != null)
                {
                    httpWebRequest.Abort();
                }
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }
                ServicePointManager.ServerCertificateValidationCallback -= new RemoteCertificateValidationCallback(ValidateServerCertificate);
            }
            return result;
        }
        /// <summary>
        /// Accepts the server certificate only when there are no SSL policy errors.
        /// </summary>
        public bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        #endregion
    }
}
