using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;

using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiUtils.Debug;

namespace GuiElements.Trees
{
    /// <summary>
    /// Keeps the check states of a panel's settings menu (tree and groups panels) per document
    /// type in the panel settings file: root PanelSettings, one DocType element per document type,
    /// one Panel element per layout object ID and one Setting element (ID = command, IsChecked)
    /// per checkable menu item.
    /// </summary>
    internal static class PanelSettingsSerializer
    {
        private const string _XML_ROOT = "PanelSettings";
        private const string _XML_DOC_TYPE = "DocType";
        private const string _XML_PANEL = "Panel";
        private const string _XML_SETTING = "Setting";
        private const string _XML_ID = "ID";
        private const string _XML_IS_CHECKED = "IsChecked";

        public static void Serialize(BaseModel model, string docType)
        {
            var menu = model as IMenuProvider;
            var layoutObject = model as ILayoutObject;
            if (menu == null || layoutObject == null || string.IsNullOrEmpty(docType) || string.IsNullOrEmpty(layoutObject.LayoutObjectID))
                return;

            try
            {
                XmlDocument xDoc = Load();
                XmlElement root = xDoc.DocumentElement;
                if (root == null)
                {
                    root = xDoc.CreateElement(_XML_ROOT);
                    xDoc.AppendChild(root);
                }

                XmlElement docElem = GetOrAdd(root, _XML_DOC_TYPE, docType);
                XmlElement panelElem = GetOrAdd(docElem, _XML_PANEL, layoutObject.LayoutObjectID);
                panelElem.RemoveAll();
                panelElem.SetAttribute(_XML_ID, layoutObject.LayoutObjectID);

                foreach (MenuItem item in menu.MenuItems.Where(i => i.Command != null))
                {
                    XmlElement setting = xDoc.CreateElement(_XML_SETTING);
                    setting.SetAttribute(_XML_ID, item.Command.WParam.ToString());
                    setting.SetAttribute(_XML_IS_CHECKED, item.IsChecked.ToString());
                    panelElem.AppendChild(setting);
                }

                if (!Directory.Exists(FilePath.UiConfigDirectory))
                    Directory.CreateDirectory(FilePath.UiConfigDirectory);
                xDoc.Save(FilePath.PanelSettingsPath);
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(TraceEventType.Error, "Panel settings serialization failed: " + ex.Message + ", file: " + FilePath.PanelSettingsPath);
            }
        }

        /// <summary>
        /// Restores the saved check states of the panel for the document type; items with no saved
        /// state keep theirs.
        /// </summary>
        public static void Deserialize(BaseModel model, string docType)
        {
            var menu = model as IMenuProvider;
            var layoutObject = model as ILayoutObject;
            if (menu == null || layoutObject == null || string.IsNullOrEmpty(docType) || !File.Exists(FilePath.PanelSettingsPath))
                return;

            try
            {
                XmlElement root = Load().DocumentElement;
                XmlElement docElem = root == null ? null : Find(root, _XML_DOC_TYPE, docType);
                XmlElement panelElem = docElem == null ? null : Find(docElem, _XML_PANEL, layoutObject.LayoutObjectID);
                if (panelElem == null)
                    return;

                foreach (XmlElement setting in panelElem.ChildNodes.OfType<XmlElement>().Where(e => e.Name == _XML_SETTING))
                {
                    uint id;
                    bool isChecked;
                    if (!uint.TryParse(setting.GetAttribute(_XML_ID), out id) || !bool.TryParse(setting.GetAttribute(_XML_IS_CHECKED), out isChecked))
                        continue;

                    MenuItem item = menu.MenuItems.FirstOrDefault(i => i.Command != null && i.Command.WParam == id);
                    if (item != null && item.IsChecked != isChecked)
                        item.IsChecked = isChecked;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(TraceEventType.Error, "Panel settings deserialization failed: " + ex.Message + ", file: " + FilePath.PanelSettingsPath);
            }
        }

        private static XmlDocument Load()
        {
            var xDoc = new XmlDocument();
            if (File.Exists(FilePath.PanelSettingsPath))
            {
                try
                {
                    xDoc.Load(FilePath.PanelSettingsPath);
                }
                catch (XmlException)
                {
                    // A damaged file is rebuilt from scratch.
                    xDoc = new XmlDocument();
                }
            }
            return xDoc;
        }

        private static XmlElement Find(XmlElement parent, string name, string id)
        {
            return parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name == name && e.GetAttribute(_XML_ID) == id);
        }

        private static XmlElement GetOrAdd(XmlElement parent, string name, string id)
        {
            XmlElement elem = Find(parent, name, id);
            if (elem == null)
            {
                elem = parent.OwnerDocument.CreateElement(name);
                elem.SetAttribute(_XML_ID, id);
                parent.AppendChild(elem);
            }
            return elem;
        }
    }
}
