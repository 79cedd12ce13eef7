/*
 * Implements the WPF container for one row of a multi-column reflection tree. It turns edits in
 * its template controls into bubbling routed events and reports selection to the owning tree.
 * OnApplyTemplate looks up the named template parts. Loaded resolves the model and the owning
 * tree, attaches the part handlers and binds six column widths to the tree; Unloaded detaches
 * handlers. Only a root model finds the tree as a visual ancestor; nested items copy it from their
 * parent item through MirrorReflectionTreeInstance, so the parent must resolve it first. Child
 * containers are created as this same type, so every level follows these steps.
 */
using GuiElements.Trees;
using GuiElements.Utils;
using GuiElements.VarTree;
using GuiUtils;
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.Trees
{
    ///<summary>Представляет элемент (<see cref="TreeViewItem"/>) дерева <see cref="MirrorReflectionTree"/>.</summary>
    internal partial class MirrorReflectionTreeItem : TreeViewItem
    {
        /// <summary>
        /// Six bubbling routed events, each raised with this item as the source, so a handler
        /// higher up can tell which row changed from the event's Source.
        /// </summary>
        public static readonly RoutedEvent NodeSelectedEvent = EventManager.RegisterRoutedEvent("NodeSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MirrorReflectionTreeItem));
        public static readonly RoutedEvent InsertWayChangedEvent = EventManager.RegisterRoutedEvent("InsertWayChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MirrorReflectionTreeItem));
        public static readonly RoutedEvent OperationResultChangedEvent = EventManager.RegisterRoutedEvent("OperationResultChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MirrorReflectionTreeItem));
        public static readonly RoutedEvent ComponentPositionChangedEvent = EventManager.RegisterRoutedEvent("ComponentPositionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MirrorReflectionTreeItem));
        public static readonly RoutedEvent PhantomVisibilityChangedEvent = EventManager.RegisterRoutedEvent("PhantomVisibilityChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MirrorReflectionTreeItem));
        public static readonly RoutedEvent FileButtonClickEvent = EventManager.RegisterRoutedEvent("FileButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MirrorReflectionTreeItem));
        public event RoutedEventHandler NodeSelected
        {
            add => AddHandler(NodeSelectedEvent, value);
            remove => RemoveHandler(NodeSelectedEvent, value);
        }
        public event RoutedEventHandler InsertWayChanged
        {
            add => AddHandler(InsertWayChangedEvent, value);
            remove => RemoveHandler(InsertWayChangedEvent, value);
        }
        public event RoutedEventHandler OperationResultChanged
        {
            add => AddHandler(OperationResultChangedEvent, value);
            remove => RemoveHandler(OperationResultChangedEvent, value);
        }
        public event RoutedEventHandler ComponentPositionChanged
        {
            add => AddHandler(ComponentPositionChangedEvent, value);
            remove => RemoveHandler(ComponentPositionChangedEvent, value);
        }
        public event RoutedEventHandler PhantomVisibilityChanged
        {
            add => AddHandler(PhantomVisibilityChangedEvent, value);
            remove => RemoveHandler(PhantomVisibilityChangedEvent, value);
        }
        public event RoutedEventHandler FileButtonClick
        {
            add => AddHandler(FileButtonClickEvent, value);
            remove => RemoveHandler(FileButtonClickEvent, value);
        }
        /// <summary>
        /// Cached on Loaded and refreshed when DataContext changes while loaded; most handlers
        /// dereference them.
        /// </summary>
        private MirrorReflectionTreeItemModel _model;
        private MirrorReflectionTree _tree;
        /// <summary>
        /// Column definitions of the row's grid, width-bound to the same tree properties in every
        /// row, so all rows share the same column widths.
        /// </summary>
        private ColumnDefinition _column0;
        private ColumnDefinition _column1;
        private ColumnDefinition _column2;
        private ColumnDefinition _column3;
        private ColumnDefinition _column4;
        private ColumnDefinition _column5;
        private ItemsPresenter _itemsPresenter;              // Ветвь
        private ToggleButton _expanderButton;                // Плюс
        /// <summary>
        /// Template parts; any of them may be absent, so each use is null-checked.
        /// </summary>
        private ComboBox _insertWayComboBox;
        private ComboBox _resultComboBox;
        private ComboBox _positionComboBox;
        private CheckBox _phantomVisibilityCheckBox;
        private Button _filePathButton;

        /// <summary>
        /// Handlers are attached in Loaded rather than here, because the template parts they attach
        /// to are only found in OnApplyTemplate.
        /// </summary>
        public MirrorReflectionTreeItem()
        {
            InitializeComponent();

            Loaded += MirrorReflectionTreeItem_Loaded;
            Unloaded += MirrorReflectionTreeItem_Unloaded;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // WPF sets DataContext to the DisconnectedSource sentinel when a container is detached
            // from its data, for example during virtualization recycling. No model lookup is done
            // for it.
            if (BindingOperations.DisconnectedSource == DataContext)
                return;

            // A loaded container can be given another node, so the model and tree are looked up
            // again on each DataContext change. Before the item is loaded, this is left to the
            // Loaded handler.
            if (IsLoaded && e.Property == DataContextProperty)
            {
                _model = DataContext as MirrorReflectionTreeItemModel;

                if (_model != null)
                {
                    // A root model has no parent node, so the tree is found as a visual ancestor;
                    // nested items take it from the nearest parent item instead.
                    if (_model.ParentNode == null)
                        _tree = this.GetParent<MirrorReflectionTree>();
                    else
                    {
                        var parent = this.GetParent<MirrorReflectionTreeItem>();
                        _tree = parent.MirrorReflectionTreeInstance;
                    }
                }
            }

            // Selection is reported only when the model itself is selected and the tree has a data
            // context; deselection reports nothing here.
            if (e.Property == IsSelectedProperty && IsLoaded)
                if (_model != null && _tree != null)
                    if (_model.IsSelected)
                    {
                        if (_tree.DataContext != null)
                            _tree.NodeSelected(_model);
                    }
        }

        /// <summary>
        /// Part names must match the control template. A missing or differently typed part leaves
        /// its field null because of the as cast.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _itemsPresenter = GetTemplateChild("PART_ItemsHost") as ItemsPresenter;
            _expanderButton = GetTemplateChild("PART_Expander") as ToggleButton;
            _insertWayComboBox = GetTemplateChild("PART_InsertWayComboBox") as ComboBox;
            _resultComboBox = GetTemplateChild("PART_ResultComboBox") as ComboBox;
            _positionComboBox = GetTemplateChild("PART_PositionComboBox") as ComboBox;
            _phantomVisibilityCheckBox = GetTemplateChild("PART_PhantomVisibilityCheckBox") as CheckBox;
            _filePathButton = GetTemplateChild("PART_FilePathButton") as Button;

            _column0 = GetTemplateChild("PART_Column0") as ColumnDefinition;
            _column1 = GetTemplateChild("PART_Column1") as ColumnDefinition;
            _column2 = GetTemplateChild("PART_Column2") as ColumnDefinition;
            _column3 = GetTemplateChild("PART_Column3") as ColumnDefinition;
            _column4 = GetTemplateChild("PART_Column4") as ColumnDefinition;
            _column5 = GetTemplateChild("PART_Column5") as ColumnDefinition;
        }

        /// <summary>
        /// Detaches the click, selection-change and check handlers attached in Loaded, so a later
        /// Loaded does not attach them a second time.
        /// </summary>
        private void MirrorReflectionTreeItem_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_expanderButton != null)
                _expanderButton.Click -= ExpanderButton_Click;
            if (_insertWayComboBox != null)
                _insertWayComboBox.SelectionChanged -= InsertWayComboBox_SelectionChanged;
            if (_resultComboBox != null)
                _resultComboBox.SelectionChanged -= ResultComboBox_SelectionChanged;
            if (_positionComboBox != null)
                _positionComboBox.SelectionChanged -= PositionComboBox_SelectionChanged;
            if (_filePathButton != null)
                _filePathButton.Click -= FilePathButton_Click;
            if (_phantomVisibilityCheckBox != null)
            {
                _phantomVisibilityCheckBox.Checked -= PhantomVisibilityCheckBox_CheckedUnchecked;
                _phantomVisibilityCheckBox.Unchecked -= PhantomVisibilityCheckBox_CheckedUnchecked;
            }

        }

        /// <summary>
        /// Runs on every load, including after an unload, so it re-resolves the model and tree and
        /// re-attaches handlers. SubscribeColumns comes after the tree lookup because the column
        /// bindings use _tree as their source.
        /// </summary>
        private void MirrorReflectionTreeItem_Loaded(object sender, RoutedEventArgs e)
        {
            _model = DataContext as MirrorReflectionTreeItemModel;

            if (_model.ParentNode == null)
                _tree = this.GetParent<MirrorReflectionTree>();
            else
            {
                var parent = this.GetParent<MirrorReflectionTreeItem>();
                // Without a parent item _tree stays null, and SubscribeColumns then binds no
                // column.
                if (parent != null)
                    _tree = parent.MirrorReflectionTreeInstance;
            }

            Binding binding = new Binding("EditMode")
            {
                Source = DataContext,
                Mode = BindingMode.TwoWay
            };

            if (_expanderButton != null)
                _expanderButton.Click += ExpanderButton_Click;
            if (_insertWayComboBox != null)
            {
                _insertWayComboBox.GotFocus += ComboBox_GotFocus;
                _insertWayComboBox.SelectionChanged += InsertWayComboBox_SelectionChanged;
            }
            if (_resultComboBox != null)
            {
                _resultComboBox.GotFocus += ComboBox_GotFocus;
                _resultComboBox.SelectionChanged += ResultComboBox_SelectionChanged;
            }
            if (_positionComboBox != null)
            {
                _positionComboBox.GotFocus += ComboBox_GotFocus;
                _positionComboBox.SelectionChanged += PositionComboBox_SelectionChanged;
            }
            if (_filePathButton != null)
                _filePathButton.Click += FilePathButton_Click;
            if (_phantomVisibilityCheckBox != null)
            {
                _phantomVisibilityCheckBox.Checked += PhantomVisibilityCheckBox_CheckedUnchecked;
                _phantomVisibilityCheckBox.Unchecked += PhantomVisibilityCheckBox_CheckedUnchecked;
            }

            SubscribeColumns();

            // In test mode each row gets a distinct Uid from a counter on the tree, which needs
            // _tree to be resolved by this point.
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                Uid = $"|MirrorReflectionTreeItem{_tree.GetNextUid()}|";
            }
        }

        /// <summary>
        /// Обработка нажатия кнопки раскрытия: выделяет узел без дочерних элементов
        /// </summary>
        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click handled stops it from bubbling further up. Only a node with no
            // child items is selected by its expander click; a node with children just toggles.
            e.Handled = true;
            if (!_model.IsSelected)
            {
                if (Items.Count <= 0)
                    _model.IsSelected = true;
            }
        }

        /// <summary>
        /// Focusing any of the three combo boxes selects this row before the user picks a value.
        /// </summary>
        private void ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
        }

        /// <summary>
        /// The selection-change handlers only raise their routed events; reading the new value is
        /// left to handlers higher up, which find this item as the event's source.
        /// </summary>
        private void InsertWayComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(InsertWayChangedEvent, this));
        }

        private void ResultComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(OperationResultChangedEvent, this));
        }

        private void PositionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ComponentPositionChangedEvent, this));
        }

        /// <summary>
        /// Checking or unchecking, like the file button below, selects the row first, so the row is
        /// already selected when the event bubbles up.
        /// </summary>
        private void PhantomVisibilityCheckBox_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
            RaiseEvent(new RoutedEventArgs(PhantomVisibilityChangedEvent, this));
        }

        private void FilePathButton_Click(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
            RaiseEvent(new RoutedEventArgs(FileButtonClickEvent, this));
        }


        /// <summary>
        /// Child containers are created as this same type. Nested nodes therefore get the same
        /// template, events and column bindings, and can read the tree through their parent.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MirrorReflectionTreeItem();
        }

        /// <summary>
        /// Binds each present column's width one-way to the matching ColWidth property on the tree,
        /// converting the tree's double to a GridLength. With no tree nothing is bound. Because the
        /// binding is one-way, a width change made inside the row is not written back to the tree.
        /// </summary>
        private void SubscribeColumns()
        {
            if (_tree != null)
            {
                if (_column0 != null)
                {
                    Binding binding = new Binding("ColWidth0")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column0.SetBinding(ColumnDefinition.WidthProperty, binding);
                }

                if (_column1 != null)
                {
                    Binding binding = new Binding("ColWidth1")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column1.SetBinding(ColumnDefinition.WidthProperty, binding);
                }

                if (_column2 != null)
                {
                    Binding binding = new Binding("ColWidth2")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column2.SetBinding(ColumnDefinition.WidthProperty, binding);
                }

                if (_column3 != null)
                {
                    Binding binding = new Binding("ColWidth3")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column3.SetBinding(ColumnDefinition.WidthProperty, binding);
                }

                if (_column4 != null)
                {
                    Binding binding = new Binding("ColWidth4")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column4.SetBinding(ColumnDefinition.WidthProperty, binding);
                }

                if (_column5 != null)
                {
                    Binding binding = new Binding("ColWidth5")
                    {
                        Source = _tree,
                        Mode = BindingMode.OneWay,
                        Converter = new DoubleToGridLengthConverter()
                    };
                    _column5.SetBinding(ColumnDefinition.WidthProperty, binding);
                }
            }
        }

        /// <summary>
        /// Null until this item has resolved the tree; child items read it during their own Loaded.
        /// </summary>
        public MirrorReflectionTree MirrorReflectionTreeInstance => _tree;
    }
}
