using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Threading.Tasks;

namespace Welletec.AU.Announce
{
    /// <summary>
    /// The announcement list of the update server. The list is asked for with
    /// POST &lt;ServerAddress&gt;/announce.php (AgentID=&lt;id&gt;&amp;Operation=GetAnnounce), which answers a
    /// JSON array of {FileName, Title, Body, Link}; each image is fetched from
    /// &lt;ServerAddress&gt;/announce/&lt;FileName&gt;. The list is kept in announce_new.json.
    /// </summary>
    public class ContentModel : ConnectionModel
    {
        private const string Request = "/announce.php";
        private const string SavedList = "announce_new.json";

        private ObservableCollection<Content> localcontent = new ObservableCollection<Content>();
        public ObservableCollection<Content> LocalContent
        {
            get => localcontent;
            set
            {
                localcontent = value;
                OnPropertyChanged("LocalContent");
            }
        }
        private bool isupdatecontent;
        /// <summary>
        /// True when the server's list is not empty and differs from the saved one.
        /// </summary>
        public bool IsUpdateContent
        {
            get => isupdatecontent;
            set
            {
                isupdatecontent = value;
                OnPropertyChanged("IsUpdateContent");
            }
        }

        /// <summary>
        /// Builds a new model off the UI thread and never returns null. The saved list is kept when
        /// the server cannot be reached; any failure is caught, because the callers run from async
        /// void handlers.
        /// </summary>
        public async Task<ContentModel> GetNewContent(string metadataPath)
        {
            return await Task.Run(() =>
            {
                ContentModel model = new ContentModel();
                try
                {
                    model.AgentID = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)?.OpenSubKey(@"SOFTWARE\WELLETEC\GARVANEX3.0")?.GetValue("AgentSupervisor")?.ToString();
                    model.GetConnectionOptions();
                    model.LoadContent(metadataPath);
                }
                catch (Exception e)
                {
                    model.HTTPError = e.Message;
                }
                return model;
            });
        }

        /// <summary>
        /// Reads the saved list, then, when the server answers, downloads the missing images and
        /// saves and takes the server's list.
        /// </summary>
        public void LoadContent(string metadataPath)
        {
            string savedPath = Path.Combine(metadataPath, SavedList);
            string saved = File.Exists(savedPath) ? File.ReadAllText(savedPath) : null;
            if (saved != null)
            {
                LocalContent = System.Text.Json.JsonSerializer.Deserialize<ObservableCollection<Content>>(saved) ?? new ObservableCollection<Content>();
            }

            if (!GetConnection(ServerAddress + Request, AgentID))
                return;

            ObservableCollection<Content> list = System.Text.Json.JsonSerializer.Deserialize<ObservableCollection<Content>>(GetAnnounceList(ServerAddress + Request, AgentID));
            if (list == null)
                return;

            Directory.CreateDirectory(metadataPath);
            foreach (Content content in list.Where(c => !string.IsNullOrEmpty(c.FileName)))
            {
                if (!File.Exists(Path.Combine(metadataPath, content.FileName)))
                {
                    GetAnnounceFile(ServerAddress + "/announce/" + content.FileName, Path.Combine(metadataPath, content.FileName));
                }
            }

            if (list.Count != 0)
            {
                list[0].IsChecked = true;
            }
            IsUpdateContent = list.Count != 0 && !SameContent(list, LocalContent);
            File.WriteAllText(savedPath, System.Text.Json.JsonSerializer.Serialize(list));
            LocalContent = list;
        }

        private static bool SameContent(ObservableCollection<Content> a, ObservableCollection<Content> b)
        {
            return a.Count == b.Count && a.Zip(b, (x, y) => x.FileName == y.FileName && x.Title == y.Title && x.Body == y.Body && x.Link == y.Link).All(c => c);
        }

        /// <summary>
        /// Returns the reply text of the GetAnnounce request. A WebException sets HTTPError and is
        /// rethrown.
        /// </summary>
        public string GetAnnounceList(string ServerAddress, string AgentID)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(ServerAddress);
            httpWebRequest.Method = "POST";
            httpWebRequest.Proxy = Proxy;
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            httpWebRequest.UserAgent = string.Format("WelletecServices/{0}", System.Reflection.Assembly.GetEntryAssembly().GetName().Version);
            ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(ValidateServerCertificate);
            try
            {
                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write("AgentID=" + AgentID + "&");
                    streamWriter.Write("Operation=GetAnnounce");
                }
                using (WebResponse httpWebResponse = httpWebRequest.GetResponse())
                using (StreamReader reader = new StreamReader(httpWebResponse.GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                HTTPError = e.Message;
                throw;
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback -= new RemoteCertificateValidationCallback(ValidateServerCertificate);
            }
        }

        /// <summary>
        /// Downloads one image. A failed or partial file is deleted, so the banner falls back to
        /// announce.png and the next run fetches it again.
        /// </summary>
        public void GetAnnounceFile(string fileUri, string localPath)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(fileUri);
            httpWebRequest.Method = "GET";
            httpWebRequest.Proxy = Proxy;
            httpWebRequest.UserAgent = string.Format("WelletecServices/{0}", System.Reflection.Assembly.GetEntryAssembly().GetName().Version);
            ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(ValidateServerCertificate);
            try
            {
                using (WebResponse httpWebResponse = httpWebRequest.GetResponse())
                using (Stream stream = httpWebResponse.GetResponseStream())
                using (FileStream fs = new FileStream(localPath, FileMode.Create))
                {
                    stream.CopyTo(fs);
                }
            }
            catch (Exception)
            {
                File.Delete(localPath);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback -= new RemoteCertificateValidationCallback(ValidateServerCertificate);
            }
        }
    }
}
