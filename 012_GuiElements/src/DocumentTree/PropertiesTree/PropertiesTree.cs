using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using GuiElements.ApplicationModels;
using GuiElements.DocumentTree.PropertiesTree.Cells;
using GuiElements.DocumentTree.PropertiesTree.Models;
using GuiElements.UIControls.UltraCombo;

namespace GuiElements.DocumentTree.PropertiesTree
{
    /// <summary>
    /// The properties tree: the node part (PropertiesTreeMain) and the additional property
    /// columns (PropertiesTreeAdditional) over one PropertiesTreeModel, with the column
    /// configuration, the extended-mode and basement switches, the properties-management button
    /// and the embodiments bar. Every user action leaves as a routed event that the roaming window
    /// and the main window forward to the host.
    /// Template parts (all optional): PART_ScrollViewerMain (ScrollViewer), PART_ExtendButton,
    /// PART_BasementButton, PART_ManagementButton (ButtonBase), PART_ColumnsConfig (ItemsControl
    /// of ColumnsConfigItemModel), PART_AdditionalHeaders (ItemsControl of the column headers),
    /// PART_EmbodymentsMode (ToggleButton), PART_EmbodymentsText (TextBox), PART_EmbodymentsList
    /// (ItemsControl of UltraComboItemModel).
    /// </summary>
    public class PropertiesTree : Control
    {
        #region Routed events

        public static readonly RoutedEvent ToolBarCommandEvent = Register("ToolBarCommand");
        public static readonly RoutedEvent SelectionChangedEvent = Register("SelectionChanged");
        public static readonly RoutedEvent EditCommittedEvent = Register("EditCommitted");
        public static readonly RoutedEvent MultiEditCommittedEvent = Register("MultiEditCommitted");
        public static readonly RoutedEvent NodeNameChangedEvent = Register("NodeNameChanged");
        public static readonly RoutedEvent CellButtonClickEvent = Register("CellButtonClick");
        public static readonly RoutedEvent CellAdditionalButtonClickEvent = Register("CellAdditionalButtonClick");
        public static readonly RoutedEvent HeaderLinkButtonClickEvent = Register("HeaderLinkButtonClick");
        public static readonly RoutedEvent HeaderDesignationCodeButtonClickEvent = Register("HeaderDesignationCodeButtonClick");
        public static readonly RoutedEvent AdditionalColumnMovedEvent = Register("AdditionalColumnMoved");
        public static readonly RoutedEvent ContextMenuRequestEvent = Register("ContextMenuRequest");
        public static readonly RoutedEvent HeaderContextMenuRequestEvent = Register("HeaderContextMenuRequest");
        public static readonly RoutedEvent ColumnsConfigStateChangedEvent = Register("ColumnsConfigStateChanged");
        public static readonly RoutedEvent PropertiesManagementButtonClickEvent = Register("PropertiesManagementButtonClick");
        public static readonly RoutedEvent EmbodymentsModeChangedEvent = Register("EmbodymentsModeChanged");
        public static readonly RoutedEvent EmbodymentsTextChangedEvent = Register("EmbodymentsTextChanged");
        public static readonly RoutedEvent EmbodymentsItemStateChangedEvent = Register("EmbodymentsItemStateChanged");
        public static readonly RoutedEvent PropTreeNodeCommandEvent = Register("PropTreeNodeCommand");
        public static readonly RoutedEvent PropTreeHeaderCommandEvent = Register("PropTreeHeaderCommand");
        public static readonly RoutedEvent IsExpandedChangedEvent = Register("IsExpandedChanged");
        public static readonly RoutedEvent TreeBasementVisibilityChangedEvent = Register("TreeBasementVisibilityChanged");

        private static RoutedEvent Register(string name)
        {
            return EventManager.RegisterRoutedEvent(name, RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertiesTree));
        }

        #endregion

        public static readonly DependencyProperty PropertiesPartIsVisibleProperty =
            DependencyProperty.Register("PropertiesPartIsVisible", typeof(bool), typeof(PropertiesTree), new FrameworkPropertyMetadata(true));

        private ScrollViewer _scrollViewer;
        private ButtonBase _extendButton;
        private ButtonBase _basementButton;
        private ButtonBase _managementButton;
        private ItemsControl _columnsConfig;
        private ItemsControl _additionalHeaders;
        private ToggleButton _embodymentsMode;
        private TextBox _embodymentsText;
        private ItemsControl _embodymentsList;
        private PropertiesTreeNodeMain _focusThrough;
        private int? _movedColumn;

        static PropertiesTree()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertiesTree), new FrameworkPropertyMetadata(typeof(PropertiesTree)));
        }

        /// <summary>
        /// False while the additional property columns are hidden; the cells then do not move
        /// focus into them.
        /// </summary>
        public bool PropertiesPartIsVisible
        {
            get { return (bool)GetValue(PropertiesPartIsVisibleProperty); }
            set { SetValue(PropertiesPartIsVisibleProperty, value); }
        }

        private PropertiesTreeModel Model
        {
            get { return DataContext as PropertiesTreeModel; }
        }

        public override void OnApplyTemplate()
        {
            Detach();
            base.OnApplyTemplate();

            _scrollViewer = GetTemplateChild("PART_ScrollViewerMain") as ScrollViewer;
            _extendButton = GetTemplateChild("PART_ExtendButton") as ButtonBase;
            _basementButton = GetTemplateChild("PART_BasementButton") as ButtonBase;
            _managementButton = GetTemplateChild("PART_ManagementButton") as ButtonBase;
            _columnsConfig = GetTemplateChild("PART_ColumnsConfig") as ItemsControl;
            _additionalHeaders = GetTemplateChild("PART_AdditionalHeaders") as ItemsControl;
            _embodymentsMode = GetTemplateChild("PART_EmbodymentsMode") as ToggleButton;
            _embodymentsText = GetTemplateChild("PART_EmbodymentsText") as TextBox;
            _embodymentsList = GetTemplateChild("PART_EmbodymentsList") as ItemsControl;

            if (_extendButton != null) _extendButton.Click += ExtendButton_Click;
            if (_basementButton != null) _basementButton.Click += BasementButton_Click;
            if (_managementButton != null) _managementButton.Click += ManagementButton_Click;
            if (_columnsConfig != null) _columnsConfig.AddHandler(ToggleButton.ClickEvent, new RoutedEventHandler(ColumnsConfig_Click));
            if (_embodymentsMode != null) _embodymentsMode.Click += EmbodymentsMode_Click;
            if (_embodymentsText != null) _embodymentsText.LostKeyboardFocus += EmbodymentsText_LostKeyboardFocus;
            if (_embodymentsList != null) _embodymentsList.AddHandler(ToggleButton.ClickEvent, new RoutedEventHandler(EmbodymentsList_Click));
            if (_additionalHeaders != null)
            {
                _additionalHeaders.PreviewMouseLeftButtonDown += AdditionalHeaders_PreviewMouseLeftButtonDown;
                _additionalHeaders.PreviewMouseLeftButtonUp += AdditionalHeaders_PreviewMouseLeftButtonUp;
            }
        }

        private void Detach()
        {
            if (_extendButton != null) _extendButton.Click -= ExtendButton_Click;
            if (_basementButton != null) _basementButton.Click -= BasementButton_Click;
            if (_managementButton != null) _managementButton.Click -= ManagementButton_Click;
            if (_columnsConfig != null) _columnsConfig.RemoveHandler(ToggleButton.ClickEvent, new RoutedEventHandler(ColumnsConfig_Click));
            if (_embodymentsMode != null) _embodymentsMode.Click -= EmbodymentsMode_Click;
            if (_embodymentsText != null) _embodymentsText.LostKeyboardFocus -= EmbodymentsText_LostKeyboardFocus;
            if (_embodymentsList != null) _embodymentsList.RemoveHandler(ToggleButton.ClickEvent, new RoutedEventHandler(EmbodymentsList_Click));
            if (_additionalHeaders != null)
            {
                _additionalHeaders.PreviewMouseLeftButtonDown -= AdditionalHeaders_PreviewMouseLeftButtonDown;
                _additionalHeaders.PreviewMouseLeftButtonUp -= AdditionalHeaders_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// A node was selected, from a click in the tree (fromModel false) or because the model
        /// selected it (fromModel true). The node becomes the anchor and the host is told.
        /// </summary>
        internal void NodeSelected(PropertiesTreeNodeModel node, bool fromModel)
        {
            PropertiesTreeModel model = node?.TreeModel ?? Model;
            if (node == null || model == null)
                return;

            if (!fromModel)
            {
                model.AnchorNode = node;
                if (!node.IsSelected)
                    node.SetIsSelected(true, true);
            }

            if (model.EventsAllowed)
                RaiseEvent(new PropertiesTreeMainEventArgs(SelectionChangedEvent, model.ID, model.TreePtr));
        }

        /// <summary>
        /// Moves keyboard focus to the node (a null node only forgets the last one), so keyboard
        /// navigation continues from it.
        /// </summary>
        internal void FocusNodeThrough(PropertiesTreeNodeMain node)
        {
            _focusThrough = node;
            if (_focusThrough != null && !_focusThrough.IsKeyboardFocusWithin)
                Keyboard.Focus(_focusThrough);
        }

        internal void ScrollToEnd()
        {
            _scrollViewer?.ScrollToEnd();
        }

        /// <summary>
        /// Moves an additional property column in every node and tells the host.
        /// </summary>
        internal void MoveAdditionalColumn(int oldIndex, int newIndex)
        {
            PropertiesTreeModel model = Model;
            if (model == null || oldIndex == newIndex || oldIndex < 0 || newIndex < 0)
                return;

            foreach (var item in model.Items)
                MoveProperty(item as PropertiesTreeNodeModel, oldIndex, newIndex);

            RaiseEvent(new PropertiesTreeMainEventArgs(AdditionalColumnMovedEvent, model.ID, model.TreePtr));
        }

        private static void MoveProperty(PropertiesTreeNodeModel node, int oldIndex, int newIndex)
        {
            if (node == null)
                return;

            if (oldIndex < node.PropertyModels.Count && newIndex < node.PropertyModels.Count)
                node.MoveProperty(oldIndex, newIndex);

            foreach (var child in node.Items)
                MoveProperty(child as PropertiesTreeNodeModel, oldIndex, newIndex);
        }

        private void ExtendButton_Click(object sender, RoutedEventArgs e)
        {
            PropertiesTreeModel model = Model;
            if (model != null)
                RaiseEvent(new PropertiesTreeModeChangedEventArgs(IsExpandedChangedEvent, model.ID, model.TreePtr, !model.IsExtendedMode));
        }

        private void BasementButton_Click(object sender, RoutedEventArgs e)
        {
            PropertiesTreeModel model = Model;
            if (model != null)
                RaiseEvent(new PropertiesTreeModeChangedEventArgs(TreeBasementVisibilityChangedEvent, model.ID, model.TreePtr, !model.IsTreeBasementVisible));
        }

        private void ManagementButton_Click(object sender, RoutedEventArgs e)
        {
            PropertiesTreeModel model = Model;
            if (model != null)
                RaiseEvent(new PropertiesTreeMainEventArgs(PropertiesManagementButtonClickEvent, model.ID, model.TreePtr));
        }

        /// <summary>
        /// A column was switched on or off in the column configuration: the host receives the
        /// state and position of every configured column.
        /// </summary>
        private void ColumnsConfig_Click(object sender, RoutedEventArgs e)
        {
            PropertiesTreeModel model = Model;
            if (model == null || !((e.OriginalSource as FrameworkElement)?.DataContext is ColumnsConfigItemModel))
                return;

            var args = new PropertiesTreeColumnsConfigEventArgs(ColumnsConfigStateChangedEvent, model.ID, model.TreePtr);
            int index = 0;
            foreach (var item in _columnsConfig.Items)
            {
                if (item is ColumnsConfigItemModel column)
                    args.ColumnsInfo.Add(new PropertiesTreeColumnConfigInfo(index, column.PropertyID, column.Header, column.IsChecked));
                index++;
            }
            RaiseEvent(args);
        }

        private void EmbodymentsMode_Click(object sender, RoutedEventArgs e)
        {
            PropertiesTreeModel model = Model;
            if (model != null)
                RaiseEvent(new PropertiesTreeModeChangedEventArgs(EmbodymentsModeChangedEvent, model.ID, model.TreePtr, _embodymentsMode.IsChecked == true));
        }

        private void EmbodymentsText_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            PropertiesTreeModel model = Model;
            if (model != null)
                RaiseEvent(new PropertiesTreeMainEventArgs(EmbodymentsTextChangedEvent, model.ID, model.TreePtr));
        }

        private void EmbodymentsList_Click(object sender, RoutedEventArgs e)
        {
            PropertiesTreeModel model = Model;
            if (model != null && (e.OriginalSource as FrameworkElement)?.DataContext is UltraComboItemModel item)
                RaiseEvent(new PropertiesTreeEmbodymentsStateEventArgs(EmbodymentsItemStateChangedEvent, model.ID, model.TreePtr, item.Header, item.IsChecked));
        }

        private void AdditionalHeaders_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _movedColumn = HeaderIndexAt(e.OriginalSource as DependencyObject);
        }

        private void AdditionalHeaders_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A header pressed on one column and released on another moves that column there.
            int? target = HeaderIndexAt(e.OriginalSource as DependencyObject);
            if (_movedColumn.HasValue && target.HasValue && target != _movedColumn)
                MoveAdditionalColumn(_movedColumn.Value, target.Value);
            _movedColumn = null;
        }

        private int? HeaderIndexAt(DependencyObject element)
        {
            if (element == null || _additionalHeaders == null)
                return null;

            DependencyObject container = _additionalHeaders.ContainerFromElement(element);
            if (container == null)
                return null;

            int index = _additionalHeaders.ItemContainerGenerator.IndexFromContainer(container);
            return index < 0 ? (int?)null : index;
        }
    }
}
