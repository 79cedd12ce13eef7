/*
 * A TreeViewItem used as the container for each expression node, both at the top level and nested.
 * When it loads, it resolves its owning ExpressionTree, registers with it, and hooks its
 * RequestBringIntoView and expander-click handlers; unloading reverses these steps. Scroll
 * requests are cancelled while the tree model's LockBringIntoView flag is set, which leaves
 * ExpressionTree.BringIntoView to clear the flag when it scrolls. In test mode each item also gets
 * a Uid built from the model's SuperUid or the tree's running counter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using GuiUtils;
using GuiElements.ApplicationModels;
using GuiElements.GuiSettings;

namespace GuiElements.Trees
{
    public class ExpressionTreeItem : TreeViewItem
    {
        static ExpressionTreeItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpressionTreeItem), new FrameworkPropertyMetadata(typeof(ExpressionTreeItem)));
        }

        #region Construction
        /// <summary>
        /// These two handlers stay attached for the item's whole lifetime; the per-load
        /// subscriptions are made and removed inside them.
        /// </summary>
        public ExpressionTreeItem()
        {            
            Loaded += ExpressionTreeItem_Loaded;
            Unloaded += ExpressionTreeItem_Unloaded;
        }

        #region Protected methods

        /// <summary>
        /// Focusing an item raises a bring-into-view request, which the handler below cancels while
        /// the lock is set.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            BringIntoView();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // DataContext changes rebind the tree only while the item is loaded; before that, the
            // Loaded handler does the same resolution.
            if (IsLoaded)
            {
                if (e.Property == DataContextProperty)
                {
                    _model = DataContext as ExpressionTreeItemModel;
                    if (_model != null)
                    {
                        if (_model.ParentNode != null)
                        {
                            // A nested node takes the tree reference of its nearest ancestor item,
                            // while a top-level node looks up the ExpressionTree directly.
                            ExpressionTreeItem parent = GuiUtils.VisualTreeHelper.GetParent<ExpressionTreeItem>(this);
                            if (parent != null)
                            {
                                _tree = parent.ExpressionTreeInstance;
                            }
                        }
                        else
                        {
                            _tree = GuiUtils.VisualTreeHelper.GetParent<ExpressionTree>(this);
                        }
                    }
                }
            }
        }

        #endregion

        #region Public properties
        public ExpressionTree ExpressionTreeInstance
        {
            get
            { 
                return _tree;
            }
        }
        #endregion

        #region Public methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each part is null if the template does not define it.
            _railing = GetTemplateChild("PART_Railing") as Border;
            _itemsPresenter = GetTemplateChild("PART_ItemsHost") as ItemsPresenter;
            _headerText = GetTemplateChild("PART_Header") as TextBlock;
            _expanderButton = GetTemplateChild("PART_Expander") as ToggleButton;
        }
        #endregion

        #region Event handlers

        void ExpressionTreeItem_Loaded(object sender, RoutedEventArgs e)
        {
            _model = DataContext as ExpressionTreeItemModel;

            if (_model != null)
            {
                if (_model.ParentNode != null)
                {
                    ExpressionTreeItem parent = GuiUtils.VisualTreeHelper.GetParent<ExpressionTreeItem>(this);
                    if (parent != null)
                    {
                        _tree = parent.ExpressionTreeInstance;
                    }
                }
                else
                {
                    _tree = GuiUtils.VisualTreeHelper.GetParent<ExpressionTree>(this);
                }
            }

            if (_tree != null)
            {
                _tree.AddLoadedNode(this);
            }

            // Subscribed on each load and removed on unload, so repeated load cycles do not stack
            // handlers.
            RequestBringIntoView += ExpressionTreeItem_RequestBringIntoView; 

            if (_expanderButton != null)
            {
                _expanderButton.Click += new RoutedEventHandler(ExpanderButton_Click);
            }

            // The "|" prefix marks items inside a ContentDialog. If NextUid returns 3 outside a
            // dialog, the Uid is "ExpressionTreeItem3|"; with SuperUid "abc" inside a dialog it is
            // "|ExpressionTreeItemabc|". NextUid is consumed even when SuperUid wins.
            if (ProductInfo.IsTestMode)
            {
                string parentUid = String.Empty;

                var dialog = GuiUtils.VisualTreeHelper.GetParent<GuiElements.Dialogs.ContentDialog>(this);
                if (dialog != null)
                    parentUid = @"|";

                string uid = String.Format("{0}ExpressionTreeItem{1}|", parentUid, _tree.NextUid);

                if (_model != null && !String.IsNullOrEmpty(_model.SuperUid))
                    this.Uid = parentUid + @"ExpressionTreeItem" + _model.SuperUid + "|";
                else
                    this.Uid = uid;
            }
        }
        
        void ExpressionTreeItem_Unloaded(object sender, RoutedEventArgs e)
        {
            RequestBringIntoView -= ExpressionTreeItem_RequestBringIntoView; 

            if (_expanderButton != null)
            {
                // Delegates compare equal by target and method, so this new instance removes the
                // one added on load.
                _expanderButton.Click -= new RoutedEventHandler(ExpanderButton_Click);
            }

            if (_tree != null)
            {
                _tree.RemoveLoadedNode(this);
            }
        }

        void ExpressionTreeItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            var treeModel = _tree.DataContext as ExpressionTreeModel;
            if (treeModel != null && treeModel.LockBringIntoView)
            {
                // Marking the event handled stops it before it reaches the scroll viewer, so no
                // scrolling happens.
                e.Handled = true;
            }
        }

        #endregion

        #region event handlers

        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            // Handled so the click goes no further. A leaf node with no items that is not yet
            // selected becomes selected when its expander is clicked.
            e.Handled = true;
            if (!_model.IsSelected && (Items.Count <= 0))
            {
                _model.IsSelected = true;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Nested children use the same container type, so every level registers with the tree.
            return new ExpressionTreeItem();
        }

        #endregion
        #endregion

        private ExpressionTreeItemModel _model;

        private ExpressionTree _tree;
        private Border _railing;
        private ItemsPresenter _itemsPresenter;
        private ToggleButton _expanderButton;

        private TextBlock _headerText;        
    }
}
