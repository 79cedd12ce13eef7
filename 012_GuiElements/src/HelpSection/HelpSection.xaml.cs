/*
 * Shows the help area with two lists of link buttons, website links and social-network links,
 * filled once in the constructor from XML files whose paths come from FilePath. Website entries
 * are filtered by a versions attribute against the running product name, and separators become
 * empty models. Social entries carry a link, an icon character decoded from a hexadecimal code and
 * an optional tooltip. Read errors are logged, and also shown in prerelease runs outside test
 * mode; entries added before an error stay in the lists.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml;

namespace GuiElements.HelpSection
{
    public partial class HelpSection : ItemsControl
    {
        #region DependencyProperties



        /// <summary>
        /// Bool dependency property with default false and no change callback; the HideHelpPart
        /// wrapper reads and writes it.
        /// </summary>
        public static readonly DependencyProperty HideHelpPartProperty = DependencyProperty.Register(nameof(HideHelpPart), typeof(bool), typeof(HelpSection), new UIPropertyMetadata(false));

        #endregion

        static HelpSection()
        {
        }

        /// <summary> Создает экземпляр <see cref="HelpSection"/>. </summary>
        public HelpSection()
        {
            InitializeComponent();

            // Both collections must exist before the two reads below, which add to them directly.
            // The files are read only in the constructor, so later file changes reach only a new
            // HelpSection.
            WebSiteLinks = new ObservableCollection<WebSiteLinkButtonModel>();
            SocialLinks = new ObservableCollection<SocialLinkButtonModel>();
            ReadWebSiteLinksFromXML();
            ReadSocialLinksFromXML();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The samples text is visible only when the directory named by Help_SamplesDir exists
            // inside the application directory.
            if (GetTemplateChild("PART_Samples") is TextBlock textBlock)
            {
                // BaseDirectory normally ends with a separator, so GetDirectoryName only trims it:
                // a base of D:\App\ becomes D:\App.
                var appPath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
                textBlock.Visibility = Directory.Exists(Path.Combine(appPath, Properties.Resources.Help_SamplesDir)) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #region DependencyProperties properties

        public bool HideHelpPart
        {
            get { return (bool)GetValue(HideHelpPartProperty); }
            set { SetValue(HideHelpPartProperty, value); }
        }

        #endregion

        private void LinkOnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The whole URI goes to Process.Start, which hands it to the shell, so it opens with
            // the associated program, such as the default browser for a web address.
            Process.Start(e.Uri.ToString());
        }

        private void Folder_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var appPath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
            // The link text is treated as a path relative to the application directory; if it is
            // absolute, Path.Combine returns it unchanged.
            var url = Path.Combine(appPath, e.Uri.OriginalString);

            // A missing folder is ignored without any message.
            if (Directory.Exists(url))
            {
                Process.Start(url);
            }
        }

        private void ReadWebSiteLinksFromXML()
        {
            // A missing file is not treated as an error; the list simply stays empty.
            if (File.Exists(GuiSettings.FilePath.WebSiteLinks))
            {
                try
                {
                    // Создание документа
                    var linksDoc = new XmlDocument();
                    using (var stream = File.OpenRead(GuiSettings.FilePath.WebSiteLinks))
                    {
                        linksDoc.Load(stream);
                    }

                    // Поиск корневого узла
                    var webSiteLinksNode = linksDoc.SelectSingleNode("WebSiteLinks");
                    // SelectSingleNode on the document matches only a root element named
                    // WebSiteLinks; any other root leaves the list empty without a log entry.
                    if (webSiteLinksNode != null)
                    {
                        // Чтение ссылок на веб-сайты
                        foreach (XmlNode xmlNode in webSiteLinksNode.ChildNodes)
                        {
                            // Every child node is checked, comments included. A node without a
                            // versions attribute logs a missing-attribute error from
                            // GetStringAttribute but is still accepted, and a comment then matches
                            // no case in the switch.
                            if (IsCorrectProductVersion(xmlNode))
                            {
                                switch (xmlNode.Name)
                                {
                                case "WebSiteLink":
                                    WebSiteLinks.Add(new WebSiteLinkButtonModel
                                    {
                                        Title = GetStringAttribute(xmlNode, "title"),
                                        Link = GetStringAttribute(xmlNode, "link"),
                                    });
                                    break;
                                case "Separator":
                                    // A model with no title and no link marks a separator position
                                    // in the list.
                                    WebSiteLinks.Add(new WebSiteLinkButtonModel());
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Links added before the failure remain in WebSiteLinks.
                    GuiUtils.Debug.Logger.Instance.Log(
                        TraceEventType.Error,
                        $"Deserialization failed: {exception.Message}, file: {GuiSettings.FilePath.WebSiteLinks}");

                    if (GuiSettings.ProductInfo.IsPrerelease && !GuiSettings.ProductInfo.IsTestMode)
                    {
                        GuiSettings.FilePath.ShowConfigErrorMessage(
                            GuiSettings.FilePath.LoadErrorCaption,
                            GuiSettings.FilePath.WebSiteLinks,
                            exception.Message);
                    }
                }
            }
        }

        private void ReadSocialLinksFromXML()
        {
            if (File.Exists(GuiSettings.FilePath.SocialLinks))
            {
                try
                {
                    // Создание документа
                    var linksDoc = new XmlDocument();
                    using (var stream = File.OpenRead(GuiSettings.FilePath.SocialLinks))
                    {
                        linksDoc.Load(stream);
                    }

                    // Чтение ссылок на социальные сети
                    foreach (XmlNode xmlNode in linksDoc.DocumentElement.SelectNodes("SocialLink"))
                    {
                        var socialLinkModel = new SocialLinkButtonModel();

                        // Чтение атрибута Link
                        socialLinkModel.Link = GetStringAttribute(xmlNode, "link");

                        // Чтение атрибута Icon
                        socialLinkModel.IconSymbol = GetIconAttribute(xmlNode, "icon");
                        // A missing tooltip logs an error, but the model keeps its own ToolTip
                        // because empty text is never assigned.
                        var tooltip = GetStringAttribute(xmlNode, "tooltip");
                        if (!string.IsNullOrEmpty(tooltip))
                        {
                            socialLinkModel.ToolTip = tooltip;
                        }

                        SocialLinks.Add(socialLinkModel);
                    }
                }
                catch (Exception exception)
                {
                    GuiUtils.Debug.Logger.Instance.Log(
                        TraceEventType.Error,
                        $"Deserialization failed: {exception.Message}, file: {GuiSettings.FilePath.SocialLinks}");

                    if (GuiSettings.ProductInfo.IsPrerelease && !GuiSettings.ProductInfo.IsTestMode)
                    {
                        GuiSettings.FilePath.ShowConfigErrorMessage(
                            GuiSettings.FilePath.LoadErrorCaption,
                            GuiSettings.FilePath.SocialLinks,
                            exception.Message);
                    }
                }
            }
        }

        public string GetStringAttribute(XmlNode xmlNode, string attributeName)
        {
            var value = string.Empty;
            // Nodes such as comments have null Attributes, and the null-conditional lookup treats
            // that case as a missing attribute.
            var attribute = xmlNode.Attributes?[attributeName];
            if (attribute != null)
            {
                value = attribute.Value;
            }
            else
            {
                // Callers receive an empty string for a missing attribute, and the error log
                // records the file and the node's XML.
                GuiUtils.Debug.Logger.Instance.Log(
                    TraceEventType.Error,
                    $"Не найден атрибут {attributeName}; Файл: {xmlNode.BaseURI} Строка: {xmlNode.OuterXml}");
            }

            return value;
        }

        /// <summary> Читает символ </summary>
        /// <param name="xmlNode">Node для чтения.</param>
        /// <param name="attributeName">Имя атрибута.</param>
        private string GetIconAttribute(XmlNode xmlNode, string attributeName)
        {
            // The attribute is parsed as hexadecimal: E001 yields the single character U+E001,
            // while 1F600, being above FFFF, yields a two-character surrogate pair.
            string attribute = string.Empty;
            string iconSymbol = string.Empty;
            try
            {
                // A missing attribute returns an empty string with no log entry, while a present
                // but empty one logs a warning.
                if (xmlNode.Attributes?[attributeName] != null)
                {
                    // Читаем как десятичный код символа
                    attribute = xmlNode.Attributes?[attributeName].Value;
                    if (!string.IsNullOrEmpty(attribute))
                    {
                        // Конвертация 16 символьного числа в символ 32 кодировки
                        iconSymbol = char.ConvertFromUtf32(Convert.ToInt32(attribute, 16));
                    }
                    else
                    {
                        GuiUtils.Debug.Logger.Instance.Log(
                            TraceEventType.Warning,
                            $"Не задан символ атрибута {attributeName}; Файл {xmlNode.BaseURI}; Строка {xmlNode.OuterXml}");
                    }
                }
            }
            catch (Exception)
            {
                // Reached for text that is not hexadecimal or whose value is not a valid Unicode
                // scalar, such as D800 or anything above 10FFFF; the icon then stays empty.
                GuiUtils.Debug.Logger.Instance.Log(
                     TraceEventType.Error,
                     $"Значение атрибута {attributeName} = {attribute} не удается преобразовать в символ; Файл {xmlNode.BaseURI}; Строка {xmlNode.OuterXml}"); 
            }

            return iconSymbol;
        }

        /// <summary> Проверяет, что соответствует конфигурации запущенного продукта. </summary>
        /// <param name="xmlNode">xmlNode</param>
        private bool IsCorrectProductVersion(XmlNode xmlNode)
        {
            const string versionsAttr = "versions";
            var versionsValue = GetStringAttribute(xmlNode, versionsAttr);

            // Если номера версий не заданы, то узел считывается для любой версии
            if (string.IsNullOrEmpty(versionsValue))
            {
                return true;
            }

            // Entries are split on semicolons without trimming and compared case-insensitively.
            // With ProductName kSPDS, the value kspds;kHome matches, but kHome; kSPDS does not,
            // because of the leading space.
            return versionsValue.Split(';').ToArray().Contains(
                GuiSettings.ProductInfo.ProductName,
                StringComparer.OrdinalIgnoreCase);
        }
        

        /// <summary> Коллекция WebSiteLinks. </summary>
        public ObservableCollection<WebSiteLinkButtonModel> WebSiteLinks { get; private set; }

        /// <summary> Коллекция SocialLinks. </summary>
        public ObservableCollection<SocialLinkButtonModel> SocialLinks { get; private set; }
    }
}
