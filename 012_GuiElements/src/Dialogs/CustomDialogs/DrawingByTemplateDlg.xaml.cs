/*
 * Hosts a picker for document templates in a dialog: it shows the selected tree item's header and
 * preview image and passes clicks from three toolbar panels (format, multiplicity, orientation) on
 * to subscribers. OnApplyTemplate finds the named template parts, and Loaded wires their handlers.
 * Loaded also saves the shared TreeModel's context-menu flag and search query, clears both, and
 * filters the tree to ".cdt" items. Unloaded detaches the handlers and writes the saved values
 * back, so other views bound to the same TreeModel.Instance get their settings back. Within each
 * panel, a click unchecks the panel's other buttons.
 */
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Panels.Model;
using GuiElements.Trees.DocTemplateTree;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Логика взаимодействия для DrawingByTemplateDlg.xaml
    /// </summary>
    public partial class DrawingByTemplateDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// Default is empty; TemplatedTree_SelectedItemChanged sets it to the selected template's
        /// header.
        /// </summary>
        public static DependencyProperty TextAbovePreviewImageProperty =
            DependencyProperty.Register(nameof(TextAbovePreviewImage), typeof(string), typeof(DrawingByTemplateDlg),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Default is empty and this class never assigns it, so only callers or bindings fill it.
        /// </summary>
        public static DependencyProperty TextUnderPreviewImageProperty =
            DependencyProperty.Register(nameof(TextUnderPreviewImage), typeof(string), typeof(DrawingByTemplateDlg),
                new PropertyMetadata(string.Empty));

        #region Events

        /// <summary>
        /// Sends the selected template, or null when the selection is not a TemplateItemModel; it
        /// is also raised once from Loaded.
        /// </summary>
        public event Action<TemplateItemModel> TreeSelectionChanged;

        /// <summary>
        /// Raised after the panel's other format buttons have been unchecked.
        /// </summary>
        public event Action<BaseButtonModel> FormatPanelButtonClick;

        public event Action<BaseButtonModel> MultiplicityPanelButtonClick;

        public event Action<BaseButtonModel> OrientationPanelButtonClick;

        #endregion

        #region PropertyFields

        /// <summary>
        /// The four part fields stay null when the template lacks the named part or it has another
        /// type.
        /// </summary>
        private Filter _filterControl;

        private OpenDirButton _openDirButton;

        private Tree _templatesTree;

        private Image _previewImage;

        /// <summary>
        /// Kept so that Unloaded can remove the same delegate instance that Loaded added.
        /// </summary>
        private RoutedEventHandler _commandExecutedHandler;

        /// <summary>
        /// Value read from the shared tree model in Loaded and written back in Unloaded.
        /// </summary>
        private bool _wasContextMenuEnabled;

        private string _searchQueryBackUp;
        #endregion

        #region PropertyProperties

        public string TextAbovePreviewImage
        {
            get { return (string)GetValue(TextAbovePreviewImageProperty); }
            set { SetValue(TextAbovePreviewImageProperty, value); }
        }

        public string TextUnderPreviewImage
        {
            get { return (string)GetValue(TextUnderPreviewImageProperty); }
            set { SetValue(TextUnderPreviewImageProperty, value); }
        }

        /// <summary>
        /// A single shared instance, so any change made here shows in every other view that uses
        /// it.
        /// </summary>
        public TreeModel TemplateTreeModel => TreeModel.Instance;

        public PanelToolBarModel FormatPanelModel { get; private set; }

        public PanelToolBarModel MultiplicityPanelModel { get; private set; }

        public PanelToolBarModel OrientationPanelModel { get; private set; }

        #endregion

        /// <summary>
        /// All three panels start visible. Handlers are attached in Loaded, after OnApplyTemplate
        /// has found the parts.
        /// </summary>
        public DrawingByTemplateDlg()
        {
            InitializeComponent();

            FormatPanelModel = new PanelToolBarModel()
            {
                Visibility = Visibility.Visible
            };
            MultiplicityPanelModel = new PanelToolBarModel()
            {
                Visibility = Visibility.Visible
            };
            OrientationPanelModel = new PanelToolBarModel()
            {
                Visibility = Visibility.Visible
            };

            Loaded += DrawingByTemplateDlg_Loaded;
            Unloaded += DrawingByTemplateDlg_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // GetTemplateChild returns null for a missing part, and "as" gives null for a wrong
            // type.
            _filterControl = GetTemplateChild("PART_Filter") as Filter;
            _openDirButton = GetTemplateChild("PART_OpenDirButton") as OpenDirButton;
            _templatesTree = GetTemplateChild("PART_TemplatesTree") as Tree;
            _previewImage = GetTemplateChild("PART_PreviewImage") as Image;
        }

        /// <summary>
        /// Undoes what Loaded did: detaches the part handlers, restores the saved flag and query,
        /// and clears the extension filter.
        /// </summary>
        private void DrawingByTemplateDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_filterControl != null)
            {
                _filterControl.SearchQueryChanged -= SearchTextBox_SearchQueryChanged;
            }

            if (_openDirButton != null)
            {
                _openDirButton.Click -= OpenDirButton_Click;
            }

            if (_templatesTree != null)
            {
                _templatesTree.SelectedItemChanged -= TemplatedTree_SelectedItemChanged;
            }

            // Removing the stored delegate matches the AddHandler call in Loaded.
            RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);

            TemplateTreeModel.IsContextMenuEnabled = _wasContextMenuEnabled;            
            TemplateTreeModel.SearchQuery = _searchQueryBackUp;

            if (_templatesTree != null)
            {
                var treeModel = _templatesTree.DataContext as TreeModel;
                if (treeModel != null)
                {
                    treeModel.ExtensionFilter = string.Empty;
                }

                // Filtering runs again so the restored query and the cleared extension filter
                // apply.
                _templatesTree.Filtration();
            }
        }

        private void DrawingByTemplateDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // The current values are saved before they are overwritten, so Unloaded can restore
            // them.
            _wasContextMenuEnabled = TemplateTreeModel.IsContextMenuEnabled;
            TemplateTreeModel.IsContextMenuEnabled = false;

            _searchQueryBackUp = TemplateTreeModel.SearchQuery;
            TemplateTreeModel.SearchQuery = string.Empty;

            if (_templatesTree != null)
            {
                var treeModel = _templatesTree.DataContext as TreeModel;
                if (treeModel != null)
                {
                    // While the dialog is loaded, the tree only offers items with the ".cdt"
                    // extension.
                    treeModel.ExtensionFilter = ".cdt";
                }

                _templatesTree.Filtration();
                _templatesTree.SelectedItemChanged += TemplatedTree_SelectedItemChanged;
            }

            if (_filterControl != null)
            {
                _filterControl.SearchQueryChanged += SearchTextBox_SearchQueryChanged;
            }

            if (_openDirButton != null)
            {
                _openDirButton.Click += OpenDirButton_Click;
            }

            // Catches the routed CommandExecutedEvent raised by descendant controls, including the
            // panel buttons.
            _commandExecutedHandler = new RoutedEventHandler(CommandExecuted);

            AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);

            // Tells subscribers the selection that exists when the dialog opens, so they start in
            // sync.
            TreeSelectionChanged?.Invoke(_templatesTree.SelectedItem as TemplateItemModel);
        }

        private void SearchTextBox_SearchQueryChanged(object sender, string e)
        {
            // Every change to the query filters the tree again.
            _templatesTree.Filtration();
        }

        private void OpenDirButton_Click(object sender, RoutedEventArgs e)
        {
            _templatesTree.AddUserTemplatesDir();
            // Filtering runs again so the added directory's items also pass the current query and
            // ".cdt" filter.
            _templatesTree.Filtration();
        }

        private void TemplatedTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A template item fills the title and the preview. Any other selection, including
            // null, clears both.
            if (e.NewValue is TemplateItemModel templateItem)
            {
                TextAbovePreviewImage = templateItem.Header;
                _previewImage.Source = templateItem.Preview;
            }
            else
            {
                TextAbovePreviewImage = string.Empty;
                _previewImage.Source = null;
            }

            TreeSelectionChanged?.Invoke(e.NewValue as TemplateItemModel);
        }

        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Any button source marks the event handled, so it stops here even when its model
            // belongs to no panel.
            if (e.OriginalSource is ButtonBase button)
            {
                e.Handled = true;

                // Panels are checked in the order format, multiplicity, orientation, and only the
                // first panel holding the model reacts. For example, if the format panel holds A4
                // and A3 and A3 is clicked, A4.IsChecked becomes false, A3 is left as the button
                // set it, and FormatPanelButtonClick(A3) is raised.
                if (button.DataContext is BaseButtonModel buttonModel)
                {
                    if (FormatPanelModel.Items.Contains(buttonModel))
                    {
                        foreach(var item in FormatPanelModel.Items)
                        {
                            if (item != buttonModel)
                            {
                                item.IsChecked = false;
                            }
                        }

                        FormatPanelButtonClick?.Invoke(buttonModel);
                    }
                    else if (MultiplicityPanelModel.Items.Contains(buttonModel))
                    {
                        foreach (var item in MultiplicityPanelModel.Items)
                        {
                            if (item != buttonModel)
                            {
                                item.IsChecked = false;
                            }
                        }

                        MultiplicityPanelButtonClick?.Invoke(buttonModel);
                    }
                    else if (OrientationPanelModel.Items.Contains(buttonModel))
                    {
                        foreach (var item in OrientationPanelModel.Items)
                        {
                            if (item != buttonModel)
                            {
                                item.IsChecked = false;
                            }
                        }

                        OrientationPanelButtonClick?.Invoke(buttonModel);
                    }
                }
            }
        }

        #region Interface

        /// <summary>
        /// These defaults accept every dialog button, do nothing for help, and return no data or
        /// focus target. They are virtual so subclasses can change them.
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

        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        /// <summary>
        /// Parent notifications are ignored.
        /// </summary>
        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }

        #endregion

        /// <summary>
        /// Searches the top-level items first for an exact ordinal Id match. If none matches, it
        /// asks each top-level model's FindItemForSelect and expands the first model that returns
        /// an item.
        /// </summary>
        public void SelectTemplateById(string templateId)
        {
            var item = TemplateTreeModel.Items.Where(n => string.CompareOrdinal(n.Id, templateId) == 0).FirstOrDefault();
            if (item == null)
            {
                foreach (var model in TemplateTreeModel.Items)
                {
                    item = model.FindItemForSelect(templateId);
                    if (item != null)
                    {
                        model.IsExpanded = true;
                        break;
                    }
                }
            }

            if (item != null)
            {
                // Selection is made by setting the shared model's (IsFavorite, Id) tuple. An
                // unknown id leaves the selection unchanged.
                TreeModel.Instance.SelectedNodeInfo = (item.IsFavorite, item.Id);
            }
        }

        #region PanelProperties 

        /// <summary>
        /// The getter is true only for Visible. The setter with false gives Collapsed, so the panel
        /// also gives up its layout space.
        /// </summary>
        public bool IsFormatPanelVisible
        {
            get => FormatPanelModel.Visibility == Visibility.Visible;
            set => FormatPanelModel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsMultiplicityPanelVisible
        {
            get => MultiplicityPanelModel.Visibility == Visibility.Visible;
            set => MultiplicityPanelModel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsOrientationPanelVisible
        {
            get => OrientationPanelModel.Visibility == Visibility.Visible;
            set => OrientationPanelModel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
    }
}
