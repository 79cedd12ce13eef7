/*
 * Routes UI-customization commands, chosen by a command's string and numeric parameters, to the
 * right action: entering or leaving customize mode, undo and redo, ribbon settings, and saving,
 * loading or resetting the user's interface configuration. A configuration is kept as a zip
 * archive of configuration files. Save packs each known file into a named entry. Load checks the
 * archive's version entry and which entries exist to decide which options it offers, then extracts
 * the chosen parts and has every layout manager reapply them. The undo operation classes take a
 * snapshot before a change (AddUndo) and after it (AddRedo), and Undo and Redo reapply the
 * matching snapshot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Interop;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.ContextPanel;
using GuiElements.Dialogs.CustomDialogs;
using GuiElements.Dialogs.Messages;
using GuiElements.GuiSettings;
using GuiElements.LayoutManager;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using static GuiElements.Properties.Internal;
using GuiElements.ToolBarTray;
using GuiElements.ToolBarTray.Model;
using GuiElements.Trees.DocTemplateTree;
using GuiResources;
using GuiUtils.Test.Extentions;

namespace GuiElements.UICustomization
{
    using Utils = GuiElements.Localization.Provider.Utils;
    using LayoutManager = GuiElements.LayoutManager.LayoutManager;

    public static class UICustomization
    {
        public const int KsetVersion = 1;
        /// <summary>
        /// Starts expanded; only the ExpandBasement command toggles it.
        /// </summary>
        private static bool _isRibbonBasementExpanded = true;

        /// <summary>
        /// Holds no state of its own and reads the mode from ResourcesManager, so ChangeRibbonRows
        /// records undo steps only while ResourcesManager reports customize mode.
        /// </summary>
        public static bool IsCustomizeMode
        {
            get => ResourcesManager.IsCustomizeMode;
        }

        public static bool IsRibbonBasementExpanded
        {
            get => _isRibbonBasementExpanded;
            // The setter raises no notification, so callers must refresh the UI themselves, as
            // ExpandBasement does with ResourcesManager.UpdateUI right after toggling.
            set
            {
                if (_isRibbonBasementExpanded != value)
                {
                    _isRibbonBasementExpanded = value;
                }
            }
        }

        /// <summary>
        /// Any one of five command names takes the customization branch, and WParam alone then
        /// picks the action. So a save command name with a WParam meaning Undo performs Undo. Two
        /// other names handle selector position and tray rows, and any other SParam is ignored.
        /// </summary>
        public static void CommandExecuted(CommandParams cmd, LayoutManager layoutManager)
        {
            if (string.CompareOrdinal(cmd.SParam, UILayerCommands.CMUN_UI_CUSTOMIZATION) == 0 ||
                string.CompareOrdinal(cmd.SParam, UILayerCommands.CMUN_UI_CUSTOMIZE) == 0 ||
                string.CompareOrdinal(cmd.SParam, UILayerCommands.CMUN_SAVE_UI_CONFIGURATION) == 0 ||
                string.CompareOrdinal(cmd.SParam, UILayerCommands.CMUN_LOAD_UI_CONFIGURATION) == 0 ||
                string.CompareOrdinal(cmd.SParam, UILayerCommands.CMUN_RESET_UI_CONFIGURATION) == 0)
            {
                // WParam is cast straight to the enum, and a value that matches no case does
                // nothing.
                switch ((UICustomizeEnum)cmd.WParam)
                {
                    case UICustomizeEnum.Enter:
                        GuiCommands.UICustomizingEvent.Execute(true,
                            layoutManager.Id);
                        break;

                    case UICustomizeEnum.Exit:
                        GuiCommands.UICustomizingEvent.Execute(false,
                            layoutManager.Id);
                        break;

                    case UICustomizeEnum.Undo:
                        UndoStack.Undo();
                        break;

                    case UICustomizeEnum.Redo:
                        UndoStack.Redo();
                        break;

                    case UICustomizeEnum.Save:
                        Save(layoutManager);
                        break;

                    case UICustomizeEnum.Load:
                        Load(layoutManager);
                        break;

                    case UICustomizeEnum.Reset:
                        Reset(layoutManager);
                        break;

                    // The layout manager applies its customization first, then the shared
                    // resources are applied, and only then is the event raised that leaves
                    // customize mode.
                    case UICustomizeEnum.ApplyAndExit:
                        layoutManager.ApplyCustomization();
                        ResourcesManager.ApplyCustomization();
                        GuiCommands.UICustomizingEvent.Execute(false,
                            layoutManager.Id);
                        break;

                    // Flips the flag and then calls UpdateUI, because the setter does not refresh
                    // the ribbon.
                    case UICustomizeEnum.ExpandBasement:
                        IsRibbonBasementExpanded = !IsRibbonBasementExpanded;
                        ResourcesManager.UpdateUI();
                        break;
                }
            }
            else if (string.CompareOrdinal(cmd.SParam, UILayerCommands.CMUN_SET_SELECTOR_POSITION) == 0)
            {
                // The position is stored per base document type of the current data context, so
                // other document types keep their own selector position.
                ResourcesManager.ResourcesData.SetRibbonSelectorPosition(layoutManager.CurrentDataContext.BaseDocType, (SetSelectorPositionEnum)cmd.WParam);
                ResourcesManager.UpdateUI();
            }
            else if (string.CompareOrdinal(cmd.SParam, UILayerCommands.CMUN_TRAY_ROWS) == 0)
            {
                // WParam is used as the new row count for the tool bar tray of the current data
                // context, and undo is recorded only in customize mode.
                ChangeRibbonRows(layoutManager.CurrentDataContext.ToolBarTrayModel.Id, (int)cmd.WParam);
            }
        }

        /// <summary>
        /// Sets the ribbon's row count; in customizing mode the change is recorded for undo.
        /// </summary>
        public static void ChangeRibbonRows(string ribbonId, int rowsCount)
        {
            // The operation stays null outside customize mode, so such changes are not undoable.
            // AddUndo must run before RibbonRowsChange to read the old count, and AddRedo after it
            // to read the new one. For example, going from 2 rows to 3 stores 2 for undo and 3 for
            // redo, and only then is the operation pushed.
            RibbonRowsChangedOperation operation = null;
            if (IsCustomizeMode)
            {
                operation = new RibbonRowsChangedOperation(ribbonId);
                operation.AddUndo();
            }
            ResourcesManager.RibbonRowsChange(ribbonId, rowsCount);
            if (operation != null)
            {
                operation.AddRedo();
                UndoStack.Add(operation);
            }
        }

        /// <summary>
        /// Asks which parts to reset and resets only the ticked ones. A cancelled dialog changes
        /// nothing. Any exception ends the reset with a failure message, and steps already done
        /// stay done.
        /// </summary>
        public static void Reset(LayoutManager layoutManager)
        {
            try
            {
                var dlg = new UICustomizingMessageDlg(UICustomizingMessageDlg.DlgType.Reset);
                // The chrome window's handle is passed to the dialog as its owner window.
                var wih = new WindowInteropHelper(layoutManager.ChromeWnd);
                if (dlg.ShowDialog(wih.Handle) == Dialogs.BaseDialogControls.Buttons.Positive)
                {
                    // If GetData returns anything other than this list type, options is null, the
                    // first Contains call throws, and the catch below reports the failure.
                    var options = dlg.GetData() as List<UICustomizingMessageDlg.ResultOptions>;
                    if (options.Contains(UICustomizingMessageDlg.ResultOptions.Ribbon))
                    {
                        // Every other layout manager is reset first and the one that issued the
                        // command last, the same order Load uses when it applies layouts.
                        foreach (var currentLayoutManager in LayoutManager.AllLayoutManagers.Values)
                        {
                            if (currentLayoutManager.Id != layoutManager.Id)
                            {
                                currentLayoutManager.ResetCustomization();
                                currentLayoutManager.ResetHubColumnsWidth();
                            }
                        }

                        layoutManager.ResetCustomization();
                        layoutManager.ResetHubColumnsWidth();
                        ResourcesManager.ResetCustomizationRibbon();
                        // A ribbon reset also turns off remembering the latest commands and clears
                        // the list already kept.
                        Settings.SaveLatestCommand = false;
                        ToolBarSplitCommandModel.ResetLatestCommands();
                        // The icon type goes back to Monochrome and is applied to all windows
                        // through the static SetIconType.
                        Settings.IconType = IconTypeEnum.Monochrome;
                        LayoutManager.SetIconType(Settings.IconType, true);
                        // The panel settings file is deleted first, so it no longer exists when
                        // RestoreAllPanelSettings runs.
                        if (File.Exists(FilePath.PanelSettingsPath))
                        {
                            File.Delete(FilePath.PanelSettingsPath);
                        }
                        DataContext.RestoreAllPanelSettings();
                    }

                    // Each option is checked on its own, so the context panel is reset only when
                    // its option is ticked, even if Ribbon was also chosen.
                    if (options.Contains(UICustomizingMessageDlg.ResultOptions.ContextPanel))
                    {
                        ResourcesManager.ResetCustomizationContextPanel();
                    }

                    if (options.Contains(UICustomizingMessageDlg.ResultOptions.Shortcuts))
                    {
                        GuiSettings.GuiSettings.Instance.Shortcuts.Reset();
                    }

                    if (options.Contains(UICustomizingMessageDlg.ResultOptions.Templates))
                    {
                        TreeModel.Instance.ResetConfig();
                    }
                }
            }
            catch (Exception)
            {
                // Failures are reported in the message feed of the layout manager that issued the
                // command, not thrown to the caller.
                MessageFeedModel.Model(layoutManager.Id).Push(Utils.LocText(
                    Resources.Message_FailedResetConfiguration, "Braverio"));
            }
        }

        /// <summary>
        /// Writes the current configuration files into a zip archive the user picks. A cancelled
        /// dialog writes nothing. Any exception, for example a locked target file, becomes a
        /// failure message.
        /// </summary>
        public static void Save(LayoutManager layoutManager)
        {
            // Replaces any entry of the same name, because an archive opened in Update mode may
            // already hold entries from an earlier save. If the source file does not exist, the
            // old entry is still removed and nothing is added. Null or empty arguments skip the
            // entry entirely.
            void saveEntry(ZipArchive archive, string entryName, string filePath)
            {
                if (archive != null && !String.IsNullOrEmpty(entryName) && !String.IsNullOrEmpty(filePath))
                {
                    archive.GetEntry(entryName)?.Delete();

                    if(File.Exists(filePath))
                    {
                        archive.CreateEntryFromFile(filePath, entryName);
                    }
                }
            }

            try
            {
                var dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.Filter = Utils.LocText(Resources.Filter_BraverioUISettings, "Braverio");
                // The starting folder lies under the user's Personal folder and is created if
                // missing, so the dialog can open there.
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\WELLETEC\\Braverio-3D";

                if (!Directory.Exists(dlg.InitialDirectory))
                {
                    Directory.CreateDirectory(dlg.InitialDirectory);
                }

                if (dlg.TestableShowDialog(null) == System.Windows.Forms.DialogResult.OK)
                {
                    // The workspace, and the latest commands when that setting is on, are written
                    // to disk first so the files archived below hold the current state.
                    layoutManager.SaveWorkspace();

                    if (Settings.SaveLatestCommand)
                    {
                        ToolBarSplitCommandModel.SerializeLatestCommands();
                    }

                    // Update mode opens an existing file or creates a new one. Entries of an
                    // existing file that are not in the list below are kept.
                    using (var archive = ZipFile.Open(dlg.FileName, ZipArchiveMode.Update))
                    {
                        // The entry names are the ones Load looks up with GetEntry, so both
                        // methods must use the same names.
                        saveEntry(archive, ResourcesData_FileName, FilePath.ResourcesDataPath);
                        saveEntry(archive, Path_UILayoutConfig, FilePath.UILayoutConfigFilePath);
                        saveEntry(archive, Path_UIShortcuts, FilePath.ShortcutsFileName);
                        saveEntry(archive, Path_UIIconType, FilePath.IconTypeFileName);
                        saveEntry(archive, Path_UISaveLatestCommand, FilePath.SaveLatestCommandConfigFile);
                        saveEntry(archive, Path_LatestCommandsBin, FilePath.LatestCommandsBinFile);
                        saveEntry(archive, File_DocTemplateTreeConfig, FilePath.DocTemplateTreeConfigPath);
                        saveEntry(archive, Path_UIHubColumnsWidth, FilePath.HubColumnsWidthFileName);
                        saveEntry(archive, Path_UIPanelSettings, FilePath.PanelSettingsPath);

                        // Load reads a version entry from the archive and uses the versions found
                        // there to decide which options to offer.
                        ProductInfo.SaveVersion(archive);
                        ProductInfo.SaveBuildInfo(archive);
                    }

                    // Runs only after the using block has disposed the archive, which writes it to
                    // disk, so success is reported once the file is complete.
                    MessageFeedModel.Model(layoutManager.Id).Push(Utils.LocText(
                        Resources.Message_SuccessfullySaveConfiguration, "Braverio"));
                }
            }
            catch (Exception)
            {
                MessageFeedModel.Model(layoutManager.Id).Push(Utils.LocText(
                    Resources.Message_FailedSaveConfiguration, "Braverio"));
            }
        }

        /// <summary>
        /// Applies parts of a saved configuration archive. It reads the versions and checks which
        /// entries exist, lets the user choose among the parts that can be loaded, then extracts
        /// and applies each chosen part. A cancelled file dialog does nothing. Cancelling the
        /// option dialog reports a failure. Any exception reports a failure, and parts already
        /// applied stay applied.
        /// </summary>
        public static void Load(LayoutManager layoutManager)
        {
            try
            {
                using (var dlg = new System.Windows.Forms.OpenFileDialog())
                {
                    dlg.Filter = Utils.LocText(Resources.Filter_BraverioUISettings, "Braverio");
                    dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\WELLETEC\\Braverio-3D";

                    if (!Directory.Exists(dlg.InitialDirectory))
                    {
                        Directory.CreateDirectory(dlg.InitialDirectory);
                    }

                    // The current settings are written out before any archive file can overwrite
                    // them, whether or not the user goes on to pick a file.
                    Settings.Serialize();
                    if (dlg.TestableShowDialog(null) == System.Windows.Forms.DialogResult.OK)
                    {
                        ZipArchive zipArchive = null;
                        // The archive is opened in its own try block, so a file that is not a
                        // valid zip shows a warning dialog instead of the generic failure message.
                        // zipArchive then stays null and the block below is skipped.
                        try
                        {
                            zipArchive = ZipFile.OpenRead(dlg.FileName);
                        }
                        catch (Exception)
                        {
                            var wih = new WindowInteropHelper(layoutManager.ChromeWnd);
                            var warningDlg = new MessageDialogWarning(Utils.LocText(Resources.Dlg_FileNotRead_Caption, "Braverio"),
                                Localization.Provider.Utils.LocText(Resources.Error_ZipUIConfigurationNotRead, "Braverio"), "", "OK", "", -1);
                            warningDlg.ShowDialog(wih.Handle);
                        }

                        // A using statement on a null reference is allowed, and the if statement
                        // guards the body.
                        using (zipArchive)
                        if (zipArchive != null)
                        {
                            var resourcesData = zipArchive.GetEntry(ResourcesData_FileName);
                            var kpasUILayoutConfig = zipArchive.GetEntry(Path_UILayoutConfig);
                            var kpasUIShortcuts = zipArchive.GetEntry(Path_UIShortcuts);
                            var docTemplateTreeConfig = zipArchive.GetEntry(File_DocTemplateTreeConfig);
                            // A fixed folder under the system temp path holds the version file and
                            // the resources data. Files are extracted with overwrite, so leftovers
                            // from an earlier load are replaced.
                            var tempPath = Path.Combine(Path.GetTempPath(), "kset");
                            var resourcesDataTempPath = Path.Combine(tempPath, ResourcesData_FileName);

                            if (!Directory.Exists(tempPath))
                            {
                                Directory.CreateDirectory(tempPath);
                            }

                            // Both versions stay 0 when the archive has no version entry. Such an
                            // archive then has ContextPanel, Shortcuts and Templates disabled, and
                            // only Ribbon can be chosen, provided its entries exist.
                            int ksetVersion = 0, resourcesDataVersion = 0;
                            var versionFileEntry = zipArchive.GetEntry(File_Version);
                            if (versionFileEntry != null)
                            {
                                var path = Path.Combine(tempPath, File_Version);
                                versionFileEntry.ExtractToFile(path, true);
                                ksetVersion = ProductInfo.ReadUIVersion(tempPath, UIVersionEnum.kset);
                                resourcesDataVersion = ProductInfo.ReadUIVersion(tempPath, UIVersionEnum.resourcesData);
                            }

                            var dlgMessage = new UICustomizingMessageDlg(UICustomizingMessageDlg.DlgType.Load);
                            var wih = new WindowInteropHelper(layoutManager.ChromeWnd);

                            // For example, a resources data version of 1 disables context panel
                            // and shortcut loading even when those entries exist.
                            if (resourcesDataVersion < 2)
                            {
                                dlgMessage.DisableOption(UICustomizingMessageDlg.ResultOptions.ContextPanel);
                                dlgMessage.DisableOption(UICustomizingMessageDlg.ResultOptions.Shortcuts);
                            }

                            if(ksetVersion < 1)
                            {
                                dlgMessage.DisableOption(UICustomizingMessageDlg.ResultOptions.Templates);
                            }

                            // Options whose source entries are missing are disabled. Ribbon needs
                            // both the resources data and the layout config, and the context panel
                            // needs the resources data.
                            if (resourcesData == null)
                            {
                                dlgMessage.DisableOption(UICustomizingMessageDlg.ResultOptions.Ribbon);
                                dlgMessage.DisableOption(UICustomizingMessageDlg.ResultOptions.ContextPanel);
                            }

                            if (kpasUILayoutConfig == null)
                            {
                                dlgMessage.DisableOption(UICustomizingMessageDlg.ResultOptions.Ribbon);
                            }

                            if (kpasUIShortcuts == null)
                            {
                                dlgMessage.DisableOption(UICustomizingMessageDlg.ResultOptions.Shortcuts);
                            }

                            if (docTemplateTreeConfig == null)
                            {
                                dlgMessage.DisableOption(UICustomizingMessageDlg.ResultOptions.Templates);
                            }

                            // Any result other than the positive button ends with the failure
                            // message rather than a silent cancel.
                            if (dlgMessage.ShowDialog(wih.Handle) == Dialogs.BaseDialogControls.Buttons.Positive)
                            {
                                var options = dlgMessage.GetData() as List<UICustomizingMessageDlg.ResultOptions>;

                                if (!Directory.Exists(FilePath.UiConfigDirectory))
                                {
                                    Directory.CreateDirectory(FilePath.UiConfigDirectory);
                                }

                                // The resources data is extracted once to the temp folder when
                                // either Ribbon or ContextPanel is chosen, and both loaders read
                                // that same temp file.
                                if (options.Contains(UICustomizingMessageDlg.ResultOptions.Ribbon) ||
                                    options.Contains(UICustomizingMessageDlg.ResultOptions.ContextPanel))
                                {
                                    resourcesData?.ExtractToFile(resourcesDataTempPath, true);
                                }

                                if (options.Contains(UICustomizingMessageDlg.ResultOptions.Ribbon))
                                {
                                    // Each entry is extracted under the config directory by its
                                    // FullName, so an entry name that contains folders becomes a
                                    // relative path there.
                                    kpasUILayoutConfig.ExtractToFile(Path.Combine(FilePath.UiConfigDirectory, kpasUILayoutConfig.FullName), true);
                                    // Every layout manager loads the customized layout before the
                                    // hub column widths are extracted and before any layout is
                                    // applied.
                                    foreach (var currentLayoutManager in LayoutManager.AllLayoutManagers.Values)
                                    {
                                        currentLayoutManager.LoadCustomized();
                                    }
                                    var hubColumnsWidth = zipArchive.GetEntry(Path_UIHubColumnsWidth);
                                    if(hubColumnsWidth != null)
                                    {
                                        hubColumnsWidth.ExtractToFile(Path.Combine(FilePath.UiConfigDirectory, hubColumnsWidth.FullName), true);
                                    }
                                    // As in Reset, the other layout managers apply layout and
                                    // column widths first, and the one that issued the command
                                    // goes last.
                                    foreach (var currentLayoutManager in LayoutManager.AllLayoutManagers.Values)
                                    {
                                        if (currentLayoutManager.Id != layoutManager.Id)
                                        {
                                            currentLayoutManager.ApplyLayout();
                                            currentLayoutManager.LoadAndRestoreHubColumnsWidth();
                                        }
                                    }
                                    layoutManager.ApplyLayout();
                                    layoutManager.LoadAndRestoreHubColumnsWidth();
                                    ResourcesManager.LoadCustomizedRibbon(resourcesDataTempPath);

                                    var iconType = zipArchive.GetEntry(Path_UIIconType);
                                    if (iconType != null)
                                    {
                                        iconType.ExtractToFile(Path.Combine(FilePath.UiConfigDirectory, iconType.FullName), true);
                                        // Settings are read again from the extracted icon type
                                        // file, and the icon type is then applied to all windows.
                                        Settings.Deserialize();
                                        LayoutManager.SetIconType(Settings.IconType, true);
                                    }

                                    // The latest-commands data is extracted only when the archive
                                    // also holds the save-latest setting. After the settings are
                                    // read again, the commands are either restored or cleared,
                                    // depending on that setting.
                                    var saveLastCommand = zipArchive.GetEntry(Path_UISaveLatestCommand);
                                    if (saveLastCommand != null)
                                    {
                                        saveLastCommand.ExtractToFile(Path.Combine(FilePath.UiConfigDirectory, saveLastCommand.FullName), true);
                                        var latestCommandsBinFile = zipArchive.GetEntry(Path_LatestCommandsBin);
                                        if (latestCommandsBinFile != null)
                                        {
                                            latestCommandsBinFile.ExtractToFile(Path.Combine(FilePath.UiConfigDirectory, latestCommandsBinFile.FullName), true);
                                        }
                                        Settings.Deserialize();
                                        if (Settings.SaveLatestCommand)
                                        {
                                            ToolBarSplitCommandModel.DeserializeLatestCommands();
                                        }
                                        else
                                        {
                                            ToolBarSplitCommandModel.ResetLatestCommands();
                                        }
                                    }

                                    var panelSettings = zipArchive.GetEntry(Path_UIPanelSettings);
                                    if (panelSettings != null)
                                    {
                                        // The panel settings entry goes straight to
                                        // PanelSettingsPath, not to a path built from its entry
                                        // name, and open panels are then updated from it.
                                        panelSettings.ExtractToFile(FilePath.PanelSettingsPath, true);
                                        DataContext.UpdateAllPanelSettings();
                                    }

                                    // Apps are reloaded and the UI refreshed once, after every
                                    // ribbon-related part is in place.
                                    ResourcesManager.ReloadApps();
                                    ResourcesManager.UpdateUI();
                                }

                                if (options.Contains(UICustomizingMessageDlg.ResultOptions.ContextPanel))
                                {
                                    ResourcesManager.LoadCustomizedContextPanel(resourcesDataTempPath);
                                }

                                if (options.Contains(UICustomizingMessageDlg.ResultOptions.Shortcuts))
                                {
                                    // The shortcuts are imported from the extracted file, and the
                                    // main menu is told to rebuild so it shows them.
                                    kpasUIShortcuts.ExtractToFile(Path.Combine(FilePath.UiConfigDirectory, kpasUIShortcuts.FullName), true);
                                    GuiSettings.GuiSettings.Instance.Shortcuts.LoadImport();
                                    GuiCommands.ProcessMainMenuChanged.Execute();
                                }

                                if (options.Contains(UICustomizingMessageDlg.ResultOptions.Templates))
                                {
                                    // The template tree config is loaded with true right after its
                                    // file is written.
                                    docTemplateTreeConfig.ExtractToFile(Path.Combine(FilePath.UiConfigDirectory, docTemplateTreeConfig.FullName), true);
                                    TreeModel.Instance.LoadConfig(true);
                                }

                                // Reported only after every chosen part has been applied. An
                                // exception in any part skips this and reaches the outer catch.
                                MessageFeedModel.Model(layoutManager.Id).Push(Utils.LocText(
                                    Resources.Message_SuccessfullyAppliedConfiguration, "Braverio"));
                            }
                            else
                            {
                                MessageFeedModel.Model(layoutManager.Id).Push(Utils.LocText(
                                    Resources.Message_FailedApplyConfiguration, "Braverio"));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                MessageFeedModel.Model(layoutManager.Id).Push(Utils.LocText(
                    Resources.Message_FailedApplyConfiguration, "Braverio"));
            }
        }
    }

    /// <summary>
    /// Undoes context panel customizations by refilling the panel being customized with a stored
    /// description. Both setters store the result of Clone rather than the passed instance.
    /// </summary>
    internal class ContextPanelUndoOperation : UndoOperation
    {
        private ContextPanelDescription _undoPanel;
        private ContextPanelDescription _redoPanel;

        public ContextPanelUndoOperation()
            : base(UndoOperationType.ContextPanelChanged)
        {
        }

        public ContextPanelDescription UndoPanel
        {
            get => _undoPanel;
            set => _undoPanel = value.Clone();
        }

        public ContextPanelDescription RedoPanel
        {
            get => _redoPanel;
            set => _redoPanel = value.Clone();
        }

        public override void Undo()
        {
            DoOperation(UndoPanel);
        }

        public override void Redo()
        {
            DoOperation(RedoPanel);
        }

        /// <summary>
        /// Acts only while a customizing panel exists. Otherwise Undo and Redo do nothing, and the
        /// operation stays as it was.
        /// </summary>
        private void DoOperation(ContextPanelDescription description)
        {
            var customizingPanel = ContextPanel.ContextPanel.CustomizingPanel;
            if (customizingPanel != null)
            {
                ((ContextPanelModel)customizingPanel.DataContext).UndoFill(description);
            }
        }
    }

    /// <summary>
    /// Base for ribbon undo steps. It holds the layout manager and the tool bar set that was active
    /// when the step was made, plus a nested flag. Derived classes check that flag to skip
    /// restoring the active set and refreshing the UI when they run inside another operation, which
    /// then does both once.
    /// </summary>
    internal abstract class RibbonUndoOperation : UndoOperation
    {
        private bool _isNestedOperation = false;

        public RibbonUndoOperation(UndoOperationType type)
            : base(type)
        {
        }

        public LayoutManager LayoutManager { get; set; }

        public string ActiveToolBarSetId { get; set; }

        /// <summary>
        /// AddToolBarOperation sets this to true on its inner layout operations, so they do not
        /// refresh on their own.
        /// </summary>
        public bool IsNestedOperation
        {
            get => _isNestedOperation;
            set 
            { 
                _isNestedOperation = value;
            }
        }

        public void UpdateLayoutData()
        {
            // Does nothing when no layout manager was set.
            LayoutManager?.UpdateLayoutData();
        }

        /// <summary>
        /// Makes the set where the change happened active again, so the user sees the undone or
        /// redone change. It is skipped when no manager or set id was recorded.
        /// </summary>
        protected void RestoreActiveRibbonSet()
        {
            if (LayoutManager != null && !string.IsNullOrEmpty(ActiveToolBarSetId))
            {
                LayoutManager.CurrentDataContext.ToolBarTrayModel.ActiveSetId = ActiveToolBarSetId;
            }
        }
    }

    /// <summary>
    /// Records one tool bar's description before and after a change, by id, and writes back the
    /// matching snapshot.
    /// </summary>
    internal class ToolBarChangedOperation : RibbonUndoOperation
    {
        private readonly string _id;
        private ToolBarDescription _undoDescription;
        private ToolBarDescription _redoDescription;

        public ToolBarChangedOperation(string id, LayoutManager layoutManager)
            : base(UndoOperationType.ToolBarChanged)
        {
            _id = id;
            LayoutManager = layoutManager;
            // The set active at construction is the one RestoreActiveRibbonSet later makes active
            // again.
            ActiveToolBarSetId = LayoutManager?.CurrentDataContext.LastActiveToolBarSetId;
        }

        /// <summary>
        /// Must be called before the change. If no tool bar has this id, the undo snapshot stays
        /// null and Undo passes null to Update.
        /// </summary>
        public void AddUndo()
        {
            var toolBar = ResourcesManager.ResourcesData.GetToolBar(_id);
            if (toolBar != null)
            {
                _undoDescription = toolBar.Clone();
            }
        }

        public void AddRedo()
        {
            var toolBar = ResourcesManager.ResourcesData.GetToolBar(_id);
            if (toolBar != null)
            {
                _redoDescription = toolBar.Clone();
            }
        }

        public override void Undo()
        {
            DoOperation(_undoDescription);
        }

        public override void Redo()
        {
            DoOperation(_redoDescription);
        }

        private void DoOperation(ToolBarDescription description)
        {
            // A tool bar that no longer exists is skipped, but when not nested the active set is
            // still restored and the UI refreshed.
            ResourcesManager.ResourcesData.GetToolBar(_id)?.Update(description);
            if(!IsNestedOperation)
            {
                RestoreActiveRibbonSet();
                ResourcesManager.UpdateUI();
            }
        }
    }

    /// <summary>
    /// Records a tray's row count before and after a change. Undo and Redo set the stored count
    /// directly, without restoring the active set and without checking the nested flag.
    /// </summary>
    internal class RibbonRowsChangedOperation : RibbonUndoOperation
    {
        public string _ribbonId;
        private int _undoRow;
        private int _redoRow;

        public RibbonRowsChangedOperation(string ribbonId)
            : base(UndoOperationType.RibbonRowsChanged)
        {
            _ribbonId = ribbonId;
        }

        /// <summary>
        /// Reads RowsCount of the tray with this id, so the tray must exist when AddUndo and
        /// AddRedo run.
        /// </summary>
        public void AddUndo()
        {
            _undoRow = ResourcesManager.ResourcesData.GetToolBarTray(_ribbonId).RowsCount;
        }

        public void AddRedo()
        {
            _redoRow = ResourcesManager.ResourcesData.GetToolBarTray(_ribbonId).RowsCount;
        }

        public override void Undo()
        {
            ResourcesManager.RibbonRowsChange(_ribbonId, _undoRow);
        }

        public override void Redo()
        {
            ResourcesManager.RibbonRowsChange(_ribbonId, _redoRow);
        }
    }

    /// <summary>
    /// Records a layout object's custom parameters and extended data before and after a change. It
    /// stores whatever the properties return and calls no Clone, unlike ToolBarChangedOperation.
    /// </summary>
    internal class ToolBarLayoutOperation : RibbonUndoOperation
    {
        private readonly string _layoutId;
        private Common.LayoutParameters _undoLayoutParams;
        private Common.LayoutParameters _redoLayoutParams;
        private object[] _undoExtendedData;
        private object[] _redoExtendedData;

        public ToolBarLayoutOperation(LayoutManager layoutManager, string layoutId, bool isNested = false)
            : base(UndoOperationType.ToolBarLayoutChanged)
        {
            // Fields are set only for a non-null manager and a non-empty id. Otherwise the manager
            // stays null, and DoOperation's null-conditional lookup then finds no object and does
            // nothing.
            if (layoutManager != null && !string.IsNullOrEmpty(layoutId))
            {
                _layoutId = layoutId;
                IsNestedOperation = isNested;
                LayoutManager = layoutManager;
                ActiveToolBarSetId = layoutManager.CurrentDataContext.LastActiveToolBarSetId;
            }
        }

        public void AddUndo()
        {
            var layoutObject = LayoutManager.LayoutData.GetLayoutObject(_layoutId);
            if (layoutObject != null)
            {
                _undoLayoutParams = layoutObject.CustomLayoutParameters;
                _undoExtendedData = layoutObject.ExtendedData;
            }
        }

        public void AddRedo()
        {
            var layoutObject = LayoutManager.LayoutData.GetLayoutObject(_layoutId);
            if(layoutObject != null)
            {
                _redoLayoutParams = layoutObject.CustomLayoutParameters;
                _redoExtendedData = layoutObject.ExtendedData;
            }
        }

        public override void Undo()
        {
            DoOperation(_undoLayoutParams, _undoExtendedData);
        }

        public override void Redo()
        {
            DoOperation(_redoLayoutParams, _redoExtendedData);
        }

        private void DoOperation(Common.LayoutParameters layoutParams, object[] extestedData)
        {
            // The layout object is looked up again on each call, so a layout object that no longer
            // exists is skipped without error.
            var layoutObject = LayoutManager?.LayoutData?.GetLayoutObject(_layoutId);
            if (layoutObject != null)
            {
                layoutObject.CustomLayoutParameters = layoutParams;
                layoutObject.ExtendedData = extestedData;
                if (!IsNestedOperation)
                {
                    RestoreActiveRibbonSet();
                    ResourcesManager.UpdateUI();
                }
            }
        }
    }

    /// <summary>
    /// Undoes the adding of a tool bar to a set. Undo removes the stored tool bar and then restores
    /// the set layout captured before the add. Redo adds it back and then restores the layout
    /// captured after the add.
    /// </summary>
    internal class AddToolBarOperation : RibbonUndoOperation
    {
        private readonly string _setId;
        private readonly ToolBarDescription _toolBarDescription;

        private ToolBarSetLayoutOperation _undoLayoutOperation;
        private ToolBarSetLayoutOperation _redoLayoutOperation;

        public AddToolBarOperation(string setId, ToolBarDescription toolBarDescription, LayoutManager layoutManager)
            : base(UndoOperationType.AddToolBarOperation)
        {
            // With a missing set id, description or manager, every field stays at its default, and
            // Undo and Redo pass null or empty values on to ResourcesManager.
            if (!string.IsNullOrEmpty(setId) && toolBarDescription != null && layoutManager != null)
            {
                LayoutManager = layoutManager;
                ActiveToolBarSetId = layoutManager?.CurrentDataContext?.LastActiveToolBarSetId;
                _toolBarDescription = toolBarDescription.Clone();
                _setId = setId;
            }
        }

        public void AddUndo()
        {
            // The inner set-layout snapshot is nested, so it does not refresh the UI on its own,
            // and Undo refreshes once at the end.
            _undoLayoutOperation = new ToolBarSetLayoutOperation(LayoutManager);
            _undoLayoutOperation.IsNestedOperation = true;
            _undoLayoutOperation.AddUndo();
        }

        /// <summary>
        /// Calls AddUndo on a second layout operation. Its snapshot is of the state after the add,
        /// and Redo restores it by calling that operation's Undo.
        /// </summary>
        public void AddRedo()
        {
            _redoLayoutOperation = new ToolBarSetLayoutOperation(LayoutManager);
            _redoLayoutOperation.IsNestedOperation = true;
            _redoLayoutOperation.AddUndo();
        }

        public override void Undo()
        {
            ResourcesManager.Customizing_RemoveToolBar(_setId, _toolBarDescription?.Id, LayoutManager);
            _undoLayoutOperation?.Undo();
            // Runs after both removal and layout restore, so the UI is refreshed once with the
            // final state.
            RestoreActiveRibbonSet();
            ResourcesManager.UpdateUI();
        }

        public override void Redo()
        {
            ResourcesManager.Customizing_AddToolBar(_setId, _toolBarDescription, LayoutManager);
            _redoLayoutOperation?.Undo();
            RestoreActiveRibbonSet();
            ResourcesManager.UpdateUI();
        }
    }
}
