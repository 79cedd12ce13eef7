/*
 * Provides the body of a style library dialog: a tree observer taken from the control template,
 * and a content area that shows an editor for the selected library item. Template parts are looked
 * up in OnApplyTemplate. The Loaded handler then wires them up, and Unloaded detaches the toolbar
 * click handlers again. The observer's DataContext is ObserverModel, assigned on load and again
 * whenever the property changes once the observer part exists. Selecting a line style item binds
 * the shared line style editor to that item and shows it through CurrentContent. The dialog button
 * callbacks all return true, and no data is returned.
 */
using System.Windows;
using System.Windows.Controls;
using GuiElements.Common;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using GuiElements.UIControls.StyleLibObserver;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class StyleLibraryDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// The template can bind to this property to show the editor for the current selection. It
        /// is null when nothing is selected.
        /// </summary>
        public static readonly DependencyProperty CurrentContentProperty;

        private StyleLibObserverModel _observerModel;

        private ToolButton _newLibButton;
        private ToolButton _compareLibsButton;
        private ToolButton _defaultLibButton;
        private ToolButton _newStyleButton;
        private ToolButton _deleteStyleButton;

        private StyleLibObserver _styleLibObserver;
        /// <summary>
        /// A single editor instance is created in the constructor and reused for every line style
        /// selection; only its DataContext changes.
        /// </summary>
        private LineStyleUC _lineStyleUC;


        public UserControl CurrentContent
        {
            get => (UserControl)GetValue(CurrentContentProperty);
            set => SetValue(CurrentContentProperty, value);
        }

        static StyleLibraryDlg()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StyleLibraryDlg), new FrameworkPropertyMetadata(typeof(StyleLibraryDlg)));

            // Registered with a null default, so the content area starts empty.
            CurrentContentProperty = DependencyProperty.Register("CurrentContent", typeof(UserControl), typeof(StyleLibraryDlg), new PropertyMetadata(null));
        }

        public StyleLibraryDlg()
        {
            InitializeComponent();

            Loaded += StyleLibraryDlg_Loaded;
            Unloaded += StyleLibraryDlg_Unloaded;

            _lineStyleUC = new LineStyleUC();
        }


        /// <summary>
        /// Each part is cast with "as", so a missing or differently typed part leaves its field
        /// null. The Loaded handler skips null parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _newLibButton = GetTemplateChild("PART_NewLibButton") as ToolButton;
            _compareLibsButton = GetTemplateChild("PART_CompareLibsButton") as ToolButton;
            _defaultLibButton = GetTemplateChild("PART_DefaultLibButton") as ToolButton;
            _newStyleButton = GetTemplateChild("PART_NewStyleButton") as ToolButton;
            _deleteStyleButton = GetTemplateChild("PART_DeleteStyleButton") as ToolButton;

            _styleLibObserver = GetTemplateChild("PART_StyleLibObserver") as StyleLibObserver;
        }

        /// <summary>
        /// Runs after OnApplyTemplate has filled the part fields. The observer's DataContext is set
        /// here in case ObserverModel was assigned before the template existed.
        /// </summary>
        private void StyleLibraryDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if (_newLibButton != null)
                _newLibButton.Click += NewLibButton_Click;
            if (_compareLibsButton != null)
                _compareLibsButton.Click += CompareLibsButton_Click;
            if (_defaultLibButton != null)
                _defaultLibButton.Click += DefaultLibButton_Click;
            if (_newStyleButton != null)
                _newStyleButton.Click += NewStyleButton_Click;
            if (_deleteStyleButton != null)
                _deleteStyleButton.Click += DeleteStyleButton_Click;

            if (_styleLibObserver != null)
            {
                _styleLibObserver.SelectionChanged += StyleLibObserver_SelectionChanged;
                _styleLibObserver.DataContext = ObserverModel;
            }
        }

        /// <summary>
        /// Detaches the toolbar click handlers so that reloading the control does not attach them
        /// twice. The observer's selection handler stays attached.
        /// </summary>
        private void StyleLibraryDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_newLibButton != null)
                _newLibButton.Click -= NewLibButton_Click;
            if (_compareLibsButton != null)
                _compareLibsButton.Click -= CompareLibsButton_Click;
            if (_defaultLibButton != null)
                _defaultLibButton.Click -= DefaultLibButton_Click;
            if (_newStyleButton != null)
                _newStyleButton.Click -= NewStyleButton_Click;
            if (_deleteStyleButton != null)
                _deleteStyleButton.Click -= DeleteStyleButton_Click;
        }


        private void NewLibButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void CompareLibsButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void DefaultLibButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void NewStyleButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void DeleteStyleButton_Click(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// A LineStyle selection swaps the editor's DataContext and shows it. Other item types fall
        /// to the default case and leave CurrentContent unchanged, so the previous editor stays
        /// visible. A null selection clears the content area.
        /// </summary>
        private void StyleLibObserver_SelectionChanged(StyleLibObserverItemModel selectedItem)
        {
            if (selectedItem != null)
            {
                switch (selectedItem.ItemType())
                {
                    case StyleLibItemTypeEnum.LineStyle:
                        _lineStyleUC.DataContext = selectedItem;
                        CurrentContent = _lineStyleUC;
                        break;

                    default:
                        break;
                }
            }
            else
            {
                CurrentContent = null;
            }
        }


        /// <summary>
        /// Every dialog button accepts immediately, and GetData returns null, so the dialog
        /// produces no result object.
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

        public virtual void HelpButtonClick() { }

        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(nint wParam, nint lParam)
        {
        }


        /// <summary>
        /// Setting the same instance again does nothing. If the template has not been applied yet,
        /// the Loaded handler assigns the model to the observer instead.
        /// </summary>
        public StyleLibObserverModel ObserverModel
        {
            get => _observerModel;
            set
            {
                if (_observerModel != value)
                {
                    _observerModel = value;
                    if (_styleLibObserver != null)
                        _styleLibObserver.DataContext = _observerModel;
                }
            }
        }
    }
}
