/*
 * Keeps a grid model's DataTable and extra toolbar buttons, and remembers the column widths of
 * every grid in one static table keyed by grid Id. The static constructor loads that table from an
 * XML file once, before the type is first used. StoreGridColumnsWidth records the current widths
 * of a grid and marks the table as changed. RestoreGridColumnsWidth applies saved widths back to a
 * grid's columns. SerializeGridColumnsWidth writes the whole table back to the file only when a
 * store has happened, then reads the file back to check it, keeping or restoring the backup
 * depending on the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiThemes;
using GuiElements.GuiSettings;
using GuiResources;
using GuiUtils.Debug;

namespace GuiElements.Panels.Model {
    /// <summary>
    /// Abstract base for grid parameter controls; every instance shares the static width table and
    /// its changed flag.
    /// </summary>
    public abstract class BaseGridModel : ParameterControlModel {
        /// <summary>
        /// Public string keys whose value equals their own name; nothing in this class reads them.
        /// </summary>
        public static readonly string EXT_PROPS_COLUMN_TIP = "EXT_PROPS_COLUMN_TIP";
        public static readonly string EXT_PROPS_COLUMN_ICON = "EXT_PROPS_COLUMN_ICON";
        public static readonly string EXT_PROPS_COLUMN_WIDTH = "EXT_PROPS_COLUMN_WIDTH";
        public static readonly string EXT_PROPS_COLUMN_ICON_FONT = "EXT_PROPS_COLUMN_ICON_FONT";

        /// <summary>Ширины столбцов</summary>
        private static readonly Dictionary<uint, Dictionary<string, double>> _columnsWidth =
            new Dictionary<uint, Dictionary<string, double>>();
        /// <summary>Флаг изменения ширины любого столбца - для блокирования лишней сериализации</summary>
        private static bool _columnWidthChanged = false;

        /// <summary>
        /// Element and attribute names of the width file, which looks like &lt;Grids&gt;&lt;Grid
        /// id="7"&gt;&lt;Column id="Name" width="120.5"/&gt;&lt;/Grid&gt;&lt;/Grids&gt;.
        /// </summary>
        private static readonly string XML_ROOT = "Grids";
        private static readonly string XML_GRID = "Grid";
        private static readonly string XML_GRID_COLUMN = "Column";
        private static readonly string XML_ATTR_ID = "id";
        private static readonly string XML_ATTR_COLUMN_WIDTH = "width";

        /// <summary>
        /// Backing store for TableData; SuspendTable and ResumeTable dereference it, so it must be
        /// set before either is called.
        /// </summary>
        protected DataTable table;

        /// <summary>
        /// Starts at -1, which is outside any row index.
        /// </summary>
        protected int bringIntoViewIndex;
        
        /// <summary>
        /// Grids start with no header and no row to bring into view.
        /// </summary>
        protected BaseGridModel() {
            Header = null;
            bringIntoViewIndex = -1;
        }

        /// <summary>
        /// Runs once per process before first use of the type, so saved widths are in memory before
        /// any grid calls RestoreGridColumnsWidth.
        /// </summary>
        static BaseGridModel() {
            DeserializeGridColumnsWidth();
        }
        
        public DataTable TableData {
            get { return table; }
            set { table = value; }
        }
        
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged,
        /// so assigning the same index again notifies again.
        /// </summary>
        public int BringIntoViewIndex {
            get { return bringIntoViewIndex; }
            set {
                bringIntoViewIndex = value;
                NotifyPropertyChanged("BringIntoViewIndex");
            }
        }

        /// <summary>
        /// Turns each command of a resource command group into a push button. Each button's command
        /// sends EXTRA_BUTTON_CLICK with this grid's Id and that command's RealCommandId. A missing
        /// group adds nothing, and a missing command is skipped.
        /// </summary>
        public void FillButtonsFromResource(string resId) {
            var commandsGroup = ResourcesManager.ResourcesData.GetCommandsGroup(resId);
            if (commandsGroup != null) {
                foreach (var commandResId in commandsGroup.Items) {
                    var item = ResourcesManager.ResourcesData.GetCommand(commandResId);
                    if (item != null) {
                        // The same localized header is used for both the button text and its
                        // tooltip.
                        var header = Localization.Provider.Utils.LocText(item.Header, "Braverio");
                        var button = new FontButtonModel() {
                            Header = header,
                            IconSymbol = item.IconSymbol,
                            Command = new ProcessCommandParams(ProcessMessages.EXTRA_BUTTON_CLICK, Id, (int)item.RealCommandId),
                            ButtonType = ButtonTypeEnum.Push,
                            ToolTipDefinition = new ToolTipDefinition(header)
                        };
                        AddAdditionalItem(button);
                    }
                }
            }
        }
        
        /// <summary>
        /// DataTable.BeginLoadData turns off notifications, index upkeep and constraint checks
        /// while rows are loaded; pair every call with ResumeTable.
        /// </summary>
        public void SuspendTable() {
            this.table.BeginLoadData();
        }

        /// <summary>
        /// EndLoadData turns checks back on and can throw a ConstraintException if the loaded rows
        /// break a constraint.
        /// </summary>
        public void ResumeTable() {
            this.table.EndLoadData();
        }
        
        /// <summary>
        /// Сохранение размеров столбцов таблицы
        /// </summary>
        /// <param name="columns">Коллекция столбцов таблицы</param>
        public void StoreGridColumnsWidth(ObservableCollection<DataGridColumn> columns) {
            // Для библиотечных данных не работает
            if (Id >= BaseGridModel.IDM_LIBRARY_CONTROL_FIRST && Id <= BaseGridModel.IDM_LIBRARY_CONTROL_LAST) {
                return;
            }
            // Set before the widths are recorded; SerializeGridColumnsWidth does nothing while
            // this flag is false.
            _columnWidthChanged = true;
            
            Dictionary<string, double> widths = new Dictionary<string, double>();
            // A fresh dictionary replaces the grid's entry, so widths of columns no longer present
            // are dropped rather than kept.
            _columnsWidth[Id] = widths;
            foreach (var column in columns) {
                // Keyed by the header text, so two columns with the same header share one entry
                // and the last one wins. Widths are stored after DescaleValue and converted back
                // with ScaleValue when restored.
                widths[column.Header.ToString()] = ScaleHelper.DescaleValue(column.ActualWidth);
            }
        }

        /// <summary>
        /// Установка размеров сстолбцов таблицы
        /// </summary>
        /// <param name="columns">Коллекция столбцов таблицы</param>
        public void RestoreGridColumnsWidth(ObservableCollection<DataGridColumn> columns) {
            // A grid with no saved entry keeps all its current widths, and columns whose header
            // has no saved width are left as they are.
            if (_columnsWidth.ContainsKey(Id)) {
                var widths = _columnsWidth[Id];
                foreach (var column in columns) {
                    var columnName = column.Header.ToString();
                    if (widths.ContainsKey(columnName)) {
                        // The double is turned into an absolute pixel DataGridLength; for example,
                        // a stored 100 becomes ScaleValue(100) pixels.
                        column.Width = (DataGridLength) ScaleHelper.ScaleValue(widths[columnName]);
                    }
                }
            }
        }
        
        /// <summary>
        /// Сериализация ширины столбцов
        /// </summary>
        public static void SerializeGridColumnsWidth() {
            // Avoids rewriting the file when no grid has stored widths since start-up.
            if (!_columnWidthChanged) {
                return;
            }
            
            try {
                // Creates the config directory first, because the XmlTextWriter cannot create the
                // file in a missing directory.
                if (!Directory.Exists(FilePath.UiConfigDirectory)) {
                    Directory.CreateDirectory(FilePath.UiConfigDirectory);
                }
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement(XML_ROOT);
                doc.AppendChild(root);
                // Writes every grid in the table, including grids loaded from the file at start-up
                // that were never stored again in this session.
                foreach (var id in _columnsWidth) {
                    var grid = doc.CreateElement(XML_GRID);
                    grid.SetAttribute(XML_ATTR_ID, id.Key.ToString());
                    foreach (var w in id.Value) {
                        var col = doc.CreateElement(XML_GRID_COLUMN);
                        col.SetAttribute(XML_ATTR_ID, w.Key);
                        // Invariant culture keeps the decimal point, so 120.5 is written as
                        // "120.5" whatever the user's locale is, matching the parse in
                        // DeserializeGridColumnsWidth.
                        col.SetAttribute(XML_ATTR_COLUMN_WIDTH, w.Value.ToString(CultureInfo.InvariantCulture));
                        grid.AppendChild(col);
                    }
                    root.AppendChild(grid);
                }
                // The previous file is backed up before it is overwritten, so it can be put back
                // if the new one fails to read.
                FilePath.MakeBackup(FilePath.GridColumnsWidthFileName);
                using (XmlTextWriter writer = new XmlTextWriter(FilePath.GridColumnsWidthFileName, Encoding.UTF8)) {
                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 4;
                    doc.Save(writer);
                }
                // The check reads the new file back into the same static table. On success the
                // backup is deleted; on failure the backup is restored.
                if (DeserializeGridColumnsWidth()) {
                    // если при проверочной десериализации что-то пошло не так, восстаналиваем конфиг
                    FilePath.DeleteBackup(FilePath.GridColumnsWidthFileName);
                }
                else {
                    FilePath.RestoreBackup(FilePath.GridColumnsWidthFileName);
                }
            }
            catch (Exception ex) {
                // Errors are always logged; a message box appears only in prerelease builds
                // outside test mode.
                Logger.Instance.Log(TraceEventType.Error, "Serialization failed: " + ex.Message + ", file: " + GuiSettings.FilePath.GridColumnsWidthFileName);
                if (GuiSettings.ProductInfo.IsPrerelease && !GuiSettings.ProductInfo.IsTestMode) {
                    FilePath.ShowConfigErrorMessage(FilePath.SaveErrorCaption, FilePath.GridColumnsWidthFileName, ex.Message);
                }
            }
        }
        
        /// <summary>
        /// Десериализация ширины столбцов
        /// </summary>
        private static bool DeserializeGridColumnsWidth() {
            try {
                // With no file the method returns false and leaves the table untouched.
                if (File.Exists(FilePath.GridColumnsWidthFileName)) {
                    XmlDocument doc = new XmlDocument();
                    using (FileStream fs = File.OpenRead(FilePath.GridColumnsWidthFileName)) {
                        doc.Load(fs);
                    }
                    XmlElement root = doc.DocumentElement;
                    if (root != null) {
                        // Only child elements named Grid that carry an id are read; anything else
                        // under the root is ignored.
                        foreach (XmlElement node in root.ChildNodes.OfType<XmlElement>()) {
                            if (string.CompareOrdinal(node.LocalName, XML_GRID) == 0 && node.HasAttribute(XML_ATTR_ID)) {
                                // A non-numeric or negative id makes Convert.ToUInt32 throw, which
                                // leads into the catch block below.
                                var id = Convert.ToUInt32(node.Attributes[XML_ATTR_ID].Value);
                                var widths = new Dictionary<string, double>();
                                // Replaces the entry for this id only; entries for other ids,
                                // including ones stored in this session, stay in the table.
                                _columnsWidth[id] = widths;
                                foreach (XmlElement child in node.ChildNodes) {
                                    // Columns missing either the id or the width attribute are
                                    // skipped without error.
                                    if (child.HasAttribute(XML_ATTR_ID) && child.HasAttribute(XML_ATTR_COLUMN_WIDTH)) {
                                        var columnName = child.Attributes[XML_ATTR_ID].Value;
                                        double columnWidth = Convert.ToDouble(child.Attributes[XML_ATTR_COLUMN_WIDTH].Value, CultureInfo.InvariantCulture);
                                        widths[columnName] = columnWidth;
                                    }
                                }
                            }
                        }
                    }
                    // Returns true whenever the file was parsed, even when it holds no grids.
                    return true;
                }
            }
            catch (Exception ex) {
                Logger.Instance.Log(TraceEventType.Error, "Deserialization failed: " + ex.Message + ", file: " + GuiSettings.FilePath.GridColumnsWidthFileName);
                if (GuiSettings.ProductInfo.IsPrerelease && !GuiSettings.ProductInfo.IsTestMode) {
                    FilePath.ShowConfigErrorMessage(FilePath.LoadErrorCaption, FilePath.GridColumnsWidthFileName, ex.Message);
                }
                // After any read error the file is deleted, so the next start begins with no saved
                // widths. Entries read before the error stay in memory.
                if (File.Exists(GuiSettings.FilePath.GridColumnsWidthFileName)) {
                    File.Delete(FilePath.GridColumnsWidthFileName);
                }
            }
            return false;
        }
    }
}
