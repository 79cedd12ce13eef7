/*
 * Runs an announcement plugin. It loads items through ContentModel into a metadata folder under
 * LocalAppData, shows one item at a time with its picture, and raises toasts through
 * OnShowToastNotification. Initialize restores the saved list from announce_new.json and then
 * fetches content. Three shared timers then do the ongoing work: one moves to the next item every
 * 20 seconds, one refetches every hour, and one shows a stored reminder after 3 minutes.
 * counterNews is the shared cursor into CollectionsAnnounce, and UpdateRelevantContent copies the
 * item it points to into RelevantContent. TrySerialize keeps a remaining-toast count in a small
 * XML file across runs.
 */
using Welletec.AU.PluginConnector;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace Welletec.AU.Announce
{
    /// <summary>
    /// Логика взаимодействия для элемента управления анонсов
    /// </summary>
    [Serializable]
    public partial class AnnounceControl : UserControl, INotifyPropertyChanged, IPlugin
    {
        /// <summary>
        /// Shared by every instance and null until the first GetContent finishes, which is why the
        /// toast timer and RadioButton_Checked test it before use.
        /// </summary>
        public static ContentModel Content;

        public string UpdateCommandDescription { get; set; }

        public string ExpressPanelCommandDescription { get; set; }

        public string Command1Description { get; set; }
        public string Command2Description { get; set; }
        public string Command3Description { get; set; }
        public string Command4Description { get; set; }
        public string Command5Description { get; set; }

        /// <summary>
        /// Manual refresh with a wait cursor. Only when GetContent reports new content does it copy
        /// the current item again and write 5 as the stored toast count; first: false always
        /// rewrites the file. The picture is refreshed either way.
        /// </summary>
        public async void UpdateCommand()
        {
            Cursor = Cursors.Wait;

            if (await GetContent())
            {
                UpdateRelevantContent();
                TrySerialize(5, first: false);
            }

            OnPropertyChanged("ContentBitImage");
            Cursor = Cursors.Arrow;
        }
        public void ExpressPanelCommand()
        {
        }
        public void Command1()
        {
        }

        public void Command2()
        {
        }

        public void Command3()
        {
        }

        public void Command4()
        {
        }
        public void Command5()
        {
        }
        public void Terminate()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills prop with the calling member's name when no argument is given;
        /// the setters here pass their names explicitly.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public event EventHandler<ToastNotificationEventArgs> OnShowToastNotification;

        public UserControl GetPlugin()
        {
            return this;
        }

        #region Properties

        private BitmapImage m_contentBitImage;

        [XmlElement]
        public int SetCount { get; set; }
        public string DisplayName { get; set; } = "Анонс";

        public string Description { get; set; } = "Описание";
        public string PluginID { get; set; } = "Anounce-Id";

        public int DisplayIconCode { get; set; } = 57377;

        public string HelpLink { get; set; } = "announce.html";

        /// <summary>
        /// Only replacing the whole collection raises a notification here, so code that changes
        /// items inside it raises CollectionsAnnounce itself.
        /// </summary>
        public ObservableCollection<Content> CollectionsAnnounce
        {
            get => m_collectAnnounce;
            set
            {
                m_collectAnnounce = value;
                OnPropertyChanged("CollectionsAnnounce");
            }
        }

        public string ContentLayout
        {
            get => m_contentLayout;
            set
            {
                m_contentLayout = value;
                OnPropertyChanged("ContentLayout");
            }
        }
        /// <summary>
        /// Each read builds a new bitmap. It uses the picture named by SelectedRadioButtonValue in
        /// the metadata folder when that file exists, and otherwise announce.png beside the
        /// assembly. OnLoad reads the whole file during EndInit, so the file is not kept open
        /// afterwards. IgnoreImageCache makes a file rewritten under the same name load afresh.
        /// When SelectedRadioButtonValue is null, the tested path is the folder itself, File.Exists
        /// returns false, and the default picture is used. Any failure is swallowed and the bitmap
        /// is returned as it stands.
        /// </summary>
        public BitmapImage ContentBitImage
        {
            get
            {
                m_contentBitImage = new BitmapImage();

                m_contentBitImage.BeginInit();
                m_contentBitImage.CacheOption = BitmapCacheOption.OnLoad;
                m_contentBitImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                string basecontene = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "announce.png");
                try
                {
                    if (File.Exists(m_metadatapath + SelectedRadioButtonValue))
                    {
                        m_contentBitImage.UriSource = new Uri(m_metadatapath + SelectedRadioButtonValue);
                    }
                    else
                    {
                        m_contentBitImage.UriSource = new Uri(basecontene);
                    }
                    m_contentBitImage.EndInit();
                }
                catch (Exception) { }

                return m_contentBitImage;
            }
            set
            {
                m_contentBitImage = value;
            }
        }
        /// <summary>
        /// Restores the last saved list from announce_new.json, if present, so the control has
        /// items before the network fetch. GetContent may then replace them.
        /// </summary>
        public async void Initialize()
        {
            // Если есть json с параметрами - читаем их,
            // и отображаем сохранённые записи
            if (File.Exists(m_metadatapath + @"\announce_new.json"))
            {
                CollectionsAnnounce = JsonSerializer.Deserialize<ObservableCollection<Content>>(
                    File.ReadAllText(m_metadatapath + @"\announce_new.json"));
            }

            await GetContent();
            OnPropertyChanged("ContentBitImage");
            UpdateRelevantContent();
        }

        #endregion

        /// <summary>
        /// The timers are static, so every instance shares them and each constructor run attaches
        /// its handlers to them again.
        /// </summary>
        private static DispatcherTimer timerShowNews = new DispatcherTimer();
        private static DispatcherTimer timerUpdate = new DispatcherTimer();
        private static DispatcherTimer timerChangeNews = new DispatcherTimer();
        /// <summary>
        /// Copy of the link, title and body of the item at counterNews; btnImage_Click reads the
        /// link from here.
        /// </summary>
        private Content RelevantContent = new Content();
        /// <summary>
        /// Ends in a backslash, so file names are appended to it directly.
        /// </summary>
        private string m_metadatapath = Environment.GetEnvironmentVariable("LocalAppData") + "\\Welletec.AU.MetaData\\Announce\\";
        private ObservableCollection<Content> m_collectAnnounce = new ObservableCollection<Content>();
        private string m_contentLayout = Environment.GetEnvironmentVariable("LocalAppData") + "\\Welletec.AU.MetaData\\Announce\\announce.png";
        /// <summary>
        /// Index of the shown item in CollectionsAnnounce. GetContent resets it to 0, the 20-second
        /// timer advances it, and RadioButton_Checked sets it.
        /// </summary>
        private int counterNews = 0;
        public AnnounceControl()
        {
            InitializeComponent();
            // Binds the XAML to this control's own properties.
            DataContext = this;

            // Создаем счётчик
            int maxEventCounter = 5;
            // Captured by the toast lambda; it gets the stored count at the end of the
            // constructor, after the handlers are attached.
            int localEventCounter = 0;

            // Таймер срабатывает каждые 3 минуты и проверяет, нужно ли показывать новость
            timerShowNews.Tick += (e, eventArgs) =>
            {
                // When toasts remain and content has been loaded, this shows the first item, lowers
                // and stores the count, then stops the timer. Nothing shown here restarts the
                // timer, so this path raises at most one toast.
                if (localEventCounter !=0 && Content != null && Content.LocalContent.Count != 0)
                {
                    localEventCounter--;
                    ShowMessage(Content.LocalContent[0].Title, Content.LocalContent[0].Body,
                        TimeSpan.FromSeconds(30), Welletec.AU.PluginConnector.ToastNotificationType.Information);
                    TrySerialize(localEventCounter, true, false);
                    timerShowNews.Stop();
                }
                
            };
            timerShowNews.Interval = TimeSpan.FromMinutes(3);
            timerShowNews.Start();

            // Hourly refetch. On new content it refreshes the picture and writes 5 as the stored
            // toast count, overwriting the file.
            timerUpdate.Tick += async (e, eventArgs) =>
            {
                if (await GetContent())
                {
                    OnPropertyChanged("ContentBitImage");
                    TrySerialize(maxEventCounter, true, false);
                }
            };
            timerUpdate.Interval = TimeSpan.FromHours(1);
            timerUpdate.Start();

            timerChangeNews.Tick += (e, eventArgs) =>
            {
                AutoUpdateRelevantContent();
            };
            timerChangeNews.Interval = TimeSpan.FromSeconds(20);
            timerChangeNews.Start();

            // On the first run this seeds AnnounceData.xml with 5 and leaves an existing file as
            // it is. The read then loads the stored count, so after one earlier toast it yields 4.
            // If the file is missing or unreadable, localEventCounter keeps its 0 and the toast
            // timer does nothing.
            TrySerialize(maxEventCounter, true, true);
            localEventCounter = TrySerialize(localEventCounter, false);
        }

        /// <summary>
        /// Stores or loads one int in AnnounceData.xml under
        /// LocalAppData\Welletec.AU.MetaData\Announce\ plus the first two parts of the assembly
        /// version, so each major.minor version keeps its own count. With serialize and first it
        /// writes only when the file is missing; with serialize alone it always overwrites; with
        /// serialize false it reads. It returns the value read, or data unchanged when writing,
        /// when the file is missing, or on any exception.
        /// </summary>
        public static int TrySerialize(int data, bool serialize = true, bool first = false)
        {
            try
            {
                string version = Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
                string metaData = "Welletec.AU.MetaData";
                string newsDir = "Announce";
                string folderName = Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("LocalAppData"), metaData), newsDir, version);
                string pathString = Path.Combine(folderName, "AnnounceData.xml");

                XmlSerializer serializer = new XmlSerializer(typeof(int));
                // true - Записать данные
                // false - Получить данные
                if (serialize)
                {
                    if (first)
                    {
                        if (!File.Exists(pathString))
                        {
                            System.IO.Directory.CreateDirectory(folderName);
                            using (FileStream fs = System.IO.File.Create(pathString))
                            {
                                serializer.Serialize(fs, data);
                            }
                        }
                    }
                    else
                    {
                        if (!File.Exists(folderName))
                        {
                            System.IO.Directory.CreateDirectory(folderName);
                        }
                        using (FileStream fs = System.IO.File.Create(pathString))
                        {
                            serializer.Serialize(fs, data);
                        }
                    }
                }
                else
                {
                    if (File.Exists(pathString))
                    {
                        using (XmlReader reader = XmlReader.Create(pathString))
                        {
                            if (reader != null)
                            {
                                data = (int)serializer.Deserialize(reader);
                            }
                            else
                            {
                                return data;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return data;
            }
            return data;
        }

        #region Methods

        
        /// <summary>
        /// Deletes stale files from the metadata folder, judged against the current list, before
        /// asking ContentModel for new content into that folder. A non-empty result becomes the
        /// list, with its first item selected and the cursor reset. It returns true only when there
        /// was no HTTP error and the result is flagged as updated, and in that case it also shows
        /// the first item as a toast. Every other case returns false.
        /// </summary>
        private async Task<bool> GetContent()
        {
            СleanMetaData();

            Content = await new ContentModel().GetNewContent(m_metadatapath);

            if (Content.LocalContent.Count != 0)
            {
                SelectedRadioButtonValue = Content.LocalContent[0].FileName;
                counterNews = 0;
                CollectionsAnnounce = Content.LocalContent;
            }
            
            // Raised even when nothing new arrived, so the view rebinds to the current list.
            OnPropertyChanged("CollectionsAnnounce");

            if (!Content.IsHTTPError)
            {
                UpdateRelevantContent();
                if (Content.IsUpdateContent)
                {
                    ShowMessage(Content.LocalContent[0].Title, Content.LocalContent[0].Body,
                       TimeSpan.FromSeconds(30), Welletec.AU.PluginConnector.ToastNotificationType.Information);
                    return true;
                }
                else
                {
                    return false;
                }

                
            }
            else
            {                
                return false;
            }
        }

        #region UpdateRelevantContent()

        /// <summary>
        /// Needs counterNews to be a valid index into CollectionsAnnounce; nothing is copied when
        /// the list is empty.
        /// </summary>
        private void UpdateRelevantContent()
        {
            if (CollectionsAnnounce.Count != 0)
            {
                RelevantContent.Link = CollectionsAnnounce[counterNews].Link;
                RelevantContent.Title = CollectionsAnnounce[counterNews].Title;
                RelevantContent.Body = CollectionsAnnounce[counterNews].Body;
            }
        }
        #endregion

        #region AutoUpdateRelevantContent()

        /// <summary>
        /// Moves the cursor round-robin and the checked mark with it: with 3 items it goes 0 to 1
        /// to 2 and back to 0. With one item or none nothing changes, so a single announcement
        /// stays shown.
        /// </summary>
        private void AutoUpdateRelevantContent()
        {
            if (CollectionsAnnounce.Count != 0)
            {
                if (CollectionsAnnounce.Count > 1)
                {
                    CollectionsAnnounce[counterNews].IsChecked = false;
                    if (counterNews != (CollectionsAnnounce.Count - 1))
                    {
                        counterNews++;
                    }
                    else
                    {
                        counterNews = 0;
                    }
                    CollectionsAnnounce[counterNews].IsChecked = true;
                    UpdateRelevantContent();
                    // Raised by hand so bindings to the list and the picture pick up the new
                    // checked item.
                    OnPropertyChanged("CollectionsAnnounce");
                    OnPropertyChanged("ContentBitImage");
                }
            }
        }

        #endregion

        #region СleanMetaData()
        /// <summary>
        /// Deletes every file in the metadata folder whose name no item in CollectionsAnnounce
        /// uses, keeping announce_new.json. Subfolders such as the per-version folder holding
        /// AnnounceData.xml are left alone, since GetFiles lists files only. When the list is empty
        /// nothing is deleted.
        /// </summary>
        private void СleanMetaData()
        {
            if (Directory.Exists(m_metadatapath))
            {
                List<string> pathFilename = Directory.GetFiles(m_metadatapath).ToList();
                List<string> FileNames = new List<string>();
                foreach (var announce in CollectionsAnnounce)
                {
                    if (!string.IsNullOrEmpty(announce.FileName))
                    {
                        FileNames.Add(announce.FileName);
                    }    
                }
                foreach (string path in pathFilename)
                {
                    if (!FileNames.Contains(Path.GetFileName(path)) && Path.GetFileName(path) != "announce_new.json" && CollectionsAnnounce.Count != 0)
                    {
                        File.Delete(path);
                    }
                }
            }
        }
        #endregion

        #region Show Toast Messages

        // Метод для вызова события OnShowToastNotification
        public void ShowMessage(string Title, string Message, TimeSpan ExpirationTime, ToastNotificationType Type)
        {
            // Raises the event through the control's Dispatcher, so calls from timers or after
            // awaits reach handlers on the UI thread. BeginInvoke queues the call and returns at
            // once, and with no subscribers nothing happens.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(
                    () =>
                    {
                        OnShowToastNotification?.Invoke(this,
                            new ToastNotificationEventArgs(PluginID, Title, Message,
                            ExpirationTime, Type));
                    }));
        }
        #endregion Show Toast Message

        #endregion

        #region Event handlers

        /// <summary>
        /// Opens the current item's link with the shell only when it is an absolute http or https
        /// URI; empty links and other schemes are ignored.
        /// </summary>
        private void btnImage_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(RelevantContent.Link)
                && Uri.TryCreate(RelevantContent.Link, UriKind.Absolute, out Uri linkUri)
                && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(new ProcessStartInfo(RelevantContent.Link) { UseShellExecute = true });
            }
        }
        /// <summary>
        /// File name of the selected picture, taken from a radio button's Uid or from the first
        /// fetched item; ContentBitImage appends it to the metadata path.
        /// </summary>
        public string SelectedRadioButtonValue { get; private set; }
        /// <summary>
        /// Each radio button's Uid carries an item's FileName, and the matching index becomes the
        /// cursor. With duplicate names the last match wins, and with no match the cursor stays
        /// where it was. The view is refreshed only once Content has been loaded.
        /// </summary>
        public void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            SelectedRadioButtonValue = radioButton.Uid;
            for (int i = 0; i < CollectionsAnnounce.Count; i++)
            {
                if (radioButton.Uid == CollectionsAnnounce[i].FileName)
                {
                    counterNews = i;
                }
            }

            if (Content != null)
            {
                UpdateRelevantContent();
                OnPropertyChanged("ContentBitImage");
            }
        }
        #endregion
    }
}
