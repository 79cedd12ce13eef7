/*
 * Dialog content for picking a variable reference: a variable tree bound to a VarTreeModel, an
 * execution combo box and a clickable path box. Their routed events are relayed as plain events
 * carrying tree item models, strings or indexes. Each relay marks its routed event handled, so it
 * stops there. Tree node selection, expand and collapse handlers are attached once in the
 * constructor, while the filter, search-result and path-click handlers are attached in Loaded and
 * removed in Unloaded. The positive button defers to the optional CanClose delegate.
 */
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.DocumentTree;
using GuiElements.UIControls;
using GuiElements.UIControls.ComboBoxSearch;
using GuiElements.VarTree;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class InsertVarRefDlg : UserControl, IBaseDialogControl
    {
        #region ClassAttributes
        /// <summary>
        /// Set by callers through VariableTreeModel and applied to the tree as its DataContext in
        /// Loaded.
        /// </summary>
        private VarTreeModel _varTreeModel;
        private VarTree.VarTree _variableTree;
        private ComboBoxControl _executionsComboBox;
        /// <summary>
        /// A Border acting as the path box; clicks on it are caught in
        /// PathTextBox_PreviewMouseLeftButtonDown.
        /// </summary>
        private Border _pathTextBox;
        private ObservableCollection<string> _executionsCollection;
        private RoutedEventHandler _treeNodeSelectionChanged { get; set; }
        private RoutedEventHandler _treeNodeExpanded { get; set; }
        private RoutedEventHandler _treeNodeCollapsed { get; set; }
        /// <summary>
        /// Created anew in each Loaded and kept so Unloaded can remove exactly those instances.
        /// </summary>
        private RoutedEventHandler _treeFilterChanged;
        private RoutedEventHandler _treeSearchResSelected;
        #endregion

        #region Events
        /// <summary>
        /// Carries the current Path value when the enabled path box is clicked.
        /// </summary>
        public event Action<string> PathTextBoxClick;
        /// <summary>
        /// Carries the combo box's SelectedIndex, raised from OnPropertyChanged when Execution
        /// changes after load.
        /// </summary>
        public event Action<int> ExecutionChanged;
        public event Action<VarTreeItemModel> TreeNodeSelectionChanged;
        public event Action<VarTreeItemModel> TreeNodeExpanded;
        public event Action<VarTreeItemModel> TreeNodeCollapsed;
        /// <summary>
        /// Carries the filter text taken from TreeFilterChangedEventArgs.
        /// </summary>
        public event Action<string> TreeFilterChanged;
        public event Action<VarTreeItemModel> TreeSearchResSelected;
        #endregion

        #region Properties

        /// <summary>
        /// path in the path text box. only editable if PathEnabled is true.
        /// </summary>
        public static readonly DependencyProperty PathProperty = DependencyProperty.Register("Path", typeof(string), typeof(InsertVarRefDlg), new PropertyMetadata(""));
        public string Path
        {
            get
            {
                return (string)GetValue(PathProperty);
            }

            set
            {
                SetValue(PathProperty, value);
            }
        }

        /// <summary>
        /// indicates whether the value in the path textbox can be edited or not.
        /// </summary>
        public static readonly DependencyProperty PathEnabledProperty = DependencyProperty.Register("PathEnabled", typeof(Boolean), typeof(InsertVarRefDlg), new PropertyMetadata(true));
        public Boolean PathEnabled
        {
            get
            {
                return (Boolean)GetValue(PathEnabledProperty);
            }

            set
            {
                SetValue(PathEnabledProperty, value);
            }
        }

        /// <summary>
        /// collection of possible executions to select.
        /// </summary>
        public ObservableCollection<string> ExecutionsCollection
        {
            get
            {
                return _executionsCollection;
            }
        }

        /// <summary>
        /// selected execution in the execution combobox.
        /// </summary>
        public static readonly DependencyProperty ExecutionProperty = DependencyProperty.Register("Execution", typeof(string), typeof(InsertVarRefDlg), new PropertyMetadata(""));
        public string Execution
        {
            get
            {
                return (string)GetValue(ExecutionProperty);
            }

            set
            {
                SetValue(ExecutionProperty, value);
            }
        }

        /// <summary>
        /// tree model represents the variable tree structure and data.
        /// </summary>
        public VarTreeModel VariableTreeModel
        {
            get
            {
                return _varTreeModel;
            }
            // Takes effect only the next time Loaded runs, since that is where the model becomes
            // the tree's DataContext.
            set
            {
                _varTreeModel = value;
            }
        }
        #endregion

        #region Constructors
        static InsertVarRefDlg()
        {
            // Makes a style keyed by this type the default style, supplying the template with the
            // named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InsertVarRefDlg), new FrameworkPropertyMetadata(typeof(InsertVarRefDlg)));
        }

        public InsertVarRefDlg()
        {
            InitializeComponent();
            Loaded += InsertVariableDlg_Loaded;
            Unloaded += InsertVariableDlg_Unloaded;
            _executionsCollection = new ObservableCollection<string>();

            //add handler of node selection changed event
            _treeNodeSelectionChanged = new RoutedEventHandler(VarTreeNode_SelectionChanged);
            // Node events are handled on this control, and these handlers stay attached for the
            // control's lifetime.
            AddHandler(VarTreeItem.SelectionChangedEvent, _treeNodeSelectionChanged);

            //add handler of node expanded event
            _treeNodeExpanded = new RoutedEventHandler(VarTreeNode_Expanded);
            AddHandler(VarTreeItem.VarExpandedEvent, _treeNodeExpanded);

            //add handler of node collapsed event
            _treeNodeCollapsed = new RoutedEventHandler(VarTreeNode_Collapsed);
            AddHandler(VarTreeItem.VarCollapsedEvent, _treeNodeCollapsed);
        }
        #endregion

        #region Methods
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The index comes from the combo box, not from looking Execution up in
            // ExecutionsCollection; before load no event is raised, so initial values stay silent.
            if (e.Property == ExecutionProperty && IsLoaded)
            {
                ExecutionChanged?.Invoke(_executionsComboBox.SelectedIndex);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Part lookups use as casts and yield null when a part is missing or of another type.
            _variableTree = GetTemplateChild("PART_VariableTree") as VarTree.VarTree;
            _executionsComboBox = GetTemplateChild("PART_ExecutionCombo") as ComboBoxControl;
            _pathTextBox = GetTemplateChild("PART_PathTextBox") as Border;
        }

        private void InsertVariableDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the subscriptions made in Loaded; the node handlers from the constructor are
            // left in place.
            if (_pathTextBox != null)
            {
                _pathTextBox.PreviewMouseLeftButtonDown -= PathTextBox_PreviewMouseLeftButtonDown;
            }

            if (_treeFilterChanged != null)
            {
                RemoveHandler(VarTree.VarTree.FilterChangedEvent, _treeFilterChanged);
            }

            if (_treeSearchResSelected != null)
            {
                RemoveHandler(ComboBoxTreeSearch.SearchResSelectedEvent, _treeSearchResSelected);
            }
        }

        private void InsertVariableDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // If no model was set before load, the tree keeps its inherited DataContext.
            if (_varTreeModel != null)
            {
                _variableTree.DataContext = _varTreeModel;
            }

            if (_pathTextBox != null)
            {
                _pathTextBox.PreviewMouseLeftButtonDown += PathTextBox_PreviewMouseLeftButtonDown;
            }

            // New delegate instances are stored on each load, so that Unloaded removes the ones
            // actually added.
            _treeFilterChanged = new RoutedEventHandler(VarTree_FilterChanged);
            AddHandler(VarTree.VarTree.FilterChangedEvent, _treeFilterChanged);
            _treeSearchResSelected = new RoutedEventHandler(ComboBoxTreeSearch_SearchResSelected);
            AddHandler(ComboBoxTreeSearch.SearchResSelectedEvent, _treeSearchResSelected);
        }

        private void PathTextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // When PathEnabled is false the click is left unhandled and no event is raised; when
            // true, marking it handled keeps the following MouseLeftButtonDown handlers from
            // receiving that press.
            if (PathEnabled)
            {
                PathTextBoxClick?.Invoke(Path);
                e.Handled = true;
            }
        }

        private void VarTree_FilterChanged(object sender, RoutedEventArgs e)
        {
            // Handled is set before the type check, so the event stops here even when its
            // arguments are not TreeFilterChangedEventArgs.
            e.Handled = true;
            if (e is TreeFilterChangedEventArgs args)
            {
                TreeFilterChanged?.Invoke(args.Filter);
            }
        }

        private void ComboBoxTreeSearch_SearchResSelected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (e is TreeSelectionEventArgs args)
            {
                // The as cast passes null when the found node model is not a VarTreeItemModel.
                TreeSearchResSelected?.Invoke(args.NodeModelItem as VarTreeItemModel);
            }
        }

        private void VarTreeNode_SelectionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (TreeNodeSelectionChanged != null)
            {
                // Selection takes the node model from the event arguments, unlike expand and
                // collapse, which read the DataContext of the item that raised the event.
                if (e is VarTreeEventArgs args)
                {
                    TreeNodeSelectionChanged(args.NodeModelItem);
                }
            }
        }

        private void VarTreeNode_Expanded(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (TreeNodeExpanded != null)
            {
                if (e.OriginalSource is VarTreeItem varTreeItem)
                {
                    // Passes null when the item's DataContext is not a VarTreeItemModel; events
                    // from other original sources are ignored.
                    TreeNodeExpanded(varTreeItem.DataContext as VarTreeItemModel);
                }
            }
        }

        private void VarTreeNode_Collapsed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (TreeNodeCollapsed != null)
            {
                if (e.OriginalSource is VarTreeItem varTreeItem)
                {
                    TreeNodeCollapsed(varTreeItem.DataContext as VarTreeItemModel);
                }
            }
        }
        #endregion

        #region IBaseDialogControl
        public delegate bool CanCloseCallbackDelegate();
        /// <summary>
        /// Optional veto for the positive button: when unset the positive button always succeeds,
        /// otherwise its result decides.
        /// </summary>
        public CanCloseCallbackDelegate CanClose;
        public virtual bool PositiveButtonClick()
        {
            return CanClose == null || CanClose();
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

        public virtual void HelpButtonClick() { }
        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            // No element is named for initial focus.
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        { }
        #endregion
    }
}
