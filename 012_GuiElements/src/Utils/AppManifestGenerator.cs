/*
 * Writes an XML manifest next to an application file. The manifest describes the application's id,
 * library name, title, icon and menu visibility, and it can also hold the application's menu tree.
 * Generate builds the root element and then walks the menu recursively through FillMenu. FillMenu
 * adds each command as a flat appCommand entry under the root and nests appItem or item entries
 * under a menu element. Every failure is reported as a false result and never as an exception.
 */
namespace GuiElements.Utils
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using GuiElements.Common.Models;

    /// <summary>
    /// Класс для генерации манифест-файла приложения.
    /// </summary>
    public class AppManifestGenerator
    {
        #region Fields
        private const string _APP_COMMAND_TAG = "appCommand";
        private const string _APP_ITEM_TAG = "appItem";
        private const string _APP_TAG = "application";
        private const string _ITEM_TAG = "item";
        private const string _MENU_TAG = "menu";
        private const string _SEPARATOR_TAG = "separator";
        private const string _LIB_NAME_ATTR = "libName";
        private const string _TITLE_ATTR = "title";
        private const string _ICON_ATTR = "icon";
        private const string _ID_ATTR = "id";
        private const string _SHOW_MENU_ATTR = "showInMenu";
        #endregion Fields

        /// <summary>
        /// Данные для манифест-файла приложения.
        /// </summary>
        public class AppManifestInfo
        {
            public string AppName
            {
                get;
                set;
            }
            public string AppTitle
            {
                get;
                set;
            }
            public string AppIcon
            {
                get;
                set;
            }
            public bool ShowInMenu
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Метод создания манифест-файла.
        /// </summary>
        /// <param name="appPath">Путь к файлу приложения.</param>
        /// <param name="manifestInfo">Стркутура с данными для манифест-файла.</param>
        /// <param name="menu">Меню приложения.</param>
        /// <returns>Результат создания файла манифеста.</returns>
        public static bool Generate(string appPath, AppManifestInfo manifestInfo, MenuItem menu)
        {
            try
            {
                // A null info object or a nonexistent file returns false without writing anything.
                if (manifestInfo != null &&
                    File.Exists(appPath))
                {
                    // путь к манифест файлу 
                    string newPath = appPath.Substring(0, appPath.LastIndexOf('.') + 1) + "xml";

                    // удаляем путь к файлу и его разрешение, записываем в генерируемый id
                    int backslashIndex = appPath.LastIndexOf('\\');
                    // The extension is replaced by "xml" and the bare file name is taken between
                    // the last backslash and the last dot. For example, "C:\Apps\Tool.dll" gives
                    // "C:\Apps\Tool.xml" and the id "APP_Tool". A path without a dot makes the
                    // length negative, so Substring throws and the method returns false.
                    string fileName = appPath.Substring(backslashIndex + 1, appPath.LastIndexOf('.') - 1 - backslashIndex);
                    string appId = "APP_" + fileName;

                    XmlDocument xDoc = new XmlDocument();
                    // The declared encoding utf-16 matches the Encoding.Unicode writer used below.
                    XmlDeclaration xmldecl = xDoc.CreateXmlDeclaration("1.0", "utf-16", null);

                    XmlElement xApp = xDoc.CreateElement(_APP_TAG);
                    xApp.SetAttribute(_ID_ATTR, appId);
                    xApp.SetAttribute(_LIB_NAME_ATTR, manifestInfo.AppName);
                    xApp.SetAttribute(_TITLE_ATTR, manifestInfo.AppTitle);
                    xApp.SetAttribute(_ICON_ATTR, manifestInfo.AppIcon);
                    xApp.SetAttribute(_SHOW_MENU_ATTR, manifestInfo.ShowInMenu ? "true" : "false");

                    xDoc.AppendChild(xApp);
                    // The declaration is inserted before the root element so that it is written as
                    // the document's first node.
                    xDoc.InsertBefore(xmldecl, xApp);

                    // A null menu throws here, and the catch turns that into false. A menu with no
                    // items produces no menu element.
                    if (menu.MenuItems.Count > 0)
                    {
                        XmlElement xMenu = xDoc.CreateElement(_MENU_TAG);
                        xMenu.SetAttribute(_ID_ATTR, appId);

                        foreach (MenuItem item in menu.MenuItems)
                        {
                            FillMenu(xDoc, xApp, xMenu, item);
                        }

                        // The menu element is appended only after the walk, so in the output all
                        // appCommand entries precede it.
                        xApp.AppendChild(xMenu);
                    }

                    // Создаём листинг.
                    using (XmlTextWriter w = new XmlTextWriter(newPath, Encoding.Unicode)
                    {
                        Formatting = Formatting.Indented,
                        Indentation = 4
                    })
                    {
                        // The file at the derived path is created or overwritten.
                        xDoc.WriteTo(w);
                    }

                    return true;
                }
            }
            catch (Exception)
            { }

            // This result also covers every exception caught above, including write failures.
            return false;
        }

        /// <summary>
        /// Метод для заполнения списков с пунктами меню приложения.
        /// </summary>
        /// <param name="doc">xml документ.</param>
        /// <param name="rootTag">Корневой элемент.</param>
        /// <param name="parentTag">Родительский элемент для вложенных пунктов меню.</param>
        /// <param name="menuItem">Пункт меню-приложения.</param>
        private static void FillMenu(XmlDocument doc, XmlElement rootTag, XmlElement parentTag, MenuItem menuItem)
        {
            // The element created here is the node that this item's children attach to, before it
            // is itself appended to parentTag.
            XmlElement secondChildTag = null;

            // если не разделитель (не указан id команды)
            if (menuItem.Command.WParam != 0)
            {
                XmlElement xCommand = doc.CreateElement(_APP_COMMAND_TAG);
                // A non-zero WParam marks a command. The command is recorded once under the root
                // with its id and title, and the tree holds only an appItem that references the
                // id.
                xCommand.SetAttribute(_ID_ATTR, menuItem.Command.WParam.ToString());
                xCommand.SetAttribute(_TITLE_ATTR, menuItem.Text);
                // Commands are added to the root in pre-order, so a parent's command comes before
                // its children's commands.
                rootTag.AppendChild(xCommand);

                secondChildTag = doc.CreateElement(_APP_ITEM_TAG);
                secondChildTag.SetAttribute(_ID_ATTR, menuItem.Command.WParam.ToString());
            }
            else
                // если не команда, создаем родителя
            {
                // With a WParam of 0, the entry becomes a titled grouping item whose children nest
                // inside it.
                secondChildTag = doc.CreateElement(_ITEM_TAG);
                secondChildTag.SetAttribute(_TITLE_ATTR, menuItem.Text);
            }

            foreach (MenuItem subItem in menuItem.MenuItems)
            {
                // Recursion follows the item tree to its full depth, with the same root element
                // passed down at every level.
                FillMenu(doc, rootTag, secondChildTag, subItem);
            }

            // The element is attached only after all its children are filled, so the menu tree is
            // complete when it joins the parent.
            parentTag.AppendChild(secondChildTag);
        }
    }
}
