/*
 * Exposes the main window's events to its subscribers and decides when the window should claim all
 * keystrokes for the element that has them. WantAllKeys checks the focused element, any open popup
 * and two customizing modes. A positive answer starts the lazily created _wantAllKeysTimer, and
 * while it runs later calls return true without checking again, so one positive check holds for
 * about 50 ms. The timer's tick stops it, and the next call checks again. The two internal
 * WorkArea methods only pass drag and drop notifications from the work area to this window's
 * subscribers.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using GuiElements.Commands;
using GuiElements.ContextPanel;
using GuiElements.DocumentTree;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.ComponentGroupsPanel;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.VarTree;
using GuiElements.LayoutManager;
using GuiElements.TreeBasements;
using GuiResources;
using GuiUtils;
using GuiUtils.Test;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using Point = System.Windows.Point;
using System.Windows.Automation.Peers;

namespace GuiMainWindow
{
    public partial class ChromeWindow : TestableWindow, IWindow, IWindowWithOverlay
	{
        #region IWindow Members

        /// <summary>
        /// Events raised for the variable tree; an edit rejection also reports which header column
        /// was involved.
        /// </summary>
        public event Action<VarTreeItemModel, VarHeaderEnum> VarTreeEditRejected;
        public event Action<VarTreeItemModel> VarTreeContextMenuInvoked;
        public event Action<VarTreeItemModel> VarTreeItemDeleted;
        public event Action<TreeEventArgs> VarNodeExpanded;
        public event Action<TreeEventArgs> VarNodeCollapsed;

        public event Action<VarTreeItemModel> VarNodeErrorDescriptionInvoked;
        public event Action<VarTreeItemModel> VarToleranceInvocation;
		public event Action<TreeFilterChangedEventArgs> VarTreeFilterChanged;

        /// <summary>
        /// Events raised for the draft tree: selection (with a separate pre-selection stage),
        /// clicks, drag and drop, and changes made through its attribute editors.
        /// </summary>
        public event Action<TreeSelectionEventArgs> DraftTreeNodePreSelectionChanged;
        public event Action<TreeSelectionEventArgs> DraftTreeNodeSelectionChanged;
        public event Action<BaseTreeItem> DraftTreeNodeDoubleClick;
        public event Action<BaseTreeItem> DraftTreeNodeIconDoubleClick;
        public event Action<BaseTreeItem> DraftTreeNodeContextMenuInvoked;
        public event Action<BaseTreeItem> DraftTreeNodeErrorDescriptionInvoked;
        public event Action<TreeDragEventArgs> DraftTreeNodeDragStarted;
        public event Action<TreeDragEventArgs> DraftTreeNodeDragOver;
        public event Action<TreeDragEventArgs> DraftTreeNodeDropped;
        public event Action<DraftAttributeEventArgs> DraftTreeAttributeChanged;
        public event Action<DraftAttributeEventArgs> DraftTreeColorPicked;
        public event Action<DraftAttributeEventArgs> DraftTreeColorContext;
        public event Action<DraftAttrComboEventArgs> DraftTreeViewChanged;
        public event Action<DraftAttrComboEventArgs> DraftTreeLayerChanged;
        public event Action<DraftAttrComboEventArgs> DraftTreeViewLinkClicked;
        public event Action<DraftAttrComboEventArgs> DraftTreeLayerLinkClicked;
		public event Action<TreeFilterChangedEventArgs> DraftTreeFilterChanged;

        /// <summary>
        /// Drag and drop in the work area, raised through WorkArea_NodeDragged and
        /// WorkArea_NodeDropped below.
        /// </summary>
        public event Action<TreeDragEventArgs> WorkAreaNodeDragged;
        public event Action<TreeDragEventArgs> WorkAreaNodeDropped;

        /// <summary>
        /// Document and window lifetime events; documents are identified by an int.
        /// </summary>
        public event Action<string> RecentFileOpened;
		public event Action<ChromeWindow> ActivateStartPage;
		public event Action<int> DocumentSelected;
        public event Action<int> DocumentClosed;
        public event Action CloseAllDocumentsEvent;
		/// <summary>
		/// Handlers get this window and a CancelEventArgs whose Cancel flag they can set.
		/// </summary>
		public event Action<ChromeWindow,CancelEventArgs> WindowClosing;
		public event Action NumericObjSelectionChanged;
		public event Action NumericGrpSelectionChanged;
		public event Action<CommandParams> HelpOverEvent;

		/// <summary>
		/// Session events pass three pointer-sized values through unchanged; the query variant adds
		/// a CancelEventArgs for handlers to set.
		/// </summary>
		public event Action<IntPtr, IntPtr, IntPtr, CancelEventArgs> QueryEndSession;
		public event Action<IntPtr,IntPtr,IntPtr> EndSession;

		/// <summary>
		/// Events raised for the library tree, its filter and its list selection.
		/// </summary>
		public event Action<TreeSelectionEventArgs> LibraryNodeSelectionChanged;
		public event Action<BaseTreeItem> LibraryNodeDoubleClick;
		public event Action<TreeDragEventArgs> LibraryNodeDragStarted;
		public event Action<TreeDragEventArgs> LibraryNodeDragOver;
		public event Action<TreeFilterChangedEventArgs> LibraryFilterChanged;
		public event Action<DraftAttrComboEventArgs> LibraryListSelChanged;

		public event Action<TreeSelectionEventArgs> TreeSearchResSelected;

		public event Action<TreeSelectionEventArgs> CompNodeSelectionChanged;
		public event Action<ComponentGroupsEventArgs> CompGrpSelectionChanged;
        public event Action<ComponentGroupsEventArgs> CompGrpHeaderChanged; 
		public event Action<ILayoutObjectLateral> PanelActivated;
        /// <summary>
        /// Events raised for the properties tree: toolbar, node, header, column, embodiment and
        /// basement interactions.
        /// </summary>
        public event Action<PropertiesTreeToolBarEventArgs> PropTreeCommand;
		public event Action<PropertiesTreeMainEventArgs> PropTreeSelectionChanged;
		public event Action<PropertyNodeEventArgs> PropTreeEditCommitted;
		public event Action<PropertiesTreeHeaderEventArgs> PropTreeMultiEditCommitted;
		public event Action<PropertyNodeEventArgs> PropTreeNodeNameChanged;
		public event Action<PropertyNodeEventArgs> PropTreeCellButtonClick;
		public event Action<PropertiesTreeHeaderEventArgs> PropTreeHeaderLinkButtonClick;
        public event Action<PropertiesTreeHeaderEventArgs> PropTreeHeaderDesignationCodeButtonClick;
        public event Action<PropertyNodeEventArgs> PropTreeCellAdditionalButtonClick;
		public event Action<PropertiesTreeMainEventArgs> PropTreeAdditionalColumnMoved;
		public event Action<PropertyNodeEventArgs> PropTreeContextMenuRequest;
		public event Action<TreeEventArgs> PropTreeNodeExpanded;
		public event Action<TreeEventArgs> PropTreeNodeCollapsed;
		public event Action<PropertiesTreeColumnsConfigEventArgs> PropTreeColumnsConfigStateChanged;
		public event Action<PropertiesTreeMainEventArgs> PropTreePropertiesManagementButtonClick;
		public event Action<PropertiesTreeMainEventArgs> PropTreeEmbodymentsModeChanged;
		public event Action<PropertiesTreeMainEventArgs> PropTreeEmbodymentsTextChanged;
		public event Action<PropertiesTreeEmbodymentsStateEventArgs> PropTreeEmbodymentsItemStateChanged;
        public event Action<PropertyNodeCommandEventArgs> PropTreeNodeCommand;
        public event Action<PropertiesTreeHeaderCommandEventArgs> PropTreeHeaderCommand;
		public event Action<PropertiesHeaderEventArgs> PropTreeHeaderContextMenuRequest;
		public event Action<PropertiesTreeModeChangedEventArgs> PropTreeBasementVisibilityChanged;
		public event Action<PropertiesTreeBasementEventArgs> PropTreeBasementCommandExecuted;
		public event Action<PropertiesTreeEventArgs> PropTreeBasementNewValue;
		public event Action<PropertiesTreeEventArgs> PropTreeBasementSelectedIndexChanged;
        public event Action<PropertiesTreeCommandEventArgs> PropTreeBasementCommand;
		public event Action<PropertiesTreeBasementEventArgs> PropTreeBasementContextMenuRequest;

        public event Action<string> RecentFileOpenedRecover;
		public event Action<ComplexBasementTabChangedEventArgs> ComplexBasementTabChanged;
		public event Action<string,string> ActiveSetChanged;   
        
        public event Action<ContextPanelButtonListEventArgs> ContextPanelButtonListHighlightChanged;
		public event Action<ContextPanelButtonListEventArgs> ContextPanelButtonListSelectionChanged;

		/// <summary>
		/// Returns true while keyboard input should stay with the focused control instead of going
		/// to window-level handling.
		/// </summary>
		public bool WantAllKeys()
		{
			bool val = false;
			// The timer is created only once, on the first call; later calls reuse it.
			if(_wantAllKeysTimer == null)
			{
				_wantAllKeysTimer = new DispatcherTimer();
				// A 50 ms window: after a positive check at t=0, a call at t=30 returns true at
				// once, and at t=60 the timer has stopped, so the state is checked again.
				_wantAllKeysTimer.Interval = new TimeSpan(0,0,0,0,50);
				_wantAllKeysTimer.Tick += (sender, args) =>
				                          	{
				                          		WantAllKeysTimerTick();
				                          	};
			}
			// The checks run only when no positive answer is being held.
			if (!_wantAllKeysTimer.IsEnabled)
			{
				bool isfocused = false;
				// A CellTextBox counts only in edit mode; the plain TextBox check is reached only
				// when the focused element is not a CellTextBox.
				var textboxctrl = System.Windows.Input.Keyboard.FocusedElement as GuiElements.VarTree.CellTextBox;
				if (textboxctrl != null)
				{
					isfocused = textboxctrl.IsInEditMode;
				}
				else
				{
					var textbox = System.Windows.Input.Keyboard.FocusedElement as System.Windows.Controls.TextBox;
					if (textbox != null)
					{
						// Any TextBox that is not read-only counts as accepting input.
						isfocused = !textbox.IsReadOnly;
					}
				}
				bool customizingContextPanel = false;
				var popup = GuiUtils.Popups.OpenedPopup;
				if (popup != null)
				{
					// If an open popup has a ToolTip among its logical children, it is treated as
					// customizing and does not claim keys by itself.
					foreach (var ch in LogicalTreeHelper.GetChildren(popup))
					{
						if (ch is System.Windows.Controls.ToolTip)
						{
							customizingContextPanel = true;
							break;
						}
					}
				}

			    // Any one of the four conditions is enough to claim all keys.
			    val = isfocused
			          || (popup != null && !customizingContextPanel)
                      || ResourcesManager.IsCustomizeMode
                      || ContextPanel.IsCustomizingMode;
				if (val)
				{
					// Starting the timer holds this answer for the next 50 ms of calls.
					_wantAllKeysTimer.Start();
				}
			}
			else
			{
				// The timer is running, so the last positive answer still holds.
				val = true;
			}
			return val;
		}

		private void WantAllKeysTimerTick()
		{
			// Stopping the timer ends the held answer, so the next WantAllKeys call checks again.
			_wantAllKeysTimer.Stop();
		}

        /// <summary>
        /// Returns false when the current layout data context has no parameters panel model;
        /// otherwise the panel's predefined input navigator decides.
        /// </summary>
        private bool CurrentPredefinedItemAcceptsKeyboard()
        {
            bool res = false;
            var gp = _layoutManager.CurrentDataContext.ParametersPanelModel;
            if (gp != null)
			    res = gp.PredefinedInputNavigator.CurrentAcceptsKeyboard();
            return res;
        }

		#endregion

        #region interface to mdi tree
        internal void WorkArea_NodeDragged(TreeDragEventArgs e)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation; with no subscribers nothing
            // happens.
            var h = WorkAreaNodeDragged;
            if (h != null) h(e);

        }

        internal void WorkArea_NodeDropped(TreeDragEventArgs e)
        {
            // Same local-copy pattern as for the drag notification above.
            var h = WorkAreaNodeDropped;
            if (h != null) h(e);
        }
        #endregion

    }
}
