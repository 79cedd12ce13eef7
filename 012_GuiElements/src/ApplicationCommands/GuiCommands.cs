/*
 * Hands out one shared command object per CommandId through static properties and lets other code
 * subscribe to what those commands do through Bind and Unbind methods. A property calls
 * GetCommand, which builds the instance on first request through CreateCommand and caches it in
 * _internalCommands under a lock. For the command classes defined below, Execute forwards its
 * argument to a static OnCommand event, so handlers bound through GuiCommands run no matter which
 * instance is executed, and exceptions they throw are swallowed. Those classes report CanExecute
 * as true and pass CanExecuteChanged subscriptions through to CommandManager.RequerySuggested.
 */
using GuiThemes;
using GuiThemes.Commands;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.ContextPanel;
using GuiElements.DocumentTree;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.UICustomization;
using System;
using System.Windows;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    /// <summary>
    /// The properties, the CommandId values and the CreateCommand switch must stay in step: a
    /// property whose id has no case in CreateCommand returns null.
    /// </summary>
    public static class GuiCommands
    {
        /// <summary>
        /// Typed as ICommand, so callers reach only Execute(object); the slot holds a HelpCommand
        /// built on first access.
        /// </summary>
        public static ICommand Help { get { return GetCommand(CommandId.Help); } }


        /// <summary>
        /// The as cast exposes Execute(IntPtr, object), so a caller can pass a parent window
        /// handle; it would yield null only if the slot held another type, and CreateCommand stores
        /// a DialogHelpCommand for this id.
        /// </summary>
        public static DialogHelpCommand DialogHelp { get { return GetCommand(CommandId.DialogHelp) as DialogHelpCommand; } }


        /// <summary>
        /// Typed access matters here because DialogOpeningCommand raises its event only from
        /// Execute(string); its Execute(object) does nothing.
        /// </summary>
        public static DialogOpeningCommand DialogOpening { get { return GetCommand(CommandId.DialogOpening) as DialogOpeningCommand; } }


        /// <summary>
        /// Same as DialogOpening: only Execute(string, string) raises the event, so callers need
        /// this typed property rather than ICommand.
        /// </summary>
        public static DialogClosedCommand DialogClosed { get { return GetCommand(CommandId.DialogClosed) as DialogClosedCommand; } }


        public static ICommand AppWindowActivated { get { return GetCommand(CommandId.AppWindowActivated); } }


        public static ICommand AppWindowEnabled { get { return GetCommand(CommandId.AppWindowEnabled); } }


        public static ICommand AuxPanelLoaded { get { return GetCommand(CommandId.AuxPanelLoaded); } }


        public static ICommand OpenExternalWindow { get { return GetCommand(CommandId.OpenExternalWindow); } }


        public static ICommand MoveToAnotherWindow { get { return GetCommand(CommandId.MoveToAnotherWindow); } }


        public static ICommand TransparentTreeCmd { get { return GetCommand(CommandId.TransparentTreeCmd); } }


        public static ICommand TransparentTreeEnabledCmd { get { return GetCommand(CommandId.TransparentTreeEnabled); } }


        public static ICommand ChangeHighlight { get { return GetCommand(CommandId.ChangeHighLight); } }


        public static ICommand KeyboardSettings { get { return GetCommand(CommandId.KeyboardSettings); } }

        public static ProcessMainMenuChangedCommand ProcessMainMenuChanged { get { return GetCommand(CommandId.ProcessMainMenuChanged) as ProcessMainMenuChangedCommand; } }



        /// <summary>
        /// The property and its type share the name LicenseCommand; C# lets LicenseCommand.X reach
        /// the type's static members as well, which BindOnLicenseSettingsEvent relies on.
        /// </summary>
        public static LicenseCommand LicenseCommand { get { return GetCommand(CommandId.LicenseSettings) as LicenseCommand; } }



        public static ICommand TreeWndClosed { get { return GetCommand(CommandId.TreeWndClosed); } }


        public static ICommand TreeFilterOnOff { get { return GetCommand(CommandId.TreeFilterOnOff); } }


        public static ICommand ChangeTheme { get { return GetCommand(CommandId.ChangeTheme); } }


        public static ICommand ChangeScale { get { return GetCommand(CommandId.ChangeScale); } }


        public static ICommand NewDocTemplate { get { return GetCommand(CommandId.NewDocTemplate); } }


        /// <summary>
        /// Unlike its neighbours this slot holds a plain WPF RoutedUICommand, so it has no
        /// OnCommand event and no Bind method here; see CreateCommand.
        /// </summary>
        public static ICommand ExecuteCommand { get { return GetCommand(CommandId.ExecuteCommand); } }


        /// <summary>
        /// The slot holds a ContextPanelStyleChangeCommand, which is internal, so callers outside
        /// this assembly see only ICommand, whose Execute(object) does nothing for this class.
        /// </summary>
        public static ICommand ContextPanelChangedStyle { get { return GetCommand(CommandId.ContextPanelChangeStyle); } }


        /// <summary>
        /// The slot holds a DocumentPreviewRequestCommand; outside this assembly only
        /// Execute(object) is reachable, and it converts the parameter with Convert.ToInt32.
        /// </summary>
        public static ICommand DocumentPreviewRequest { get { return GetCommand(CommandId.DocumentPreviewRequest); } }


        public static ICommand DragDropRequest { get { return GetCommand(CommandId.DragDropRequest); } }


        public static ICommand QuickPanelLoaded { get { return GetCommand(CommandId.QuickPanelLoaded); } }

        public static ICommand ChangeNewDocTab { get { return GetCommand(CommandId.ChangeNewDocTab); } }


        public static ICommand ClosePopup { get { return GetCommand(CommandId.ClosePopup); } }


        public static ICommand GoToVariable { get { return GetCommand(CommandId.GoToVariable); } }


        public static ICommand ClearWorkareaChanged { get { return GetCommand(CommandId.ClearWorkareaChanged); } }


        public static ICommand PropTreeModeChanged { get { return GetCommand(CommandId.PropTreeModeChanged); } }


        public static ICommand PropTreeNodeCalcChanged { get { return GetCommand(CommandId.PropTreeNodeCalcChanged); } }


        public static ICommand PropTreeNodeCompChanged { get { return GetCommand(CommandId.PropTreeNodeCompChanged); } }


        public static ICommand PropTreeNodeSpecDescrChanged { get { return GetCommand(CommandId.PropTreeNodeSpecDescrChanged); } }


        public static ICommand PropTreeNodeVisibilityChanged { get { return GetCommand(CommandId.PropTreeNodeVisibilityChanged); } }


        public static ICommand PropTreeDesignationActivated { get { return GetCommand(CommandId.PropTreeDesignationActivated); } }


        public static ICommand PropTreeDesignationCommited { get { return GetCommand(CommandId.PropTreeDesignationCommited); } }


        public static ICommand PropTreeDesignationBtnClicked { get { return GetCommand(CommandId.PropTreeDesignationBtnClicked); } }
        /// <summary>
        /// Each Bind method attaches to a static event on the command type, so it creates no
        /// instance and works whether or not the command has been requested yet. Binding the same
        /// delegate twice makes it run twice per Execute.
        /// </summary>
        public static void BindOnHelpEvent(Action<uint> hlpevent)
        {
            HelpCommand.OnCommand += hlpevent;
        }

        /// <summary>
        /// Handlers receive the parent window handle, IntPtr.Zero when Execute(object) was used,
        /// and the parameter converted with Convert.ToUInt32.
        /// </summary>
        public static void BindOnDialogHelpEvent(Action<IntPtr, uint> hlpevent)
        {
            DialogHelpCommand.OnCommand += hlpevent;
        }

        /// <summary>
        /// Handlers run only when DialogClosedCommand.Execute(string, string) is called; the
        /// ICommand Execute path never raises this event.
        /// </summary>
        public static void BindOnDialogClosedEvent(Action<string, string> ev)
        {
            DialogClosedCommand.OnCommand += ev;
        }

        /// <summary>
        /// Handlers run only from DialogOpeningCommand.Execute(string); a null dialog name throws
        /// inside Execute and reaches no handler.
        /// </summary>
        public static void BindOnDialogOpeningEvent(Action<string> ev)
        {
            DialogOpeningCommand.OnCommand += ev;
        }

        public static void BindOnAppWindowActivatedEvent(Action<Window, bool> ev)
        {
            AppWindowActivatedCommand.OnCommand += ev;
        }

        public static void BindOnAppWindowEnabledEvent(Action<Window, bool> ev)
        {
            AppWindowEnabledCommand.OnCommand += ev;
        }

        public static void BindOnAuxPanelLoadedEvent(Action<int, int, int, int> ev)
        {
            AuxPanelLoadedCommand.OnCommand += ev;
        }

        public static void BindOnOpenExternalWindowEvent(Action<Window, int, bool, double, double, double, double> ev)
        {
            OpenExternalWindowCommand.OnCommand += ev;
        }

        public static void BindOnMoveToAnotherWindowCommand(Action<Window, Window, int, int> ev)
        {
            MoveToAnotherWindowCommand.OnCommand += ev;
        }

        public static void BindOnTransparentTreeCmdEvent(Action<TransparentTreeToolBarEventArgs> ev)
        {
            TransparentTreeCommand.OnCommand += ev;
        }

        public static void BindOnTransparentTreeEnabledEvent(Action<TreeID> handler)
        {
            TransparentTreeEnabledCommand.OnCommand += handler;
        }

        public static void BindOnChangeHighlightEvent(Action<HighlightColorEnum> handler)
        {
            ChangeHighlightCommand.OnCommand += handler;
        }

        public static void BindOnKeyboardSettingsEvent(Action handler)
        {
            KeyboardSettingsCommand.OnCommand += handler;
        }

        public static void BindOnProcessMainMenuChangedEvent(Action handler)
        {
            ProcessMainMenuChangedCommand.OnCommand += handler;
        }

        /// <summary>
        /// Both LicenseCommand.OnCommand and LicenseCommand.LicenseCommandEnum resolve to the type,
        /// not to the property of the same name, under the C# rule for members named like their
        /// type.
        /// </summary>
        public static void BindOnLicenseSettingsEvent(Action<LicenseCommand.LicenseCommandEnum> handler)
        {
            LicenseCommand.OnCommand += handler;
        }
        public static void BindOnChangeThemeEvent(Action<ThemeEnum> handler)
        {
            ChangeThemeCommand.OnCommand += handler;
        }

        public static void BindOnScaleChangeEvent(Action<ScaleModeEnum> handler)
        {
            ChangeScaleCommand.OnCommand += handler;
        }

        public static void BindOnTreeWndClosedEvent(Action<TreeID> handler)
        {
            TreeWndClosedCommand.OnCommand += handler;
        }

        public static void BindOnTreeFilterOnOffEvent(Action<TreeID> handler)
        {
            TreeFilterOnOffCommand.OnCommand += handler;
        }

        public static void Bind_DocByTemplate(Action<string> handler)
        {
            // Fully qualified because inside GuiCommands the simple name DocByTemplate binds to
            // the ICommand property of that name, which has no OnCommand event.
            GuiElements.ApplicationCommands.DocByTemplate.OnCommand += handler;
        }
        public static void Bind_DocByType(Action<string> handler)
        {
            // Qualified for the same reason: DocByType is also a property of GuiCommands. Handlers
            // only ever receive a non-empty string.
            GuiElements.ApplicationCommands.DocByType.OnCommand += handler;
        }


        public static void Bind_OpenDoc(Action<string> handler)
        {
            // Qualified because OpenDoc is also the name of an ICommand property of GuiCommands.
            GuiElements.ApplicationCommands.OpenDoc.OnCommand += handler;
        }



        public static void BindOnContextPanelChangedStyle(Action<ContextPanelStyleComboModel> handler)
        {
            ContextPanelStyleChangeCommand.OnCommand += handler;
        }

        public static void BindOnDocumentPreviewRequest(Action<int> handler)
        {
            DocumentPreviewRequestCommand.OnCommand += handler;
        }


        public static void BindOnDragDropRequest(Action<DragDropArgs> handler)
        {
            DragDropRequestCommand.OnCommand += handler;
        }


        public static void BindOnQuickPanelLoaded(Action handler)
        {
            QuickPanelLoadedCommand.OnCommand += handler;
        }

        /// <summary>
        /// From here on several events also have Unbind methods; removing a delegate that was never
        /// added leaves the event unchanged.
        /// </summary>
        public static void BindOnClosePopup(Action handler)
        {
            ClosePopupCommand.OnCommand += handler;
        }

        public static void UnbindOnClosePopup(Action handler)
        {
            ClosePopupCommand.OnCommand -= handler;
        }

        public static void BindOnChangeNewDocTabEvent(Action<int> handler)
        {
            ChangeNewDocTabCommand.OnCommand += handler;
        }

        public static void UnbindOnChangeNewDocTabEvent(Action<int> handler)
        {
            ChangeNewDocTabCommand.OnCommand -= handler;
        }


        public static void BindOnGoToVariableCmd(Action<BaseTreeItem> handler)
        {
            GoToVariableCommand.OnCommand += handler;
        }


        public static void BindOnClearWorkareaChanged(Action<Window> handler)
        {
            ClearWorkareaChangedCommand.OnCommand += handler;
        }

        public static void UnbindOnClearWorkareaChanged(Action<Window> handler)
        {
            ClearWorkareaChangedCommand.OnCommand -= handler;
        }

        /// <summary>
        /// The properties-tree events come in Bind and Unbind pairs; a static event otherwise keeps
        /// each handler and the object behind it reachable for the life of the process.
        /// </summary>
        public static void BindOnPropertiesTreeModeChanged(Action<PropertiesTreeModeChangedEventArgs> handler)
        {
            PropertiesTreeModeCommand.OnCommand += handler;
        }

        public static void UnbindOnPropertiesTreeModeChanged(Action<PropertiesTreeModeChangedEventArgs> handler)
        {
            PropertiesTreeModeCommand.OnCommand -= handler;
        }

        public static void BindOnPropertiesTreeNodeCalcChanged(Action<TreeStateEventArgs> handler)
        {
            PropertiesTreeNodeCalcCommand.OnCommand += handler;
        }

        public static void UnbindOnPropertiesTreeNodeCalcChanged(Action<TreeStateEventArgs> handler)
        {
            PropertiesTreeNodeCalcCommand.OnCommand -= handler;
        }

        public static void BindOnPropertiesTreeNodeCompChanged(Action<TreeStateEventArgs> handler)
        {
            PropertiesTreeNodeCompCommand.OnCommand += handler;
        }

        public static void UnbindOnPropertiesTreeNodeCompChanged(Action<TreeStateEventArgs> handler)
        {
            PropertiesTreeNodeCompCommand.OnCommand -= handler;
        }

        public static void BindOnPropertiesTreeNodeSpecDescrChanged(Action<TreeStateEventArgs> handler)
        {
            PropertiesTreeNodeSpecDescrCommand.OnCommand += handler;
        }

        public static void UnbindOnPropertiesTreeNodeSpecDescrChanged(Action<TreeStateEventArgs> handler)
        {
            PropertiesTreeNodeSpecDescrCommand.OnCommand -= handler;
        }

        public static void BindOnPropertiesTreeNodeVisibilityChanged(Action<TreeStateEventArgs> handler)
        {
            PropertiesTreeNodeVisibilityCommand.OnCommand += handler;
        }

        public static void UnbindOnPropertiesTreeNodeVisibilityChanged(Action<TreeStateEventArgs> handler)
        {
            PropertiesTreeNodeVisibilityCommand.OnCommand -= handler;
        }

        public static void BindPropTreeDesignationActivated(Action<PropTreeDesignationActivatedEventArgs> handler)
        {
            PropTreeDesignationActivatedCommand.OnCommand += handler;
        }

        public static void UnbindPropTreeDesignationActivated(Action<PropTreeDesignationActivatedEventArgs> handler)
        {
            PropTreeDesignationActivatedCommand.OnCommand -= handler;
        }

        public static void BindPropTreeDesignationCommited(Action<PropTreeDesignationBaseEventArgs> handler)
        {
            PropTreeDesignationCommitedCommand.OnCommand += handler;
        }

        public static void UnbindPropTreeDesignationCommited(Action<PropTreeDesignationBaseEventArgs> handler)
        {
            PropTreeDesignationCommitedCommand.OnCommand -= handler;
        }

        public static void BindPropTreeDesignationBtnClicked(Action<PropTreeDesignationBaseEventArgs> handler)
        {
            PropTreeDesignationBtnCommand.OnCommand += handler;
        }

        public static void UnbindPropTreeDesignationBtnClicked(Action<PropTreeDesignationBaseEventArgs> handler)
        {
            PropTreeDesignationBtnCommand.OnCommand -= handler;
        }

        public static void BindOnUICustomizing(Action<bool, int> handler)
        {
            UICustomizingCommand.OnCommand += handler;
        }

        public static void UnbindOnUICustomizing(Action<bool, int> handler)
        {
            UICustomizingCommand.OnCommand -= handler;
        }



        /// <summary>
        /// The as cast lets callers reach members of UICustomizingCommand beyond ICommand;
        /// CreateCommand stores a UICustomizingCommand for this id.
        /// </summary>
        public static UICustomizingCommand UICustomizingEvent { get { return GetCommand(CommandId.UICustomizingEvent) as UICustomizingCommand; } }


        public static void BindOnPLMChangesClick(Action<TreeItem> handler)
        {
            PLMChangesClickedCommand.OnCommand += handler;
        }

        public static void BindOnPLMStatusClick(Action<TreeItem> handler)
        {
            PLMStatusClickedCommand.OnCommand += handler;
        }

        public static void BindOnPLMCompositionClick(Action<TreeItem> handler)
        {
            PLMCompositionClickedCommand.OnCommand += handler;
        }

        public static PLMChangesClickedCommand PLMChangesClicked { get { return GetCommand(CommandId.PLMChangesClicked) as PLMChangesClickedCommand; } }


        public static PLMStatusClickedCommand PLMStatusClicked { get { return GetCommand(CommandId.PLMStatusClicked) as PLMStatusClickedCommand; } }


        public static PLMCompositionClickedCommand PLMCompositionClicked { get { return GetCommand(CommandId.PLMCompositionClicked) as PLMCompositionClickedCommand; } }


        public static void Bind_Command(Action<CommandParams> handler)
        {
            // Qualified because inside GuiCommands the simple name Command binds to the ICommand
            // property declared below.
            GuiElements.ApplicationCommands.Command.OnCommand += handler;
        }
        public static void Unbind_Command(Action<CommandParams> handler)
        {
            GuiElements.ApplicationCommands.Command.OnCommand -= handler;
        }




        /// <summary>
        /// These properties share their names with the command classes they return, which is why
        /// Bind_OpenDoc, Bind_DocByType, Bind_DocByTemplate and Bind_Command qualify the class
        /// names.
        /// </summary>
        public static ICommand OpenDoc { get { return GetCommand(CommandId.OpenDoc); } }


        public static ICommand DocByType { get { return GetCommand(CommandId.DocByType); } }


        public static ICommand DocByTemplate { get { return GetCommand(CommandId.DocByTemplate); } }


        public static ICommand Command { get { return GetCommand(CommandId.Command); } }


        public static void Bind_DeleteRecentDocs(Action<string> handler)
        {
            // Handlers may receive null: DeleteRecentDocs.Execute passes parameter as string
            // without checking the result.
            GuiElements.ApplicationCommands.DeleteRecentDocs.OnCommand += handler;
        }


        public static void BindOnMainWindowLocationChanged(Action<Window> handler)
        {
            MainWindowLocationChangedCommand.OnCommand += handler;
        }

        public static void UnbindOnMainWindowLocationChanged(Action<Window> handler)
        {
            MainWindowLocationChangedCommand.OnCommand -= handler;
        }


        public static ICommand DeleteRecentDocs { get { return GetCommand(CommandId.DeleteRecentDocs); } }



        public static ICommand MainWindowLocationChanged { get { return GetCommand(CommandId.MainWindowLocationChanged); } }

        /// <summary>
        /// WParam values of the CMUN_UI_CUSTOMIZATION commands sent by the customization tool bar;
        /// UICustomization.CommandExecuted reads them back as UICustomizeEnum.
        /// </summary>
        public const UICustomizeEnum EscapeCustomizationMenuCmd = UICustomizeEnum.Exit;
        public const UICustomizeEnum ApplyCustomizationMenuCmd = UICustomizeEnum.ApplyAndExit;
        public const UICustomizeEnum UndoLastCustomizationMenuCmd = UICustomizeEnum.Undo;
        public const UICustomizeEnum RedoLastCustomizationMenuCmd = UICustomizeEnum.Redo;
        public const UICustomizeEnum SetRibbonBasementModeMenuCmd = UICustomizeEnum.ExpandBasement;


        /// <summary>
        /// Each value is used directly as an index into _internalCommands, so values must stay
        /// consecutive from 0; the byte base type allows at most 255 ids before Last.
        /// </summary>
        private enum CommandId : byte
        {
            Help = 0,
            DialogHelp,
            DialogOpening,
            DialogClosed,
            AppWindowActivated,
            AppWindowEnabled,
            OpenExternalWindow,
            MoveToAnotherWindow,
            TransparentTreeCmd,
            TransparentTreeEnabled,
            KeyboardSettings,
            ProcessMainMenuChanged,
            LicenseSettings,
            ChangeHighLight,
            ChangeTheme,
            ChangeScale,
            TreeWndClosed,
            TreeFilterOnOff,
            NewDocTemplate,
            ExecuteCommand,
            ContextPanelChangeStyle,
            DocumentPreviewRequest,
            QuickPanelLoaded,
            ChangeNewDocTab,
            AuxPanelLoaded,
            ClosePopup,
            GoToVariable,
            ClearWorkareaChanged,
            PropTreeModeChanged,
            PropTreeNodeCalcChanged,
            PropTreeNodeCompChanged,
            PropTreeNodeSpecDescrChanged,
            PropTreeNodeVisibilityChanged,
            PropTreeDesignationActivated,
            PropTreeDesignationCommited,
            PropTreeDesignationBtnClicked,
            UICustomizingEvent,
            PLMChangesClicked,
            PLMStatusClicked,
            PLMCompositionClicked,
            DragDropRequest,
            OpenDoc,
            DocByType,
            DocByTemplate,
            Command,
            DeleteRecentDocs,
            MainWindowLocationChanged,
            /// <summary>
            /// Last is not a command: its value, 47, is the number of ids before it and sizes the
            /// cache array. New ids go above it and also need a case in CreateCommand.
            /// </summary>
            Last,
        }

        /// <summary>
        /// One slot per id, all null until first request; once filled, a slot holds the single
        /// instance that every later request for that id returns.
        /// </summary>
        private static ICommand[] _internalCommands = new ICommand[(int)CommandId.Last];

        /// <summary>
        /// Lazily creates and caches the command for an id. Example: the first request for
        /// DialogHelp (value 1) finds slot 1 null, creates a DialogHelpCommand and stores it; later
        /// requests return that same object.
        /// </summary>
        private static ICommand GetCommand(CommandId id)
        {
            // With an unsigned byte base the lower bound always holds; the upper bound rejects
            // Last and any value cast from a larger number, such as (CommandId)200, which returns
            // null instead of indexing past the 47 slots.
            if (id >= CommandId.Help && id < CommandId.Last)
            {
                // Checking and filling the slot under one lock stops two threads that both see
                // null from creating two instances and handing out different ones.
                lock (_internalCommands.SyncRoot)
                {
                    if (_internalCommands[(int)id] == null)
                    {
                        var c = CreateCommand(id);
                        _internalCommands[(int)id] = c;
                    }
                }
                // Read after the lock is released; the slot was filled above or earlier, or is
                // still null when CreateCommand had no case for the id.
                return _internalCommands[(int)id];
            }

            return null;
        }

        /// <summary>
        /// Called only from GetCommand under its lock, so it runs once per id unless it returns
        /// null. The cases do not follow the enum order.
        /// </summary>
        private static ICommand CreateCommand(CommandId id)
        {
            ICommand command = null;

            switch (id)
            {
                case CommandId.Help:
                    command = new HelpCommand();
                    break;
                case CommandId.DialogHelp:
                    command = new DialogHelpCommand();
                    break;
                case CommandId.DialogOpening:
                    command = new DialogOpeningCommand();
                    break;
                case CommandId.DialogClosed:
                    command = new DialogClosedCommand();
                    break;
                case CommandId.AppWindowActivated:
                    command = new AppWindowActivatedCommand();
                    break;
                case CommandId.AppWindowEnabled:
                    command = new AppWindowEnabledCommand();
                    break;
                case CommandId.AuxPanelLoaded:
                    command = new AuxPanelLoadedCommand();
                    break;
                case CommandId.OpenExternalWindow:
                    command = new OpenExternalWindowCommand();
                    break;
                case CommandId.MoveToAnotherWindow:
                    command = new MoveToAnotherWindowCommand();
                    break;
                case CommandId.TransparentTreeCmd:
                    command = new TransparentTreeCommand();
                    break;
                case CommandId.TransparentTreeEnabled:
                    command = new TransparentTreeEnabledCommand();
                    break;
                case CommandId.ChangeHighLight:
                    command = new ChangeHighlightCommand();
                    break;
                case CommandId.KeyboardSettings:
                    command = new KeyboardSettingsCommand();
                    break;
                case CommandId.ProcessMainMenuChanged:
                    command = new ProcessMainMenuChangedCommand();
                    break;
                case CommandId.LicenseSettings:
                    command = new LicenseCommand();
                    break;
                case CommandId.ChangeTheme:
                    command = new ChangeThemeCommand();
                    break;
                case CommandId.ChangeScale:
                    command = new ChangeScaleCommand();
                    break;
                case CommandId.TreeWndClosed:
                    command = new TreeWndClosedCommand();
                    break;
                case CommandId.TreeFilterOnOff:
                    command = new TreeFilterOnOffCommand();
                    break;
                case CommandId.ExecuteCommand:
                    // A routed command owned by GuiCommands; it carries no handler itself, and WPF
                    // routes its execution to CommandBinding entries on elements in the visual
                    // tree.
                    command = new RoutedUICommand("ExecuteCommand", "ExecuteCommand", typeof(GuiCommands));
                    break;
                case CommandId.ContextPanelChangeStyle:
                    command = new ContextPanelStyleChangeCommand();
                    break;
                case CommandId.DocumentPreviewRequest:
                    command = new DocumentPreviewRequestCommand();
                    break;
                case CommandId.DragDropRequest:
                    command = new DragDropRequestCommand();
                    break;
                case CommandId.QuickPanelLoaded:
                    command = new QuickPanelLoadedCommand();
                    break;
                case CommandId.ChangeNewDocTab:
                    command = new ChangeNewDocTabCommand();
                    break;
                case CommandId.ClosePopup:
                    command = new ClosePopupCommand();
                    break;
                case CommandId.GoToVariable:
                    command = new GoToVariableCommand();
                    break;
                case CommandId.ClearWorkareaChanged:
                    command = new ClearWorkareaChangedCommand();
                    break;
                case CommandId.PropTreeModeChanged:
                    command = new PropertiesTreeModeCommand();
                    break;
                case CommandId.PropTreeNodeCalcChanged:
                    command = new PropertiesTreeNodeCalcCommand();
                    break;
                case CommandId.PropTreeNodeCompChanged:
                    command = new PropertiesTreeNodeCompCommand();
                    break;
                case CommandId.PropTreeNodeSpecDescrChanged:
                    command = new PropertiesTreeNodeSpecDescrCommand();
                    break;
                case CommandId.PropTreeNodeVisibilityChanged:
                    command = new PropertiesTreeNodeVisibilityCommand();
                    break;
                case CommandId.PropTreeDesignationActivated:
                    command = new PropTreeDesignationActivatedCommand();
                    break;
                case CommandId.PropTreeDesignationCommited:
                    command = new PropTreeDesignationCommitedCommand();
                    break;
                case CommandId.PropTreeDesignationBtnClicked:
                    command = new PropTreeDesignationBtnCommand();
                    break;
                case CommandId.UICustomizingEvent:
                    command = new UICustomizingCommand();
                    break;
                case CommandId.PLMChangesClicked:
                    command = new PLMChangesClickedCommand();
                    break;
                case CommandId.PLMStatusClicked:
                    command = new PLMStatusClickedCommand();
                    break;
                case CommandId.PLMCompositionClicked:
                    command = new PLMCompositionClickedCommand();
                    break;
                case CommandId.OpenDoc:
                    command = new OpenDoc();
                    break;
                case CommandId.DocByType:
                    command = new DocByType();
                    break;
                case CommandId.DocByTemplate:
                    command = new DocByTemplate();
                    break;
                case CommandId.Command:
                    // Qualified because within GuiCommands the simple name Command also names the
                    // ICommand property.
                    command = new GuiElements.ApplicationCommands.Command();
                    break;
                case CommandId.DeleteRecentDocs:
                    command = new DeleteRecentDocs();
                    break;
                case CommandId.MainWindowLocationChanged:
                    command = new MainWindowLocationChangedCommand();
                    break;
                // Ids without a case return null; GetCommand stores that null, so the next request
                // for the id calls CreateCommand again.
                default:
                    break;
            }

            return command;
        }
    }

    /// <summary>
    /// Raises OnCommand only from its typed Execute; the class is internal, so only code in this
    /// assembly can call that overload.
    /// </summary>
    class ContextPanelStyleChangeCommand : ICommand
    {
        /// <summary>
        /// WPF command sources subscribe here to learn when to re-ask CanExecute; the subscription
        /// goes straight to CommandManager.RequerySuggested rather than to this object.
        /// </summary>
        public event System.EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The error flag makes a direct call with an object argument fail to compile, pushing
        /// callers to the typed overload; a call through an ICommand reference still compiles and
        /// does nothing.
        /// </summary>
        [Obsolete("Overload with object not allowed!", true)]
        public void Execute(object parameter)
        {
        }

        /// <summary>
        /// Static, so handlers are shared by every instance and survive independently of the cached
        /// command object.
        /// </summary>
        public static event Action<ContextPanelStyleComboModel> OnCommand;

        public void Execute(ContextPanelStyleComboModel styleModel)
        {
            // Any exception from a handler is swallowed, and handlers later in the invocation list
            // do not run for that call.
            try
            {
                if (OnCommand != null)
                {
                    OnCommand(styleModel);
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Unlike the dialog commands, Execute(object) itself raises the event here, so any ICommand
    /// caller can trigger it with a string parameter.
    /// </summary>
    public class DeleteRecentDocs : ICommand
    {
        public static event Action<string> OnCommand;

        public void Execute(object parameter)
        {
            try
            {
                // A non-string or null parameter becomes null and is still passed to handlers;
                // DocByType, by contrast, drops such input.
                var docID = parameter as string;
                if (OnCommand != null)
                {
                    OnCommand(docID);
                }
            }
            catch
            {
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }


        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }


    /// <summary>
    /// Help for dialogs: carries a numeric parameter plus an optional parent window handle to the
    /// static OnCommand handlers.
    /// </summary>
    public class DialogHelpCommand : ICommand
    {
        public DialogHelpCommand()
        {
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event System.EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public static event Action<IntPtr, uint> OnCommand;

        public void Execute(object parameter)
        {
            // Supplies IntPtr.Zero as the parent handle, so handlers must cope with having no
            // owner window.
            Execute(IntPtr.Zero, parameter);
        }

        /// <summary>
        /// Reached with a real handle through the typed GuiCommands.DialogHelp property.
        /// </summary>
        public void Execute(IntPtr parentWnd, object parameter)
        {
            try
            {
                // Copying the event to a local keeps a handler removal on another thread from
                // leaving null between the check and the call.
                var handler = OnCommand;
                if (handler != null)
                {
                    // Convert.ToUInt32 maps null to 0 and parses strings, so "42" gives 42; a
                    // negative number or non-numeric text throws, the catch swallows it and no
                    // handler runs.
                    handler(parentWnd, Convert.ToUInt32(parameter));
                }
            }
            catch
            {
            }
        }
    }


    public class DialogClosedCommand : ICommand
    {
        public DialogClosedCommand()
        {
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event System.EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public static event Action<string, string> OnCommand;

        /// <summary>
        /// Does nothing; only Execute(string, string) raises OnCommand, so invoking this command
        /// through ICommand has no effect.
        /// </summary>
        public void Execute(object parameter)
        {
        }

        public void Execute(string dialogName, string dialogResult)
        {
            try
            {
                var handler = OnCommand;
                if (handler != null)
                {
                    // Both strings go to handlers unchanged, null included.
                    handler(dialogName, dialogResult);
                }
            }
            catch
            {
            }
        }
    }

    public class DialogOpeningCommand : ICommand
    {

        public DialogOpeningCommand()
        {
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event System.EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public static event Action<string> OnCommand;

        /// <summary>
        /// Does nothing; only Execute(string) raises OnCommand.
        /// </summary>
        public void Execute(object parameter)
        {
        }

        public void Execute(string dialogName)
        {
            try
            {
                var handler = OnCommand;
                if (handler != null)
                {
                    // ToString throws on a null name; the catch swallows it, so a null name
                    // reaches no handler.
                    handler(dialogName.ToString());
                }
            }
            catch
            {
            }
        }
    }

    //Открыть документ заданного типа
    public class DocByType : ICommand
    {
        public static event Action<string> OnCommand;

        public void Execute(object parameter)
        {
            try
            {
                var docTypeID = parameter as string;
                // Null, empty or non-string parameters are dropped before any handler runs.
                if (!string.IsNullOrEmpty(docTypeID))
                {
                    if (OnCommand != null)
                    {
                        OnCommand(docTypeID);
                    }
                }
            }
            catch
            {
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }


        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }

    /// <summary>
    /// Internal, so code outside this assembly reaches it only as ICommand through
    /// GuiCommands.DocumentPreviewRequest.
    /// </summary>
    class DocumentPreviewRequestCommand : ICommand
    {
        public DocumentPreviewRequestCommand()
        {
        }

        public static event Action<int> OnCommand;

        public void Execute(object parameter)
        {
            try
            {
                if (OnCommand != null)
                {
                    // Convert.ToInt32 turns null into 0, so handlers then get id 0; "15" becomes
                    // 15 and a double 3.6 rounds to 4; text that is not a number throws and is
                    // swallowed.
                    OnCommand(Convert.ToInt32(parameter));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typed overload that skips conversion, callable only from this assembly since the class
        /// is internal.
        /// </summary>
        public void Execute(int docID)
        {
            try
            {
                if (OnCommand != null)
                {
                    OnCommand(docID);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Always true, so command sources bound to this command are never disabled by it.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event System.EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }
    }
}
