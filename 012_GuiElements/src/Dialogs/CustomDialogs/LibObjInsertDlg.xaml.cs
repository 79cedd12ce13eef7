/*
 * Hosts a library tree, the template part PART_ObjectsTree, as dialog content and passes its
 * activity up to the dialog. On Loaded it listens on itself for routed node-selection and
 * double-click events, hooks the tree's filter and search-box Escape events, and focuses the
 * search box; Unloaded removes these hooks using the stored delegates. A node selection comes out
 * as the CLR TreeNodeSelected event, and a filter change is re-raised as this control's own
 * TreeFilterChanged. A double-click on an item with non-zero NodeData raises the Affirmative
 * dialog command, while Escape in the search box with no popup open raises Cancel. The virtual
 * dialog hooks return true or null, leaving any behaviour to overrides.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.DocumentTree;
using GuiUtils;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class LibObjInsertDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// FilterChangedRedirection raises this from this control, so handlers above it receive
        /// TreeFilterChangedEventArgs with the filter and TreeID and this control as the source.
        /// </summary>
        public static readonly RoutedEvent TreeFilterChangedEvent = EventManager.RegisterRoutedEvent("TreeFilterChanged", RoutingStrategy.Bubble,
                                                                                                     typeof(RoutedEventHandler), typeof(LibObjInsertDlg));

        private LibraryTree _tree;
        private LibraryTreeBaseModel _treeModel;


        /// <summary>
        ///     Произошёл выбор итема TreeView. Событие передается наверх
        /// </summary>
        public event Action<TreeSelectionEventArgs> TreeNodeSelected;

        /// <summary>
        ///     Событие, поднимающееся внутри дерева, если был изменён фильтр. (передается наверх)
        /// </summary>
        public event RoutedEventHandler TreeFilterChanged
        {
            add => AddHandler(TreeFilterChangedEvent, value);
            remove => RemoveHandler(TreeFilterChangedEvent, value);
        }

        private bool IsUserSelect { get; set; } = true;

        private LibraryBasementModel _descrModel;


        public LibObjInsertDlg()
        {
            InitializeComponent();

            Loaded   += LibObjInsertDlg_Loaded;
            Unloaded += LibObjInsertDlg_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Null when the control template has no LibraryTree named PART_ObjectsTree. The tree
            // hooks in Loaded and Unloaded are then skipped.
            _tree = GetTemplateChild("PART_ObjectsTree") as LibraryTree;
        }

        protected void LibObjInsertDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // The null checks cover an Unloaded that arrives before any Loaded.
            if (_treeNodeSelected != null)
                RemoveHandler(LibraryTreeItem.NodeSelectedEvent, _treeNodeSelected);

            if (_itemDoubleClickHandler != null)
                RemoveHandler(MouseDoubleClickEvent, _itemDoubleClickHandler);
            
            if (_tree != null)
            {
                _tree.FilterChanged -= FilterChangedRedirection;
                _tree.SearchBoxEscapePressed -= Tree_SearchBoxEscapePressed;
            }
        }

        protected void LibObjInsertDlg_Loaded(object sender, RoutedEventArgs e)
        {
            _treeNodeSelected = TreeNode_Selected;
            // Registered on this control rather than on the tree, so it catches NodeSelectedEvent
            // from any LibraryTreeItem as the event routes through.
            AddHandler(LibraryTreeItem.NodeSelectedEvent, _treeNodeSelected);

            _itemDoubleClickHandler = TreeViewItem_MouseDoubleClick;

            // Added without handledEventsToo, so double-clicks already marked handled below do not
            // reach TreeViewItem_MouseDoubleClick.
            AddHandler(MouseDoubleClickEvent, _itemDoubleClickHandler);

            if (_tree != null)
            {
                _tree.FilterChanged += FilterChangedRedirection;
                _tree.SearchBoxEscapePressed += Tree_SearchBoxEscapePressed;
                // The search box gets focus each time the control loads, so the user can type a
                // filter at once.
                _tree.FocusSearchBox();
            }
        }

        private void FilterChangedRedirection(object sender, RoutedEventArgs e)
        {
            // The tree's own event is stopped here, so only this control's TreeFilterChangedEvent
            // travels upward, with the same filter and TreeID.
            e.Handled = true;
            var args = e as TreeFilterChangedEventArgs;

            RaiseEvent(new TreeFilterChangedEventArgs(TreeFilterChangedEvent, args.Filter, args.TreeID));
        }

        private void Tree_SearchBoxEscapePressed(bool isPopupOpen)
        {
            // Only an Escape with no popup open cancels the dialog, by raising DialogWindow's
            // DialogCommandTriggeredEvent with Cancel.
            if (!isPopupOpen)
            {
                RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Cancel));
            }
        }

        private void TreeNode_Selected(object sender, RoutedEventArgs e)
        {
            // The routed event stops here. Listeners get it only through TreeNodeSelected, which
            // receives null if the args are not TreeSelectionEventArgs.
            e.Handled = true;
            TreeNodeSelected?.Invoke(e as TreeSelectionEventArgs);
        }

        private void TreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The dialog is confirmed only when the clicked element resolves to a LibraryTreeItem
            // whose BaseTreeItem has non-zero NodeData. Any other double-click leaves the dialog
            // open.
            var item = VisualTreeHelper.GetParent<LibraryTreeItem>(e.OriginalSource as DependencyObject);
            if (item != null)
            {
                var data = item.DataContext as BaseTreeItem;
                if (data != null && data.NodeData != IntPtr.Zero)
                {
                    RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Affirmative));
                }
            }
        }

        private void TreeModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        #region IDialogControl

        /// <summary>
        /// Each button hook just returns true. They are virtual so derived dialogs can override
        /// them.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            return true;
        }

        public virtual bool NegativeButtonClick()
        {
            return true;
        }

        public virtual bool CancelButtonClick()
        {
            return true;
        }

        public virtual bool AdditionalButtonClick()
        {
            return true;
        }

        public virtual void HelpButtonClick()
        {
        }

        /// <summary>
        /// Returns no data and, in GetElementToFocus, no focus target. Overrides supply them.
        /// </summary>
        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        #endregion

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
            
        }

        #region Model

        /// <summary>
        /// TreeModel and DescrModel are plain stored references. Setting them does not touch the
        /// tree or subscribe to any model event.
        /// </summary>
        public LibraryTreeBaseModel TreeModel
        {
            get { return _treeModel; }
            set
            {
                if (_treeModel != value)
                    _treeModel = value;
            }
        }

        public LibraryBasementModel DescrModel
        {
            get { return _descrModel; }
            set
            {
                if (_descrModel != value)
                    _descrModel = value;
            }
        }

        /// <summary>
        ///     Обработчик события выбора узла дерева LibraryTreeItem.NodeSelectedEvent!
        /// </summary>
        private RoutedEventHandler _treeNodeSelected { get; set; }

        private MouseButtonEventHandler _itemDoubleClickHandler { get; set;}

        #endregion
    }

}
