/*
 * Lets a user set the toolbar panel's visibility, compact icon mode and theme, and either apply
 * them at once through three events or write them to an XML settings file. Apply and Save are
 * independent: applying raises events but writes nothing, and saving writes the file but raises no
 * events. The check boxes CheckBoxShowPanel and CheckBoxCompactMode and the combo box
 * ComboBoxThemes are the only source of values for both paths.
 */
using GuiElements.Markup;
using GuiThemes;
using GuiThemes.Commands;
using GuiUtils.Debug;
using GuiUtils.Test;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace GuiElements.TestControls
{
    /// <summary>
    /// Each argument class below carries one read-only value that is fixed in its constructor.
    /// </summary>
    public class CompactModeChangedArgs : System.EventArgs
    {
        public CompactModeChangedArgs(bool value)
        {
            CompactMode = value;
        }
        public bool CompactMode { get; private set; }
    }

    public class ActiveDocumentChangedArgs : System.EventArgs
    {
        public ActiveDocumentChangedArgs(int value)
        {
            ActiveDocument = value;
        }
        public int ActiveDocument { get; private set; }
    }

    public class VisibilityChangedArgs : System.EventArgs
    {
        public VisibilityChangedArgs(bool value)
        {
            Visible = value;
        }
        public bool Visible { get; private set; }
    }

    public class ThemeChangeArgs : System.EventArgs
    {
        public ThemeChangeArgs(string value)
        {
            Theme = value;
        }
        public string Theme { get; private set; }
    }

    /// <summary>
    /// Логика взаимодействия для ToolBarSettings.xaml
    /// </summary>
    public partial class UISettingsWnd : TestableWindow
    {
        /// <summary>
        /// Событие изменения размера и отступов монохромных иконок
        /// </summary>
        public event CompactModeHandler OnChangeCompactMode;

        /// <summary>
        /// Событие изменения видимость окна
        /// </summary>
        public event VisibilityHandler OnChangeVisibility;
        
        /// <summary>
        /// Событие изменения темы
        /// </summary>
        public event ThemeChangeHandler OnThemeChange;

        private System.Collections.ObjectModel.ReadOnlyDictionary<string, ResourceDictionary> themes = ThemesHelper.Themes;

        public UISettingsWnd()
        {
            InitializeComponent();
        }

        private void BtnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// Raises the visibility, compact-mode and theme events in that order, each only when it
        /// has subscribers. They carry the current check box states and the theme name shown in the
        /// combo box.
        /// </summary>
        private void ApplySettings()
        {
            if (OnChangeVisibility != null)
            {
                OnChangeVisibility.Invoke(new VisibilityChangedArgs(CheckBoxShowPanel.IsChecked.Value));
            }
         
            if (OnChangeCompactMode != null)
            {
                OnChangeCompactMode.Invoke(new CompactModeChangedArgs(CheckBoxCompactMode.IsChecked.Value));
            }

            if (OnThemeChange != null)
            {
                var theme = this.ComboBoxThemes.Text;
                if (theme != null)
                    OnThemeChange(new ThemeChangeArgs(theme));
            }
        }

        private void BtnApplySettings_Click(object sender, RoutedEventArgs e)
        {
            ApplySettings();
        }

        /// <summary>
        /// Builds the element chain uiSettings &gt; toolBarPanel &gt; panelSettings and stores the
        /// three settings as attributes of panelSettings. For example, a checked compact box and an
        /// unchecked panel box give compactMode="True" and visible="False".
        /// </summary>
        private void SaveSettings()
        {
            XmlDocument xmlDocument = new XmlDocument();

            XmlDeclaration xmldecl = xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmlDocument.AppendChild(xmldecl);

            XmlElement settings = xmlDocument.CreateElement("uiSettings");
            xmlDocument.AppendChild(settings);

            XmlElement panelUI = xmlDocument.CreateElement("toolBarPanel");
            settings.AppendChild(panelUI);

            XmlElement panelSettings = xmlDocument.CreateElement("panelSettings");
            panelUI.AppendChild(panelSettings);

            // The activeTheme attribute is appended only when the combo box text is not null, so
            // it can be missing from the file while compactMode and visible are always written.
            var attr = xmlDocument.CreateAttribute("activeTheme");
            var theme = ComboBoxThemes.Text;
            if (theme != null)
            {
                attr.Value = theme;
                panelSettings.Attributes.Append(attr);
            }

            attr = xmlDocument.CreateAttribute("compactMode");
            attr.Value = CheckBoxCompactMode.IsChecked.ToString();
            panelSettings.Attributes.Append(attr);

            attr = xmlDocument.CreateAttribute("visible");
            attr.Value = CheckBoxShowPanel.IsChecked.ToString();
            panelSettings.Attributes.Append(attr);

            try
            {
                // The path comes from the SettingsPath resource, found through the element tree
                // and the application resources, and AppDataFileExtension turns it into a URI. A
                // missing resource is logged apart from any other failure, including a failed
                // save, and neither exception is rethrown.
                AppDataFileExtension ext = new AppDataFileExtension(FindResource("SettingsPath") as string);
                var uri = ext.ProvideValue(null) as System.Uri;
                // For an absolute URI LocalPath is used, which keeps the drive letter of a
                // Windows file URI and unescapes characters such as %20.
                xmlDocument.Save(uri.IsAbsoluteUri ? uri.LocalPath : uri.OriginalString);
            }
            catch (System.Windows.ResourceReferenceKeyNotFoundException)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, "Не задан путь к XML-файлу настроек!");
            }
            catch (System.Exception)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, "Ошибка записи XML-файла настроек!");
            }
        }
    }
}
