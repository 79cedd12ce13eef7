/*
 * Builds the list of messages shown on the tab by syncing a local folder of JSON files with a
 * server and then reading that folder. On a worker thread, GetPersonalNewsModel reads the agent id
 * and the connection settings (GetConnectionOptions, then GetSettings) and probes the server with
 * GetConnection. If the probe succeeds, it fetches the list of message paths with GetNewsHeaders,
 * deletes local files that are not on the list and downloads the rest with GetNewsFile. It then
 * reads every local file, flags the ones whose names are not yet in a cache file as new, and keeps
 * the published ones, newest first. The HTTP methods share Proxy and report failures through
 * HTTPError, and each one adds the certificate callback to the process-wide ServicePointManager
 * and removes it again in finally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;
using Ude;
using NLog;
using Welletec.AU.PluginConnector;

namespace Welletec.AU.PersonalNews {
    public class PersonalNewsModel : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        ///<summary>
        ///Счетчик сообщений
        ///</summary>
        public static int NewsCounter { get; set; } = 100;

        /// <summary>
        /// Plain text file of message file names, each followed by a space. On the first load it is
        /// created empty, so every message counts as new then.
        /// </summary>
        private static string PathToNewsCache = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Welletec.AU.MetaData", @"personalnews.cache");
        ///<summary>
        ///Путь к папке с сообщениями
        ///</summary>
        private static string PathToMetaDataNews = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Welletec.AU.MetaData", @"PersonalNews");

        #region Context properties

        ///<summary>
        ///Список сообщений
        ///</summary>
        public ObservableCollection<PersonalNews> News {
            get {
                return news;
            }
            set {
                news = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Starts as an empty collection, so HasLatestNews and the hover handler can enumerate it
        /// even when loading failed.
        /// </summary>
        private ObservableCollection<PersonalNews> news = new ObservableCollection<PersonalNews>();

        ///<summary>
        ///Ошибка на сервере
        ///</summary>
        public string HTTPError {
            get {
                return httperror;
            }
            set {
                httperror = value;
                // Null or empty clears the flag. Each request method resets HTTPError at its
                // start, so the flag reflects the last request made.
                IsHTTPError = !String.IsNullOrEmpty(value);
                NotifyPropertyChanged();
            }
        }
        private string httperror;

        ///<summary>
        ///Статус ошибок сервера
        ///</summary>
        public bool IsHTTPError {
            get {
                return ishttperror;
            }
            set {
                ishttperror = value;
                NotifyPropertyChanged();
            }
        }
        private bool ishttperror;

        #endregion
        
        #region Model properties

        ///<summary>
        ///Серийный номер агента
        ///</summary>
        public string AgentID {
            get {
                return agentid;
            }
            set {
                agentid = value;
                NotifyPropertyChanged();
            }
        }
        private string agentid;

        ///<summary>
        ///Адрес сервера
        ///</summary>
        public string ServerAddress {
            get {
                return serveraddress;
            }
            set {
                serveraddress = value;
                NotifyPropertyChanged();
            }
        }
        private string serveraddress;

        public bool UseProxy {
            get {
                return useproxy;
            }
            set {
                useproxy = value;
                NotifyPropertyChanged();
            }
        }
        private bool useproxy;

        public WebProxy Proxy {
            get {
                return proxy;
            }
            set {
                proxy = value;
                NotifyPropertyChanged();
            }
        }
        private WebProxy proxy;

        #endregion

        ///<summary>
        ///Признак наличия новых сообщений
        ///</summary>
        public bool HasLatestNews => News.Any(c => c.IsLatest);

        ///<summary>
        ///Получение списка сообщений
        ///</summary>
        public async Task<PersonalNewsModel> GetPersonalNewsModel() {
            // Registry, network and file work runs on a thread-pool thread instead of the caller's
            // thread.
            return await Task.Run(()=> {
                if (!Directory.Exists(PathToMetaDataNews)) {
                    Directory.CreateDirectory(PathToMetaDataNews);
                }

                // The result is this new instance; the instance the method is called on is left
                // unchanged.
                PersonalNewsModel model = new PersonalNewsModel();
                // Ude may name a code page (windows-1251 and the like) that .NET offers only
                // through this provider.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

                // Each ?. gives null when the key or value is missing. A null id is then posted as
                // an empty value, as "AgentID=&".
                model.AgentID = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)?.OpenSubKey(@"SOFTWARE\WELLETEC\GARVANEX3.0")?.GetValue("AgentSupervisor")?.ToString();
                model.GetConnectionOptions();

                try {
                    string request = $@"/personalnews.php";

                    // If the probe fails, syncing is skipped, but the files already on disk are
                    // still read below and shown.
                    if (model.GetConnection(model.ServerAddress + request, model.AgentID)) {
                        List<string> newsheaders = model.GetNewsHeaders(model.ServerAddress + request, model.AgentID);
                        //Очистка локальных сообщений, которых нет на сервере
                        Directory.EnumerateFiles(PathToMetaDataNews, "*.json", SearchOption.AllDirectories).ToList().ForEach(c => {
                            try {
                                // A file is kept when its full path contains the last segment of
                                // any listed path, for example "/news/a.json" keeps
                                // "...\PersonalNews\a.json". Since this is a substring test,
                                // "xa.json" is kept as well. An empty list deletes every .json
                                // file, subfolders included. Errors for a single file are
                                // swallowed.
                                if (!newsheaders.Any(x => c.Contains(x.Split('/').Last())))
                                    File.Delete(c);
                            } catch { }
                        });

                        foreach(string title in newsheaders) {
                            try {
                                // Slashes become backslashes so that Path.GetFileName keeps only
                                // the last segment: "/news/a.json" maps to "a.json" in the folder.
                                // Equal names from different server folders map to the same local
                                // file.
                                FileInfo localnewsfile = new FileInfo(Path.Combine(PathToMetaDataNews, Path.GetFileName(title.Replace(@"/", @"\"))));
                                string newsfileuri = model.ServerAddress + title;
                                //Если новость локальная или не совпал размер файла, скачиваем с сервера
                                model.GetNewsFile(newsfileuri, localnewsfile);
                            } catch(Exception e) {
                                NLog.LogManager.GetCurrentClassLogger().Error(e.Message + e.StackTrace);
                            }                            
                        }
                    }

                    // The cache is read once, before any file is checked. Names appended during
                    // this loop do not change that snapshot.
                    using (FileStream PersonalNewsCacheFile = new FileStream(PathToNewsCache, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite)) {
                        string personalnewscache = "";
                        using (StreamReader reader = new StreamReader(PersonalNewsCacheFile)) {
                            personalnewscache = reader.ReadToEnd();
                        }

                        // Only the top folder is read here, while the cleanup above also searches
                        // subfolders.
                        IEnumerable<string> personalnewsfiles = Directory.EnumerateFiles(PathToMetaDataNews, "*.json");
                        List<PersonalNews> personalnewsreader = new List<PersonalNews>();
                        foreach(string personalnewsfile in personalnewsfiles) {
                            try {
                                // Ude may detect no charset. Encoding.GetEncoding then throws on
                                // the null name, and that file is logged and skipped.
                                string encoding = GetEncoding(personalnewsfile);
                                using (FileStream fs = new FileStream(personalnewsfile, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                                    using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding(encoding))) {
                                        PersonalNews pn = JsonConvert.DeserializeObject<PersonalNews>(sr.ReadToEnd(), new PersonalNewsConverter());

                                        //Пометка сообщения новым, если его нет в кэше
                                        if (personalnewscache.IndexOf(Path.GetFileName(personalnewsfile), StringComparison.OrdinalIgnoreCase) >= 0) {
                                            pn.IsLatest = false;
                                        } else {
                                            pn.IsLatest = true;
                                            // The name is recorded when it is first read, even if
                                            // the filter below drops the message as unpublished.
                                            File.AppendAllText(PathToNewsCache, Path.GetFileName(personalnewsfile) + " ");
                                        }

                                        personalnewsreader.Add(pn);
                                    }
                                }
                            } catch (Exception e) {
                                NLog.LogManager.GetCurrentClassLogger().Error(e.Message + e.StackTrace);
                            }
                        }

                        // Sorts newest first and drops unpublished messages (caret title or future
                        // date). It keeps at most NewsCounter, which is 100 unless changed. The
                        // new model is not bound yet, so adding items on this thread raises change
                        // events that nothing is listening to.
                        personalnewsreader.OrderByDescending(c => c.CreationTime).Where(c => c.IsPublished).Take(NewsCounter).ToList().ForEach(c => { model.News.Add(c); });
                    }
                } catch (Exception e) {
                    // Failures in the cache file or the folder enumeration are logged, and the
                    // model is returned with whatever was added so far.
                    NLog.LogManager.GetCurrentClassLogger().Error(e.Message + e.StackTrace);
                }

                return model;
            });
        }

        /// <summary>
        /// Ude reads the whole file and returns the detected charset name, which the caller passes
        /// to Encoding.GetEncoding.
        /// </summary>
        private string GetEncoding(string filename) {
            using (var fs = File.OpenRead(filename)) {
                var cdet = new CharsetDetector();
                cdet.Feed(fs);
                cdet.DataEnd();
                return cdet.Charset;
            }
        }

        ///<summary>
        ///Получение настроек подключения к серверу
        ///</summary>
        public void GetConnectionOptions() {
            // Stays null when the key is missing or opening it threw, and the fallback below
            // checks for that.
            RegistryKey AURegistryKey = null;
            try {
                AURegistryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default).OpenSubKey(@"SOFTWARE\WELLETEC\Welletec.Services\AU");
                if (AURegistryKey != null) {
                    GetSettings(AURegistryKey);
                    LogManager.GetCurrentClassLogger().Info("Найдены настройки сервера новостей: " + ServerAddress + " : " + (UseProxy ? "с использованием прокси" : ""));
                }
            } catch (Exception ex) {
                LogManager.GetCurrentClassLogger().Error(ex.Message + ex.StackTrace);
            }

            // The fallback creates an empty key. GetSettings then finds no ServerAddress value
            // there and uses its default. Nothing is written back to the key.
            if (AURegistryKey == null) {
                LogManager.GetCurrentClassLogger().Error("В реестре не найдена информация о подключении к серверу новостей.\r\nСоздание раздела реестра с настройками сервера новостей");
                AURegistryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default).CreateSubKey(@"SOFTWARE\WELLETEC\Welletec.Services\AU");
                GetSettings(AURegistryKey);
            }
        }

        ///<summary>
        ///Получение настроек из реестра
        ///</summary>
        public void GetSettings(RegistryKey AURegistryKey) {
            // The default address is used when the value is absent; a stored value is taken
            // through ToString.
            ServerAddress = AURegistryKey.GetValue("ServerAddress", @"https://update.welletec.example").ToString();
            // Convert.ToBoolean turns a missing (null) value into false.
            UseProxy = Convert.ToBoolean(ProxySettings.DefaultProxyKey.GetValue("UseProxy"));
            // Every request in this class assigns this Proxy to WebRequest.Proxy.
            Proxy = ProxySettings.GetSettings(UseProxy, ProxySettings.DefaultProxyKey);
        }

        ///<summary>
        ///Подключение к серверу
        ///</summary>
        public bool GetConnection(string ServerAddress, string AgentID) {
            HttpWebRequest WebRequest = null;
            WebResponse WebResponse = null;
            // Cleared first, so a success leaves IsHTTPError false.
            HTTPError = null;
            bool @return = false;

            try {
                // The parameter hides the property; the caller passes the full URL, server address
                // plus "/personalnews.php".
                WebRequest = (HttpWebRequest)System.Net.HttpWebRequest.Create(ServerAddress);
                WebRequest.Method = "POST";

                WebRequest.Proxy = Proxy;
                WebRequest.ContentType = "application/x-www-form-urlencoded";
                WebRequest.UserAgent = string.Format("WelletecServices/{0}", System.Reflection.Assembly.GetEntryAssembly().GetName().Version);

                //Запись в поток запроса
                using (StreamWriter writer = new StreamWriter(WebRequest.GetRequestStream())) {
                    // The form body is "AgentID=<id>&Operation=GetConnection", with both values
                    // written as they are.
                    writer.Write("AgentID=" + AgentID + "&");
                    writer.Write("Operation=" + "GetConnection");
                    writer.Flush();
                    writer.Close();
                    //Валидация SSL
                    ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(ValidateServerCertificate);

                    // A failed connection or an error status code throws WebException here, and
                    // that catch sets HTTPError.
                    WebResponse = WebRequest.GetResponse();
                    using (Stream ResponcseStream = WebResponse.GetResponseStream()) {
                        using (StreamReader reader = new StreamReader(ResponcseStream)) {
                            // The body is discarded; success only means that a response arrived
                            // and was read.
                            reader.ReadToEnd();
                            @return = true;
                        }
                    }
                }
            } catch (WebException wex) {
                LogManager.GetCurrentClassLogger().Error(wex.Message + wex.StackTrace);
                HTTPError = wex.Message;
            } catch (Exception ex) {
                // Other exceptions are only logged, so HTTPError stays null and IsHTTPError stays
                // false.
                LogManager.GetCurrentClassLogger().Error(ex.Message + ex.StackTrace);
            } finally {
                if (WebRequest != null) {
                    // Aborting even after a success releases the request's connection.
                    WebRequest.Abort();
                }
                if (WebResponse != null) {
                    WebResponse.Close();
                }

                ServicePointManager.ServerCertificateValidationCallback -= new RemoteCertificateValidationCallback(ValidateServerCertificate);
            }

            return @return;
        }

        ///<summary>
        ///Разрешенные ошибки валидации sslPolicyErrors
        ///</summary>
        public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
            // Only a certificate with no policy errors at all is accepted.
            return (sslPolicyErrors == SslPolicyErrors.None);
        }

        /// <summary>
        /// The reply lists message paths relative to ServerAddress, separated by '*'. The body is
        /// read unless the response declares a zero length; an empty reply gives an empty list.
        /// </summary>
        public List<string> GetNewsHeaders(string ServerAddress, string AgentID) {
            List<string> NewsHeaders = new List<string>();
            // Reset here too, so after a sync HTTPError reflects this request rather than the
            // probe.
            HTTPError = null;

            try {
                HttpWebRequest WebRequest = (HttpWebRequest)System.Net.HttpWebRequest.Create(ServerAddress);
                WebRequest.Method = "POST";

                WebRequest.Proxy = this.Proxy;
                WebRequest.ContentType = "application/x-www-form-urlencoded";
                WebRequest.UserAgent = string.Format("WelletecServices/{0}", System.Reflection.Assembly.GetEntryAssembly().GetName().Version);

                using (StreamWriter writer = new StreamWriter(WebRequest.GetRequestStream())) {
                    writer.Write("AgentID=" + AgentID + "&");
                    writer.Write("Operation=" + "GetPersonalNews");
                    writer.Flush();
                    writer.Close();
                    ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(ValidateServerCertificate);

                    WebResponse WebResponse = WebRequest.GetResponse();

                    try {
                        // ContentLength is -1 when the length is unknown, so the body is still
                        // read. Only an explicit zero skips it.
                        if (WebResponse.ContentLength != 0) {
                            using (Stream ResponcseStream = WebResponse.GetResponseStream()) {
                                using (StreamReader reader = new StreamReader(ResponcseStream)) {
                                    string reply = reader.ReadToEnd();
                                    // An empty reply of unknown length lists no messages either.
                                    if (reply.Length > 0) {
                                        foreach (string newsfile in reply.Split('*')) {
                                            NewsHeaders.Add(newsfile);
                                        }
                                    }
                                }
                            }
                        }
                    } catch(Exception e) {
                        LogManager.GetCurrentClassLogger().Error(e.Message + e.StackTrace);
                    } finally {
                        if (WebResponse != null) {
                            WebResponse.Close();
                        }
                        ServicePointManager.ServerCertificateValidationCallback -= new RemoteCertificateValidationCallback(ValidateServerCertificate);
                    }
                }
            } catch (Exception ex) {
                LogManager.GetCurrentClassLogger().Error(ex.Message + ex.StackTrace);
                // Failures in sending the request or in GetResponse set HTTPError. Failures while
                // reading the body are caught inside and leave it null, and whatever was collected
                // is returned.
                HTTPError = ex.Message;
            }

            return NewsHeaders;
        }

        public bool GetNewsFile(string NewsFileURI, FileInfo NewsFileLocal) {
            WebResponse WebResponse = null;
            bool @return = false;
            try {
                // Registered before the request is created, and removed in finally on every path,
                // including the early return below.
                ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(ValidateServerCertificate);

                HttpWebRequest WebRequest = (HttpWebRequest)System.Net.HttpWebRequest.Create(NewsFileURI);
                WebRequest.Method = "GET";
                WebRequest.Proxy = this.Proxy;
                WebRequest.ContentType = "application/x-www-form-urlencoded";
                WebRequest.UserAgent = string.Format("WelletecServices/{0}", System.Reflection.Assembly.GetEntryAssembly().GetName().Version);

                WebResponse = WebRequest.GetResponse();


                using (Stream ResponcseStream = WebResponse.GetResponseStream()) {
                    // Equal size means the local copy is kept, even if its content differs. An
                    // unknown length (-1) never matches, so the file is downloaded again.
                    if (NewsFileLocal.Exists) {//если файл с сообщением есть и его размер не отличается, тогда не перезаписываем.
                        if (WebResponse.ContentLength == NewsFileLocal.Length)
                            return true;
                    }

                    // A buffer of 10,240,000 bytes is allocated on each call. The loop copies
                    // until Read returns 0.
                    const int size = 10240000;
                    byte[] buffer = new byte[size];
                    long currentLenght = 0;

                    try {
                        // FileMode.Create truncates the file. If the copy fails partway, the
                        // partly written file remains and the result is false.
                        using (FileStream fs = new FileStream(NewsFileLocal.FullName, FileMode.Create)) {
                            int receiveLength;
                            while ((receiveLength = ResponcseStream.Read(buffer, 0, buffer.Length)) > 0) {
                                fs.Write(buffer, 0, receiveLength);
                                currentLenght += receiveLength;
                            }
                        }
                        // With ContentLength 2048 and 2048 bytes copied, the result is true. With
                        // an unknown length (-1), any completed copy counts as success.
                        @return = WebResponse.ContentLength < 0 || currentLenght == WebResponse.ContentLength;
                    } catch(Exception e) {
                        LogManager.GetCurrentClassLogger().Error(e.Message + e.StackTrace);
                    }
                }
            } catch (Exception ex) {
                LogManager.GetCurrentClassLogger().Error(ex.Message + ex.StackTrace);
            } finally {
                if (WebResponse != null) {
                    WebResponse.Close();
                }
                ServicePointManager.ServerCertificateValidationCallback -= new RemoteCertificateValidationCallback(ValidateServerCertificate);
            }

            return @return;
        }
    }
}
