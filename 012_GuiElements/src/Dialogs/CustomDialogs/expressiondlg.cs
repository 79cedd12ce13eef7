/*
 * Implements a templated expression-editing dialog body made of four regions: a validated
 * expression text box, a filterable tree of expression items, a list of target/source variable
 * pairs and a variable tree. OnApplyTemplate looks up the PART_ controls. The Loaded handler
 * attaches direct and routed handlers to those parts and to the dialog itself, and the Unloaded
 * handler detaches them again. Most actions are forwarded to the host through events, some of
 * which return results such as replacement text or whether the expression is accepted. A two-slot
 * focus history decides whether a picked variable is written into the expression or into the
 * selected pair row, and selections in the two trees are cleared against each other.
 */
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.DocumentTree;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.Trees;
using GuiElements.UIControls;
using GuiElements.UIControls.ComboBoxSearch;
using GuiElements.Utils;
using GuiElements.VarTree;
using GuiUtils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class ExpressionDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// Bindable pair of strings for one row of the comparison list; each setter raises a change
        /// notification only when the new value differs, so assigning the current value raises
        /// nothing.
        /// </summary>
        public class VarCompareModel : BaseModel
        {
            private string _varTarget;
            private string _varSource;

            /// <summary>
            /// Sets the fields directly, so constructing a row raises no PropertyChanged.
            /// </summary>
            public VarCompareModel(string target, string source)
            {
                _varTarget = target;
                _varSource = source;
            }

            public string VarTarget
            {
                get { return _varTarget; }
                set
                {
                    if (_varTarget != value)
                    {
                        _varTarget = value;
                        NotifyPropertyChanged();
                    }
                }
            }

            public string VarSource
            {
                get { return _varSource; }
                set
                {
                    if (_varSource != value)
                    {
                        _varSource = value;
                        NotifyPropertyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Dependency properties backing the CLR wrappers below; the string ones default to an
        /// empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty VariableNameProperty = DependencyProperty.Register("VariableName", typeof(string), typeof(ExpressionDlg), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty ExpressionProperty = DependencyProperty.Register("Expression", typeof(string), typeof(ExpressionDlg), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty ExpressionNameProperty = DependencyProperty.Register("ExpressionName", typeof(string), typeof(ExpressionDlg), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to true, while IsExtendedFilterEnabled defaults to false, so filtering by
        /// buttons is off until it is enabled.
        /// </summary>
        public static readonly DependencyProperty IsVarCompareListVisibleProperty = DependencyProperty.Register("IsVarCompareListVisible", typeof(bool), typeof(ExpressionDlg), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(string), typeof(ExpressionDlg), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty ExecutionProperty = DependencyProperty.Register("Execution", typeof(string), typeof(ExpressionDlg), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// After load, a change to this or to IsExtendedFilterEnabled reapplies the expression tree
        /// filter through OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ExpressionFilterProperty = DependencyProperty.Register("ExpressionFilter", typeof(string), typeof(ExpressionDlg), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsExtendedFilterEnabledProperty = DependencyProperty.Register("IsExtendedFilterEnabled", typeof(bool), typeof(ExpressionDlg), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Regions whose keyboard focus is recorded in _lastFocus; the variable-tree handlers
        /// branch only on varCompare and expression.
        /// </summary>
        private enum LinkedFocusedElement
        {
            expression = 0,
            expressionTree = 1,
            varCompare = 2,
            varTree = 3
        }

        /// <summary>
        /// Mirror of the rows whose PropertyChanged is hooked. A Reset notification carries no old
        /// items, so this set is the only way to unhook them, and as a set it ignores rows added
        /// again when the control loads a second time.
        /// </summary>
        private HashSet<VarCompareModel> _varCompareReferences;

        private ExpressionTreeModel _expressionTreeModel;

        private VarTreeModel _varTreeModel;

        private TextBoxExpression _expressionTextBox;

        private TextBoxSearch _filterTextBox;

        private ExpressionTree _expressionTree;

        private VarTree.VarTree _variableTree;

        private Button _clearFilterButton;

        private ComboBoxControl _executionCombo;

        private ToolButton _saveExpressionButton;

        private ListBox _varCompareListBox;

        /// <summary>
        /// Focus history: index 1 holds the most recently focused region and index 0 the distinct
        /// one before it, which tells the variable-tree handlers where the user was before touching
        /// the tree.
        /// </summary>
        private LinkedFocusedElement[] _lastFocus = new LinkedFocusedElement[2];

        /// <summary>
        /// Set while UpdateFilter deselects and reselects a node, so
        /// ExpressionTree_SelectedItemChanged does not report those temporary changes to the host.
        /// </summary>
        private bool _lockSelectionEvent = false;

        /// <summary>
        /// Routed handler delegates are kept in fields so Unloaded can pass the same instances to
        /// RemoveHandler; each stays null until the first Loaded.
        /// </summary>
        private RoutedEventHandler _checkedHandler;

        private RoutedEventHandler _uncheckedHandler;

        private RoutedEventHandler _varTreeNodeSelectionChangedHandler;

        private RoutedEventHandler _varTreeFilterChangedHandler;

        private RoutedEventHandler _varTreeNodeExpandedHandler;

        private RoutedEventHandler _varTreeNodeCollapsedHandler;

        private RoutedEventHandler _varTreeSearchResSelectedHandler;

        private KeyEventHandler _varTreeSearchPreviewKeyDownHandler;

        private RoutedEventHandler _expressionTreeItemDoubleClickHandler;

        private RoutedEventHandler _varTreeItemDoubleClickHandler;

        /// <summary>
        /// Points the default style key at this type, so the template, and with it every PART_
        /// element, comes from the style keyed by ExpressionDlg.
        /// </summary>
        static ExpressionDlg()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpressionDlg), new FrameworkPropertyMetadata(typeof(ExpressionDlg)));
        }

        public event Action SaveExpressionButtonClick;

        /// <summary>
        /// Raised with null when the selection is cleared or when the selected node no longer
        /// passes the filter.
        /// </summary>
        public event Action<ExpressionTreeItemModel> ExpressionTreeSelectionChanged;

        public event Action<ExpressionTreeItemModel> ExpressionTreeNodeDoubleClick;

        /// <summary>
        /// The bool is false when the node was inserted into a pair row and true otherwise; a null
        /// node reports a cleared selection.
        /// </summary>
        public event Action<VarTreeItemModel, bool> VarTreeNodeSelectionChanged;

        public event Action<VarTreeItemModel> VarTreeNodeExpanded;

        public event Action<VarTreeItemModel> VarTreeNodeCollapsed;

        public event Action<string> VarTreeFilterChanged;

        public event Action<VarTreeItemModel> VarTreeSearchResSelected;

        /// <summary>
        /// Receives the combo's SelectedIndex, which WPF sets to -1 when nothing is selected.
        /// </summary>
        public event Action<int> ExecutionChanged;

        /// <summary>
        /// Given the header of the selected expression tree node, returns the text that replaces
        /// the current selection in the expression.
        /// </summary>
        public event Func<string, string> VarCompareChanged;

        /// <summary>
        /// Asked by PositiveButtonClick whether the expression can be accepted; false keeps focus
        /// in the text box and shows the validation message.
        /// </summary>
        public event Func<bool> SetMathExpression;

        public string VariableName
        {
            get { return (string)GetValue(VariableNameProperty); }
            set { SetValue(VariableNameProperty, value); }
        }

        public string Expression
        {
            get { return (string)GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        public string ExpressionName
        {
            get { return (string)GetValue(ExpressionNameProperty); }
            set { SetValue(ExpressionNameProperty, value); }
        }

        public bool IsVarCompareListVisible
        {
            get { return (bool)GetValue(IsVarCompareListVisibleProperty); }
            set { SetValue(IsVarCompareListVisibleProperty, value); }
        }

        public string Document
        {
            get { return (string)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        public string Execution
        {
            get { return (string)GetValue(ExecutionProperty); }
            set { SetValue(ExecutionProperty, value); }
        }

        public string ExpressionFilter
        {
            get { return (string)GetValue(ExpressionFilterProperty); }
            set { SetValue(ExpressionFilterProperty, value); }
        }

        public bool IsExtendedFilterEnabled
        {
            get { return (bool)GetValue(IsExtendedFilterEnabledProperty); }
            set { SetValue(IsExtendedFilterEnabledProperty, value); }
        }

        /// <summary>
        /// Created once in the constructor; the private setters keep the same instances, so the
        /// handlers hooked in Loaded stay attached to the collection in use.
        /// </summary>
        public ObservableCollection<string> ExecutionsCollection { get; private set; }

        public ObservableCollection<VarCompareModel> VarCompareCollection { get; private set; }

        public ObservableCollection<FontButtonModel> FilterButtonsCollection { get; private set;  }

        /// <summary>
        /// Should be assigned before the control loads: the Loaded handler makes it the tree's
        /// DataContext, and UpdateFilter works on its collection view.
        /// </summary>
        public ExpressionTreeModel ExpressionTreeModel
        {
            get { return _expressionTreeModel; }
            set { _expressionTreeModel = value; }
        }

        /// <summary>
        /// Should be assigned before loading so it becomes the variable tree's DataContext;
        /// VarTreeClearSelection reads its selected node.
        /// </summary>
        public VarTreeModel VariableTreeModel
        {
            get { return _varTreeModel; }
            set { _varTreeModel = value; }
        }

        /// <summary>
        /// Created in the constructor with a localized error message, handed to the expression text
        /// box on load, and rerun on every change of Expression after load.
        /// </summary>
        public RegExValidator ExpressionValidator { get; private set; }

        public string ExpressionError { get; set; }

        /// <summary>
        /// InitializeComponent runs first, then the collections and the validator are created
        /// before Loaded can subscribe to them.
        /// </summary>
        public ExpressionDlg()
        {
            InitializeComponent();
            ExecutionsCollection = new ObservableCollection<string>();
            FilterButtonsCollection = new ObservableCollection<FontButtonModel>();
            VarCompareCollection = new ObservableCollection<VarCompareModel>();
            _varCompareReferences = new HashSet<VarCompareModel>();
            ExpressionValidator = new RegExValidator();
            ExpressionValidator.ErrorMessage = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ExpressionError, "Braverio");
            Loaded += ExpressionDlg_Loaded;
            Unloaded += ExpressionDlg_Unloaded;
        }

        /// <summary>
        /// Reacts only once loaded; changes made earlier are stored but neither refilter the tree
        /// nor revalidate the expression.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (IsLoaded)
            {
                if (e.Property == IsExtendedFilterEnabledProperty || e.Property == ExpressionFilterProperty)
                {
                    UpdateFilter();
                }
                else if (e.Property == ExpressionProperty)
                {
                    ExpressionValidator.Validate(Expression, false);
                }
            }
        }

        /// <summary>
        /// Each part is fetched with as, so a template lacking one leaves its field null; most
        /// handlers check these fields before use.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _expressionTextBox = GetTemplateChild("PART_ExpressionTB") as TextBoxExpression;
            _filterTextBox = GetTemplateChild("PART_FilterTextBox") as TextBoxSearch;
            _expressionTree = GetTemplateChild("PART_ExpressionTree") as ExpressionTree;
            _variableTree = GetTemplateChild("PART_VariablesTree") as VarTree.VarTree;
            _clearFilterButton = GetTemplateChild("PART_ClearFilterButton") as Button;
            _executionCombo = GetTemplateChild("PART_ExecutionCombo") as ComboBoxControl;
            _saveExpressionButton = GetTemplateChild("PART_SaveExpressionButton") as ToolButton;
            _varCompareListBox = GetTemplateChild("PART_VarCompareListBox") as ListBox;
        }

        /// <summary>
        /// Hooks the parts found in OnApplyTemplate and attaches routed handlers at dialog level,
        /// so events raised by items deep inside the trees and list are caught here.
        /// </summary>
        private void ExpressionDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if (_expressionTextBox != null)
            {
                _expressionTextBox.Validator = ExpressionValidator;
                _expressionTextBox.GotKeyboardFocus += ExpressionTextBox_GotKeyboardFocus;
            }

            if (_filterTextBox != null)
            {
                _filterTextBox.PreviewKeyDown += FilterTextBox_PreviewKeyDown;
            }

            if (_expressionTree != null)
            {
                _expressionTree.GotKeyboardFocus += ExpressionTree_GotKeyboardFocus;
            }

            if (_varCompareListBox != null)
            {
                _varCompareListBox.GotKeyboardFocus += VarCompareListBox_GotKeyboardFocus;
                _varCompareListBox.SelectionChanged += VarCompareListBox_SelectionChanged;

            }

            if (_variableTree != null)
            {
                _variableTree.GotKeyboardFocus += VariableTree_GotKeyboardFocus;
            }


            // The collection view is refreshed before binding, and selection changes are
            // subscribed only when both the model and the tree exist.
            if (_expressionTreeModel != null)
            {
                _expressionTreeModel.UpdateCollectionView();
                if (_expressionTree != null)
                {
                    _expressionTree.DataContext = _expressionTreeModel;
                    _expressionTree.SelectedItemChanged += ExpressionTree_SelectedItemChanged;
                }
            }

            // Rows already in the collection at load time are hooked here; later rows are hooked
            // through CollectionChanged.
            VarCompareCollection.CollectionChanged += VarCompareCollection_CollectionChanged;
            foreach (VarCompareModel item in VarCompareCollection)
            {
                _varCompareReferences.Add(item);
                item.PropertyChanged += VarCompare_PropertyChanged;
            }

            if (_variableTree != null)
            {
                _variableTree.DataContext = _varTreeModel;
            }

            if (_clearFilterButton != null)
            {
                _clearFilterButton.Click += ClearFilterButton_Click;
            }

            if (_executionCombo != null)
            {
                _executionCombo.SelectionChanged += ExecutionCombo_SelectionChanged;
            }

            if (_saveExpressionButton != null)
            {
                _saveExpressionButton.Click += SaveExpressionButton_Click;
            }

            // Checked and Unchecked bubble up from every toggle button inside the dialog;
            // FilterButton_CheckedUnchecked narrows them to the filter buttons.
            _checkedHandler = new RoutedEventHandler(FilterButton_CheckedUnchecked);
            AddHandler(ToggleButton.CheckedEvent, _checkedHandler);
            _uncheckedHandler = new RoutedEventHandler(FilterButton_CheckedUnchecked);
            AddHandler(ToggleButton.UncheckedEvent, _uncheckedHandler);

            _varTreeNodeSelectionChangedHandler = new RoutedEventHandler(VarTreeNode_SelectionChanged);
            AddHandler(VarTreeItem.SelectionChangedEvent, (_varTreeNodeSelectionChangedHandler));
            _varTreeNodeExpandedHandler = new RoutedEventHandler(VarTreeNode_Expanded);
            AddHandler(VarTreeItem.VarExpandedEvent, _varTreeNodeExpandedHandler);
            _varTreeNodeCollapsedHandler = new RoutedEventHandler(VarTreeNode_Collapsed);
            AddHandler(VarTreeItem.VarCollapsedEvent, _varTreeNodeCollapsedHandler);

            // Both double-click handlers listen to the same routed event on this control, and each
            // ignores clicks whose data context is not its own item type.
            _varTreeItemDoubleClickHandler = new RoutedEventHandler(VarTreeItem_MouseDoubleClick);
            AddHandler(Control.MouseDoubleClickEvent, _varTreeItemDoubleClickHandler);

            _varTreeFilterChangedHandler = new RoutedEventHandler(VarTree_FilterChanged);
            AddHandler(VarTree.VarTree.FilterChangedEvent, _varTreeFilterChangedHandler);

            _varTreeSearchResSelectedHandler = new RoutedEventHandler(ComboBoxTreeSearch_SearchResSelected);
            AddHandler(ComboBoxTreeSearch.SearchResSelectedEvent, _varTreeSearchResSelectedHandler);
            // Registered for the preview event on the whole dialog, so Escape is seen while it
            // tunnels down, before the search box handles it.
            _varTreeSearchPreviewKeyDownHandler = new KeyEventHandler(ComboBoxTreeSearch_PreviewKeyDown);
            AddHandler(PreviewKeyDownEvent, _varTreeSearchPreviewKeyDownHandler);

            _expressionTreeItemDoubleClickHandler = new RoutedEventHandler(ExpressionTreeItem_MouseDoubleClick);
            AddHandler(Control.MouseDoubleClickEvent, _expressionTreeItemDoubleClickHandler);
        }

        /// <summary>
        /// Reverses the load-time subscriptions, using the stored delegates for routed handlers;
        /// the null checks cover parts missing from the template and delegates not yet created.
        /// </summary>
        private void ExpressionDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            VarCompareCollection.CollectionChanged -= VarCompareCollection_CollectionChanged;
            foreach (VarCompareModel item in VarCompareCollection)
            {
                item.PropertyChanged -= VarCompare_PropertyChanged;
            }

            if (_expressionTextBox != null)
            {
                _expressionTextBox.GotKeyboardFocus -= ExpressionTextBox_GotKeyboardFocus;
            }

            if (_filterTextBox != null)
            {
                _filterTextBox.PreviewKeyDown -= FilterTextBox_PreviewKeyDown;
            }

            if (_expressionTree != null)
            {
                _expressionTree.GotKeyboardFocus -= ExpressionTree_GotKeyboardFocus;
                _expressionTree.SelectedItemChanged -= ExpressionTree_SelectedItemChanged;
            }

            if (_varCompareListBox != null)
            {
                _varCompareListBox.GotKeyboardFocus -= VarCompareListBox_GotKeyboardFocus;
            }

            if (_variableTree != null)
            {
                _variableTree.GotKeyboardFocus -= VariableTree_GotKeyboardFocus;
            }

            if (_clearFilterButton != null)
            {
                _clearFilterButton.Click -= ClearFilterButton_Click;
            }

            if (_executionCombo != null)
            {
                _executionCombo.SelectionChanged -= ExecutionCombo_SelectionChanged;
            }

            if (_saveExpressionButton != null)
            {
                _saveExpressionButton.Click -= SaveExpressionButton_Click;
            }

            if (_checkedHandler != null)
            {
                RemoveHandler(ToggleButton.CheckedEvent, _checkedHandler);
            }

            if (_uncheckedHandler != null)
            {
                RemoveHandler(ToggleButton.UncheckedEvent, _uncheckedHandler);
            }

            if (_varTreeNodeSelectionChangedHandler != null)
            {
                RemoveHandler(VarTreeItem.SelectionChangedEvent, (_varTreeNodeSelectionChangedHandler));
            }

            if (_varTreeNodeExpandedHandler != null)
            {
                RemoveHandler(VarTreeItem.VarExpandedEvent, _varTreeNodeExpandedHandler);
            }

            if (_varTreeNodeCollapsedHandler != null)
            {
                RemoveHandler(VarTreeItem.VarCollapsedEvent, _varTreeNodeCollapsedHandler);
            }

            if (_varTreeItemDoubleClickHandler != null)
            {
                RemoveHandler(Control.MouseDoubleClickEvent, _varTreeItemDoubleClickHandler);
            }

            if (_varTreeFilterChangedHandler != null)
            {
                RemoveHandler(VarTree.VarTree.FilterChangedEvent, _varTreeFilterChangedHandler);
            }

            if (_varTreeSearchResSelectedHandler != null)
            {
                RemoveHandler(ComboBoxTreeSearch.SearchResSelectedEvent, _varTreeSearchResSelectedHandler);
            }

            if (_varTreeSearchPreviewKeyDownHandler != null)
            {
                RemoveHandler(PreviewKeyDownEvent, _varTreeSearchPreviewKeyDownHandler);
            }

            if (_expressionTreeItemDoubleClickHandler != null)
            {
                RemoveHandler(Control.MouseDoubleClickEvent, _expressionTreeItemDoubleClickHandler);
            }
        }

        /// <summary>
        /// Marks the bubbling SelectionChanged handled so it does not reach selectors further up,
        /// then reports the new index.
        /// </summary>
        private void ExecutionCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            ExecutionChanged?.Invoke(_executionCombo.SelectedIndex);
        }

        private void SaveExpressionButton_Click(object sender, RoutedEventArgs e)
        {
            SaveExpressionButtonClick?.Invoke();
        }

        /// <summary>
        /// Records the focus and clears both tree selections; each clear notifies the host with
        /// null only if something was selected.
        /// </summary>
        private void ExpressionTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SetLastFocus(LinkedFocusedElement.expression);
            ExpressionTreeClearSelection();
            VarTreeClearSelection();
        }

        /// <summary>
        /// Down arrow moves focus from the filter's inner edit box to the next element below; the
        /// key is consumed only when the expression tree has a selected item, otherwise it
        /// continues to other handlers.
        /// </summary>
        private void FilterTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                if (_filterTextBox != null && _filterTextBox.TextEdit != null)
                {
                    _filterTextBox.TextEdit.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                }
                if (_expressionTree.SelectedItem != null)
                {
                    e.Handled = true;
                }
            }
        }

        private void ExpressionTree_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SetLastFocus(LinkedFocusedElement.expressionTree);
        }

        /// <summary>
        /// Keeps the two tree selections exclusive: a user selection here is reported and the
        /// variable tree's selection is cleared. Changes made while _lockSelectionEvent is set are
        /// ignored.
        /// </summary>
        private void ExpressionTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is ExpressionTreeItemModel item && !_lockSelectionEvent)
            {
                ExpressionTreeSelectionChanged?.Invoke(item);
                VarTreeClearSelection();
            }
        }

        /// <summary>
        /// Once loaded, setting the property triggers UpdateFilter through OnPropertyChanged.
        /// </summary>
        private void ClearFilterButton_Click(object sender, RoutedEventArgs e)
        {
            ExpressionFilter = String.Empty;
        }

        /// <summary>
        /// Forwards the node chosen in the variable tree's search box; a node that is not a
        /// VarTreeItemModel arrives as null.
        /// </summary>
        private void ComboBoxTreeSearch_SearchResSelected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (e is TreeSelectionEventArgs e1)
            {
                VarTreeSearchResSelected?.Invoke(e1.NodeModelItem as VarTreeItemModel);
            }
        }

        /// <summary>
        /// Escape typed in a text box that sits inside a ComboBoxSearch raises the dialog's Cancel
        /// command; Escape elsewhere is left to normal handling.
        /// </summary>
        private void ComboBoxTreeSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (e.OriginalSource is TextBoxControl tb  && VisualTreeHelper.GetParent<ComboBoxSearch>(tb) != null)
                {
                    RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Cancel));
                }
            }
        }

        /// <summary>
        /// Only toggles whose DataContext is one of the filter button models cause a refilter;
        /// other toggle buttons in the dialog are ignored.
        /// </summary>
        private void FilterButton_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is ToggleButton tb && FilterButtonsCollection.Contains<object>(tb.DataContext))
            {
                UpdateFilter();
            }
        }

        /// <summary>
        /// Reapplies the filter while keeping the selection consistent: with events locked, the
        /// selected node is deselected and the filter replaced. The node is then reselected and
        /// scrolled into view if it still passes, or the host is told nothing is selected.
        /// </summary>
        private void UpdateFilter()
        {
            if (_expressionTreeModel != null)
            {
                _lockSelectionEvent = true;
                ExpressionTreeItemModel selectedItem = _expressionTreeModel.CurrentlySelectedNode as ExpressionTreeItemModel;
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = false;
                }

                // Predicate the collection view runs for each node. Example with the extended
                // filter on, button A checked and B unchecked: a text-matching item headed B is
                // hidden, one headed A is shown. With no button checked only the text query
                // decides, and non-expression items always pass.
                _expressionTreeModel.TreeCollectionView.Filter = (object n) => 
                {
                    if (n is ExpressionTreeItemModel item)
                    {
                        // Stores the current filter text on each evaluated item as a side effect
                        // of filtering.
                        item.SearchSelection = ExpressionFilter;
                        if (IsExtendedFilterEnabled)
                            return item.FilterSearchQuery(ExpressionFilter) && (FilterButtonsCollection.Where(m => m.IsChecked).Count() == 0 || FilterButtonsCollection.Where(m => String.CompareOrdinal(m.Header, item.Header) == 0 && m.IsChecked).Count() > 0);
                        else
                            return item.FilterSearchQuery(ExpressionFilter);
                    }
                    return true;
                };
                if (selectedItem != null)
                {
                    if (_expressionTreeModel.IsCollectionViewContains(selectedItem))
                    {
                        selectedItem.IsSelected = true;
                        _expressionTree.BringIntoView(selectedItem);
                    }
                    else
                    {
                        ExpressionTreeSelectionChanged?.Invoke(null);
                    }
                }
                _lockSelectionEvent = false;
            }            
        }

        /// <summary>
        /// Clears through the tree's selected item and notifies the host with null only if an item
        /// was actually selected.
        /// </summary>
        private void ExpressionTreeClearSelection()
        {
            var item = _expressionTree?.SelectedItem as ExpressionTreeItemModel;
            if (item != null)
            {
                item.IsSelected = false;
                ExpressionTreeSelectionChanged?.Invoke(null);
            }
        }

        private void VarCompareListBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SetLastFocus(LinkedFocusedElement.varCompare);
        }

        /// <summary>
        /// When a row becomes selected while its text box lacks keyboard focus, the whole text is
        /// selected; a box already being edited keeps its caret.
        /// </summary>
        private void VarCompareListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VarCompareModel item = _varCompareListBox.SelectedItem as VarCompareModel;
            if (item != null)
            {
                var container = _varCompareListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (container != null)
                {
                    TextBoxElementary txtBox = VisualTreeHelper.GetChild<TextBoxElementary>(container);
                    if (txtBox != null && !txtBox.IsKeyboardFocusWithin)
                        txtBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Keeps _varCompareReferences and the PropertyChanged subscriptions in step with the
        /// collection; Move and Replace actions fall through without changes.
        /// </summary>
        private void VarCompareCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (VarCompareModel item in e.NewItems)
                    {
                        _varCompareReferences.Add(item);
                        item.PropertyChanged += VarCompare_PropertyChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (VarCompareModel item in e.OldItems)
                    {
                        _varCompareReferences.Remove(item);
                        item.PropertyChanged -= VarCompare_PropertyChanged;
                    }
                    break;
                // Reset, raised for example by Clear, provides no OldItems, so the tracked set is
                // used to unhook every row.
                case NotifyCollectionChangedAction.Reset:
                    foreach (VarCompareModel item in _varCompareReferences)
                    {
                        item.PropertyChanged -= VarCompare_PropertyChanged;
                    }
                    _varCompareReferences.Clear();
                    break;
            }
        }

        /// <summary>
        /// Reacts only to VarSource edits. An emptied source is restored to the target, and the
        /// row's text box is refreshed and fully selected. Then, if expression text is selected, it
        /// is replaced by what the host returns for the selected expression node.
        /// </summary>
        private void VarCompare_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "VarSource")
            {
                VarCompareModel item = sender as VarCompareModel;
                if (item != null)
                {
                    if (String.IsNullOrEmpty(item.VarSource))
                    {
                        // The restore is bracketed by SuspendModel and ResumeModel on the row.
                        item.SuspendModel();
                        item.VarSource = item.VarTarget;
                        DependencyObject container = _varCompareListBox.ItemContainerGenerator.ContainerFromItem(item);
                        if (container != null)
                        {
                            var child = VisualTreeHelper.GetChild<TextBoxElementary>(container);
                            if (child != null)
                            {
                                // Pushes the box text to the model at once and selects it, so the
                                // next typing overwrites it.
                                child.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                                child.SelectAll();
                            }
                        }
                        item.ResumeModel();
                    }

                    // Example: Expression a+b with the third character selected (start 2, length
                    // 1) and the host returning c gives a+c, with c selected at start 2, length 1.
                    if (_expressionTextBox != null && !String.IsNullOrEmpty(_expressionTextBox.SelectedText))
                    {
                        string varTreeSelectedItem = VarCompareChanged(ExpressionTreeModel.CurrentlySelectedNode.Header);
                        int caret = _expressionTextBox.SelectionStart;
                        Expression = Expression.Remove(caret, GetExpressionSelectionLength());
                        Expression = Expression.Insert(caret, varTreeSelectedItem);
                        SelectExpressionText(caret, varTreeSelectedItem.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Syncs the list's selected row with the focused box; SelectAll is queued on the
        /// dispatcher so it runs after the current focus processing rather than within it.
        /// </summary>
        private void VarSourceTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBoxElementary txtBox = sender as TextBoxElementary;
            if (txtBox != null)
            {
                VarCompareModel item = txtBox.DataContext as VarCompareModel;
                if (item != null)
                {
                    _varCompareListBox.SelectedItem = item;
                }
                Dispatcher.BeginInvoke(new Action(() => { txtBox.SelectAll(); }));
            }
        }
        
        /// <summary>
        /// Resolves the clicked node from the element's DataContext, or from the parent of a
        /// content element such as a text run.
        /// </summary>
        private void ExpressionTreeItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            ExpressionTreeItemModel item = null;
            if (e.OriginalSource is FrameworkElement originalSource)
            {
                item = originalSource.DataContext as ExpressionTreeItemModel;
            }
            else if(e.OriginalSource is FrameworkContentElement fce)
            {
                if(fce.Parent is FrameworkElement parentFrk)
                {
                    item = parentFrk.DataContext as ExpressionTreeItemModel;
                }
            }
            
            if (item != null)
            {
                // The caret is read before the host handles the double click and then moved past
                // the header; caret 4 and header sin end at 7.
                int caretPos = GetExpressionCaretIndex();
                ExpressionTreeNodeDoubleClick?.Invoke(item);
                _expressionTextBox.Focus();
                SelectExpressionText(caretPos + item.Header.Length, 0);
            }
        }

        /// <summary>
        /// Return walks down the pair rows: focus moves to the next row's text box, and on the last
        /// row the text is committed and selected. With three rows, Return in row 1 focuses row 2,
        /// and in row 2 commits. The key is always consumed.
        /// </summary>
        private void VarSourceTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                TextBoxElementary txtBox = sender as TextBoxElementary;
                if (txtBox != null)
                {
                    VarCompareModel item = txtBox.DataContext as VarCompareModel;
                    if (item != null)
                    {
                        int index = VarCompareCollection.IndexOf(item);
                        if (index < VarCompareCollection.Count - 1)
                        {
                            ItemContainerGenerator gen = _varCompareListBox.ItemContainerGenerator;
                            // ContainerFromIndex returns null for a row whose container has not
                            // been generated, and focus then stays where it is.
                            DependencyObject container = gen.ContainerFromIndex(index + 1);
                            if (container != null)
                            {
                                var child = VisualTreeHelper.GetChild<TextBoxElementary>(container);
                                if (child != null)
                                {
                                    child.Focus();
                                }
                            }
                        }
                        else
                        {
                            txtBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            txtBox.SelectAll();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the row's source to its target and moves focus to the text box sharing the
        /// button's Grid.
        /// </summary>
        private void VarSourceClearButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = e.OriginalSource as Button;
            if (button != null)
            {
                VarCompareModel item = button.DataContext as VarCompareModel;
                if (item != null)
                {
                    item.VarSource = item.VarTarget;
                    Grid container = VisualTreeHelper.GetParent<Grid>(button);
                    if (container != null)
                    {
                        var child = VisualTreeHelper.GetChild<TextBoxElementary>(container);
                        if (child != null)
                        {
                            child.Focus();
                        }
                    }
                }
            }
        }

        private void VariableTree_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SetLastFocus(LinkedFocusedElement.varTree);
        }

        /// <summary>
        /// With the pair list focused just before the tree, the node header is inserted into the
        /// selected row's source. Otherwise the expression tree selection is cleared, and the
        /// expression text is committed if that box was focused before. The bool passed to the host
        /// tells which path ran; caption nodes are ignored.
        /// </summary>
        private void VarTreeNode_SelectionChanged(object sender, RoutedEventArgs e)
        {
            SetLastFocus(LinkedFocusedElement.varTree);
            e.Handled = true;
            if (e is VarTreeEventArgs e1)
            {
                if (!e1.NodeModelItem.IsCaption)
                {
                    if (_lastFocus[0] == LinkedFocusedElement.varCompare)
                    {
                        VarCompareModel item = _varCompareListBox.SelectedItem as VarCompareModel;
                        if (item != null)
                        {
                            var container = _varCompareListBox.ItemContainerGenerator.ContainerFromItem(item);
                            if (container != null)
                            {
                                var child = VisualTreeHelper.GetChild<TextBoxElementary>(container);
                                if (child != null)
                                {
                                    // Commits the box text first, so the string edited below
                                    // matches what the user sees.
                                    child.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                                    int caretPos = child.CaretIndex;
                                    // Example without a selection: source x+, caret 2 and header y
                                    // give x+y, and the inserted y is then selected at start 2,
                                    // length 1.
                                    if (child.SelectionLength > 0)
                                        item.VarSource = item.VarSource.Remove(caretPos, child.SelectionLength).Insert(child.CaretIndex, e1.NodeModelItem.Header);
                                    else
                                        item.VarSource = item.VarSource.Insert(caretPos, e1.NodeModelItem.Header);

                                    child.Select(caretPos, e1.NodeModelItem.Header.Length);
                                }
                            }
                        }

                        if (VarTreeNodeSelectionChanged != null)
                        {
                            VarTreeNodeSelectionChanged?.Invoke(e1.NodeModelItem, false);
                        }
                    }
                    else
                    {
                        ExpressionTreeClearSelection();
                        if (_lastFocus[0] == LinkedFocusedElement.expression)
                        {
                            _expressionTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        }
                        if (VarTreeNodeSelectionChanged != null)
                        {
                            VarTreeNodeSelectionChanged?.Invoke(e1.NodeModelItem, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text box in the selected pair row, or null when nothing is selected or its
        /// container is not generated.
        /// </summary>
        private TextBoxElementary ActiveCompareListBoxTB()
        {
            TextBoxElementary res = null;
            VarCompareModel item = _varCompareListBox.SelectedItem as VarCompareModel;
            if (item != null)
            {
                var container = _varCompareListBox.ItemContainerGenerator.ContainerFromItem(item);
                if (container != null)
                {
                    res = VisualTreeHelper.GetChild<TextBoxElementary>(container);
                }
            }
            return res;
        }

        /// <summary>
        /// Runs the selection logic for a double-clicked variable node, moves the caret in
        /// whichever box received the text, and then clears the variable tree selection.
        /// </summary>
        private void VarTreeItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            object ctx = (e.OriginalSource as FrameworkElement)?.DataContext ?? ((e.OriginalSource as FrameworkContentElement)?.Parent as FrameworkElement)?.DataContext;
            if (!(ctx is VarTreeItemModel))
            {
                return;
            }
            VarTreeNode_SelectionChanged(sender, e);
            // The selection handler marks the event handled; clearing the flag lets the other
            // MouseDoubleClick handler on this control and handlers further up still run.
            e.Handled = false;
            if (_lastFocus[0] == LinkedFocusedElement.varCompare)
            {
                TextBoxElementary tb = ActiveCompareListBoxTB();
                if (tb != null)
                {
                    // The caret goes to caret index plus selection length; placing it is queued on
                    // the dispatcher so it follows the focus change, including any SelectAll
                    // queued by VarSourceTextBox_GotKeyboardFocus.
                    int caret = tb.CaretIndex + tb.SelectionLength;
                    tb.Focus();
                    Dispatcher.BeginInvoke(new Action(() => { tb.Select(caret, 0); }));
                }
            }
            else
            {
                // Selection start plus length is the end of the current selection, where the caret
                // is left.
                int selectLength = GetExpressionSelectionStart() + GetExpressionSelectionLength();
                _expressionTextBox.Focus();
                SelectExpressionText(selectLength, 0);
            }  
            VarTreeClearSelection();
        }

        /// <summary>
        /// Expand and collapse events are consumed here and forwarded with the node's model only
        /// when there is a subscriber.
        /// </summary>
        private void VarTreeNode_Expanded(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (VarTreeNodeExpanded != null)
            {
                VarTreeItem item = e.OriginalSource as VarTreeItem;
                if (item != null)
                {
                    VarTreeNodeExpanded(item.DataContext as VarTreeItemModel);
                }
            }
        }

        private void VarTreeNode_Collapsed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (VarTreeNodeCollapsed != null)
            {
                VarTreeItem item = e.OriginalSource as VarTreeItem;
                if (item != null)
                {
                    VarTreeNodeCollapsed(item.DataContext as VarTreeItemModel);
                }
            }
        }
        /// <summary>
        /// Consumed and forwarded to the host as the filter string.
        /// </summary>
        private void VarTree_FilterChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (e is TreeFilterChangedEventArgs e1)
            {
                VarTreeFilterChanged?.Invoke(e1.Filter);
            }
        }

        /// <summary>
        /// Deselects the variable model's current node, if any, and notifies the host with a null
        /// node.
        /// </summary>
        private void VarTreeClearSelection()
        {
            var item = _varTreeModel.CurrentlySelectedNode as VarTreeItemModel;
            if (item != null)
            {
                item.IsSelected = false;
                VarTreeNodeSelectionChanged?.Invoke(null, true);
            }
        }

        /// <summary>
        /// Shifts the history only when the region changes, so repeated focus in one region keeps
        /// the earlier one in slot 0. Focusing expression, then varCompare, then varTree three
        /// times leaves varCompare in slot 0 and varTree in slot 1.
        /// </summary>
        private void SetLastFocus(LinkedFocusedElement el)
        {
            if (el != _lastFocus[1])
            {
                _lastFocus[0] = _lastFocus[1];
                _lastFocus[1] = el;
            }
        }

        /// <summary>
        /// A zero length goes to ClearSelectText on the text box with start as the position; a
        /// non-zero length selects the range.
        /// </summary>
        public void SelectExpressionText(int start, int length)
        {
            if (_expressionTextBox != null)
            {
                if (length == 0)
                {
                    _expressionTextBox.ClearSelectText(start);
                }
                else
                {
                    _expressionTextBox.Select(start, length);
                }
            }
        }

        /// <summary>
        /// These accessors return -1 for caret and start, or 0 for length, when the template has no
        /// expression box.
        /// </summary>
        public int GetExpressionCaretIndex()
        {
            if (_expressionTextBox != null)
            {
                return _expressionTextBox.CaretIndex;
            }
            return -1;
        }

        public int GetExpressionSelectionStart()
        {
            if (_expressionTextBox != null)
            {
                return _expressionTextBox.SelectionStart;
            }
            return -1;
        }

        public int GetExpressionSelectionLength()
        {
            if (_expressionTextBox != null)
            {
                return _expressionTextBox.SelectionLength;
            }
            return 0;
        }

        /// <summary>
        /// Adds a check-type button whose Header is what the extended filter compares against item
        /// headers; the Uid follows insertion order, so the first button is FilterButton_0.
        /// </summary>
        public void AddExtendedFilterButton(string header, string icon)
        {
            FilterButtonsCollection.Add(
                new FontButtonModel
                {
                    ButtonType = ButtonTypeEnum.Check,
                    Header = header,
                    IconSymbol = icon,
                    IsHeaderVisible = false,
                    Uid = "FilterButton_"+ FilterButtonsCollection.Count.ToString()
                }
            );
        }

        public ExpressionTreeItemModel GetTreeExpressionSelectedItem()
        {
            if (_expressionTree != null)
            {
                return _expressionTree.SelectedItem as ExpressionTreeItemModel;
            }
            return null;
        }

        /// <summary>
        /// Asks the host to accept the expression; if it refuses, the expression box is focused,
        /// the validator's message is shown, and false is returned to the dialog.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            bool res = SetMathExpression();
            if (!res)
            {
                _expressionTextBox.Focus();
                ExpressionValidator.ShowMessage();
            }
            return res;
        }

        /// <summary>
        /// The remaining dialog callbacks return true; derived classes may override them.
        /// </summary>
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
        /// Returns null; results leave through events and the bound properties.
        /// </summary>
        public virtual object GetData()
        {
            return null;
        }

        /// <summary>
        /// The expression box, which is null if the template lacks it.
        /// </summary>
        public virtual UIElement GetElementToFocus()
        {
            return _expressionTextBox;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }
    }
}
