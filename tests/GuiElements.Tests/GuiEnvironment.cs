using System;
using System.IO;
using GuiElements.GuiSettings;
using GuiElements.Localization.Provider;
using GuiResources;
using Xunit;

namespace GuiElements.Tests
{
    /// <summary>
    /// The static state of the linked GuiElements code (settings folder, product info, the parsed
    /// UI description) shared by the tests of one collection, set up as the host sets it up: the
    /// product info first, a language file in the settings folder, then the Braverio resources and
    /// one application's resources (with its dictionary) parsed into ResourcesManager's store.
    /// </summary>
    public sealed class GuiEnvironment : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "ge-env-" + Guid.NewGuid().ToString("N"));

        public GuiEnvironment()
        {
            // The settings folder lies under the user's application data folder (XDG_CONFIG_HOME here).
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            ProductInfo.SetInfo(ProductVersionEnum.Default, 21, 0, 0, true);
            Directory.CreateDirectory(FilePath.UiConfigDirectory);
            // The default language comes from the Windows registry; a language file makes it needless.
            File.WriteAllText(FilePath.LanguageFileName, "<language>en-US</language>");
            // The built-in dictionaries, then the active culture as App.Init sets it.
            string dictionaries = Path.Combine(Root, "dictionaries");
            Write(dictionaries, "Braverio_en-US.dic", "\"Сохраняет документ\" = \"Saves the document\"");
            GuiElements.GuiSettings.GuiSettings.Instance.DictionaryFolderPath = dictionaries;
            DictionaryProvider.Instance.CultureName = Settings.Language;

            string res = Path.Combine(Root, "resources");
            Write(res, "commands/commands.xml", @"<commands>
  <command id='FILE_SAVE' title='Сохранить' hotkey='Ctrl+S' hotkeyGroup='Main'/>
  <command id='FILE_OPEN' title='Открыть' hotkey='Ctrl+O' hotkeyGroup='Main'/>
  <command id='VIEW_ZOOM' title='Масштаб'/>
  <command id='NO_TITLE' hotkey='F5'/>
  <command id='FILE_SAVE' title='Повтор'/>
  <group id='FILE_GROUP'><command id='FILE_SAVE'/><command id='MISSING'/><command id='FILE_OPEN'/></group>
</commands>");
            Write(res, "menu/main/main.xml", @"<menus>
  <menu id='MAIN'>
    <item id='FILE_SAVE'/><item id='FILE_OPEN'/><item id='MISSING'/><separator/>
    <item title='Вид'><item id='VIEW_ZOOM'/></item>
    <sysHotkey id='SYS_UNDO' hotkey='Ctrl+Z'/>
  </menu>
</menus>");
            Write(res, "contexts/contexts.xml", "<contexts version='1'><context id='doc' title='Документ'><menu id='MAIN'/><menu id='NO_MENU'/></context></contexts>");
            foreach (string dir in new[] { "toolBarTray/toolBarTray", "toolBarTray/toolBarSet", "toolBarTray/toolBars", "quickPanels", "contextPanels" })
                Directory.CreateDirectory(Path.Combine(res, dir));
            BraverioParsed = ResourceParser.ParseBraverioResource(res, Path.Combine(Root, "log"), ResourcesManager.ResourcesData);

            string apps = Path.Combine(Root, "apps");
            Write(apps, "addon.xml", "<app id='addon' title='Дополнение'><appCommand id='12' title='Деталь' description='Создаёт деталь'/></app>");
            Write(apps, "addon_en-US.dic", "\"Создаёт деталь\" = \"Creates a part\"");
            AddonPath = Path.Combine(apps, "addon.rtw");
            AddonParsed = ResourceParser.ParseApplicationResource(AddonPath, ResourcesManager.ResourcesData);
        }

        public bool BraverioParsed { get; }
        public bool AddonParsed { get; }
        public string AddonPath { get; }

        public static string Write(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }

    [CollectionDefinition(Name)]
    public class GuiEnvironmentCollection : ICollectionFixture<GuiEnvironment>
    {
        public const string Name = "GuiElements static state";
    }
}
