/*
 * Hosts one cell of a properties tree row and handles mouse selection and keyboard navigation for
 * it. The cell learns its kind from its bindings. A PropertyCellBaseModel DataContext makes it a
 * Property cell; otherwise the DataContext is taken as the node model, and the element Name picks
 * Header or Designation. Arrow keys, Tab, Home and End are intercepted unless the hosted editor is
 * in edit mode. The Focus* helpers find the target container through the owning PropertiesTree,
 * flag it with SelectNodeOnFocus and move keyboard focus, so the flagged container's
 * OnGotKeyboardFocus then selects the node. Selecting a non-section node records its column in the
 * tree model, and Up, Down, Home and End use that record to choose between the header and
 * designation columns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using GuiElements.DocumentTree.PropertiesTree.Cells;
using GuiElements.DocumentTree.PropertiesTree.Models;

using PropertyCellBaseModel = GuiElements.DocumentTree.PropertiesTree.Models.PropertyCellBaseModel;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropertyCell : ContentControl
    {
        /// <summary>
        /// Read-only from outside: only this class sets it, from DataContext and Name changes. It
        /// stays Unknown until one of those matches, and IsContentEnabled reports false for
        /// Unknown.
        /// </summary>
        public static readonly DependencyProperty ContentTypeProperty = DependencyProperty.Register("ContentType", typeof(CellContentType), typeof(PropertyCell), new PropertyMetadata(CellContentType.Unknown));
        public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register("IsCurrent", typeof(bool), typeof(PropertyCell), new PropertyMetadata(false));

        /// <summary>
        /// Kept in a field so that RemoveHandler on Unloaded gets the same delegate that Loaded
        /// registered.
        /// </summary>
        private MouseButtonEventHandler _mouseDownHandler;
        /// <summary>
        /// Node model of the row this cell belongs to. Property cells take it from their cell
        /// model; other cells take it from the DataContext itself. It is null when the DataContext
        /// is neither.
        /// </summary>
        private PropertiesTreeNodeModel _nodeModel;
        /// <summary>
        /// Set only when the DataContext is a property cell model. Header and designation cells
        /// leave it null, so IndexOf(_cellModel) on them yields -1.
        /// </summary>
        private PropertyCellBaseModel _cellModel;

        public CellContentType ContentType
        {
            get
            {
                return (CellContentType)GetValue(ContentTypeProperty);
            }
            private set
            {
                SetValue(ContentTypeProperty, value);
            }
        }

        public bool IsCurrent
        {
            get
            {
                return (bool)GetValue(IsCurrentProperty);
            }
            set
            {
                SetValue(IsCurrentProperty, value);
            }
        }

        static PropertyCell()
        {
            // Points the default style key at this type so the theme style defined for
            // PropertyCell applies instead of ContentControl's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyCell), new FrameworkPropertyMetadata(typeof(PropertyCell)));
        }

        public PropertyCell()
        {
            _mouseDownHandler = OnMouseDown;

            // Mouse-down handling is attached on Loaded and detached on Unloaded, so each
            // registration is paired with a removal when the cell leaves the visual tree and comes
            // back.
            Loaded += PropertyCell_Loaded;
            Unloaded += PropertyCell_Unloaded;
        }

        #region Event handlers

        private void PropertyCell_Loaded(object sender, RoutedEventArgs e)
        {
            // handledEventsToo is true, so OnMouseDown still runs when a child control, or
            // OnPreviewMouseDown, has already marked the press handled.
            AddHandler(MouseDownEvent, _mouseDownHandler, true);
        }

        private void PropertyCell_Unloaded(object sender, RoutedEventArgs e)
        {
            RemoveHandler(MouseDownEvent, _mouseDownHandler);
        }

        #endregion

        #region Overrides of PropertyChanged

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // The DataContext decides the node model and, for property cells only, the content
            // type.
            if (e.Property == DataContextProperty)
            {
                _cellModel = e.NewValue as PropertyCellBaseModel;

                if (_cellModel != null)
                {
                    ContentType = CellContentType.Property;

                    _nodeModel = _cellModel.NodeModel;
                }
                else
                {
                    // Header and designation cells are bound directly to the node model; their
                    // content type comes from Name below.
                    _nodeModel = e.NewValue as PropertiesTreeNodeModel;
                }
            }
            else if (e.Property == NameProperty)
            {
                // Matches by substring of the enum names. For example, a container named
                // PART_HeaderCellContainer becomes Header and PART_DesignationCellContainer
                // becomes Designation. Header is tested first, so a name containing both words
                // counts as Header, and a name containing neither leaves the type unchanged.
                if (e.NewValue.ToString().Contains(CellContentType.Header.ToString()))
                {
                    ContentType = CellContentType.Header;
                }
                else if (e.NewValue.ToString().Contains(CellContentType.Designation.ToString()))
                {
                    ContentType = CellContentType.Designation;
                }
            }
        }

        #endregion

        #region Overrides of UIElement

        /// <summary>
        /// A right-click on an already accented node, while more than one node is accented, is
        /// marked handled here. OnMouseDown still runs through handledEventsToo, but its own check
        /// skips SelectNode in this case, so the multi-node accent is left intact.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed && _nodeModel.IsAccented && _nodeModel.TreeModel.AccentedNodes.Count > 1)
            {
                e.Handled = true;
            }

            base.OnPreviewMouseDown(e);
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // CheckBox derives from ToggleButton, so these two tests differ only for a
            // ToggleButton that is not a CheckBox. Presses on such buttons never select the node,
            // while CheckBoxes and all other sources go on to the next check.
            if ((e.Source is ToggleButton) == (e.Source is CheckBox))
            {
                // Selection is skipped only when all three hold: the node is already accented, the
                // right button is down and no modifier is pressed. A plain right-click on an
                // accented row keeps the current accent, while Ctrl+right-click or any press
                // without the right button held selects.
                if (!_nodeModel.IsAccented || e.RightButton != MouseButtonState.Pressed || Keyboard.Modifiers != 0)
                {
                    SelectNode();
                }
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Clicking a disabled cell, or an enabled cell that does not hold focus yet, swallows
            // the click and focuses the cell itself. Once focus is inside an enabled cell, clicks
            // pass on to its content.
            if (!IsContentEnabled() || !this.IsKeyboardFocusWithin)
            {
                e.Handled = true;

                Keyboard.Focus(this);
            }
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);

            // Applies the same focus rule as the left button to right clicks.
            if (!IsContentEnabled() || !this.IsKeyboardFocusWithin)
            {
                e.Handled = true;

                Keyboard.Focus(this);
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);

            // SelectNodeOnFocus is a one-shot flag set by the Focus* helpers on the target
            // container. It is cleared before selecting, so only that one requested focus move
            // selects the node. GotKeyboardFocus bubbles, so focusing an inner HeaderCell,
            // DesignationCell or property editor also reaches this override on the flagged
            // container.
            if (SelectNodeOnFocus)
            {
                SelectNodeOnFocus = false;

                SelectNode();
            }
        }

        /// <summary>
        /// Asks the owning PropertiesTree to select this cell's node, then records this cell's
        /// column in the tree model unless the node is a section. Skipping sections means that
        /// passing through a section header keeps the column remembered from ordinary rows. Does
        /// nothing when the cell has no node model.
        /// </summary>
        private void SelectNode()
        {
            if (_nodeModel != null)
            {
                PropertiesTree owner = GuiUtils.VisualTreeHelper.GetParent<PropertiesTree>(this);

                if (owner != null)
                {
                    owner.NodeSelected(_nodeModel, false);
                }

                if (!_nodeModel.IsSection)
                {
                    _nodeModel.TreeModel.PreviouslyFocusedCell = ContentType;
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Where the edit-mode flag comes from depends on the cell kind: the node model for
            // headers, and the hosted DesignationCell or IPropertyCell for the other two. Unknown
            // cells, and cells whose content is not of the expected type, count as not editing.
            bool isEditMode = false;

            switch (ContentType)
            {
                case CellContentType.Header:
                    if (_nodeModel != null)
                    {
                        isEditMode = _nodeModel.IsHeaderEditModeStarted;
                    }
                    break;
                case CellContentType.Designation:
                    DesignationCell designationCell = Content as DesignationCell;
                    if (designationCell != null)
                    {
                        isEditMode = designationCell.IsEditMode;
                    }
                    break;
                case CellContentType.Property:
                    IPropertyCell propertyCell = Content as IPropertyCell;
                    if (propertyCell != null)
                    {
                        isEditMode = propertyCell.IsEditMode;
                    }
                    break;
            }

            // While editing, every key goes to the base handler, so the editor receives arrows,
            // Tab, Home and End unchanged.
            if (isEditMode)
            {
                base.OnPreviewKeyDown(e);
            }
            else
            {
                // Outside edit mode the navigation keys are always marked handled, even when the
                // focus move fails, so they never reach the cell's content.
                switch (e.Key)
                {
                    case Key.Left:
                    {
                        e.Handled = true;

                        FocusLeft();
                    }
                        break;
                    case Key.Right:
                    {
                        e.Handled = true;

                        FocusRight();
                    }
                        break;
                    case Key.Up:
                    {
                        e.Handled = true;

                        FocusUp();
                    }
                        break;
                    case Key.Down:
                    {
                        e.Handled = true;

                        FocusDown();
                    }
                        break;
                    case Key.Tab:
                    {
                        e.Handled = true;

                        // Shift+Tab moves like Left and plain Tab like Right; other modifiers are
                        // ignored.
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                        {
                            FocusLeft();
                        }
                        else
                        {
                            FocusRight();
                        }
                    }
                        break;
                    case Key.Home:
                    {
                        e.Handled = true;

                        // Home targets the node returned by GetTopVisibleNode and picks the column
                        // with the same rules FocusUp uses.
                        if (_nodeModel != null && _nodeModel.TreeModel != null)
                        {
                            PropertiesTreeNodeModel visibleNode = _nodeModel.TreeModel.GetTopVisibleNode() as PropertiesTreeNodeModel;

                            switch (ContentType)
                            {
                                case CellContentType.Header:
                                    // From a header cell, the target's header is used only if the
                                    // header column was the last one recorded or the target is a
                                    // section; otherwise the target's designation cell gets focus.
                                    if (_nodeModel.TreeModel.PreviouslyFocusedCell == CellContentType.Header || visibleNode.IsSection)
                                    {
                                        FocusHeaderCell(GetNodeMainItem(visibleNode));
                                    }
                                    else
                                    {
                                        FocusDesignationCell(GetNodeMainItem(visibleNode));
                                    }
                                    break;
                                case CellContentType.Designation:
                                    if (visibleNode.IsSection)
                                    {
                                        FocusHeaderCell(GetNodeMainItem(visibleNode));
                                    }
                                    else
                                    {
                                        FocusDesignationCell(GetNodeMainItem(visibleNode));
                                    }
                                    break;
                                case CellContentType.Property:
                                    // The property index comes from the current node's list and is
                                    // reused on the target node to stay in the same column. When
                                    // the target has no properties, its row item itself takes
                                    // focus.
                                    PropertiesTreeNodeAdditional nodeAdditionalItem = GetNodeAdditionalItem(visibleNode);
                                    if (nodeAdditionalItem != null)
                                    {
                                        if (visibleNode.PropertyModels.Count > 0)
                                        {
                                            FocusPropertyCell(nodeAdditionalItem, _nodeModel.PropertyModels.IndexOf(_cellModel));
                                        }
                                        else
                                        {
                                            nodeAdditionalItem.Focus();
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                        break;
                    case Key.End:
                    {
                        e.Handled = true;

                        PropertiesTree propertiesTree = GuiUtils.VisualTreeHelper.GetParent<PropertiesTree>(this);
                        if (propertiesTree != null)
                        {
                            // The tree is scrolled to the end before the last node is looked up
                            // and its element fetched.
                            propertiesTree.ScrollToEnd();
                        }

                        if (_nodeModel != null && _nodeModel.TreeModel != null)
                        {
                            // Column choice for the last node mirrors the Home branch.
                            PropertiesTreeNodeModel visibleNode = _nodeModel.TreeModel.GetLastNode() as PropertiesTreeNodeModel;

                            switch (ContentType)
                            {
                                case CellContentType.Header:
                                    if (_nodeModel.TreeModel.PreviouslyFocusedCell == CellContentType.Header || visibleNode.IsSection)
                                    {
                                        FocusHeaderCell(GetNodeMainItem(visibleNode));
                                    }
                                    else
                                    {
                                        FocusDesignationCell(GetNodeMainItem(visibleNode));
                                    }
                                    break;
                                case CellContentType.Designation:
                                    if (visibleNode.IsSection)
                                    {
                                        FocusHeaderCell(GetNodeMainItem(visibleNode));
                                    }
                                    else
                                    {
                                        FocusDesignationCell(GetNodeMainItem(visibleNode));
                                    }
                                    break;
                                case CellContentType.Property:
                                    PropertiesTreeNodeAdditional nodeAdditionalItem = GetNodeAdditionalItem(visibleNode);
                                    if (nodeAdditionalItem != null)
                                    {
                                        if (visibleNode.PropertyModels.Count > 0)
                                        {
                                            FocusPropertyCell(nodeAdditionalItem, _nodeModel.PropertyModels.IndexOf(_cellModel));
                                        }
                                        else
                                        {
                                            nodeAdditionalItem.Focus();
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                        break;
                    default:
                    {
                        // Any other key keeps the default handling.
                        base.OnPreviewKeyDown(e);
                    }
                        break;
                }
            }
        }

        /// <summary>
        /// Moves focus one column to the left within the same row and returns true only when focus
        /// actually moved. Left on a header collapses an expanded items holder and otherwise does
        /// nothing. A designation cell goes back to the header. A property cell goes to the
        /// previous property, or from the first one to the header (for sections) or the
        /// designation.
        /// </summary>
        private bool FocusLeft()
        {
            switch (ContentType)
            {
                case CellContentType.Header:
                {
                    if (_nodeModel.IsItemsHolder && _nodeModel.IsExpanded)
                    {
                        _nodeModel.IsExpanded = false;
                    }
                }
                    return false;
                case CellContentType.Designation:
                {
                    return FocusHeaderCell(GetNodeMainItem(_nodeModel));
                }
                case CellContentType.Property:
                {
                    // IndexOf yields -1 for a missing model. So this index is -1 for the first
                    // property and -2 when the cell model is not in the list, and both fall to the
                    // header/designation branches below. At property 2 the target is index 1.
                    int propertyIndex = _nodeModel.PropertyModels.IndexOf(_cellModel) - 1;
                    if (propertyIndex >= 0)
                    {
                        // The previous property's container is found through the ItemsControl
                        // holding this cell, so it stays in the same row. Unlike the cross-row
                        // helpers, no SelectNodeOnFocus flag is set, since the node does not
                        // change.
                        ItemsControl additionalPropertiesPanel = GuiUtils.VisualTreeHelper.GetParent<ItemsControl>(this);
                        if (additionalPropertiesPanel != null)
                        {
                            DependencyObject container = additionalPropertiesPanel.ItemContainerGenerator.ContainerFromIndex(propertyIndex);
                            if (container != null)
                            {
                                // An enabled target gets focus inside its editor via FocusCell. A
                                // disabled one only focuses its wrapping PropertyCell, whose key
                                // handler then keeps navigation going.
                                if (_nodeModel.PropertyModels[propertyIndex].IsEnabled)
                                {
                                    IPropertyCell cell = GuiUtils.VisualTreeHelper.FindWithCondition(container as UIElement, false, el => el is IPropertyCell) as IPropertyCell;
                                    if (cell != null)
                                    {
                                        cell.FocusCell();

                                        return true;
                                    }
                                }
                                else
                                {
                                    PropertyCell previousPropertyCell = GuiUtils.VisualTreeHelper.GetChild<PropertyCell>(container);
                                    if (previousPropertyCell != null)
                                    {
                                        Keyboard.Focus(previousPropertyCell);

                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    else if (_nodeModel.IsSection)
                    {
                        return FocusHeaderCell(GetNodeMainItem(_nodeModel));
                    }
                    else
                    {
                        return FocusDesignationCell(GetNodeMainItem(_nodeModel));
                    }
                }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Moves one column to the right and returns true only when focus moved. A collapsed
        /// items-holder header is expanded instead of moving. A section header jumps straight to
        /// property 0, as does a designation cell, and a property cell steps to the next index.
        /// </summary>
        private bool FocusRight()
        {
            int propertyIndex = -1;

            switch (ContentType)
            {
                case CellContentType.Header:
                {
                    if (_nodeModel.IsItemsHolder && !_nodeModel.IsExpanded)
                    {
                        _nodeModel.IsExpanded = true;
                    }
                    else if (!_nodeModel.IsSection)
                    {
                        return FocusDesignationCell(GetNodeMainItem(_nodeModel));
                    } 
                    else
                    {
                        propertyIndex = 0;
                    }
                }
                    break;
                case CellContentType.Designation:
                {
                    propertyIndex = 0;
                }
                    break;
                case CellContentType.Property:
                {
                    if (_nodeModel != null)
                    {
                        propertyIndex = _nodeModel.PropertyModels.IndexOf(_cellModel) + 1;
                    }
                }
                    break;
            }

            // One bounds check covers every case: -1 (nothing chosen, for example after expanding)
            // and an index past the end both return false. With 3 properties, Right on index 2
            // gives 3, so focus stays put.
            if (propertyIndex >= 0 && propertyIndex < _nodeModel.PropertyModels.Count)
            {
                return FocusPropertyCell(GetNodeAdditionalItem(_nodeModel), propertyIndex);
            }

            return false;
        }

        /// <summary>
        /// Moves to the same column of the visible node above. Returns false when there is no such
        /// node or its element cannot be reached.
        /// </summary>
        private bool FocusUp()
        {
            if (_nodeModel != null)
            {
                PropertiesTreeNodeModel higherNode = _nodeModel.GetHigherVisibleNode() as PropertiesTreeNodeModel;
                if (higherNode != null)
                {
                    switch (ContentType)
                    {
                        case CellContentType.Header:
                        {
                            // Example of the column memory: from a designation cell on row A, Up
                            // to section S lands on S's header, and SelectNode keeps Designation
                            // recorded because S is a section. Up again from that header to row B
                            // sees Designation recorded and focuses B's designation, not its
                            // header.
                            if (_nodeModel.TreeModel.PreviouslyFocusedCell == CellContentType.Header || higherNode.IsSection)
                            {
                                return FocusHeaderCell(GetNodeMainItem(higherNode));
                            }

                            return FocusDesignationCell(GetNodeMainItem(higherNode));
                        }
                        case CellContentType.Designation:
                        {
                            if (higherNode.IsSection)
                            {
                                return FocusHeaderCell(GetNodeMainItem(higherNode));
                            }

                            return FocusDesignationCell(GetNodeMainItem(higherNode));
                        }
                        case CellContentType.Property:
                        {
                            PropertiesTreeNodeAdditional nodeAdditionalItem = GetNodeAdditionalItem(higherNode);
                            if (nodeAdditionalItem != null)
                            {
                                if (higherNode.PropertyModels.Count > 0)
                                {
                                    // The column index is taken from the current node and applied
                                    // to the higher node. With no properties there, the row item
                                    // itself is focused.
                                    return FocusPropertyCell(nodeAdditionalItem, _nodeModel.PropertyModels.IndexOf(_cellModel));
                                }

                                Keyboard.Focus(nodeAdditionalItem);

                                return true;
                            }
                        }
                            break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of FocusUp for the visible node below, using the same column rules.
        /// </summary>
        private bool FocusDown()
        {
            if (_nodeModel != null)
            {
                PropertiesTreeNodeModel lowerNode = _nodeModel.GetLowerVisibleNode() as PropertiesTreeNodeModel;
                if (lowerNode != null)
                {
                    switch (ContentType)
                    {
                        case CellContentType.Header:
                        {
                            if (_nodeModel.TreeModel.PreviouslyFocusedCell == CellContentType.Header || lowerNode.IsSection)
                            {
                                return FocusHeaderCell(GetNodeMainItem(lowerNode));
                            }

                            return FocusDesignationCell(GetNodeMainItem(lowerNode));
                        }
                        case CellContentType.Designation:
                        {
                            if (lowerNode.IsSection)
                            {
                                return FocusHeaderCell(GetNodeMainItem(lowerNode));
                            }

                            return FocusDesignationCell(GetNodeMainItem(lowerNode));
                        }
                        case CellContentType.Property:
                        {
                            PropertiesTreeNodeAdditional nodeAdditionalItem = GetNodeAdditionalItem(lowerNode);
                            if (nodeAdditionalItem != null)
                            {
                                if (lowerNode.PropertyModels.Count > 0)
                                {
                                    return FocusPropertyCell(nodeAdditionalItem, _nodeModel.PropertyModels.IndexOf(_cellModel));
                                }

                                Keyboard.Focus(nodeAdditionalItem);

                                return true;
                            }
                        }
                            break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the container PropertyCell named PART_HeaderCellContainer inside the node's
        /// element and flags it with SelectNodeOnFocus. It then focuses the inner HeaderCell when
        /// the header is enabled, or the container itself when it is disabled. Returns false when
        /// the element, the container or an enabled HeaderCell is missing.
        /// </summary>
        private bool FocusHeaderCell(PropertiesTreeNodeMain node)
        {
            if (node != null)
            {
                PropertyCell headerCell = GuiUtils.VisualTreeHelper.GetChild<PropertyCell>(node, "PART_HeaderCellContainer");
                if (headerCell != null)
                {
                    if ((node.DataContext as PropertiesTreeNodeModel).IsHeaderEnabled)
                    {
                        HeaderCell nodeHeaderCell = GuiUtils.VisualTreeHelper.GetChild<HeaderCell>(headerCell);
                        if (nodeHeaderCell != null)
                        {
                            headerCell.SelectNodeOnFocus = true;

                            Keyboard.Focus(nodeHeaderCell);

                            return true;
                        }
                    }
                    else
                    {
                        headerCell.SelectNodeOnFocus = true;

                        Keyboard.Focus(headerCell);

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same procedure as FocusHeaderCell, applied to PART_DesignationCellContainer and its
        /// DesignationCell and gated by the node's Designation.IsEnabled.
        /// </summary>
        private bool FocusDesignationCell(PropertiesTreeNodeMain node)
        {
            if (node != null)
            {
                PropertyCell designationCell = GuiUtils.VisualTreeHelper.GetChild<PropertyCell>(node, "PART_DesignationCellContainer");
                if (designationCell != null)
                {
                    if ((node.DataContext as PropertiesTreeNodeModel).Designation.IsEnabled)
                    {
                        var nodeDesignationCell = GuiUtils.VisualTreeHelper.GetChild<DesignationCell>(designationCell);
                        if (nodeDesignationCell != null)
                        {
                            designationCell.SelectNodeOnFocus = true;

                            Keyboard.Focus(nodeDesignationCell);

                            return true;
                        }
                    }
                    else
                    {
                        designationCell.SelectNodeOnFocus = true;

                        Keyboard.Focus(designationCell);

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Takes the item container at cellIndex in the ItemsControl of the node's additional-row
        /// element and focuses the PropertyCell in it. An enabled property gets focus inside its
        /// editor through FocusCell; a disabled one focuses the wrapping cell. IsEnabled is read
        /// from the target node's PropertyModels at that index.
        /// </summary>
        private bool FocusPropertyCell(PropertiesTreeNodeAdditional node, int cellIndex)
        {
            if (node != null)
            {
                ItemsControl additionalPropertiesControl = GuiUtils.VisualTreeHelper.GetChild<ItemsControl>(node);
                if (additionalPropertiesControl != null)
                {
                    // ContainerFromIndex returns null when no container exists for that index, and
                    // the method then returns false.
                    DependencyObject container = additionalPropertiesControl.ItemContainerGenerator.ContainerFromIndex(cellIndex);
                    if (container != null)
                    {
                        PropertyCell propertyCell = GuiUtils.VisualTreeHelper.GetChild<PropertyCell>(container);
                        if (propertyCell != null)
                        {
                            if ((node.DataContext as PropertiesTreeNodeModel).PropertyModels[cellIndex].IsEnabled)
                            {
                                IPropertyCell cell = GuiUtils.VisualTreeHelper.FindWithCondition(propertyCell, false, el => el is IPropertyCell) as IPropertyCell;
                                if (cell != null)
                                {
                                    propertyCell.SelectNodeOnFocus = true;

                                    cell.FocusCell();

                                    return true;
                                }
                            }
                            else
                            {
                                propertyCell.SelectNodeOnFocus = true;

                                Keyboard.Focus(propertyCell);

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves a node model to its element in the main part of the tree, which holds the
        /// header and designation containers. BringIntoView must succeed first; otherwise null is
        /// returned and the calling Focus* method reports false.
        /// </summary>
        private PropertiesTreeNodeMain GetNodeMainItem(PropertiesTreeNodeModel node)
        {
            PropertiesTree propertiesTree = GuiUtils.VisualTreeHelper.GetParent<PropertiesTree>(this);
            if (propertiesTree != null)
            {
                PropertiesTreeMain mainView = GuiUtils.VisualTreeHelper.GetChild<PropertiesTreeMain>(propertiesTree);
                if (mainView != null && mainView.BringIntoView(node))
                {
                    return mainView.GetTreeNodeByModel(node);
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup in the additional part, which also returns null while
        /// PropertiesPartIsVisible is false, so moves into the property columns fail then.
        /// </summary>
        private PropertiesTreeNodeAdditional GetNodeAdditionalItem(PropertiesTreeNodeModel node)
        {
            PropertiesTree propertiesTree = GuiUtils.VisualTreeHelper.GetParent<PropertiesTree>(this);
            if (propertiesTree != null && propertiesTree.PropertiesPartIsVisible)
            {
                PropertiesTreeAdditional additionalView = GuiUtils.VisualTreeHelper.GetChild<PropertiesTreeAdditional>(propertiesTree);
                if (additionalView != null && additionalView.BringIntoView(node))
                {
                    return additionalView.GetTreeNodeByModel(node);
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Null models and the Unknown type count as disabled. A property cell is judged by its own
        /// model, header and designation cells by the node model.
        /// </summary>
        internal bool IsContentEnabled()
        {
            switch (ContentType)
            {
                case CellContentType.Header:
                {
                    return _nodeModel?.IsHeaderEnabled ?? false;
                }
                case CellContentType.Designation:
                {
                    return _nodeModel?.Designation.IsEnabled ?? false;
                }
                case CellContentType.Property:
                {
                    return _cellModel?.IsEnabled ?? false;
                }
                default:
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True when Ctrl or Shift is held; Alt or the Windows key alone does not count.
        /// </summary>
        internal static bool HasKeyboardModifiers()
        {
            return (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control || (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
        }

        /// <summary>
        /// One-shot flag: set on a target container just before focus moves to it, then read and
        /// cleared in OnGotKeyboardFocus.
        /// </summary>
        internal bool SelectNodeOnFocus { get; set; }
    }
}
