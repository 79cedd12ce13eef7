///////////////////////////////////////////////////////////////////////////////
///
/// ListView with dynamically generated columns - item container control.
/// This item container control provides description data for individual items in the ItemsControl.
/// Descendant of the TreeViewItem.
///
///////////////////////////////////////////////////////////////////////////////

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.ApplicationModels;
using GuiElements.Common.Events;
using GuiElements.Common.Types;
using GuiElements.GuiSettings;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.VarTree
{
    /// <summary>
    /// Acts as the row container of a multi-column variable tree. It takes its cell borders, text
    /// boxes, column definitions and delete button from its template, then binds their widths, grid
    /// positions and visibility to properties of the owning VarTree. Mouse, keyboard and edit
    /// events from those parts become bubbling routed events that carry the row's VarTreeItemModel.
    /// The owning tree is found on Loaded: as a visual ancestor for root rows, or copied from the
    /// parent row's container for child rows. Subscribe does nothing until that has happened. The
    /// model drives the view back through its EditingCell, FocusingCell and BringIntoViewCell
    /// changes, and every subscription in Subscribe is detached before it is attached, because
    /// Subscribe runs from several places.
    /// </summary>
    internal class VarTreeItem : TreeViewItem
    {
        /// <summary>
        /// All the routed events below bubble and are declared with a plain RoutedEventHandler, but
        /// the arguments actually raised are richer subclasses that carry the row model.
        /// SelectionChanged is raised with VarTreeColumnEventArgs, so handlers must cast to read
        /// the selected column.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VarTreeItem));

        /// <summary>
        /// Raised with VarTreeEventArgs from a right-button release on any cell, unless the click
        /// landed inside a CellTextBox that is in edit mode.
        /// </summary>
        public static readonly RoutedEvent ContextMenuInvokedEvent = EventManager.RegisterRoutedEvent("ContextMenuInvoked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VarTreeItem));

        /// <summary>
        /// Raised with VarTreeCommitEventArgs, which carries the edited column, the model whose
        /// focused cell should follow, and a flag set when the tree's tab is in the background or
        /// the tree is not visible.
        /// </summary>
        public static readonly RoutedEvent EditCommittedEvent = EventManager.RegisterRoutedEvent("EditCommitted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VarTreeItem));

        /// <summary>
        /// Raised with VarTreeColumnEventArgs naming the column whose edit was cancelled; no model
        /// property is touched on this path.
        /// </summary>
        public static readonly RoutedEvent EditRejectedEvent = EventManager.RegisterRoutedEvent("EditRejected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VarTreeItem));

        /// <summary>
        /// Raised with VarTreeEventArgs by both the delete button and the Delete key. The row
        /// itself removes nothing, so deletion is up to whoever handles the event.
        /// </summary>
        public static readonly RoutedEvent VarDeletedEvent = EventManager.RegisterRoutedEvent("VarDeleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VarTreeItem));

        /// <summary>
        /// Raised with TreeEventArgs by ExpandCollapse after the model's IsExpanded has already
        /// been toggled, so handlers see the new state.
        /// </summary>
        public static readonly RoutedEvent VarExpandedEvent = EventManager.RegisterRoutedEvent("VarExpanded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VarTreeItem));

        /// <summary>
        /// Raised with TreeEventArgs by ExpandCollapse when the toggle left the model collapsed.
        /// </summary>
        public static readonly RoutedEvent VarCollapsedEvent = EventManager.RegisterRoutedEvent("VarCollapsed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VarTreeItem));

        /// <summary>
        /// Raised with VarTreeEventArgs by a press on the error indicator, and only while the model
        /// reports HasError.
        /// </summary>
        public static readonly RoutedEvent ErrorDescriptionInvokedEvent = EventManager.RegisterRoutedEvent("ErrorDescriptionInvoked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VarTreeItem));

        /// <summary>
        /// Raised with VarTreeColumnEventArgs on a double click in the Deviation cell of a row that
        /// was already selected.
        /// </summary>
        public static readonly RoutedEvent ToleranceInvocationEvent = EventManager.RegisterRoutedEvent("ToleranceInvocation", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VarTreeItem));

        /// <summary>
        /// No metadata is given, so the value defaults to false. Nothing in this class sets it; it
        /// is there for the template or for outside code.
        /// </summary>
        public static readonly DependencyProperty IsUserVarProperty =
            DependencyProperty.Register("IsUserVar", typeof(bool), typeof(VarTreeItem));

        /// <summary>
        /// Recomputed on every Subscribe. It is true only when the model has a parent node that is
        /// not a caption.
        /// </summary>
        public static readonly DependencyProperty IsToleranceVarProperty =
            DependencyProperty.Register("IsToleranceVar", typeof(bool), typeof(VarTreeItem));

        /// <summary>
        /// Defaults to a zero Thickness. ArrangeDelButton writes a left-only offset here that is
        /// derived from the viewport position and the delete button's width.
        /// </summary>
        public static readonly DependencyProperty DeleteBtnOffsetProperty =
            DependencyProperty.Register("DeleteBtnOffset", typeof(Thickness), typeof(VarTreeItem));

        /// <summary>
        /// Points the default style key at VarTreeItem so the theme style for this type, with its
        /// PART_ elements, is used instead of the TreeViewItem style.
        /// </summary>
        static VarTreeItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VarTreeItem), new FrameworkPropertyMetadata(typeof(VarTreeItem)));
        }

        /// <summary>
        /// Load and unload hooks are attached here because the tree reference, model subscription
        /// and key handler are all set up in Loaded and torn down in Unloaded.
        /// </summary>
        public VarTreeItem()
        {
            Loaded += VarTreeItem_Loaded;
            Unloaded += VarTreeItem_Unloaded;
            // The delegate binds to the private (object, KeyEventArgs) overload of OnKeyDown. It
            // is stored in a field so that Loaded and Unloaded pass the same delegate to
            // AddHandler and RemoveHandler.
            _keyDownHandler = OnKeyDown;
        }

        /// <summary>
        /// Null until Loaded has located the owning tree, and set back to nothing only by a later
        /// Loaded.
        /// </summary>
        internal VarTree VarTreeInstance => _tree;

        public bool IsUserVar
        {
            // GetValue returns an object, and Convert.ToBoolean turns the boxed default or set
            // value into a bool.
            get { return Convert.ToBoolean(GetValue(IsUserVarProperty)); }
            set { SetValue(IsUserVarProperty, value); }
        }

        public bool IsToleranceVar
        {
            get { return Convert.ToBoolean(GetValue(IsToleranceVarProperty)); }
            set { SetValue(IsToleranceVarProperty, value); }
        }

        public Thickness DeleteBtnOffset
        {
            get { return (Thickness)GetValue(DeleteBtnOffsetProperty); }
            set { SetValue(DeleteBtnOffsetProperty, value); }
        }

        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public event RoutedEventHandler ContextMenuInvoked
        {
            add { AddHandler(ContextMenuInvokedEvent, value); }
            remove { RemoveHandler(ContextMenuInvokedEvent, value); }
        }

        public event RoutedEventHandler EditCommitted
        {
            add { AddHandler(EditCommittedEvent, value); }
            remove { RemoveHandler(EditCommittedEvent, value); }
        }

        public event RoutedEventHandler EditRejected
        {
            add { AddHandler(EditRejectedEvent, value); }
            remove { RemoveHandler(EditRejectedEvent, value); }
        }

        public event RoutedEventHandler VarDeleted
        {
            add { AddHandler(VarDeletedEvent, value); }
            remove { RemoveHandler(VarDeletedEvent, value); }
        }

        public event RoutedEventHandler VarExpanded
        {
            add { AddHandler(VarExpandedEvent, value); }
            remove { RemoveHandler(VarExpandedEvent, value); }
        }

        public event RoutedEventHandler VarCollapsed
        {
            add { AddHandler(VarCollapsedEvent, value); }
            remove { RemoveHandler(VarCollapsedEvent, value); }
        }

        public event RoutedEventHandler ErrorDescriptionInvoked
        {
            add { AddHandler(ErrorDescriptionInvokedEvent, value); }
            remove { RemoveHandler(ErrorDescriptionInvokedEvent, value); }
        }

        public event RoutedEventHandler ToleranceInvocation
        {
            add { AddHandler(ToleranceInvocationEvent, value); }
            remove { RemoveHandler(ToleranceInvocationEvent, value); }
        }

        /// <summary>
        /// Runs whenever a template is applied. The old parts have to be released before the fields
        /// are overwritten, or their handlers and bindings would stay attached to elements that are
        /// no longer in use.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // At this point the fields still point at the previous template's parts, so
            // Unsubscribe detaches from those and not from the new ones.
            Unsubscribe();

            // Each part is looked up by name and cast with "as". A part that is missing or of
            // another type leaves its field null, which is why Subscribe and Unsubscribe test each
            // field before using it.
            _column0 = GetTemplateChild("PART_Col0") as ColumnDefinition;
            _column1 = GetTemplateChild("PART_Col1") as ColumnDefinition;
            _column2 = GetTemplateChild("PART_Col2") as ColumnDefinition;
            _column3 = GetTemplateChild("PART_Col3") as ColumnDefinition;
            _column4 = GetTemplateChild("PART_Col4") as ColumnDefinition;
            _column5 = GetTemplateChild("PART_Col5") as ColumnDefinition;
            _column6 = GetTemplateChild("PART_Col6") as ColumnDefinition;

            // These three header columns are only read in Loaded, where their summed ActualWidth
            // becomes the header margin of the first header item.
            _headerGridCol0 = GetTemplateChild("PART_HeaderGridCol0") as ColumnDefinition;
            _headerGridCol1 = GetTemplateChild("PART_HeaderGridCol1") as ColumnDefinition;
            _headerGridCol2 = GetTemplateChild("PART_HeaderGridCol2") as ColumnDefinition;

            _errorIndicator = GetTemplateChild("PART_ErrorIndicator") as Border;
            _expanderButton = GetTemplateChild("PART_ExpandCollapse") as ToggleButton;
            _itemHeader = GetTemplateChild("PART_ItemHeader") as Border;
            _itemExpr = GetTemplateChild("PART_ItemExpr") as Border;
            _itemValue = GetTemplateChild("PART_Value") as Border;
            _itemRecalc = GetTemplateChild("PART_Recalc") as Border;
            _itemDeviat = GetTemplateChild("PART_ItemDeviat") as Border;
            _itemComment = GetTemplateChild("PART_ItemComment") as Border;
            _itemParam = GetTemplateChild("PART_ParamDesc") as Border;
            _trailingCell = GetTemplateChild("PART_TrailingCell") as Border;
            _deleteButton = GetTemplateChild("PART_DeleteButton") as Button;
            _headerTxt = GetTemplateChild("PART_Header") as CellTextBox;
            _expresionTxt = GetTemplateChild("PART_Expr") as CellTextBox;
            _calcValueTxt = GetTemplateChild("PART_CalculatedValue") as CellTextBox;
            _recalculValueTxt = GetTemplateChild("PART_Recalculation") as CellTextBox;
            _deviationTxt = GetTemplateChild("PART_Deviat") as CellTextBox;
            _paramDescTxt = GetTemplateChild("PART_ParameterDesc") as CellTextBox;
            _commentTxt = GetTemplateChild("PART_Comment") as CellTextBox;

            // Does nothing if the owning tree has not yet been found, as on the first template
            // application before Loaded.
            Subscribe();
        }

        /// <summary>
        /// Returns a horizontal position used to place the delete button.
        /// PrepareContainerForItemOverride copies it to every child container, so one delegate
        /// serves the whole hierarchy.
        /// </summary>
        public ViewportHorizontalPosDelegate ViewportPosDelegate { get; set; }

        /// <summary>
        /// Child items get VarTreeItem containers as well, so nested rows have the same parts,
        /// events and bindings as root rows.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new VarTreeItem();
        }

        /// <summary>
        /// Hands the viewport delegate down to the child container and subscribes it. That
        /// Subscribe stays a no-op until the child's own Loaded has set its tree reference.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            (element as VarTreeItem).ViewportPosDelegate = ViewportPosDelegate;
            (element as VarTreeItem).Subscribe();
        }

        /// <summary>
        /// Releases the child's handlers and bindings when its item is removed, so a detached
        /// container stops reacting to tree scrolling and cell events.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            (element as VarTreeItem).Unsubscribe();
        }

        /// <summary>
        /// While DataContext is the DisconnectedSource sentinel that WPF gives to detached
        /// containers, every property change is dropped, including the base handling, so the model
        /// subscription is never moved onto the sentinel.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Prevent binding error messsages
            if (BindingOperations.DisconnectedSource == DataContext)
                return;

            base.OnPropertyChanged(e);
            // Moves the PropertyChanged subscription from the old model to the new one. A
            // DataContext that is not a VarTreeItemModel leaves _model null and unsubscribed.
            if (e.Property == DataContextProperty)
            {
                if (_model != null)
                    _model.PropertyChanged -= Model_PropertyChanged;
                _model = DataContext as VarTreeItemModel;
                if (_model != null)
                    _model.PropertyChanged += Model_PropertyChanged;
            }
        }

        /// <summary>
        /// Numeric keypad plus and minus are swallowed without calling the base, because
        /// TreeViewItem uses them to expand and collapse; expansion here goes through the model and
        /// ExpandCollapse instead. Every other key falls through to the base.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Add:
                case Key.Subtract:
                    {
                        e.Handled = true;
                        break;
                    }
                default:
                    {
	                    base.OnKeyDown(e);
                        break;
                    }
            }
        }

        #region Initiate edit mode -->

        /// <summary>
        /// Does nothing unless all seven text-box parts were found. It then asks the matching cell
        /// to enter edit mode; an unlisted column ID is ignored.
        /// </summary>
        private void InitiateEditMode(VarHeaderEnum columnID)
        {
            if (_headerTxt != null &&
                _expresionTxt != null &&
                _calcValueTxt != null &&
                _recalculValueTxt != null &&
                _deviationTxt != null &&
                _paramDescTxt != null &&
                _commentTxt != null)
            {
                switch (columnID)
                {
                    case VarHeaderEnum.Name:
                        {
                            // Focus moves only if the cell actually entered edit mode, so a cell
                            // that refuses editing does not take focus.
                            if (_headerTxt.EnterEditMode())
                                _headerTxt.Focus();
                            break;
                        }
                    case VarHeaderEnum.Expression:
                        {
                            if (_expresionTxt.EnterEditMode())
                                _expresionTxt.Focus();
                            break;
                        }
                    case VarHeaderEnum.CalculatedValue:
                        {
                            if (_calcValueTxt.EnterEditMode())
                                _calcValueTxt.Focus();
                            break;
                        }
                    case VarHeaderEnum.RecalculatedValue:
                        {
                            if (_recalculValueTxt.EnterEditMode())
                                _recalculValueTxt.Focus();
                            break;
                        }
                    case VarHeaderEnum.Deviation:
                        {
                            if (_deviationTxt.EnterEditMode())
                                _deviationTxt.Focus();
                            break;
                        }
                    case VarHeaderEnum.ParameterDescription:
                        {
                            if (_paramDescTxt.EnterEditMode())
                                _paramDescTxt.Focus();
                            break;
                        }
                    case VarHeaderEnum.Comment:
                        {
                            if (_commentTxt.EnterEditMode())
                                _commentTxt.Focus();
                            break;
                        }
                }
            }
        }

        #endregion

        #region Focusing on cell -->

        /// <summary>
        /// Focuses the cell named by the model's current FocusingCell. The model must already be
        /// set, since it is read here without a null test.
        /// </summary>
        internal void FocusOnCell()
        {
            FocusOnCell(_model.FocusingCell);
        }

        /// <summary>
        /// Runs only when the header text box exists. It marks the model selected before focusing,
        /// so the row is selected even when no cell is focused.
        /// </summary>
        private void FocusOnCell(VarHeaderEnum columnID)
        {
            if (_headerTxt != null)
            {
				// Selection is set through the model and not through TreeViewItem.IsSelected, in
				// line with the rest of the class, where selection always goes through the model.
				_model.IsSelected = true;
                switch (columnID)
                {
                    case VarHeaderEnum.Name:
                        {
                            // Caption rows never get keyboard focus in their name cell through
                            // this path; every other column uses a null-conditional call, so a
                            // missing part only skips the focus.
                            if (!_model.IsCaption)
                                _headerTxt.Focus();
                            break;
                        }
                    case VarHeaderEnum.Expression:
                        {
                            _expresionTxt?.Focus();
                            break;
                        }
                    case VarHeaderEnum.CalculatedValue:
                        {
                            _calcValueTxt?.Focus();
                            break;
                        }
                    case VarHeaderEnum.RecalculatedValue:
                        {
                            _recalculValueTxt?.Focus();
                            break;
                        }
                    case VarHeaderEnum.Deviation:
                        {
                            _deviationTxt?.Focus();
                            break;
                        }
                    case VarHeaderEnum.ParameterDescription:
                        {
                            _paramDescTxt?.Focus();
                            break;
                        }
                    case VarHeaderEnum.Comment:
                        {
                            _commentTxt?.Focus();
                            break;
                        }
                }
            }
        }

        #endregion

        #region Bringing into view -->

        /// <summary>
        /// Scrolls the requested cell into view even while the tree model has bring-into-view
        /// locked, by lifting the lock for the length of the call.
        /// </summary>
        private void BringIntoViewCell(VarHeaderEnum columnID)
        {
            if (_headerTxt != null && _tree != null)
            {
                var treeModel = (VarTreeModel) _tree.DataContext;
                var lockScroll = treeModel.LockBringIntoView;
                // The lock has to be lifted first, or VarTreeItem_RequestBringIntoView would mark
                // the request handled and nothing would scroll. For example, a saved value of true
                // becomes false here and is written back as true afterwards.
                treeModel.LockBringIntoView = false;
                // Caption rows always scroll to the error indicator, whatever column was asked
                // for.
                if (_model.IsCaption)
                {
                    _errorIndicator.BringIntoView();
                }
                else
                {
                    switch (columnID)
                    {
                        case VarHeaderEnum.Name:
                            _headerTxt.BringIntoView();
                            break;
                        case VarHeaderEnum.Expression:
                            _expresionTxt?.BringIntoView();
                            break;
                        case VarHeaderEnum.CalculatedValue:
                            _calcValueTxt?.BringIntoView();
                            break;
                        case VarHeaderEnum.RecalculatedValue:
                            _recalculValueTxt?.BringIntoView();
                            break;
                        case VarHeaderEnum.Deviation:
                            _deviationTxt?.BringIntoView();
                            break;
                        case VarHeaderEnum.ParameterDescription:
                            _paramDescTxt?.BringIntoView();
                            break;
                        case VarHeaderEnum.Comment:
                            _commentTxt?.BringIntoView();
                            break;
                    }
                }

                // Restores the saved lock value instead of forcing true, so a lock that was
                // already off stays off.
                treeModel.LockBringIntoView = lockScroll;
            }
        }

        #endregion

        /// <summary>
        /// Wires the template parts to the owning tree and to this row's handlers. It is called
        /// from OnApplyTemplate, PrepareContainerForItemOverride and Loaded, and each handler is
        /// removed before it is added, so repeated calls never stack duplicates.
        /// </summary>
        internal void Subscribe()
        {
            // Everything below needs the tree, both as a binding source and for ScrollChanged, so
            // nothing is done until Loaded has found it.
            if (_tree != null)
            {
                #region ColumnDefinition ---->

                // Each of the seven row columns takes its Width one-way from the tree's ColWidth0
                // to ColWidth6 through DoubleToGridLengthConverter, since ColumnDefinition.Width
                // needs a GridLength. Resizing a column on the tree therefore resizes it in every
                // loaded row.
                if (_column0 != null)
                {
                    var binding = new Binding("ColWidth0")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column0.SetBinding(ColumnDefinition.WidthProperty, binding);
                }
                if (_column1 != null)
                {
                    var binding = new Binding("ColWidth1")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column1.SetBinding(ColumnDefinition.WidthProperty, binding);
                }
                if (_column2 != null)
                {
                    var binding = new Binding("ColWidth2")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column2.SetBinding(ColumnDefinition.WidthProperty, binding);
                }
                if (_column3 != null)
                {
                    var binding = new Binding("ColWidth3")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column3.SetBinding(ColumnDefinition.WidthProperty, binding);
                }
                if (_column4 != null)
                {
                    var binding = new Binding("ColWidth4")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column4.SetBinding(ColumnDefinition.WidthProperty, binding);
                }
                if (_column5 != null)
                {
                    var binding = new Binding("ColWidth5")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column5.SetBinding(ColumnDefinition.WidthProperty, binding);
                }
                if (_column6 != null)
                {
                    var binding = new Binding("ColWidth6")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column6.SetBinding(ColumnDefinition.WidthProperty, binding);
                }

                #endregion

                // The error indicator reacts to any mouse button press; ErrorIndicator_MouseDown
                // then decides whether anything happens.
                if (_errorIndicator != null)
                {
                    _errorIndicator.MouseDown -= ErrorIndicator_MouseDown;
                    _errorIndicator.MouseDown += ErrorIndicator_MouseDown;
                }

                // A click on the expander toggles expansion through the model instead of the
                // TreeViewItem's own handling.
                if (_expanderButton != null)
                {
                    _expanderButton.Click -= ExpanderButton_Click;
                    _expanderButton.Click += ExpanderButton_Click;
                }

                #region MouseButton Event Subscribtion ---->

                // Every cell border sends left presses and right releases to the same two
                // handlers, and each handler works out the column from the sender's Tag.
                if (_itemHeader != null)
                {
                    _itemHeader.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                    _itemHeader.MouseLeftButtonDown += Cell_MouseLeftButtonDown;
                    _itemHeader.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                    _itemHeader.MouseRightButtonUp += Cell_MouseRightButtonUp;
                }
                if (_itemExpr != null)
                {
                    _itemExpr.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                    _itemExpr.MouseLeftButtonDown += Cell_MouseLeftButtonDown;
                    _itemExpr.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                    _itemExpr.MouseRightButtonUp += Cell_MouseRightButtonUp;
                    
                    // The cell's Grid.Column follows the tree's IndexExpr, so reordering columns
                    // on the tree moves this cell in every row without rebuilding the template.
                    var binding = new Binding("IndexExpr")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay
                    };
                    _itemExpr.SetBinding(Grid.ColumnProperty, binding);

	                // Visibility follows the tree's ShowExpr through TrueToVisibilityConverter, so
	                // hiding a column on the tree hides this cell in all rows. The same index and
	                // visibility pair is repeated below for the value, recalculation, deviation,
	                // parameter and comment cells.
	                binding = new Binding("ShowExpr")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new TrueToVisibilityConverter()
                    };
                    _itemExpr.SetBinding(VisibilityProperty, binding);
                }
                if (_itemValue != null)
                {
                    _itemValue.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                    _itemValue.MouseLeftButtonDown += Cell_MouseLeftButtonDown;
                    _itemValue.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                    _itemValue.MouseRightButtonUp += Cell_MouseRightButtonUp;
                    
                    var binding = new Binding("IndexValue")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay
                    };
                    _itemValue.SetBinding(Grid.ColumnProperty, binding);

	                binding = new Binding("ShowValue")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new TrueToVisibilityConverter()
                    };
                    _itemValue.SetBinding(VisibilityProperty, binding);
                }
                if (_itemRecalc != null)
                {
                    _itemRecalc.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                    _itemRecalc.MouseLeftButtonDown += Cell_MouseLeftButtonDown;
                    _itemRecalc.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                    _itemRecalc.MouseRightButtonUp += Cell_MouseRightButtonUp;

                    var binding = new Binding("IndexRecalc")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay
                    };
                    _itemRecalc.SetBinding(Grid.ColumnProperty, binding);

	                binding = new Binding("ShowRecalc")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new TrueToVisibilityConverter()
                    };
                    _itemRecalc.SetBinding(VisibilityProperty, binding);
                }
                if (_itemDeviat != null)
                {
                    _itemDeviat.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                    _itemDeviat.MouseLeftButtonDown += Cell_MouseLeftButtonDown;
                    _itemDeviat.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                    _itemDeviat.MouseRightButtonUp += Cell_MouseRightButtonUp;
                    
                    var binding = new Binding("IndexDeviat")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay
                    };
                    _itemDeviat.SetBinding(Grid.ColumnProperty, binding);

	                binding = new Binding("ShowDeviat")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new TrueToVisibilityConverter()
                    };
                    _itemDeviat.SetBinding(VisibilityProperty, binding);
                }
                if (_itemParam != null)
                {
                    _itemParam.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                    _itemParam.MouseLeftButtonDown += Cell_MouseLeftButtonDown;
                    _itemParam.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                    _itemParam.MouseRightButtonUp += Cell_MouseRightButtonUp;

                    var binding = new Binding("IndexParam")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay
                    };
                    _itemParam.SetBinding(Grid.ColumnProperty, binding);

	                binding = new Binding("ShowParam")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new TrueToVisibilityConverter()
                    };
                    _itemParam.SetBinding(VisibilityProperty, binding);
                }
                if (_itemComment != null)
                {
                    _itemComment.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                    _itemComment.MouseLeftButtonDown += Cell_MouseLeftButtonDown;
                    _itemComment.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                    _itemComment.MouseRightButtonUp += Cell_MouseRightButtonUp;

                    var binding = new Binding("IndexComment")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay
                    };
                    _itemComment.SetBinding(Grid.ColumnProperty, binding);

	                binding = new Binding("ShowComment")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new TrueToVisibilityConverter()
                    };
                    _itemComment.SetBinding(VisibilityProperty, binding);
                }
                // The trailing cell takes the mouse handlers but no column or visibility bindings,
                // since its position is fixed by the template.
                if (_trailingCell != null)
                {
                    _trailingCell.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                    _trailingCell.MouseLeftButtonDown += Cell_MouseLeftButtonDown;
                    _trailingCell.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                    _trailingCell.MouseRightButtonUp += Cell_MouseRightButtonUp;
                }

                #endregion

                // SizeChanged keeps the row wide enough for the button, IsVisibleChanged and
                // LayoutUpdated reposition it, and Click raises VarDeleted.
                if (_deleteButton != null)
                {
                    _deleteButton.SizeChanged -= DeleteButton_SizeChanged;
                    _deleteButton.SizeChanged += DeleteButton_SizeChanged;
                    _deleteButton.Click -= DeleteButton_Click;
                    _deleteButton.Click += DeleteButton_Click;
                    _deleteButton.IsVisibleChanged -= DeleteButton_IsVisibleChanged;
                    _deleteButton.IsVisibleChanged += DeleteButton_IsVisibleChanged;
                    _deleteButton.LayoutUpdated -= DeleteButton_LayoutUpdated;
                    _deleteButton.LayoutUpdated += DeleteButton_LayoutUpdated;
                }

                #region CellTextBox Event Subscribtion ---->

                // Commit and reject from every text box go to shared handlers, which read the
                // column from the text box's Tag, so each Tag must name a VarHeaderEnum member for
                // the edit to be reported.
                if (_headerTxt != null)
                {
                    _headerTxt.EditCommitted -= Cell_EditCommitted;
                    _headerTxt.EditCommitted += Cell_EditCommitted;
                    _headerTxt.EditRejected -= Cell_EditRejected;
                    _headerTxt.EditRejected += Cell_EditRejected;
                }
                if (_expresionTxt != null)
                {
                    _expresionTxt.EditCommitted -= Cell_EditCommitted;
                    _expresionTxt.EditCommitted += Cell_EditCommitted;
                    _expresionTxt.EditRejected -= Cell_EditRejected;
                    _expresionTxt.EditRejected += Cell_EditRejected;
                    // Only the expression box reports selection changes, so only its caret and
                    // selection are mirrored into the model.
                    _expresionTxt.SelectionChanged -= Cell_EditSelectionChanged;
                    _expresionTxt.SelectionChanged += Cell_EditSelectionChanged;
                }
                if (_calcValueTxt != null)
                {
                    _calcValueTxt.EditCommitted -= Cell_EditCommitted;
                    _calcValueTxt.EditCommitted += Cell_EditCommitted;
                    _calcValueTxt.EditRejected -= Cell_EditRejected;
                    _calcValueTxt.EditRejected += Cell_EditRejected;
                }
                if (_recalculValueTxt != null)
                {
                    _recalculValueTxt.EditCommitted -= Cell_EditCommitted;
                    _recalculValueTxt.EditCommitted += Cell_EditCommitted;
                    _recalculValueTxt.EditRejected -= Cell_EditRejected;
                    _recalculValueTxt.EditRejected += Cell_EditRejected;
                }
                if (_deviationTxt != null)
                {
                    _deviationTxt.EditCommitted -= Cell_EditCommitted;
                    _deviationTxt.EditCommitted += Cell_EditCommitted;
                    _deviationTxt.EditRejected -= Cell_EditRejected;
                    _deviationTxt.EditRejected += Cell_EditRejected;
                }
                if (_paramDescTxt != null)
                {
                    _paramDescTxt.EditCommitted -= Cell_EditCommitted;
                    _paramDescTxt.EditCommitted += Cell_EditCommitted;
                    _paramDescTxt.EditRejected -= Cell_EditRejected;
                    _paramDescTxt.EditRejected += Cell_EditRejected;
                }
                if (_commentTxt != null)
                {
                    _commentTxt.EditCommitted -= Cell_EditCommitted;
                    _commentTxt.EditCommitted += Cell_EditCommitted;
                    _commentTxt.EditRejected -= Cell_EditRejected;
                    _commentTxt.EditRejected += Cell_EditRejected;
                }

                #endregion

                // Set tolerance flag
                IsToleranceVar = (_model.ParentNode != null && !((VarTreeItemModel)_model.ParentNode).IsCaption);

                // IsToleranceVar, set just above, reads _model without a null test, so a model
                // must be present by the time the tree is known. For example, a child under a
                // normal variable gets true, while a root row or a child under a caption gets
                // false. The tree's horizontal scrolling then keeps the delete button placed.
                _tree.ScrollChanged -= Tree_ScrollChanged;
                _tree.ScrollChanged += Tree_ScrollChanged;
            }
        }

        /// <summary>
        /// Reverses Subscribe. It does not need the tree except for ScrollChanged and tests every
        /// field, so it can run before Loaded or after parts were lost.
        /// </summary>
        internal void Unsubscribe()
        {
            // Clearing all bindings on the column definitions drops the ColWidth bindings. On the
            // cell borders below it also drops the Grid.Column and Visibility bindings.
            if (_column0 != null)
                BindingOperations.ClearAllBindings(_column0);
            if (_column1 != null)
                BindingOperations.ClearAllBindings(_column1);
            if (_column2 != null)
                BindingOperations.ClearAllBindings(_column2);
            if (_column3 != null)
                BindingOperations.ClearAllBindings(_column3);
            if (_column4 != null)
                BindingOperations.ClearAllBindings(_column4);
            if (_column5 != null)
                BindingOperations.ClearAllBindings(_column5);
            if (_column6 != null)
                BindingOperations.ClearAllBindings(_column6);

            if (_errorIndicator != null)
                _errorIndicator.MouseDown -= ErrorIndicator_MouseDown;

            if (_expanderButton != null)
                _expanderButton.Click -= ExpanderButton_Click;

            if (_itemHeader != null)
            {
                _itemHeader.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                _itemHeader.MouseRightButtonUp -= Cell_MouseRightButtonUp;
            }
            if (_itemExpr != null)
            {
                _itemExpr.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                _itemExpr.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                BindingOperations.ClearAllBindings(_itemExpr);
            }
            if (_itemValue != null)
            {
                _itemValue.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                _itemValue.MouseRightButtonUp -= Cell_MouseRightButtonUp;
	            BindingOperations.ClearAllBindings(_itemValue);
            }
            if (_itemRecalc != null)
            {
                _itemRecalc.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                _itemRecalc.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                BindingOperations.ClearAllBindings(_itemRecalc);
            }
            if (_itemDeviat != null)
            {
                _itemDeviat.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                _itemDeviat.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                BindingOperations.ClearAllBindings(_itemDeviat);
            }
            if (_itemParam != null)
            {
                _itemParam.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                _itemParam.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                BindingOperations.ClearAllBindings(_itemParam);
            }
            if (_itemComment != null)
            {
                _itemComment.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                _itemComment.MouseRightButtonUp -= Cell_MouseRightButtonUp;
                BindingOperations.ClearAllBindings(_itemComment);
            }
            if (_trailingCell != null)
            {
                _trailingCell.MouseLeftButtonDown -= Cell_MouseLeftButtonDown;
                _trailingCell.MouseRightButtonUp -= Cell_MouseRightButtonUp;
            }

            if (_deleteButton != null)
            {
                _deleteButton.SizeChanged -= DeleteButton_SizeChanged;
                _deleteButton.Click -= DeleteButton_Click;
                _deleteButton.IsVisibleChanged -= DeleteButton_IsVisibleChanged;
                _deleteButton.LayoutUpdated -= DeleteButton_LayoutUpdated;
            }
            if (_headerTxt != null)
            {
                _headerTxt.EditCommitted -= Cell_EditCommitted;
                _headerTxt.EditRejected -= Cell_EditRejected;
            }
            if (_expresionTxt != null)
            {
                _expresionTxt.EditCommitted -= Cell_EditCommitted;
                _expresionTxt.EditRejected -= Cell_EditRejected;
                _expresionTxt.SelectionChanged -= Cell_EditSelectionChanged;
            }
            if (_calcValueTxt != null)
            {
                _calcValueTxt.EditCommitted -= Cell_EditCommitted;
                _calcValueTxt.EditRejected -= Cell_EditRejected;
            }
            if (_recalculValueTxt != null)
            {
                _recalculValueTxt.EditCommitted -= Cell_EditCommitted;
                _recalculValueTxt.EditRejected -= Cell_EditRejected;
            }
            if (_deviationTxt != null)
            {
                _deviationTxt.EditCommitted -= Cell_EditCommitted;
                _deviationTxt.EditRejected -= Cell_EditRejected;
            }
            if (_paramDescTxt != null)
            {
                _paramDescTxt.EditCommitted -= Cell_EditCommitted;
                _paramDescTxt.EditRejected -= Cell_EditRejected;
            }
            if (_commentTxt != null)
            {
                _commentTxt.EditCommitted -= Cell_EditCommitted;
                _commentTxt.EditRejected -= Cell_EditRejected;
            }

            // Left to last because _tree can be null here, for example when the template is
            // applied before the first Loaded.
            if (_tree != null)
                _tree.ScrollChanged -= Tree_ScrollChanged;
        }

        /// <summary>
        /// Only a nonzero horizontal change repositions the delete button. A purely vertical scroll
        /// has HorizontalChange 0.0 and is ignored.
        /// </summary>
        private void Tree_ScrollChanged(object sender, ScrollChangedExEventArgs e)
        {
            if (Math.Abs(e.HorizontalChange) > 0.0)
            {
                ArrangeDelButton();
            }
        }

        /// <summary>
        /// Undoes what Loaded set up: the model subscription, the bring-into-view hook, the part
        /// subscriptions, the tree's record of this node and the key handler. The tree reference
        /// itself is kept.
        /// </summary>
        private void VarTreeItem_Unloaded(object sender, RoutedEventArgs e)
        {
	        if (_model != null) _model.PropertyChanged -= Model_PropertyChanged;
	        RequestBringIntoView -= VarTreeItem_RequestBringIntoView;
            Unsubscribe();
            // The null-conditional call covers rows whose tree was never found because they loaded
            // while detached.
            _tree?.RemoveLoadedNode(this);
            // Must use the same delegate instance that Loaded passed to AddHandler.
            RemoveHandler(KeyDownEvent, _keyDownHandler);
        }

        /// <summary>
        /// Finds the owning tree, registers with it and completes the wiring. The key handler is
        /// added even when the row is detached, so Unloaded always has a matching handler to
        /// remove.
        /// </summary>
        private void VarTreeItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Prevent binding error messsages and detached items
            if (BindingOperations.DisconnectedSource != DataContext && _model != null)
            {
                // Removing before adding keeps exactly one subscription, whether OnPropertyChanged
                // already attached it or Unloaded had removed it.
                _model.PropertyChanged -= Model_PropertyChanged;
                _model.PropertyChanged += Model_PropertyChanged;
                // Get tree
                if (_model.ParentNode == null)
                {
                    // A root row, one whose model has no ParentNode, takes the VarTree above it in
                    // the visual tree.
                    _tree = VisualTreeHelper.GetParent<VarTree>(this);
                }
                else
                {
                    // A child row copies the tree from the nearest parent VarTreeItem. If that
                    // parent has not found its tree yet, this row's tree stays null and the rest
                    // of the setup is skipped.
                    var parentContainer = VisualTreeHelper.GetParent<VarTreeItem>(this);
                    if (parentContainer != null)
                    {
                        _tree = parentContainer._tree;
                    }
                }

                if (_tree != null)
                {
                    // Registers this row as loaded; Unloaded removes it again.
                    _tree.AddLoadedNode(this);
                    // Each row that loads scrolls the tree's scroll view back to the far left.
                    _tree.Scroll.ScrollToLeftEnd();
                    // Added only once the tree is known, because the handler reads the tree's
                    // DataContext.
                    RequestBringIntoView += VarTreeItem_RequestBringIntoView;

                    // In test mode the row gets a Uid: the model's SuperUid when it is non-empty,
                    // otherwise the tree's NextUid. A "|" prefix marks rows inside a
                    // ContentDialog. For example, with NextUid at 5 and no dialog ancestor, the
                    // Uid is "VarTreeItem5|".
                    if (ProductInfo.IsTestMode)
                    {
                        string parentPrefix = string.Empty;
                        if (VisualTreeHelper.GetParent<GuiElements.Dialogs.ContentDialog>(this) != null)
                            parentPrefix = "|";

                        string genUid = $"{parentPrefix}VarTreeItem{_tree.NextUid}|";
                        string itemUid = !string.IsNullOrEmpty(_model?.SuperUid)
                            ? $"{parentPrefix}VarTreeItem{_model?.SuperUid}|"
                            : null;

                        Uid = itemUid ?? genUid;
                    }
                    // This is the first point at which Subscribe can do its work, since the tree
                    // was only just found.
                    Subscribe();

                    // The first header item's left margin is the sum of this row's three
                    // header-grid column widths. For example, widths of 20, 16 and 100 give a left
                    // margin of 136. It is skipped if any of the three columns is missing or the
                    // tree has no header items.
                    var treeModel = _tree.DataContext as VarTreeModel;
                    if (_headerGridCol0 != null && _headerGridCol1 != null && _headerGridCol2 != null && treeModel != null && treeModel.HeaderItems.Count > 0)
                    {
                        var rootModel = treeModel.HeaderItems[0];
                        if (rootModel != null)
                        {
	                        rootModel.HeaderMargin = new Thickness(_headerGridCol0.ActualWidth + _headerGridCol1.ActualWidth + _headerGridCol2.ActualWidth, 0.0, 0.0, 0.0);
                        }
                    }
                }
            }
            // Passing true means the handler also runs for KeyDown events that a CellTextBox has
            // already marked handled, which keeps Delete working on cells.
            AddHandler(KeyDownEvent, _keyDownHandler, true);
        }

        /// <summary>
        /// While the tree model's LockBringIntoView is true, any request from this row is marked
        /// handled, so nothing scrolls unless BringIntoViewCell lifts the lock first.
        /// </summary>
        private void VarTreeItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // lock scrolling
            if (((VarTreeModel)_tree.DataContext).LockBringIntoView)
                e.Handled = true;
        }

        /// <summary>
        /// Routes three model property names to view actions. The names are compared as strings, so
        /// renaming one of those model properties silently stops the matching action.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
			switch (e.PropertyName)
			{
				case "EditingCell":
					InitiateEditMode(_model.EditingCell);
					break;
				case "FocusingCell":
					FocusOnCell(_model.FocusingCell);
					break;
				case "BringIntoViewCell":
					BringIntoViewCell(_model.BringIntoViewCell);
					break;
			}
        }

        /// <summary>
        /// A press on the indicator of a row without an error falls through untouched. With an
        /// error, the press is consumed so it goes no further, and the description event is raised.
        /// </summary>
        private void ErrorIndicator_MouseDown(object sender, MouseButtonEventArgs e)
        {
	        if (!_model.HasError) return;
	        e.Handled = true;
	        RaiseEvent(new VarTreeEventArgs(ErrorDescriptionInvokedEvent, _model));
        }

        /// <summary>
        /// Right-button release on any cell: focus goes to the header text box before the
        /// context-menu event is raised, unless the click was inside a text box that is being
        /// edited.
        /// </summary>
        private void Cell_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Searches upward from the element actually clicked, since the sender is the cell
            // border, not the text box inside it.
            var cellTxt = VisualTreeHelper.GetParent<CellTextBox>(e.OriginalSource as DependencyObject);
	        if (cellTxt is {IsInEditMode: true}) return;
	        Keyboard.Focus(_headerTxt);
	        RaiseEvent(new VarTreeEventArgs(ContextMenuInvokedEvent, _model));
        }

        /// <summary>
        /// Handles selection and column tracking in the tree model, then either toggles a caption
        /// row or focuses the header box of a normal row.
        /// </summary>
        private void Cell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marked handled first so the press stops bubbling to the TreeViewItem's own mouse
            // handling; selection goes through the model instead.
            e.Handled = true;

            var treeModel = _tree.DataContext as VarTreeModel;
            var columnID = VarHeaderEnum.Name;

            // First click on an unselected row: focus is cleared, the row is selected and
            // SelectionChanged is always raised, even when the column did not change.
            if (!_model.IsSelected)
            {
                Keyboard.Focus(null);
                _model.IsSelected = true;

                var column = (FrameworkElement)sender;
                // A Tag naming a VarHeaderEnum member, such as the string "Expression", gives that
                // column. A border without a Tag, such as the trailing cell in a template that
                // sets none, keeps the default Name.
                if (column.Tag != null && Enum.IsDefined(typeof(VarHeaderEnum), column.Tag))
                {
                    columnID = (VarHeaderEnum)Enum.Parse(typeof(VarHeaderEnum), column.Tag.ToString());
                }

                treeModel.CurrentSelectedColumn = columnID;

                RaiseEvent(new VarTreeColumnEventArgs(SelectionChangedEvent, _model, treeModel.CurrentSelectedColumn));
            }
            else
            {
                // The column is resolved the same way as for an unselected row.
                var column = (FrameworkElement)sender;
                if (column.Tag != null && Enum.IsDefined(typeof(VarHeaderEnum), column.Tag))
                {
                    columnID = (VarHeaderEnum)Enum.Parse(typeof(VarHeaderEnum), column.Tag.ToString());
                }

                // On a row that is already selected, SelectionChanged is raised only when the
                // click moved to a different column, so repeated clicks in one cell stay quiet.
                if (columnID != treeModel.CurrentSelectedColumn)
                {
                    treeModel.CurrentSelectedColumn = columnID;

                    RaiseEvent(new VarTreeColumnEventArgs(SelectionChangedEvent, _model, treeModel.CurrentSelectedColumn));
                }

                // ClickCount is above 1 only on the second press of a double click. Only the
                // Deviation column turns that into a tolerance request, and it does so only on
                // rows that were already selected.
                if (e.ClickCount > 1)
                {
                    if (columnID == VarHeaderEnum.Deviation)
                    {
                        RaiseEvent(new VarTreeColumnEventArgs(ToleranceInvocationEvent, _model, treeModel.CurrentSelectedColumn));
                    }
                }
            }

            // Caption rows toggle on every left press in any cell. Other rows take keyboard focus
            // on the header text box.
            if (_model.IsCaption)
            {
                ExpandCollapse();
            }
            else
            {
                Keyboard.Focus(_headerTxt);
            }
        }

        /// <summary>
        /// Toggles expansion through the model, makes sure the row is selected and focused, and
        /// raises the event that matches the new state. It reads the header text box without a null
        /// test.
        /// </summary>
        internal void ExpandCollapse()
        {
            // The toggle comes first, so the event raised below reflects the state after the
            // change. A collapsed row becomes expanded and raises VarExpanded.
            _model.IsExpanded = !_model.IsExpanded;

            if (!_model.IsSelected)
            {
                _model.IsSelected = true;
            }
            _headerTxt.Focus();

            // Expanded and collapsed each raise their own routed event.
            if (_model.IsExpanded)
            {
                RaiseEvent(new TreeEventArgs(VarExpandedEvent, _model));
            }
            else
            {
                RaiseEvent(new TreeEventArgs(VarCollapsedEvent, _model));
            }
        }

        /// <summary>
        /// Marked handled so the ToggleButton click does not bubble on to the row.
        /// </summary>
        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
	        e.Handled = true;
	        ExpandCollapse();
        }

        /// <summary>
        /// Writes the committed text into the model property for the edited column, then raises
        /// EditCommitted with a hint about which cell holds focus now.
        /// </summary>
        private void Cell_EditCommitted(CellTextBoxEventArgs e)
        {
            // Commits from a text box with a missing or unknown Tag are dropped entirely: the
            // model is not updated and no event is raised.
            if (e.CellTextBoxInstance != null && e.CellTextBoxInstance.Tag != null && Enum.IsDefined(typeof(VarHeaderEnum), e.CellTextBoxInstance.Tag))
            {
                var columnID = (VarHeaderEnum)Enum.Parse(typeof(VarHeaderEnum), e.CellTextBoxInstance.Tag.ToString());

                #region Save changes ---->
                switch (columnID)
                {
                    case VarHeaderEnum.Name:
                        _model.Header = e.CellTextBoxInstance.Text;
                        break;
                    case VarHeaderEnum.Expression:
                        _model.Expression = e.CellTextBoxInstance.Text;
                        break;
                    case VarHeaderEnum.CalculatedValue:
                        _model.CalculatedValue = e.CellTextBoxInstance.Text;
                        break;
                    case VarHeaderEnum.RecalculatedValue:
                        _model.Recalculation = e.CellTextBoxInstance.Text;
                        break;
                    case VarHeaderEnum.Deviation:
                        _model.Deviation = e.CellTextBoxInstance.Text;
                        break;
                    case VarHeaderEnum.ParameterDescription:
                        _model.ParameterDesc = e.CellTextBoxInstance.Text;
                        break;
                    case VarHeaderEnum.Comment:
                        _model.Comment = e.CellTextBoxInstance.Text;
                        break;
                }
                #endregion

                // After the edit, focus is either still inside the tree, on a CellTextBox or
                // within the tree's Locator, or it has left. The two cases produce different
                // commit arguments.
                var focusedElement = Keyboard.FocusedElement as CellTextBox;
                if (focusedElement != null || _tree.Locator.IsKeyboardFocusWithin)
                {
                    VarTreeItem item = this;
                    // When focus is in the Locator, this row and the committed column are
                    // reported. Otherwise the row that owns the focused text box is looked up.
                    if (!_tree.Locator.IsKeyboardFocusWithin)
                    {
                        item = VisualTreeHelper.GetParent<VarTreeItem>(focusedElement);
                    }
                    var itemModel = item.DataContext as VarTreeItemModel;
                    // For example, committing Name in one row and then tabbing into the Comment
                    // box of another row reports that other row's model and VarHeaderEnum.Comment.
                    var focusedCellID = _tree.Locator.IsKeyboardFocusWithin ? columnID : (VarHeaderEnum)Enum.Parse(typeof(VarHeaderEnum), focusedElement.Tag.ToString());
                    RaiseEvent(new VarTreeCommitEventArgs(EditCommittedEvent, _model, columnID, false, itemModel, focusedCellID));
                }
                else
                {
                    // When focus has left the tree, no follow-up cell is reported, only Name as a
                    // placeholder. The flag is true when the tree's tab is in the background or
                    // the tree itself is not visible.
                    RaiseEvent(new VarTreeCommitEventArgs(EditCommittedEvent, _model, columnID, (((VarTreeModel)_tree.DataContext).IsBackgroundTab || !_tree.IsVisible), null, VarHeaderEnum.Name));
                }
            }
        }

        /// <summary>
        /// A cancelled edit only reports the column; any restoring of text is left to the
        /// CellTextBox.
        /// </summary>
        private void Cell_EditRejected(CellTextBoxEventArgs e)
        {
            if (e.CellTextBoxInstance != null && e.CellTextBoxInstance.Tag != null && Enum.IsDefined(typeof(VarHeaderEnum), e.CellTextBoxInstance.Tag))
            {
                var columnID = (VarHeaderEnum)Enum.Parse(typeof(VarHeaderEnum), e.CellTextBoxInstance.Tag.ToString());

                RaiseEvent(new VarTreeColumnEventArgs(EditRejectedEvent, _model, columnID));
            }
        }

        /// <summary>
        /// Copies the expression box's selection into the model. For example, selecting "b+c" in
        /// "a+b+c" stores start 2 and length 3. Senders that are not TextBoxes are ignored.
        /// </summary>
        private void Cell_EditSelectionChanged(object sender, RoutedEventArgs e)
        {
	        if (!(sender is TextBox textBox)) return;
	        _model.SelectionStart = textBox.SelectionStart;
	        _model.SelectionLength = textBox.SelectionLength;
        }

        /// <summary>
        /// Becoming visible or hidden triggers a reposition. ArrangeDelButton itself does nothing
        /// while the button is hidden.
        /// </summary>
        private void DeleteButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ArrangeDelButton();
        }

        /// <summary>
        /// LayoutUpdated fires for every layout pass, so the button is repositioned only while it
        /// is visible and its left margin is still exactly 0.0.
        /// </summary>
        private void DeleteButton_LayoutUpdated(object sender, EventArgs e)
        {
            if (_deleteButton.IsVisible)
            {
                if (_deleteButton.Margin.Left == 0.0)
                {
                    ArrangeDelButton();
                }
            }
        }

        /// <summary>
        /// Needs the button, its visibility and a viewport delegate. If any is missing the offset
        /// keeps its last value.
        /// </summary>
        private void ArrangeDelButton()
        {
            if (_deleteButton != null && _deleteButton.IsVisible && ViewportPosDelegate != null)
            {
                // The offset is the viewport position minus the button's width. For example, a
                // position of 400 and a width of 24 give a left offset of 376.
                DeleteBtnOffset = new Thickness(ViewportPosDelegate() - _deleteButton.ActualWidth, 0.0, 0.0, 0.0);
            }
        }

        /// <summary>
        /// The row's MinWidth only ever grows to match the button. A width of 24 raises a MinWidth
        /// of 0 to 24, and a later width of 20 leaves it at 24.
        /// </summary>
        private void DeleteButton_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (MinWidth < e.NewSize.Width)
            {
                MinWidth = e.NewSize.Width;
            }
        }

        /// <summary>
        /// Only reports the request with the row model; the handler of VarDeleted decides what is
        /// removed.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
	        RaiseEvent(new VarTreeEventArgs(VarDeletedEvent, _model));
        }

        /// <summary>
        /// Turns the Delete key into a delete request, subject to three checks, and marks it
        /// handled so it goes no further.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
	        if (e.Key != Key.Delete) return;
	        // Only when the key came from a CellTextBox that is not editing; while editing, Delete
	        // keeps its normal text-editing meaning.
	        if (!(e.OriginalSource is CellTextBox { IsInEditMode: false })) return;
	        // Rows whose delete button is not Visible cannot be deleted from the keyboard either,
	        // so both paths share one rule.
	        if (_deleteButton?.Visibility != Visibility.Visible) return;
	        RaiseEvent(new VarTreeEventArgs(VarDeletedEvent, _model));
	        e.Handled = true;
        }

        #region Private variables ---->

        /// <summary>
        /// The row model, taken from DataContext by OnPropertyChanged and subscribed for
        /// PropertyChanged. Most handlers read it without a null test.
        /// </summary>
        private VarTreeItemModel _model;
        /// <summary>
        /// Set in Loaded and shared downward, since child rows copy it from their parent container.
        /// Subscribe and most handlers depend on it.
        /// </summary>
        private VarTree _tree;

        #region Controls of the item ---->

        /// <summary>
        /// Template columns whose widths are bound to the tree's ColWidth properties during
        /// Subscribe.
        /// </summary>
        private ColumnDefinition _column0;
        private ColumnDefinition _column1;
        private ColumnDefinition _column2;
        private ColumnDefinition _column3;
        private ColumnDefinition _column4;
        private ColumnDefinition _column5;
        private ColumnDefinition _column6;

        /// <summary>
        /// Read only in Loaded to compute the first header item's margin.
        /// </summary>
        private ColumnDefinition _headerGridCol0;
        private ColumnDefinition _headerGridCol1;
        private ColumnDefinition _headerGridCol2;

        /// <summary>
        /// Template parts looked up in OnApplyTemplate. Each may be null when the template lacks
        /// it, and the CellTextBox fields carry the Tag that identifies their column.
        /// </summary>
        private Border _errorIndicator;
        private ToggleButton _expanderButton;
        private Border _itemHeader;
        private Border _itemExpr;
        private Border _itemValue;
        private Border _itemRecalc;
        private Border _itemDeviat;
        private Border _itemComment;
        private Border _itemParam;
        private Border _trailingCell;
        private Button _deleteButton;
        private CellTextBox _headerTxt;
        private CellTextBox _expresionTxt;
        private CellTextBox _calcValueTxt;
        private CellTextBox _recalculValueTxt;
        private CellTextBox _deviationTxt;
        private CellTextBox _paramDescTxt;
        private CellTextBox _commentTxt;
        #endregion

        /// <summary>
        /// Kept so that AddHandler in Loaded and RemoveHandler in Unloaded use one delegate
        /// instance.
        /// </summary>
        private KeyEventHandler _keyDownHandler;

        #endregion

        /// <summary>
        /// Returns the horizontal position that ArrangeDelButton subtracts the delete button's
        /// width from.
        /// </summary>
        public delegate double ViewportHorizontalPosDelegate();
    }
}
