/*
 * Dialog content that lists opened documents, offers execution, add number and variant combo boxes
 * and an optional native preview area, and turns user actions into plain events carrying indexes
 * or strings. Callers set the create and destroy callbacks, and may request a document selection,
 * before the template is applied. OnApplyTemplate builds the preview host only if a create
 * callback is already set, and a selection requested early is cached and applied in Loaded. Loaded
 * subscribes to the template parts and Unloaded removes those subscriptions. Document selection
 * toggles the positive button of the hosting ContentDialog, and double-clicking a list item raises
 * the affirmative dialog command.
 */
using GuiElements.ApplicationModels;
using GuiElements.ControlHost;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using GuiUtils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class InsertComponentDlg : System.Windows.Controls.UserControl, IBaseDialogControl
    {
        #region ClassAttributes
        /// <summary>
        /// Defaults to true; OnPropertyChanged reports changes made after Loaded through
        /// ShowPreviewChanged.
        /// </summary>
        public static readonly DependencyProperty ShowPreviewProperty = DependencyProperty.Register("ShowPreview", typeof(bool), typeof(InsertComponentDlg), new PropertyMetadata(true));
        public static readonly DependencyProperty ExecutionProperty = DependencyProperty.Register("Execution", typeof(string), typeof(InsertComponentDlg), new PropertyMetadata(""));
        public static readonly DependencyProperty AddNumberProperty = DependencyProperty.Register("AddNumber", typeof(string), typeof(InsertComponentDlg), new PropertyMetadata(""));
        public static readonly DependencyProperty VariantProperty = DependencyProperty.Register("Variant", typeof(string), typeof(InsertComponentDlg), new PropertyMetadata(""));
        /// <summary>
        /// Defaults to Extended, so several documents can be selected with Ctrl or Shift.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(System.Windows.Controls.SelectionMode), typeof(InsertComponentDlg), new PropertyMetadata(System.Windows.Controls.SelectionMode.Extended));

        public static readonly DependencyProperty ExecutionIsVisibleProperty = DependencyProperty.Register("ExecutionIsVisible", typeof(bool), typeof(InsertComponentDlg), new PropertyMetadata(true));
        public static readonly DependencyProperty AddNumberIsVisibleProperty = DependencyProperty.Register("AddNumberIsVisible", typeof(bool), typeof(InsertComponentDlg), new PropertyMetadata(true));
        public static readonly DependencyProperty VariantIsVisibleProperty = DependencyProperty.Register("VariantIsVisible", typeof(bool), typeof(InsertComponentDlg), new PropertyMetadata(true));
        /// <summary>
        /// Defaults to false and is written only by this class, on Loaded and on every list
        /// selection change.
        /// </summary>
        public static readonly DependencyProperty HasSelectedDocumentsProperty = DependencyProperty.Register("HasSelectedDocuments", typeof(bool), typeof(InsertComponentDlg), new PropertyMetadata(false));

        /// <summary>
        /// Kept in a field so Unloaded can remove the same delegate instance that Loaded added.
        /// </summary>
        private MouseButtonEventHandler _itemDoubleClickHandler;
        /// <summary>
        /// Stored until OnApplyTemplate hands them to the preview host; setting them after the
        /// template is applied does not reach an existing host.
        /// </summary>
        private ControlHost.CreateControlDelegate _ccFunc = null;
        private ControlHost.CreateControlDelegate _dcFunc = null;
        /// <summary>
        /// Index requested through SelectDocumentByIndex before the list part exists; -1 means no
        /// request, and Loaded checks the value against the collection size.
        /// </summary>
        private int _docIndexToSelect;
        private ListBoxControl _documentsList;
        private ComboBoxControl _executionCombo;
        private ComboBoxControl _addNumberCombo;
        private ComboBoxControl _variantCombo;
        /// <summary>
        /// Window containing this control, found in Loaded; null if that window is not a
        /// ContentDialog.
        /// </summary>
        private ContentDialog _dialog;

        #endregion

        #region Events
        /// <summary>
        /// Carries the positions in OpenedDocumentsCollection of the selected documents.
        /// </summary>
        public event Action<List<int>> DocumentsListSelectionChanged;
        /// <summary>
        /// Carries the index of Execution in ExecutionsCollection, or -1 if the value is not in it.
        /// </summary>
        public event Action<int> ExecutionChanged;
        public event Action<string> AddNumberChanged;
        public event Action<string> VariantChanged;
        /// <summary>
        /// Raised only once the control is loaded; see OnPropertyChanged.
        /// </summary>
        public event Action<bool> ShowPreviewChanged;
        #endregion

        #region Properties
        /// <summary>
        /// indicates whether the document preview is shown
        /// </summary>
        public bool ShowPreview
        {
            get
            {
                return (bool)GetValue(ShowPreviewProperty);
            }

            set
            {
                SetValue(ShowPreviewProperty, value);
            }
        }

        /// <summary>
        /// gets or sets the selected execution in the execution combo box.
        /// </summary>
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
        /// gets or sets the selected add number in the add number combo box.
        /// </summary>
        public string AddNumber
        {
            get
            {
                return (string)GetValue(AddNumberProperty);
            }

            set
            {
                SetValue(AddNumberProperty, value);
            }
        }

        /// <summary>
        /// gets or sets the selected variant in the variant combo box.
        /// </summary>
        public string Variant
        {
            get
            {
                return (string)GetValue(VariantProperty);
            }

            set
            {
                SetValue(VariantProperty, value);
            }
        }

        /// <summary>
        /// gets or sets the selection mode of the opened documents list.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get
            {
                return (SelectionMode)GetValue(SelectionModeProperty);
            }
            set
            {
                SetValue(SelectionModeProperty, value);
            }
        }

        /// <summary>
        /// gets the collection of opened documents to be shown in this dialog.
        /// </summary>
        public ObservableCollection<Document> OpenedDocumentsCollection { get; private set; }

        /// <summary>
        /// gets the collection of possible executions to be shown in the combobox of this dialog.
        /// </summary>
        public ObservableCollection<string> ExecutionsCollection { get; private set; }

        /// <summary>
        /// gets the collection of possible "Add number" to be shown in the combobox of this dialog.
        /// </summary>
        public ObservableCollection<string> AddNumbersCollection { get; private set; }

        /// <summary>
        /// gets the collection of possible variants to be shown in the combobox of this dialog.
        /// </summary>
        public ObservableCollection<string> VariantsCollection { get; private set; }

        /// <summary>
        /// indicates if the execution combobox is visible.
        /// </summary>
        public bool ExecutionIsVisible
        {
            get
            {
                return (bool)GetValue(ExecutionIsVisibleProperty);
            }

            set
            {
                SetValue(ExecutionIsVisibleProperty, value);
            }
        }

        /// <summary>
        /// indicates if the "Add number" combobox is visible.
        /// </summary>
        public bool AddNumberIsVisible
        {
            get
            {
                return (bool)GetValue(AddNumberIsVisibleProperty);
            }

            set
            {
                SetValue(AddNumberIsVisibleProperty, value);
            }
        }

        /// <summary>
        /// indicates if the variant combobox is visible.
        /// </summary>
        public bool VariantIsVisible
        {
            get
            {
                return (bool)GetValue(VariantIsVisibleProperty);
            }

            set
            {
                SetValue(VariantIsVisibleProperty, value);
            }
        }

        /// <summary>
        /// gets the embedded window of the dialog.
        /// </summary>
        public ComponentPreviewControlHost PreviewHWNDHost { get; private set; }


        /// <summary>
        /// indicates if some documents are selected.
        /// </summary>
        public bool HasSelectedDocuments
        {
            get { return (bool)GetValue(HasSelectedDocumentsProperty); }
            private set { SetValue(HasSelectedDocumentsProperty, value); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Makes a style keyed by this type the default style, which supplies the template whose
        /// named parts OnApplyTemplate looks up.
        /// </summary>
        static InsertComponentDlg()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InsertComponentDlg), new FrameworkPropertyMetadata(typeof(InsertComponentDlg)));
        }

        public InsertComponentDlg()
        {
            InitializeComponent();
            _docIndexToSelect = -1;

            // The collections are created once here and, having private setters, are never
            // replaced by this class; callers fill them in place.
            OpenedDocumentsCollection = new ObservableCollection<Document>();
            ExecutionsCollection = new ObservableCollection<string>();
            AddNumbersCollection = new ObservableCollection<string>();
            VariantsCollection = new ObservableCollection<string>();

            // Event wiring happens in Loaded, when the template parts are set and the hosting
            // window can be found.
            Loaded += InsertComponentDlg_Loaded;
            Unloaded += InsertComponentDlg_Unloaded;
        }
        #endregion

        #region Functions
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Checking IsLoaded keeps values set during construction or initial binding from
            // raising ShowPreviewChanged.
            base.OnPropertyChanged(e);
            //notify the user that the preview visibility has been changed
            if (IsLoaded && (e.Property == ShowPreviewProperty) && ShowPreviewChanged != null)
            {
                ShowPreviewChanged(ShowPreview);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Template parts are looked up by name; an as cast gives null when a part is absent or
            // of another type.
            _documentsList = GetTemplateChild("PART_DocumentsList") as ListBoxControl;
            _documentsList.Loaded += DocumentsList_Loaded;
            _executionCombo = GetTemplateChild("PART_ExecutionCombo") as ComboBoxControl;
            _addNumberCombo = GetTemplateChild("PART_AddNumberCombo") as ComboBoxControl;
            _variantCombo = GetTemplateChild("PART_VariantCombo") as ComboBoxControl;

            // The preview host exists only if a create callback was set before the template was
            // applied; otherwise PreviewHWNDHost stays null and the preview area is left as it is.
            if (_ccFunc != null)
            {
                //create preview control host to embed the preview control
                PreviewHWNDHost = new ComponentPreviewControlHost();
                PreviewHWNDHost.SetCreateChildCallback(_ccFunc);
                // The destroy callback is optional and is passed on only when present.
                if (_dcFunc != null)
                {
                    PreviewHWNDHost.SetDestroyChildCallback(_dcFunc);
                }

                //add the host to the preview area
                (GetTemplateChild("PART_ComponentPreviewHost") as ContentControl).Content = PreviewHWNDHost;
            }
        }

        private void InsertComponentDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Undoes each subscription made in Loaded, and also the Loaded subscription that
            // OnApplyTemplate put on the documents list; the null checks cover parts that were
            // never found.
            if (_itemDoubleClickHandler != null)
            {
                this.RemoveHandler(MouseDoubleClickEvent, _itemDoubleClickHandler);
            }

            if (_documentsList != null)
            {
                _documentsList.SelectionChanged -= DocumentsList_SelectionChanged;
                _documentsList.Loaded -= DocumentsList_Loaded;
            }

            if (_executionCombo != null)
            {
                _executionCombo.SelectionChanged -= ExecutionCombo_SelectionChanged;
            }

            if (_addNumberCombo != null)
            {
                _addNumberCombo.SelectionChanged -= AddNumberCombo_SelectionChanged;
            }

            if (_variantCombo != null)
            {
                _variantCombo.SelectionChanged -= VariantCombo_SelectionChanged;
            }
        }

        private void InsertComponentDlg_Loaded(object sender, RoutedEventArgs e)
        {
            _dialog = System.Windows.Window.GetWindow(this) as ContentDialog;
            _itemDoubleClickHandler = new MouseButtonEventHandler(ListBoxItem_MouseDoubleClick);
            // Registered on this control, which receives double-clicks made anywhere inside it;
            // the handler then keeps only those on list items.
            this.AddHandler(MouseDoubleClickEvent, _itemDoubleClickHandler);

            if (_executionCombo != null)
            {
                _executionCombo.SelectionChanged += ExecutionCombo_SelectionChanged;
            }

            if (_addNumberCombo != null)
            {
                _addNumberCombo.SelectionChanged += AddNumberCombo_SelectionChanged;
            }

            if (_variantCombo != null)
            {
                _variantCombo.SelectionChanged += VariantCombo_SelectionChanged;
            }

            if (_documentsList != null)
            {
                // The initial value is computed before subscribing, because a selection that
                // already exists raises no change event.
                HasSelectedDocuments = _documentsList.SelectedItems.Count > 0;
                _documentsList.SelectionChanged += DocumentsList_SelectionChanged;
                // A cached index wins if it is in range; otherwise the first document is selected.
                // With three documents, a cached 1 selects the second, while a cached 5 or -1
                // selects the first; with none, nothing is selected. Setting SelectedIndex here
                // runs DocumentsList_SelectionChanged, which updates the positive button.
                if (_docIndexToSelect >= 0 && _docIndexToSelect < OpenedDocumentsCollection.Count)
                {
                    _documentsList.SelectedIndex = _docIndexToSelect;
                }
                else if (OpenedDocumentsCollection.Count > 0)
                {
                    _documentsList.SelectedIndex = 0;
                }
                _documentsList.ScrollIntoView(_documentsList.SelectedItem);
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Selects every document in the list; the selection change then flows through
            // DocumentsList_SelectionChanged.
            _documentsList.SelectAll();
        }

        private void SelectFromDisk_Click(object sender, RoutedEventArgs e)
        {
            // Raised as a routed event, so an ancestor listening for
            // DialogWindow.DialogCommandTriggeredEvent receives the negative command.
            RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Negative));
        }

        /// <summary>
        /// generate document index if insert component function is executed by GuiTest
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DocumentsList_Loaded(object sender, RoutedEventArgs e)
        {
            if(GuiSettings.ProductInfo.IsTestMode)
            { 
                // Numbers each item by its position in the list, so the third document gets Index
                // 2; outside test mode the indexes are left untouched.
                for (int i = 0; i < _documentsList.Items.Count; i++)
                {
                    (_documentsList.Items[i] as Document).Index = i;
                }
            }
        }

        /// <summary>
        /// Only a left-button double-click whose clicked element lies inside a ListBoxItem raises
        /// the affirmative command, so double-clicking empty list space or another control does
        /// nothing.
        /// </summary>
        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var listBoxItem = e.OriginalSource as DependencyObject;
                var item = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(listBoxItem);
                if (item != null)
                {
                    RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Affirmative));
                }
            }
        }

        private void DocumentsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The positive button is shown only while at least one document is selected.
            HasSelectedDocuments = _documentsList.SelectedItems.Count > 0;
            _dialog.ButtonBar.SetButtonVisibility(Buttons.Positive, HasSelectedDocuments);

            //notify the use that the selection of the documents to create has been changed
            if (DocumentsListSelectionChanged != null)
            {
                // The index list is built only when someone subscribes. Example: with documents A,
                // B, C and B then C selected, the event carries 1 and 2, in SelectedItems order.
                var selectedIndex = new List<int>();
                foreach (Document doc in _documentsList.SelectedItems)
                {
                    selectedIndex.Add(OpenedDocumentsCollection.IndexOf(doc));
                }
                DocumentsListSelectionChanged(selectedIndex);
            }
        }

        private void ExecutionCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ExecutionChanged != null)
            {
                // Reads the Execution property rather than the combo box, so the reported index
                // depends on Execution matching an entry of ExecutionsCollection; an unknown value
                // gives -1.
                ExecutionChanged(ExecutionsCollection.IndexOf(Execution));
            }
        }

        private void AddNumberCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AddNumberChanged != null)
            {
                // Reports the AddNumber property value, not an index.
                AddNumberChanged(AddNumber);
            }
        }

        private void VariantCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (VariantChanged != null)
            {
                VariantChanged(Variant);
            }
        }

        public void SetCreateChildCallback(ControlHost.CreateControlDelegate funcPtr)
        {
            // Must be called before the template is applied to have any effect, since only
            // OnApplyTemplate reads it.
            _ccFunc = funcPtr;
        }

        public void SetDestroyChildCallback(ControlHost.CreateControlDelegate funcPtr)
        {
            // Passed on to the preview host only if a create callback is also set when the
            // template is applied.
            _dcFunc = funcPtr;
        }

        /// <summary>
        /// selects the document in the list at the index if the list is already loaded. Else the document index is cached for selecting it when the list is loaded.
        /// </summary>
        /// <param name="docIndex">document index</param>
        public void SelectDocumentByIndex(int docIndex)
        {
            // Once the list part exists, an out-of-range index is ignored and the selection stays;
            // before that, any value is cached and range-checked in Loaded.
            if (_documentsList != null)
            {
                if (docIndex >= 0 && docIndex < OpenedDocumentsCollection.Count)
                {
                    _documentsList.SelectedIndex = docIndex;
                }
            }
            else
            {
                _docIndexToSelect = docIndex;
            }
        }

        /// <summary>
        /// adds a document to the list of opened documents.
        /// </summary>
        /// <param name="docName">document's name.</param>
        public void AddDocument(string docName)
        {
            // The new document keeps Index 0 unless test mode renumbers the list in
            // DocumentsList_Loaded.
            OpenedDocumentsCollection.Add(new Document { DocumentName = docName });
        }
        #endregion

        #region IBaseDialogControl
        /// <summary>
        /// Returns true for every button; subclasses can override these to decide otherwise.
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
            // Returns no result object.
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            // Focus goes to the documents list, which is null until the template is applied.
            return _documentsList;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        { }
        #endregion

        #region InternalClasses
        /// <summary>
        /// List entry for one opened document; its Index raises property-change notification, while
        /// DocumentName does not.
        /// </summary>
        public class Document : DocumentBase
        {
            private int _index;
            public Document()
            {
                DocumentName = string.Empty;
            }

            public string DocumentName { get; set; }

            public int Index
            {
                get
                {
                    return _index;
                }
                set
                {
                    // Notifies only on an actual change, so assigning the same value, as test-mode
                    // renumbering may do, raises nothing.
                    if (_index != value)
                    {
                        _index = value;
                        NotifyPropertyChanged("Index");
                    }
                }
            }
        }
        #endregion
    }
}
