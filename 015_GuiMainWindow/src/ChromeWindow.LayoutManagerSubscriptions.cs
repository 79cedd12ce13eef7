/*
 * Relays events from the properties tree, the complex basement, the keyboard, the test recorder
 * and player, and the layout manager to the window's own events, mostly by null-conditional
 * invoke, so nothing happens while an event has no subscribers. SubscribeToLayoutManager attaches
 * the Wnd_ handlers to _layoutManager. Most of them forward their arguments unchanged; the command
 * handlers route into the window's shared command methods, and tree can-execute queries are
 * filtered by message target. Key presses either drive UndoStack in customize mode or are
 * re-raised only when the current item accepts keyboard input. The resume-record handlers
 * subscribe and unsubscribe themselves, so each subscription reacts to one playback stop and one
 * recording finish.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using GuiElements;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Shortcuts;
using GuiElements.Common.Types;
using GuiElements.ContextPanel;
using GuiElements.DocumentTree;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.GuiSettings;
using GuiElements.LayoutManager;
using GuiElements.UICustomization;
using GuiElements.VarTree;
using GuiMainWindow.Properties;
using GuiResources;
using GuiThemes;
using GuiUtils;
using GuiUtils.Test;
using GuiElements.TreeBasements;
using SnapshotComparator;
using GuiUtils.TestModels;
using System.IO.Compression;

namespace GuiMainWindow
{
    public partial class ChromeWindow : TestableWindow
    {
        #region PropertiesTree events
        /// <summary>
        /// Re-raises the routed properties-tree command; the `as` cast gives subscribers null
        /// instead of throwing when the routed args are of another type.
        /// </summary>
        private void PropTree_BasementCommand(object sender, RoutedEventArgs e)
        {
            PropTreeBasementCommand?.Invoke(e as PropertiesTreeCommandEventArgs);
        }

        /// <summary>
        /// Same pattern as the basement command: the args are cast with `as`, so a mismatched type
        /// arrives as null.
        /// </summary>
        private void PropTree_BasementContextMenuRequest(object sender, RoutedEventArgs e)
        {
            PropTreeBasementContextMenuRequest?.Invoke(e as PropertiesTreeBasementEventArgs);
        }
        #endregion PropertiesTree events

        #region ComplexBasement events
        /// <summary>
        /// Forwards the complex basement tab switch with the same `as` cast, so non-matching args
        /// reach subscribers as null.
        /// </summary>
        private void ComplexBasement_TabChanged(object sender, RoutedEventArgs e)
        {
            ComplexBasementTabChanged?.Invoke(e as ComplexBasementTabChangedEventArgs);
        }
        #endregion ComplexBasement events

        /// <summary>
        /// Input device <see cref="Keyboard"/>  key down event
        /// <para> Override of <see cref="K:System.Windows.UIElement.KeyDown"/></para>
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Base handling runs first, so a handler that already marked the key as handled stops
            // all window-level processing below.
            base.OnKeyDown(e);

            if (e.Handled)
            {
                return;
            }

            // custom mode supports undo-redo events
            if (ResourcesManager.IsCustomizeMode)
            {
                // Both shortcuts must exist; if either is null, customize mode handles neither
                // undo nor redo, and the key is not forwarded through KeyDown either, because that
                // happens only in the else branch.
                var undoKeyShortcut = CustomizingModeMenu.GetUndoKeyShortcut();
                var redoKeyShortcut = CustomizingModeMenu.GetRedoKeyShortcut();

                if (undoKeyShortcut != null &&
                    redoKeyShortcut != null)
                {
                    // Keyboard.Modifiers is read from the current keyboard state and must match
                    // exactly, so Ctrl+Shift+Z does not match a Ctrl+Z shortcut. Undo is tested
                    // first, so if both shortcuts were equal only Undo would run.
                    if (Keyboard.Modifiers == undoKeyShortcut.Modifiers &&
                        e.Key == undoKeyShortcut.Key)
                    {
                        UndoStack.Undo();
                        // Marking the event handled and returning keeps later handlers from acting
                        // on the same key press.
                        e.Handled = true;
                        return;
                    }
                    
                    // Reached only when the key did not match undo; it uses the same
                    // exact-modifier comparison.
                    if (Keyboard.Modifiers == redoKeyShortcut.Modifiers &&
                        e.Key == redoKeyShortcut.Key)
                    {
                        UndoStack.Redo();
                        e.Handled = true;
                        return;
                    }
                }
            }
            else
            {
                // Outside customize mode the key is re-raised only when WantAllKeys() is false and
                // the current predefined item accepts keyboard input. The event is not marked
                // handled here, so routing continues.
                if (!WantAllKeys() && CurrentPredefinedItemAcceptsKeyboard())
                {
                    KeyDown?.Invoke(e);
                }
            }
        }

        /// <summary>
        /// Unlike OnKeyDown, there is no customize-mode branch, so key-up events are still
        /// forwarded in customize mode whenever the two conditions hold.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            if (e.Handled)
            {
                return;
            }

            if (!WantAllKeys() && CurrentPredefinedItemAcceptsKeyboard())
            {
                KeyUp?.Invoke(e);
            }
        }

        private void Player_PlayingStopForResumeRecord(string caseDir)
        {
            // Subscribing before ResumeRecord means a finish raised at any point after the resume
            // starts still reaches Instance_RerecordFinished.
            Recorder.Instance.RecordFinished += Instance_RerecordFinished;
            Recorder.Instance.ResumeRecord(this, caseDir);
            // The handler removes itself, so one subscription causes one resumed recording; a
            // later playback stop will not resume again unless it is subscribed anew.
            Player.Instance.PlayingStopForResumeRecord -= Player_PlayingStopForResumeRecord;
        }

        private void Instance_RerecordFinished()
        {
            // The directory is the temp path combined with the TempReportDir resource name. It is
            // deleted recursively only if it exists, so a missing directory is not an error.
            var outDir = Path.Combine(Path.GetTempPath(), Properties.Resources.TempReportDir);
            if (Directory.Exists(outDir))
            {
                Directory.Delete(outDir, true);
            }
            // The handler unsubscribes itself, so a later ordinary recording finish does not
            // delete the report directory.
            Recorder.Instance.RecordFinished -= Instance_RerecordFinished;
        }

        private void Instance_RecordFinished()
        {
            // After a normal recording finishes, the test model is allowed to show UID info.
            TestModel.Instance.CanShowUidInfo = true;
        }
        
        private void Player_FileOpen(string path)
        {
            // Player notifications are re-exposed as Recorder-named window events; the path is
            // passed through unchanged.
            RecorderOpenFileEvent?.Invoke(path);
        }

        private void Player_WorkAreaEvent(string eventInfo)
        {
            RecorderWorkAreaEvent?.Invoke(eventInfo);
        }

        private void Player_CompareWorkAreaSnapshot(string file1, string file2, List<ErrorInfo> errors)
        {
            // The same List instance is passed on, so errors that subscribers add to it are
            // visible to whoever raised the player event.
            RecorderCompareWorkAreaSnapshotEvent?.Invoke(file1, file2, errors);
        }

        private void Player_CompareApiSnapshot(string recDir, string playDir, List<ErrorInfo> errors)
        {
            // Forwards both snapshot directories and the shared error list to the API snapshot
            // comparison subscribers.
            PlayerCompareApiSnapshotEvent?.Invoke(recDir, playDir, errors);
        }

        private void Recorder_WorkAreaSnapshot(string path, string options)
        {
            // Passes the snapshot target path and the options string through unchanged.
            RecorderWorkAreaSnapshotEvent?.Invoke(path, options);
        }

        private void Recorder_BeforeUIRecord(ActionCategory category)
        {
            // Lets subscribers react before the recorder captures an action of the given category.
            BeforeUIRecordEvent?.Invoke(category);
        }

        private object Recorder_ScaleCallBack()
        {
            // Returns Settings.Scale boxed as object for the recorder's scale callback.
            return Settings.Scale;
        }
                
        private void Player_PlayingStarted(string caseName, string sourceSnapshots, string reportsSnapshots)
        {
            // Playback start and finish both carry the case name and the two snapshot locations
            // unchanged.
            PlayingStarted?.Invoke(caseName, sourceSnapshots, reportsSnapshots);
        }
        
        private void Player_SlowMotionPlayingStart()
        {
            // Slow-motion playback enables UID info in the same way as a finished recording.
            TestModel.Instance.CanShowUidInfo = true;
        }

        private void Player_PlayingFinished(string caseName, string sourceSnapshots, string reportsSnapshots)
        {
            PlayingFinished?.Invoke(caseName, sourceSnapshots, reportsSnapshots);
        }

        void SubscribeToLayoutManager()
        {
            // Each call adds handlers with +=, so calling this more than once makes every event
            // run its handler once per call. CommandExecuted and CommandCanExecute go to the
            // shared window command handlers; the other events are relayed by the Wnd_ methods.
            _layoutManager.CommandExecuted += Wnd_CommandExecuted;
            _layoutManager.CommandCanExecute += Wnd_CommandCanExecute;
            _layoutManager.ParameterControlEvent += Wnd_ParameterControlEvent;
            _layoutManager.PropertyControlEvent += Wnd_PropertyControlEvent;

            // Tree can-execute queries are filtered by message target in Wnd_TreeCommandCanExecute
            // before reaching subscribers.
            _layoutManager.TreeCommandCanExecute += Wnd_TreeCommandCanExecute;
            _layoutManager.TreeNodePreSelectionChanged += Wnd_TreeNodePreSelectionChanged;
            _layoutManager.TreeNodeSelectionChanged += Wnd_TreeNodeSelectionChanged;
            _layoutManager.TreeNodeDoubleClick += Wnd_TreeNodeDoubleClick;
            _layoutManager.TreeNodeContextMenuInvoked += Wnd_TreeNodeContextMenuInvoked;
            _layoutManager.TreeNodeErrorDescriptionInvoked += Wnd_TreeNodeErrorDescriptionInvoked;
            _layoutManager.TreeNodeRollbackStep += Wnd_TreeNodeRollbackStep;
            _layoutManager.TreeNodeRollbackSet += Wnd_TreeNodeRollbackSet;
            _layoutManager.TreeNodeRollbackGhost += Wnd_TreeNodeRollbackGhost;
            _layoutManager.TreeNodeLoadTypeChanged += Wnd_TreeNodeLoadTypeChanged;
            _layoutManager.TreeNodeVisibilityChanged += Wnd_TreeNodeVisibilityChanged;
            _layoutManager.TreeNodeEditModeChanged += Wnd_TreeNodeEditModeChanged;
            _layoutManager.TreeNodeEmbodimentChanged += Wnd_TreeNodeEmbodimentChanged;
            _layoutManager.TreeNodeDragStarted += Wnd_TreeNodeDragStarted;
            _layoutManager.TreeNodeProjectionChanged += Wnd_TreeNodeProjectionChanged;
            _layoutManager.TreeNodeCalcChanged += Wnd_TreeNodeCalcChanged;
            _layoutManager.TreeNodeActivityChanged += Wnd_TreeNodeActivityChanged;
            _layoutManager.TreeNodeDragOver += Wnd_TreeNodeDragOver;
            _layoutManager.TreeNodeDropped += Wnd_TreeNodeDropped;
            _layoutManager.TreeCompositionChanged += Wnd_TreeCompositionChanged;

            // The variable tree, draft tree, library, numeric, component and properties-tree
            // groups below all follow the same forwarding pattern.
            _layoutManager.VarTreeSelectionChanged += Wnd_VarTreeSelectionChanged;
            _layoutManager.VarTreeEditCommitted += Wnd_VarTreeEditCommitted;
            _layoutManager.VarTreeEditRejected += Wnd_VarTreeEditRejected;
            _layoutManager.VarTreeContextMenuInvoked += Wnd_VarTreeContextMenuInvoked;
            _layoutManager.VarTreeItemDeleted += Wnd_VarTreeItemDeleted;
            _layoutManager.VarNodeExpanded += Wnd_VarNodeExpanded;
            _layoutManager.VarNodeCollapsed += Wnd_VarNodeCollapsed;
            _layoutManager.VarNodeErrorDescriptionInvoked += Wnd_VarNodeErrorDescriptionInvoked;
            _layoutManager.VarToleranceInvocation += Wnd_VarToleranceInvocation;
            _layoutManager.VarTreeFilterChanged += Wnd_VarTreeFilterChanged;

            _layoutManager.DraftTreeNodePreSelectionChanged += Wnd_DraftTreeNodePreSelectionChanged;
            _layoutManager.DraftTreeNodeSelectionChanged += Wnd_DraftTreeNodeSelectionChanged;
            _layoutManager.DraftTreeNodeDoubleClick += Wnd_DraftTreeNodeDoubleClick;
            _layoutManager.DraftTreeNodeIconDoubleClick += Wnd_DraftTreeNodeIconDoubleClick;
            _layoutManager.DraftTreeNodeContextMenuInvoked += Wnd_DraftTreeNodeContextMenuInvoked;
            _layoutManager.DraftTreeNodeErrorDescriptionInvoked += Wnd_DraftTreeNodeErrorDescriptionInvoked;
            _layoutManager.DraftTreeNodeDragStarted += Wnd_DraftTreeNodeDragStarted;
            _layoutManager.DraftTreeNodeDragOver += Wnd_DraftTreeNodeDragOver;
            _layoutManager.DraftTreeNodeDropped += Wnd_DraftTreeNodeDropped;
            _layoutManager.DraftTreeAttributeChanged += Wnd_DraftTreeAttributeChanged;
            _layoutManager.DraftTreeColorPicked += Wnd_DraftTreeColorPicked;
            _layoutManager.DraftTreeColorContext += Wnd_DraftTreeColorContext;
            _layoutManager.DraftTreeViewChanged += Wnd_DraftTreeViewChanged;
            _layoutManager.DraftTreeLayerChanged += Wnd_DraftTreeLayerChanged;
            _layoutManager.DraftTreeViewLinkClicked += Wnd_DraftTreeViewLinkClicked;
            _layoutManager.DraftTreeLayerLinkClicked += Wnd_DraftTreeLayerLinkClicked;
            _layoutManager.DraftTreeFilterChanged += Wnd_DraftTreeFilterChanged;

            _layoutManager.TreeNodeHeaderEditRequest += Wnd_TreeNodeHeaderEditRequest;
            _layoutManager.TreeNodeHeaderEdited += Wnd_TreeNodeHeaderEdited;
            _layoutManager.TreeDeleteNode += Wnd_TreeDeleteNode;
            _layoutManager.TreeToolBarCommand += Wnd_TreeToolBarCommand;
            _layoutManager.TreeNodeExpanded += Wnd_TreeNodeExpanded;
            _layoutManager.TreeNodeCollapsed += Wnd_TreeNodeCollapsed;
            _layoutManager.TreeNodeStateCommand += Wnd_TreeNodeStateCommand;

            // Key events raised by the layout manager's panels are handled by Wnd_KeyDown and
            // Wnd_KeyUp, separately from the window's own OnKeyDown/OnKeyUp overrides.
            _layoutManager.KeyDown += Wnd_KeyDown;
            _layoutManager.KeyUp += Wnd_KeyUp;
            _layoutManager.CloseEvent += Wnd_CloseEvent;
            _layoutManager.FocusMDIHostEvent += Wnd_FocusMDIHost;

            _layoutManager.NumericObjSelectionChanged += Wnd_NumericObjSelectionChanged;
            _layoutManager.NumericGrpSelectionChanged += Wnd_NumericGrpSelectionChanged;

            _layoutManager.LibraryNodeSelectionChanged += Wnd_LibraryNodeSelectionChanged;
            _layoutManager.LibraryNodeDoubleClick += Wnd_LibraryNodeDoubleClick;
            _layoutManager.LibraryNodeDragStarted += Wnd_LibraryNodeDragStarted;
            _layoutManager.LibraryNodeDragOver += Wnd_LibraryNodeDragOver;
            _layoutManager.LibraryFilterChanged += Wnd_LibraryFilterChanged;
            _layoutManager.LibraryListSelChanged += Wnd_LibraryListSelChanged;
            _layoutManager.TreeSearchResSelected += Wnd_TreeSearchResSelected;

            _layoutManager.CompNodeSelectionChanged += Wnd_CompNodeSelectionChanged;

            _layoutManager.CompGrpSelectionChanged += Wnd_CompGrpSelectionChanged;
            _layoutManager.CompGrpHeaderChanged += Wnd_CompGrpHeaderChanged;

            _layoutManager.PanelActivated += Wnd_PanelActivated;

            _layoutManager.PropTreeToolBarCommand += Wnd_PropTreeToolBarCommand;

            _layoutManager.PropTreeSelectionChanged += Wnd_PropTreeSelectionChanged;
            _layoutManager.PropTreeEditCommitted += Wnd_PropTreeEditCommitted;
            _layoutManager.PropTreeMultiEditCommitted += Wnd_PropTreeMultiEditCommitted;
            _layoutManager.PropTreeNodeNameChanged += Wnd_PropTreeNodeNameChanged;
            _layoutManager.PropTreeCellButtonClick += Wnd_PropTreeCellButtonClick;
            _layoutManager.PropTreeHeaderLinkButtonClick += Wnd_PropTreeHeaderLinkButtonClick;
            _layoutManager.PropTreeHeaderDesignationCodeButtonClick += Wnd_PropTreeHeaderDesignationCodeButtonClick;
            _layoutManager.PropTreeCellAdditionalButtonClick += Wnd_PropTreeCellAdditionalButtonClick;
            _layoutManager.PropTreeAdditionalColumnMoved += Wnd_PropTreeAdditionalColumnMoved;
            _layoutManager.PropTreeContextMenuRequest += Wnd_PropTreeContextMenuRequest;
            _layoutManager.PropTreeNodeExpanded += Wnd_PropTreeNodeExpanded;
            _layoutManager.PropTreeNodeCollapsed += Wnd_PropTreeNodeCollapsed;
            _layoutManager.PropTreeColumnsConfigStateChanged += Wnd_PropTreeColumnsConfigStateChanged;
            _layoutManager.PropTreePropertiesManagementButtonClick += Wnd_PropTreePropertiesManagementButtonClick;
            _layoutManager.PropTreeEmbodymentsModeChanged += Wnd_PropTreeEmbodymentsModeChanged;
            _layoutManager.PropTreeEmbodymentsTextChanged += Wnd_PropTreeEmbodymentsTextChanged;
            _layoutManager.PropTreeEmbodymentsItemStateChanged += Wnd_PropTreeEmbodymentsItemStateChanged;
            _layoutManager.PropTreeNodeCommand += Wnd_PropTreeNodeCommand;
            _layoutManager.PropTreeHeaderCommand += Wnd_PropTreeHeaderCommand;
            _layoutManager.PropTreeHeaderContextMenuRequest += Wnd_PropTreeHeaderContextMenuRequest;
            _layoutManager.PropTreeBasementVisibilityChanged += Wnd_PropTreeBasementVisibilityChanged;
            _layoutManager.PropTreeBasementCommandExecuted += Wnd_PropTreeBasementCommandExecuted;
            _layoutManager.PropTreeBasementNewValue += Wnd_PropTreeBasementNewValue;
            _layoutManager.PropTreeBasementSelectedIndexChanged += Wnd_PropTreeBasementSelectedIndexChanged;
            // The properties-tree basement command and context-menu events from the layout manager
            // are subscribed in the same way as the routed PropTree_ handlers at the top of this
            // class.
            _layoutManager.PropTreeBasementCommand += Wnd_PropTreeBasementCommand;
            _layoutManager.PropTreeBasementContextMenuRequest += Wnd_PropTreeBasementContextMenuRequest;

            _layoutManager.ComplexBasementTabChanged += Wnd_ComplexBasementTabChanged;

            _layoutManager.HelpEvent += Wnd_HelpEvent;
            _layoutManager.ActiveSetChanged += Wnd_ActiveSetChanged;

            _layoutManager.ContextPanelButtonListHighlightChanged += Wnd_ContextPanelButtonListHighlightChanged;
            _layoutManager.ContextPanelButtonListSelectionChanged += Wnd_ContextPanelButtonListSelectionChanged;
        }

        private void Wnd_HelpEvent(int id)
        {
            // Forwards the numeric help identifier as received.
            HelpEvent?.Invoke(id);
        }

        private void Wnd_ParameterControlEvent(CommandParams commandParams)
        {
            // Parameter and property control events pass the same CommandParams object through
            // without inspecting it.
            ParameterControlEvent?.Invoke(commandParams);
        }

        private void Wnd_PropertyControlEvent(CommandParams commandParams)
        {
            PropertyControlEvent?.Invoke(commandParams);
        }

        void Wnd_CommandExecuted(CommandParams commandParams)
        {
            // Routes into the window's shared command handler with null as the second argument, so
            // that handler runs the same way for layout-manager commands.
            ChromeWindow_CommandExecuted(commandParams, null);
        }

        void Wnd_CommandCanExecute(IStateAware stateAware)
        {
            // Can-execute queries go through the window's shared handler with null as the second
            // argument, like executed commands.
            ChromeWindow_CommandCanExecute(stateAware, null);
        }

        void Wnd_TreeCommandCanExecute(IStateAware stateAware)
        {
            // Only commands whose message target is Document reach TreeCommandCanExecute. Any
            // other target returns without touching the state, so subscribers never see it.
            if (stateAware.Command.MessageTargetType != MessageTargetEnum.Document)
            {
                return;
            }

            TreeCommandCanExecute?.Invoke(stateAware);
        }

        void Wnd_TreeNodePreSelectionChanged(TreeSelectionEventArgs e)
        {
            // The pre-selection and selection events carry the same TreeSelectionEventArgs object
            // that the layout manager raised.
            TreeNodePreSelectionChanged?.Invoke(e);
        }

        void Wnd_TreeNodeSelectionChanged(TreeSelectionEventArgs e)
        {
            TreeNodeSelectionChanged?.Invoke(e);
        }

        void Wnd_TreeNodeDoubleClick(BaseTreeItem e)
        {
            // The node-level tree events from here on pass the BaseTreeItem through unchanged.
            TreeNodeDoubleClick?.Invoke(e);
        }

        void Wnd_TreeNodeContextMenuInvoked(BaseTreeItem e)
        {
            TreeNodeContextMenuInvoked?.Invoke(e);
        }

        void Wnd_TreeNodeErrorDescriptionInvoked(BaseTreeItem e)
        {
            TreeNodeErrorDescriptionInvoked?.Invoke(e);
        }

        void Wnd_TreeNodeRollbackStep(BaseTreeItem e)
        {
            // The three rollback events (step, set and ghost) are kept as separate window events,
            // so subscribers can tell which rollback was requested.
            TreeNodeRollbackStep?.Invoke(e);
        }

        void Wnd_TreeNodeRollbackSet(BaseTreeItem e)
        {
            TreeNodeRollbackSet?.Invoke(e);
        }

        void Wnd_TreeNodeRollbackGhost(BaseTreeItem e)
        {
            TreeNodeRollbackGhost?.Invoke(e);
        }

        void Wnd_TreeNodeLoadTypeChanged(BaseTreeItem e)
        {
            // Load-type changes are forwarded with the affected node as their only argument.
            TreeNodeLoadTypeChanged?.Invoke(e);
        }
    }
}
