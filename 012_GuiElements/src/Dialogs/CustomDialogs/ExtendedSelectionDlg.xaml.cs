/*
 * Pairs a check-box object tree with a grid of extended-selection items and item groups. Callers
 * fill ExtSelItems and Groups through the public methods, then RefillGrid flattens both into the
 * observable Items collection. Tree check-box clicks and selection changes are forwarded to the
 * plain events and followed by a refill. Value and condition changes bubbling up from items are
 * forwarded as ExtSelItem. Button clicks are re-raised from this control as bubbling routed
 * events, and the negative dialog button raises NegativeButtonClicked and returns false. Button,
 * tree and item handlers are attached on Loaded and detached on Unloaded, while the check-box
 * handler is attached once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GuiElements.ApplicationModels;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.DocumentTree;
using GuiElements.Trees;
using GuiElements.UIControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class ExtendedSelectionDlg : UserControl, IBaseDialogControl
    {
        public event Action<TreeNodeCheckBoxEventArgs> TreeNodeCheckBoxClicked = null;
        public event Action<RoutedEventArgs> TreeNodeSelected = null;
        public event Action<ExtSelItem> ExtSelValueChanged = null;
        public event Action<ExtSelItem> ExtSelConditionChanged = null;

        #region Event handlers

        /// <summary>
        /// These delegate instances are stored so that Unloaded removes exactly the handlers that
        /// Loaded added.
        /// </summary>
        RoutedEventHandler _extSelValueChangedHandler = null;
        RoutedEventHandler _extSelConditionChangedHandler = null;
        /// <summary>
        /// This handler is created and registered once in the constructor, and Unloaded leaves it
        /// in place. Check-box clicks are therefore caught whenever they bubble through this
        /// control, loaded or not.
        /// </summary>
        public RoutedEventHandler _treeNodeCheckBoxClicked { get; set; } = null;

        #endregion

        #region Events

        /// <summary>
        /// The five routed events here bubble from this control, so any ancestor can handle them
        /// with AddHandler without holding a reference to the dialog.
        /// </summary>
        public static readonly RoutedEvent SelectInDocumentClickEvent =
            EventManager.RegisterRoutedEvent("SelectInDocumentClick", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ExtendedSelectionDlg));
        public event RoutedEventHandler SelectInDocumentClick
        {
            add { AddHandler(SelectInDocumentClickEvent, value); }
            remove { RemoveHandler(SelectInDocumentClickEvent, value); }
        }

        public static readonly RoutedEvent SelectInGroupClickEvent =
            EventManager.RegisterRoutedEvent("SelectInGroupClick", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ExtendedSelectionDlg));
        public event RoutedEventHandler SelectInGroupClick
        {
            add { AddHandler(SelectInGroupClickEvent, value); }
            remove { RemoveHandler(SelectInGroupClickEvent, value); }
        }

        public static readonly RoutedEvent ZoomAllButtonClickEvent =
            EventManager.RegisterRoutedEvent("ZoomAllButtonClick", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ExtendedSelectionDlg));
        public event RoutedEventHandler ZoomAllButtonClick
        {
            add { AddHandler(ZoomAllButtonClickEvent, value); }
            remove { RemoveHandler(ZoomAllButtonClickEvent, value); }
        }

        public static readonly RoutedEvent ZoomBySelectionButtonClickEvent =
            EventManager.RegisterRoutedEvent("ZoomBySelectionButtonClick", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ExtendedSelectionDlg));
        public event RoutedEventHandler ZoomBySelectionButtonClick
        {
            add { AddHandler(ZoomBySelectionButtonClickEvent, value); }
            remove { RemoveHandler(ZoomBySelectionButtonClickEvent, value); }
        }

        public static readonly RoutedEvent NegativeButtonClickedEvent =
            EventManager.RegisterRoutedEvent("NegativeButtonClicked", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ExtendedSelectionDlg));
        public event RoutedEventHandler NegativeButtonClicked
        {
            add { AddHandler(NegativeButtonClickedEvent, value); }
            remove { RemoveHandler(NegativeButtonClickedEvent, value); }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Each dialog gets its own CheckBoxTreeModel in the constructor, so dialogs that never set
        /// ObjectsTreeModel do not share one instance.
        /// </summary>
        public static readonly DependencyProperty ObjectsTreeModelProperty =
            DependencyProperty.Register("ObjectsTreeModel", typeof(BaseTreeModel), typeof(ExtendedSelectionDlg),
            new PropertyMetadata(null));
        public BaseTreeModel ObjectsTreeModel
        {
            get => (BaseTreeModel)GetValue(ObjectsTreeModelProperty);
            set { SetValue(ObjectsTreeModelProperty, value); }
        }

        public static readonly DependencyProperty GroupSelectedProperty =
            DependencyProperty.Register("GroupSelected", typeof(bool), typeof(ExtendedSelectionDlg), new PropertyMetadata(false));
        public bool GroupSelected
        {
            get => (bool)GetValue(GroupSelectedProperty);
            set { SetValue(GroupSelectedProperty, value); }
        }

        /// <summary>
        /// AddMode and SelectGroupMode default to true, while GroupSelected and InvertMode default
        /// to false.
        /// </summary>
        public static readonly DependencyProperty AddModeProperty =
            DependencyProperty.Register("AddMode", typeof(bool), typeof(ExtendedSelectionDlg), new PropertyMetadata(true));
        public bool AddMode
        {
            get 
            {
                return (bool)GetValue(AddModeProperty);
            }
            set { SetValue(AddModeProperty, value); }
        }

        public static readonly DependencyProperty SelectGroupModeProperty =
            DependencyProperty.Register("SelectGroupMode", typeof(bool), typeof(ExtendedSelectionDlg), new PropertyMetadata(true));
        public bool SelectGroupMode
        {
            get => (bool)GetValue(SelectGroupModeProperty);
            set { SetValue(SelectGroupModeProperty, value); }
        }

        public static readonly DependencyProperty InvertModeProperty =
            DependencyProperty.Register("InvertMode", typeof(bool), typeof(ExtendedSelectionDlg), new PropertyMetadata(false));
        public bool InvertMode
        {
            get => (bool)GetValue(InvertModeProperty);
            set { SetValue(InvertModeProperty, value); }
        }

        /// <summary>
        /// This is a plain pass-through to PropertiesGrid rather than a dependency property. It
        /// cannot be a binding target, and it is usable only after InitializeComponent has created
        /// the grid.
        /// </summary>
        public bool IsColumnHeaderVisible
        {
            get => PropertiesGrid.IsColumnHeaderVisible;
            set { PropertiesGrid.IsColumnHeaderVisible = value; }
        }

        #endregion

        public ExtendedSelectionDlg()
        {
            // The model is set before InitializeComponent, so bindings made while the XAML loads
            // already find one. SetCurrentValue keeps the value source unchanged, so a later
            // binding or local value from a caller still replaces it.
            SetCurrentValue(ObjectsTreeModelProperty, new CheckBoxTreeModel());
            InitializeComponent();

            _treeNodeCheckBoxClicked = new RoutedEventHandler(TreeNode_CheckBoxClicked);
            AddHandler(CheckBoxTreeItem.CheckBoxClickedEvent, _treeNodeCheckBoxClicked);
            Loaded += ExtendedSelectionDlg_Loaded;
            Unloaded += ExtendedSelectionDlg_Unloaded;

            // The collections exist before Loaded triggers the first RefillGrid. Their setters are
            // private, so callers change these same instances in place.
            Items = new ObservableCollection<IExtSelItem>();
            ExtSelItems = new List<ExtSelItem>();
            Groups = new List<ExtSelItemsGroup>();
        }

        #region Event handlers

        /// <summary>
        /// Unloaded mirrors Loaded, so a dialog that is unloaded and loaded again does not end up
        /// with every handler attached twice.
        /// </summary>
        void ExtendedSelectionDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            Button_SelectInDocument.Click -= Button_SelectInDocument_Click;
            Button_SelectInGroup.Click -= Button_SelectInGroup_Click;
            Button_ZoomAll.Click -= Button_ZoomAll_Click;
            Button_ZoomBySelection.Click -= Button_ZoomBySelection_Click;
            ObjectsTree.SelectionChanged -= ObjectsTree_SelectionChanged;

            if (_extSelValueChangedHandler != null)
                RemoveHandler(ExtSelItem.ValueChangedEvent, _extSelValueChangedHandler);

            if (_extSelConditionChangedHandler != null)
                RemoveHandler(ExtSelItem.ConditionChangedEvent, _extSelConditionChangedHandler);
        }

        void ExtendedSelectionDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Button_SelectInDocument.Click += Button_SelectInDocument_Click;
            Button_SelectInGroup.Click += Button_SelectInGroup_Click;
            Button_ZoomAll.Click += Button_ZoomAll_Click;
            Button_ZoomBySelection.Click += Button_ZoomBySelection_Click;
            ObjectsTree.SelectionChanged += ObjectsTree_SelectionChanged;

            _extSelValueChangedHandler = new RoutedEventHandler(ExtSelValue_Changed);
            AddHandler(ExtSelItem.ValueChangedEvent, _extSelValueChangedHandler);

            _extSelConditionChangedHandler = new RoutedEventHandler(ExtSelCondition_Changed);
            AddHandler(ExtSelItem.ConditionChangedEvent, _extSelConditionChangedHandler);

            // The grid is filled on load, so items and groups added before the dialog is shown
            // appear without a separate RefillGrid call.
            RefillGrid();
        }

        void Button_SelectInDocument_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(SelectInDocumentClickEvent, this));
        }

        void Button_SelectInGroup_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(SelectInGroupClickEvent, this));
        }

        void Button_ZoomAll_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ZoomAllButtonClickEvent, this));
        }

        void Button_ZoomBySelection_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ZoomBySelectionButtonClickEvent, this));
        }

        void TreeNode_CheckBoxClicked(object sender, RoutedEventArgs e)
        {
            // The click is marked handled and passed on as TreeNodeCheckBoxEventArgs, which is
            // null if the arguments are of another type. The grid is refilled only when a
            // subscriber exists; with none, the rows stay as they were.
            e.Handled = true;
            var handler = TreeNodeCheckBoxClicked;
            if (handler != null)
            {
                handler(e as TreeNodeCheckBoxEventArgs);
                RefillGrid();
            }
        }

        void ObjectsTree_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var handler = TreeNodeSelected;
            if (handler != null)
            {
                // Unlike check-box clicks, this event is not marked handled. The arguments are
                // passed as TreeSelectionEventArgs, or null for any other type, and the refill
                // again runs only when there is a subscriber.
                handler(e as TreeSelectionEventArgs);
                RefillGrid();
            }
        }

        #endregion

        #region Public methods

        public void AddExtSelItem(ExtSelItem item)
        {
            ExtSelItems.Add(item);
        }

        public void AddGroup(ExtSelItemsGroup group)
        {
            Groups.Add(group);
        }

        /// <summary>
        /// Only indexes of existing groups are accepted. Count itself, which List.Insert would
        /// accept for appending, is ignored without notice, so appending goes through AddGroup.
        /// </summary>
        public void InsertGroup(int ind, ExtSelItemsGroup group)
        {
            if (ind >= 0 && ind < Groups.Count)
                Groups.Insert(ind, group);
        }

        /// <summary>
        /// An out-of-range index gives null rather than throwing.
        /// </summary>
        public ExtSelItemsGroup GetGroup(int ind)
        {
            if (ind >= 0 && ind < Groups.Count)
                return Groups[ind];
            return null;
        }

        /// <summary>
        /// Clearing does not refill, so the grid keeps its old rows until RefillGrid runs.
        /// </summary>
        public void ClearGroups()
        {
            Groups.Clear();
        }

        public void ClearExtSelItems()
        {
            ExtSelItems.Clear();
        }

        /// <summary>
        /// Loose items come first, then each group's header row followed by that group's items. A
        /// header appears only when there are several groups or any loose items. For example, 2
        /// loose items plus one group of 3 give 6 rows (2, header, 3), while a single group of 3
        /// alone gives just 3 rows.
        /// </summary>
        public void RefillGrid()
        {
            // Items is rebuilt from scratch rather than diffed, so every row is removed and
            // re-added, each raising its own collection change.
            Items.Clear();
            foreach (var extSelItem in ExtSelItems)
                Items.Add(extSelItem);
            foreach (var extSelGroup in Groups)
            {
                // The condition does not depend on the current group, so it has the same result
                // for every group in one pass.
                if (Groups.Count > 1 || ExtSelItems.Count > 0)
                    Items.Add(extSelGroup);
                foreach (var extSelItem in extSelGroup.Items)
                    Items.Add(extSelItem);
            }
        }

        #endregion

        #region Private methods

        void ExtSelValue_Changed(object sender, RoutedEventArgs e)
        {
            // The event is marked handled, and the ExtSelItem passed on is OriginalSource cast
            // with as, which is null when the source is another type.
            e.Handled = true;
            if (ExtSelValueChanged != null)
                ExtSelValueChanged(e.OriginalSource as ExtSelItem);
        }

        void ExtSelCondition_Changed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // This follows the same handled-and-forward pattern as value changes, but for the
            // item's condition.
            if (ExtSelConditionChanged != null)
                ExtSelConditionChanged(e.OriginalSource as ExtSelItem);
        }

        #endregion

        #region Public properties

        public ObservableCollection<IExtSelItem> Items { get; private set; }
        public List<ExtSelItem> ExtSelItems { get; private set; }
        public List<ExtSelItemsGroup> Groups { get; private set; }

        #endregion

        #region IBaseDialogControl members

        public virtual bool PositiveButtonClick()
        {
            return true;
        }

        public virtual bool NegativeButtonClick()
        {
            // This raises NegativeButtonClicked for ancestors to handle and returns false, while
            // the other button callbacks here return true.
            RaiseEvent(new RoutedEventArgs(NegativeButtonClickedEvent, this));
            return false;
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

        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }

        #endregion
    }
}
