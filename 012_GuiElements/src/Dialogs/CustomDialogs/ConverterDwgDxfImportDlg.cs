/*
 * Holds the content of a tabbed settings dialog for a drawing conversion. Its state is exposed as
 * dependency properties and observable collections for XAML binding, and file, symbol and
 * line-type actions are only forwarded to the host through plain Action events. The Loaded handler
 * builds validators, applies error adorners and subscribes handlers once the host window exists,
 * and the Unloaded handler removes the same subscriptions, so the two must stay paired. File-error
 * flags, the read-to-file and sheet-space switches and the per-sheet check boxes all feed
 * UpdatePositiveButtonVisibility, which locks or unlocks the settings tabs and shows or hides the
 * host's positive button. One shared _lastValue field remembers the text of the last focused spin
 * or numeric combo, so an emptied field can be refilled on focus loss, window deactivation or OK.
 * PositiveButtonClick validates fields in a fixed order, raises TryPositiveClose and returns
 * CanPositiveClose.
 */
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiUtils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Specialized;
using System.Windows.Media.Media3D;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class ConverterDwgDxfImportDlg : Dialogs.BaseDialogControls.IBaseDialogControl
    {
        #region Properties
        /// <summary>
        /// PositiveButtonClick returns this value after raising TryPositiveClose, so a subscriber
        /// can set it to false to keep the dialog open. It keeps whatever value was last assigned;
        /// nothing here resets it to true.
        /// </summary>
        public bool CanPositiveClose { get; set; } = true;

        /// <summary>
        /// Bounds for the scale combo's NumericRangeValidator. They are read only when the Loaded
        /// handler builds that validator, so a change made after loading takes effect on the next
        /// load.
        /// </summary>
        public double ScaleMin { get; set; } = 0.00001;
        public double ScaleMax { get; set; } = 100000;

        /// <summary>
        /// Bounds for the text-narrowing combo's validator. Like the scale bounds, they are read
        /// when the control loads.
        /// </summary>
        public double TextsNarrowMin { get; set; } = 0.1;
        public double TextsNarrowMax { get; set; } = 4;

        /// <summary>
        /// Bounds for the text-height-coefficient combo's validator, also read when the control
        /// loads.
        /// </summary>
        public double TextHeightCoefficientMin { get; set; } = 0.1;
        public double TextHeightCoefficientMax { get; set; } = 4;

        /// <summary>
        /// Коллекция листов чертежа. 
        /// </summary>
        public ObservableCollection<SheetModel> SheetCollection { get; private set; }

        /// <summary>
        /// Коллекция соответствий номеров символов для акада и номера компас-девайса.
        /// </summary>
        public ObservableCollection<SymbolCorresponding> SymbolCorrespondingCollection { get; private set; }

        /// <summary>
        /// Коллекция списков для конвертера.
        /// </summary>
        public ObservableCollection<ConvertObjectItemModel> ConvertObjectCollection { get; private set; }

        /// <summary>
        /// Коллекция типов линий
        /// </summary>
        public ObservableCollection<LineTypeModel> LineTypeCollection { get; private set; }

        /// <summary>
        /// Коллекция масштабов, которую нельзя редактировать, но можно добавить при создании
        /// </summary>
        public ObservableCollection<double> ScaleCollection { get; private set; }

        /// <summary>
        /// Коллекция сужений шрифта, которую нельзя редактировать, но можно добавить при создании
        /// </summary>
        public ObservableCollection<double> TextsNarrowCollection { get; private set; }

        /// <summary>
        /// Коллекция системсы единиц измерения, которую нельзя редактировать,
        /// </summary>
        public ObservableCollection<string> MeasureCollection { get; private set; }

        /// <summary>
        /// Коллекция коэфф. высоты текста, которую нельзя редактировать,
        /// </summary>
        public ObservableCollection<double> TextHeightCoefficientCollection { get; private set; }
        #endregion

        #region DependencyProperties

        #region FileTab
        /// <summary>
        /// When false, the Loaded handler opens the Data tab instead of Files.
        /// UpdatePositiveButtonVisibility then skips the file-error checks and leaves the enabled
        /// state of the tabs as it is.
        /// </summary>
        public static readonly DependencyProperty FilesTabVisibleProperty =
            DependencyProperty.Register("FilesTabVisible", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(true));

        public bool FilesTabVisible
        {
            get { return (bool)GetValue(FilesTabVisibleProperty); }
            set { SetValue(FilesTabVisibleProperty, value); }
        }

        /// <summary>
        /// Each change moves the gabarite check box between grid rows 3 (true) and 2 (false).
        /// Together with ReadDataFromSheetSpace it also turns on the rule that at least one sheet
        /// must be enabled.
        /// </summary>
        public static readonly DependencyProperty OneFileProperty =
            DependencyProperty.Register("OneFile", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(true));

        public bool OneFile
        {
            get { return (bool)GetValue(OneFileProperty); }
            set { SetValue(OneFileProperty, value); }
        }

        /// <summary>
        /// This class only reads the value, for the clipboard copy. The error texts and flags below
        /// report problems with it.
        /// </summary>
        public static readonly DependencyProperty SourceFileProperty =
            DependencyProperty.Register("SourceFile", typeof(string), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(string.Empty));

        public string SourceFile
        {
            get { return (string)GetValue(SourceFileProperty); }
            set { SetValue(SourceFileProperty, value); }
        }

        public static readonly DependencyProperty OutputFileProperty =
            DependencyProperty.Register("OutputFile", typeof(string), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(string.Empty));

        public string OutputFile
        {
            get { return (string)GetValue(OutputFileProperty); }
            set { SetValue(OutputFileProperty, value); }
        }

        /// <summary>
        /// While true, an output-file error also blocks the positive button and locks the tabs.
        /// While false, only a source-file error does.
        /// </summary>
        public static readonly DependencyProperty ReadToFileProperty =
            DependencyProperty.Register("ReadToFile", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(true));

        public bool ReadToFile
        {
            get { return (bool)GetValue(ReadToFileProperty); }
            set { SetValue(ReadToFileProperty, value); }
        }

        public static readonly DependencyProperty ReadToFileEnabledProperty =
            DependencyProperty.Register("ReadToFileEnabled", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(true));

        public bool ReadToFileEnabled
        {
            get { return (bool)GetValue(ReadToFileEnabledProperty); }
            set { SetValue(ReadToFileEnabledProperty, value); }
        }

        public static readonly DependencyProperty ReadOnCurrentLayerProperty =
            DependencyProperty.Register("ReadOnCurrentLayer", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(false));

        public bool ReadOnCurrentLayer
        {
            get { return (bool)GetValue(ReadOnCurrentLayerProperty); }
            set { SetValue(ReadOnCurrentLayerProperty, value); }
        }

        public static readonly DependencyProperty ShowOnScreenProperty =
            DependencyProperty.Register("ShowOnScreen", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(false));

        public bool ShowOnScreen
        {
            get { return (bool)GetValue(ShowOnScreenProperty); }
            set { SetValue(ShowOnScreenProperty, value); }
        }

        public static readonly DependencyProperty ShowReportProperty =
            DependencyProperty.Register("ShowReport", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(false));

        public bool ShowReport
        {
            get { return (bool)GetValue(ShowReportProperty); }
            set { SetValue(ShowReportProperty, value); }
        }
        #endregion

        #region Errors
        /// <summary>
        /// On each change after loading, this flag adds or removes a colored border adorner on the
        /// source-file button and recomputes the tab and positive-button states. Changes made
        /// before loading are applied by the Loaded handler instead.
        /// </summary>
        public static readonly DependencyProperty SourceFileHasErrorProperty =
            DependencyProperty.Register("SourceFileHasError", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(false));

        public bool SourceFileHasError
        {
            get { return (bool)GetValue(SourceFileHasErrorProperty); }
            set { SetValue(SourceFileHasErrorProperty, value); }
        }

        public static readonly DependencyProperty SourceFileErrorTextBeforeProperty =
            DependencyProperty.Register("SourceFileErrorTextBefore", typeof(string), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(string.Empty));

        public string SourceFileErrorTextBefore
        {
            get { return (string)GetValue(SourceFileErrorTextBeforeProperty); }
            set { SetValue(SourceFileErrorTextBeforeProperty, value); }
        }

        public static readonly DependencyProperty SourceFileErrorFilePathProperty =
           DependencyProperty.Register("SourceFileErrorFilePath", typeof(string), typeof(ConverterDwgDxfImportDlg),
           new FrameworkPropertyMetadata(string.Empty));

        public string SourceFileErrorFilePath
        {
            get { return (string)GetValue(SourceFileErrorFilePathProperty); }
            set { SetValue(SourceFileErrorFilePathProperty, value); }
        }

        public static readonly DependencyProperty SourceFileErrorTextAfterProperty =
            DependencyProperty.Register("SourceFileErrorTextAfter", typeof(string), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(string.Empty));

        public string SourceFileErrorTextAfter
        {
            get { return (string)GetValue(SourceFileErrorTextAfterProperty); }
            set { SetValue(SourceFileErrorTextAfterProperty, value); }
        }

        /// <summary>
        /// Handled like SourceFileHasError, with its own adorner on the output-file button. It
        /// counts as an error only while ReadToFile is true.
        /// </summary>
        public static readonly DependencyProperty OutputFileHasErrorProperty =
            DependencyProperty.Register("OutputFileHasError", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(false));

        public bool OutputFileHasError
        {
            get { return (bool)GetValue(OutputFileHasErrorProperty); }
            set { SetValue(OutputFileHasErrorProperty, value); }
        }

        public static readonly DependencyProperty OutputFileErrorTextBeforeProperty =
            DependencyProperty.Register("OutputFileErrorTextBefore", typeof(string), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(string.Empty));

        public string OutputFileErrorTextBefore
        {
            get { return (string)GetValue(OutputFileErrorTextBeforeProperty); }
            set { SetValue(OutputFileErrorTextBeforeProperty, value); }
        }

        public static readonly DependencyProperty OutputFileErrorFilePathProperty =
           DependencyProperty.Register("OutputFileErrorFilePath", typeof(string), typeof(ConverterDwgDxfImportDlg),
           new FrameworkPropertyMetadata(string.Empty));

        public string OutputFileErrorFilePath
        {
            get { return (string)GetValue(OutputFileErrorFilePathProperty); }
            set { SetValue(OutputFileErrorFilePathProperty, value); }
        }

        public static readonly DependencyProperty OutputFileErrorTextAfterProperty =
            DependencyProperty.Register("OutputFileErrorTextAfter", typeof(string), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(string.Empty));

        public string OutputFileErrorTextAfter
        {
            get { return (string)GetValue(OutputFileErrorTextAfterProperty); }
            set { SetValue(OutputFileErrorTextAfterProperty, value); }
        }
        #endregion
        #region Data Tab
        /// <summary>
        /// When this is true and OneFile is true, at least one enabled sheet is required before the
        /// positive button is shown. Toggling the radio button also reports the new value through
        /// ReadDataFromSheetSpaceChanged.
        /// </summary>
        public static readonly DependencyProperty ReadDataFromSheetSpaceProperty =
            DependencyProperty.Register("ReadDataFromSheetSpace", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(false));

        public bool ReadDataFromSheetSpace
        {
            get { return (bool)GetValue(ReadDataFromSheetSpaceProperty); }
            set { SetValue(ReadDataFromSheetSpaceProperty, value); }
        }

        public static readonly DependencyProperty ViewScreenBoundsByGabariteProperty =
            DependencyProperty.Register("ViewScreenBoundsByGabarite", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(false));

        public bool ViewScreenBoundsByGabarite
        {
            get { return (bool)GetValue(ViewScreenBoundsByGabariteProperty); }
            set { SetValue(ViewScreenBoundsByGabariteProperty, value); }
        }
        #endregion

        #region Properties Tab
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// A NaN assignment through this wrapper is dropped, so a value that cannot be parsed
        /// leaves the previous scale in place.
        /// </summary>
        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set 
            {
                if (!double.IsNaN(value))
                    SetValue(ScaleProperty, value);
            }
        }

        public static readonly DependencyProperty TextsNarrowProperty =
            DependencyProperty.Register("TextsNarrow", typeof(double), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(0.0));

        public double TextsNarrow
        {
            get { return (double)GetValue(TextsNarrowProperty); }
            set { SetValue(TextsNarrowProperty, value); }
        }

        public static readonly DependencyProperty MeasuresProperty =
            DependencyProperty.Register("Measures", typeof(string), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(string.Empty));

        public string Measures
        {
            get { return (string)GetValue(MeasuresProperty); }
            set { SetValue(MeasuresProperty, value); }
        }

        public static readonly DependencyProperty TextHeightCoefficientProperty =
            DependencyProperty.Register("TextHeightCoefficient", typeof(double), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(0.0));

        public double TextHeightCoefficient
        {
            get { return (double)GetValue(TextHeightCoefficientProperty); }
            set { SetValue(TextHeightCoefficientProperty, value); }
        }

        public static readonly DependencyProperty MakeTextsSystemProperty =
            DependencyProperty.Register("MakeTextsSystem", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(false));

        public bool MakeTextsSystem
        {
            get { return (bool)GetValue(MakeTextsSystemProperty); }
            set { SetValue(MakeTextsSystemProperty, value); }
        }

        public static readonly DependencyProperty ConvertTextsOEMtoANSIProperty =
            DependencyProperty.Register("ConvertTextsOEMtoANSI", typeof(bool), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(false));

        public bool ConvertTextsOEMtoANSI
        {
            get { return (bool)GetValue(ConvertTextsOEMtoANSIProperty); }
            set { SetValue(ConvertTextsOEMtoANSIProperty, value); }
        }
        #endregion

        #region Symbols Tab
        public static readonly DependencyProperty SymbolsFilePathProperty =
            DependencyProperty.Register("SymbolsFilePath", typeof(string), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(string.Empty));

        public string SymbolsFilePath
        {
            get { return (string)GetValue(SymbolsFilePathProperty); }
            set { SetValue(SymbolsFilePathProperty, value); }
        }
        #endregion

        #region LineTypes Tab
        /// <summary>
        /// While false, the line-type delete button stays disabled and PositiveButtonClick skips
        /// the thickness-spin checks. Each change re-evaluates the delete button at once, even
        /// before loading.
        /// </summary>
        public static readonly DependencyProperty SetLineStylesConformityProperty =
             DependencyProperty.Register("SetLineStylesConformity", typeof(bool), typeof(ConverterDwgDxfImportDlg),
             new FrameworkPropertyMetadata(false));

        public bool SetLineStylesConformity
        {
            get { return (bool)GetValue(SetLineStylesConformityProperty); }
            set { SetValue(SetLineStylesConformityProperty, value); }
        }

        public static readonly DependencyProperty LineTypesFilePathProperty =
            DependencyProperty.Register("LineTypesFilePath", typeof(string), typeof(ConverterDwgDxfImportDlg),
            new FrameworkPropertyMetadata(string.Empty));

        public string LineTypesFilePath
        {
            get { return (string)GetValue(LineTypesFilePathProperty); }
            set { SetValue(LineTypesFilePathProperty, value); }
        }
        #endregion
        #endregion
        #region Events
        #region File Tab
        /// <summary>
        /// Clicks are only forwarded to the host through these events. With no subscriber, the
        /// null-conditional invoke makes the click do nothing.
        /// </summary>
        public event Action SourceFileButtonClick;
        public event Action OutputFileButtonClick;
        public event Action<bool> ReadDataFromSheetSpaceChanged;
        #endregion

        #region Symbols Tab
        public event Action SymbolsFileButtonClick;
        public event Action SymbolsDefaultFileButtonClick;
        public event Action SymbolsSaveButtonClick;
        #endregion

        #region LineTypes Tab
        public event Action LineTypesFileButtonClick;
        public event Action LineTypesDefaultFileButtonClick;
        public event Action LineTypesSaveButtonClick;
        public event Action LineTypesReadFromAcadButtonClick;

        /// <summary>
        /// The add and delete events carry the line-type table's SelectedIndex, which is -1 when no
        /// row is selected. Once the handler returns, the row numbers are refreshed by hand.
        /// </summary>
        public event Action<int> LineTypesAddButtonClick;
        public event Action<int> LineTypesDeleteButtonClick;
        #endregion

        /// <summary>
        /// Событие, вызываемое непосредственно перед проверками и выходом из диалога по OK
        /// </summary>
        public event Action TryPositiveClose;
        #endregion

        /// <summary>
        /// Костыль для метода CheckDoubleComboValidation.
        /// К проблеме отлова корректного значения в комбобоксе - метод не выоплняется,
        /// если один it. закрывается контекстым меню (аля совет минобороны), а вместо
        /// значения выводится пустота
        /// </summary>
        private string _lastValue;
        /// <summary>
        /// This flag is true while CheckAll_CheckedUnchecked pushes one value into every sheet.
        /// During that time Sheet_CheckedUnchecked ignores per-sheet check events instead of
        /// re-selecting, focusing and recounting once for each sheet.
        /// </summary>
        private bool checkingAll;
        /// <summary>
        /// This is the host window found in the Loaded handler. Its button bar holds the positive
        /// button, so UpdatePositiveButtonVisibility relies on the Loaded handler having run first,
        /// which is why the change handlers check IsLoaded.
        /// </summary>
        private ContentDialog _dialog;
        private List<Validator> _validatorsToCheck;

        /// <summary>
        /// The collections are created here once and have private setters, so bindings can keep
        /// hold of the same instances for the dialog's lifetime. Callers are expected to fill them,
        /// not replace them.
        /// </summary>
        public ConverterDwgDxfImportDlg()
        {
            InitializeComponent(); ;
            // A parameter spin of the objects table marks its cell border instead of itself.
            AddHandler(TextBoxControl.ValidatorReplacedEvent, new RoutedEventHandler(Spin_ValidatorReplaced));

            SheetCollection = new ObservableCollection<SheetModel>();
            SymbolCorrespondingCollection = new ObservableCollection<SymbolCorresponding>();
            ConvertObjectCollection = new ObservableCollection<ConvertObjectItemModel>();
            LineTypeCollection = new ObservableCollection<LineTypeModel>();
            ScaleCollection = new ObservableCollection<double>();
            TextsNarrowCollection = new ObservableCollection<double>();
            MeasureCollection = new ObservableCollection<string>();
            TextHeightCoefficientCollection = new ObservableCollection<double>();

            _validatorsToCheck = new List<Validator> ();

            // Subscriptions that need the host window are made in the Loaded handler, because
            // Window.GetWindow cannot find a window until the control is placed in one.
            Loaded += ConverterDwgDxfImportDlg_Loaded;
            Unloaded += ConverterDwgDxfImportDlg_Unloaded;
        }

        /// <summary>
        /// This is the single reaction point for dependency-property changes. The IsLoaded checks
        /// keep adorner and button-bar work away from the initial assignments, because the Loaded
        /// handler applies the same effects itself.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == ReadDataFromSheetSpaceProperty)
            {
                if (IsLoaded)
                {
                    UpdatePositiveButtonVisibility();
                }
            }
            else if (e.Property == OneFileProperty)
            {
                // A grid row can be set at any time, so this branch also runs before loading.
                Grid.SetRow(_viewScreenBoundsByGabaritCheck, (bool)e.NewValue ? 3 : 2);
            }
            else if (e.Property == ReadToFileProperty)
            {
                if (IsLoaded)
                {
                    UpdatePositiveButtonVisibility();
                }
            }
            else if (e.Property == SourceFileHasErrorProperty)
            {
                if (IsLoaded)
                {
                    if (SourceFileHasError)
                    {
                        // The border reuses the brush of the error text, so the button and its
                        // message share one color. The same call pattern appears in the Loaded
                        // handler and in the button Loaded handlers.
                        GuiElements.Property.AddColoredBorderAdorner(_sourceFileButton, (_sourceFileErrorText.Foreground as SolidColorBrush));
                    }
                    else
                    {
                        GuiElements.Property.RemoveAdorner(_sourceFileButton, AdornerKind.ColoredBorder);
                    }
                    UpdatePositiveButtonVisibility();
                }
            }
            else if (e.Property == OutputFileHasErrorProperty)
            {
                if (IsLoaded)
                {
                    if (OutputFileHasError)
                    {
                        GuiElements.Property.AddColoredBorderAdorner(_outputFileButton, (_outputFileErrorText.Foreground as SolidColorBrush));
                    }
                    else
                    {
                        GuiElements.Property.RemoveAdorner(_outputFileButton, AdornerKind.ColoredBorder);
                    }

                    UpdatePositiveButtonVisibility();
                }
            }
            else if (e.Property == SetLineStylesConformityProperty)
            {
                // The delete button's state depends only on named elements and the collection, so
                // no IsLoaded check is needed here.
                UpdateLineTypeDeleteButton();
            }
        }

        /// <summary>
        /// Mirrors every subscription made in the Loaded handler, so that a later reload does not
        /// attach the handlers a second time. Any handler added there needs its removal here.
        /// </summary>
        private void ConverterDwgDxfImportDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            _dialog.Deactivated -= DialogWindow_Deactivated;
            LineTypeCollection.CollectionChanged -= LineTypeCollection_CollectionChanged;

            _sourceFileButton.Loaded -= SourceFileButton_Loaded;
            _outputFileButton.Loaded -= OutputFileButton_Loaded;

            _scaleComboBox.GotFocus -= DoubleCombo_GotFocus;
            _textsNarrowComboBox.GotFocus -= DoubleCombo_GotFocus;
            _textHeightCoefficientComboBox.GotFocus -= DoubleCombo_GotFocus;
            _scaleComboBox.PreviewLostKeyboardFocus -= DoubleCombo_PreviewLostKeyboardFocus;
            _textsNarrowComboBox.PreviewLostKeyboardFocus -= DoubleCombo_PreviewLostKeyboardFocus;
            _textHeightCoefficientComboBox.PreviewLostKeyboardFocus -= DoubleCombo_PreviewLostKeyboardFocus;
        }

        private void ConverterDwgDxfImportDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // When the Files tab is hidden, the dialog opens on the Data tab.
            _tabControl.SelectedItem = (FilesTabVisible ? TAB_Files : TAB_Data);

            // If the host window is not a ContentDialog, the as-cast leaves _dialog null.
            _dialog = Window.GetWindow(this) as ContentDialog;

            // Validators are built from the Min/Max properties at this point, so those bounds must
            // be set before the control is loaded.
            _scaleComboBox.Validator = new NumericRangeValidator(ScaleMin, ScaleMax);
            _textsNarrowComboBox.Validator = new NumericRangeValidator(TextsNarrowMin, TextsNarrowMax);
            _textHeightCoefficientComboBox.Validator = new NumericRangeValidator(TextHeightCoefficientMin, TextHeightCoefficientMax);

            // OnPropertyChanged skipped any error set before loading, so the adorners for such
            // errors are applied here.
            if (SourceFileHasError)
                GuiElements.Property.AddColoredBorderAdorner(_sourceFileButton, (_sourceFileErrorText.Foreground as SolidColorBrush));
            if (OutputFileHasError)
                GuiElements.Property.AddColoredBorderAdorner(_outputFileButton, (_outputFileErrorText.Foreground as SolidColorBrush));

            // These calls set the initial delete-button, tab and positive-button states, which the
            // change handlers skipped before loading.
            UpdateLineTypeDeleteButton();
            UpdatePositiveButtonVisibility();

            _dialog.Deactivated += DialogWindow_Deactivated;

            // Whenever a file button loads again later (for example when its visual tree is
            // rebuilt), its handler re-creates the error border.
            _sourceFileButton.Loaded += SourceFileButton_Loaded;
            _outputFileButton.Loaded += OutputFileButton_Loaded;

            LineTypeCollection.CollectionChanged += LineTypeCollection_CollectionChanged;

            _scaleComboBox.GotFocus += DoubleCombo_GotFocus;
            _textsNarrowComboBox.GotFocus += DoubleCombo_GotFocus;
            _textHeightCoefficientComboBox.GotFocus += DoubleCombo_GotFocus;
            _scaleComboBox.PreviewLostKeyboardFocus += DoubleCombo_PreviewLostKeyboardFocus;
            _textsNarrowComboBox.PreviewLostKeyboardFocus += DoubleCombo_PreviewLostKeyboardFocus;
            _textHeightCoefficientComboBox.PreviewLostKeyboardFocus += DoubleCombo_PreviewLostKeyboardFocus;
        }

        /// <summary>
        /// When the window is deactivated, any empty value in the focused field is refilled from
        /// _lastValue. This applies to a spin text box or to one of the three numeric combos.
        /// </summary>
        private void DialogWindow_Deactivated(object sender, EventArgs e)
        {
            TextBox focusedTB = Keyboard.FocusedElement as TextBox;
            if (focusedTB != null)
            {
                // A text box named PART_Spin is restored directly. Any other text box is checked
                // for an enclosing DoubleComboBox.
                if (focusedTB.Name == "PART_Spin")
                {
                    CheckAndRestoreBackUpValue(focusedTB);
                }
                else
                {
                    DoubleComboBox doubleCombo = GuiUtils.VisualTreeHelper.GetParent<DoubleComboBox>(focusedTB);
                    if (doubleCombo != null)
                    {
                        // Only these three combos record _lastValue through DoubleCombo_GotFocus,
                        // so a combo found elsewhere is left untouched.
                        if (doubleCombo == _scaleComboBox
                            || doubleCombo == _textsNarrowComboBox
                            || doubleCombo == _textHeightCoefficientComboBox)
                            CheckAndRestoreBackUpComboValue(doubleCombo);
                    }
                }
            }
        }

        /// <summary>
        /// Removing the adorner first leaves only one colored border on the button after it
        /// reloads.
        /// </summary>
        private void SourceFileButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (SourceFileHasError)
            {
                GuiElements.Property.RemoveAdorner(_sourceFileButton, AdornerKind.ColoredBorder);
                GuiElements.Property.AddColoredBorderAdorner(_sourceFileButton, (_sourceFileErrorText.Foreground as SolidColorBrush));                
            }
        }

        private void OutputFileButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (OutputFileHasError)
            {
                GuiElements.Property.RemoveAdorner(_outputFileButton, AdornerKind.ColoredBorder);
                GuiElements.Property.AddColoredBorderAdorner(_outputFileButton, (_outputFileErrorText.Foreground as SolidColorBrush));
            }
        }

        /// <summary>
        /// Stores the combo's current text so an emptied value can be put back later. Spins write
        /// to the same field, so it always holds the value of whichever control was focused last.
        /// </summary>
        private void DoubleCombo_GotFocus(object sender, RoutedEventArgs e)
        {
            _lastValue = (sender as DoubleComboBox).DisplayText;
        }

        /// <summary>
        /// The restore is skipped when focus moves to the context menu of the combo's own text box,
        /// because editing continues there. Any other new focus, including a different menu,
        /// triggers the check.
        /// </summary>
        private void DoubleCombo_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var cb = sender as DoubleComboBox;
            var menu = e.NewFocus as ContextMenu;
            var tb = GuiUtils.VisualTreeHelper.GetChild<TextBox>(cb);

            if (menu == null || menu.PlacementTarget != tb)
                CheckAndRestoreBackUpComboValue(cb);
        }

        /// <summary>
        /// Only an empty text is replaced. A non-empty value that is out of range is kept, so the
        /// validator can report it.
        /// </summary>
        private void CheckAndRestoreBackUpComboValue(DoubleComboBox cb)
        {
            if (cb != null && string.IsNullOrEmpty(cb.DisplayText))
                cb.DisplayText = _lastValue;
        }

        /// <summary>
        /// Points the replaced validator's marking at the spin's enclosing _cellBorder. The event
        /// is marked handled whenever the source is a spin, even if no such border is found.
        /// </summary>
        private void Spin_ValidatorReplaced(object sender, RoutedEventArgs e)
        {
            var spin = e.OriginalSource as SpinControl;

            if (spin != null)
            {
                var cellBorder = GuiUtils.VisualTreeHelper.GetParent<Border>(spin, "_cellBorder");

                if (cellBorder != null)
                    spin.Validator.UIElement = cellBorder;

                e.Handled = true;
            }
        }

        #region File Tab Events

        /// <summary>
        /// Событие по клику кнопки выбора файла-источника
        /// </summary>
        private void SourceFileButton_Click(object sender, RoutedEventArgs e)
        {
            SourceFileButtonClick?.Invoke();
        }
        
        /// <summary>
        /// Событие по клику кнопки выбора выходного файла
        /// </summary>
        private void OutputFileButton_Click(object sender, RoutedEventArgs e)
        {
            OutputFileButtonClick?.Invoke();
        }

        private void SourceFile_CopyClick(object sender, RoutedEventArgs e)
        {
            ClipboardUtils.SetDataObject(SourceFile, true);
        }

        private void OutputFile_CopyClick(object sender, RoutedEventArgs e)
        {
            ClipboardUtils.SetDataObject(OutputFile, true);
        }

        /// <summary>
        /// Skips the checks raised while the template is still loading. The host hears about the
        /// new value first; then, in single-file sheet-space mode, the check-all box is synced,
        /// which can refresh the positive button.
        /// </summary>
        private void ReadDataFromSheetSpaceRadioButton_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded)
            {
                ReadDataFromSheetSpaceChanged?.Invoke(ReadDataFromSheetSpace);

                if (ReadDataFromSheetSpace && OneFile)
                {
                    UpdateCheckAllState();
                }
            }
        }

        #endregion

        #region Data Tab

        /// <summary>
        /// Focusing any editor inside a row selects that row's data item, so the table selection
        /// follows the field the user is working in.
        /// </summary>
        private void ParamObjItemElement_GotFocus(object sender, RoutedEventArgs e)
        {
            var listBoxItem = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(sender as DependencyObject);
            if (listBoxItem != null)
            {
                _paramObjsTableControl.SelectedItem = listBoxItem.DataContext;
            }
        }

        /// <summary>
        /// Also saves the spin text so the value can be restored if it is later left empty.
        /// </summary>
        private void ParamObjSpin_GotFocus(object sender, RoutedEventArgs e)
        {
            _lastValue = (sender as TextBox).Text;

            ParamObjItemElement_GotFocus(sender, e);
        }

        /// <summary>
        /// Uses the same context-menu rule as the combo version, so that pasting through the spin's
        /// own menu does not trigger a restore.
        /// </summary>
        private void Spin_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var spin = sender as TextBox;
            var menu = e.NewFocus as ContextMenu;

            if (menu == null || menu.PlacementTarget != spin)
                CheckAndRestoreBackUpValue(spin);
        }

        /// <summary>
        /// As with combos, only an empty text is restored, from the last saved value.
        /// </summary>
        private void CheckAndRestoreBackUpValue(TextBox tb)
        {
            if (tb != null && string.IsNullOrEmpty(tb.Text))
                tb.Text = _lastValue;
        }

        #endregion

        #region Symbols Tab

        /// <summary>
        /// Событие по клику кнопки выбора файла-источника
        /// </summary>
        private void SymbolsFileButton_Click(object sender, RoutedEventArgs e)
        {
            SymbolsFileButtonClick?.Invoke();
        }

        /// <summary>
        /// Сбрасывает файл-источник
        /// </summary>
        private void SymbolsClearButton_Click(object sender, RoutedEventArgs e)
        {
            SymbolsDefaultFileButtonClick?.Invoke();
        }

        /// <summary>
        /// Записывает измененную таблицу в файл-источник
        /// </summary>
        private void SymbolsWriteToFileButton_Click(object sender, RoutedEventArgs e)
        {
            SymbolsSaveButtonClick?.Invoke();
        }

        /// <summary>
        /// Keeps the symbols table's selection on the row that holds the focused editor.
        /// </summary>
        private void SymbolItemElement_GotFocus(object sender, RoutedEventArgs e)
        {
            var listBoxItem = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(sender as DependencyObject);
            if (listBoxItem != null)
            {
                _symbolsTableControl.SelectedItem = listBoxItem.DataContext;
            }
        }

        #endregion

        #region LineTypes Tab

        /// <summary>
        /// Событие по клику кнопки "Выбрать файл"
        /// </summary>
        private void LineTypesFileButton_Click(object sender, RoutedEventArgs e)
        {
            LineTypesFileButtonClick?.Invoke();
        }

        /// <summary>
        /// Очистить значение в файле-источнике
        /// </summary>
        private void LineTypesClearButton_Click(object sender, RoutedEventArgs e)
        {
            LineTypesDefaultFileButtonClick?.Invoke();
        }

        /// <summary>
        /// Записать таблицу в файл
        /// </summary>
        private void LineTypesWriteToFileButton_Click(object sender, RoutedEventArgs e)
        {
            LineTypesSaveButtonClick?.Invoke();
        }

        /// <summary>
        /// Прочитать типы линий из AutoCAD
        /// </summary>
        private void LineTypesReadFromAcadButton_Click(object sender, RoutedEventArgs e)
        {
            LineTypesReadFromAcadButtonClick?.Invoke();
        }

        /// <summary>
        /// Добавить пустую строку в выбранную позицию
        /// </summary>
        private void LineTypesAddButton_Click(object sender, RoutedEventArgs e)
        {
            // The index is taken before the host changes the collection. Row numbers are refreshed
            // afterward because they do not update on their own.
            LineTypesAddButtonClick?.Invoke(_lineTypesTableControl.SelectedIndex);
            UpdateLineTypesIndexes();
        }

        /// <summary>
        /// Удалить выбранную строку
        /// </summary>
        private void LineTypesDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Same order as for adding: the host deletes at the selected index, then the numbers
            // are redrawn.
            LineTypesDeleteButtonClick?.Invoke(_lineTypesTableControl.SelectedIndex);
            UpdateLineTypesIndexes();
        }

        private void LineTypesItemElement_GotFocus(object sender, RoutedEventArgs e)
        {
            var listBoxItem = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(sender as DependencyObject);
            if (listBoxItem != null)
            {
                _lineTypesTableControl.SelectedItem = listBoxItem.DataContext;
            }
        }

        /// <summary>
        /// Points the thickness validator's marking at the nearest enclosing Border. Unlike
        /// Spin_ValidatorReplaced, it does not look for a border by name.
        /// </summary>
        private void ThicknessSpin_Loaded(object sender, RoutedEventArgs e)
        {
            var spin = sender as SpinControl;
            var cellBorder = GuiUtils.VisualTreeHelper.GetParent<Border>(spin);
            if (cellBorder != null)
                spin.Validator.UIElement = cellBorder;
        }

        /// <summary>
        /// Saves the text for a later restore and selects the row, as ParamObjSpin_GotFocus does
        /// for the objects table.
        /// </summary>
        private void ThicknessSpin_GotFocus(object sender, RoutedEventArgs e)
        {
            _lastValue = (sender as TextBox).Text;

            var listBoxItem = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(sender as DependencyObject);
            if (listBoxItem != null)
            {
                _lineTypesTableControl.SelectedItem = listBoxItem.DataContext;
            }
        }

        private void LineTypesTableControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateLineTypeDeleteButton();
        }

        private void LineTypeCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateLineTypeDeleteButton();
        }

        /// <summary>
        /// The button is also disabled while SetLineStylesConformity is off. This runs on
        /// selection, collection and conformity changes, so all three inputs stay in step.
        /// </summary>
        private void UpdateLineTypeDeleteButton()
        {
            // кнопра должна быть неактивна, если ничего не выбрано или в списке один элемент
            _deleteButton.IsEnabled = SetLineStylesConformity && _lineTypesTableControl.SelectedItem != null && LineTypeCollection.Count > 1;
        }

        /// <summary>
        /// нумерация элементов в первом столбце таблицы-контрола. Необходимо обновлять
        /// вручную при добавлении/удалении элеменотов.
        /// Переписать этот костыль через DependencyProperty - не получилось
        /// </summary>
        private void UpdateLineTypesIndexes()
        {
            // Only rows that have a generated container are touched; rows without one are skipped.
            // For each generated row, UpdateTarget makes the PART_Number text re-read its binding.
            for (int i = 0; i < LineTypeCollection.Count; i++)
            {
                var item = _lineTypesTableControl.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (item != null)
                {
                    var textBlock = GuiUtils.VisualTreeHelper.GetChild<TextBlock>(item, "PART_Number");
                    if (textBlock != null)
                    {
                        BindingExpression expression = BindingOperations.GetBindingExpression(textBlock, TextBlock.TextProperty);
                        expression.UpdateTarget();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Выбирает/снимает выбор всех листов чертежа
        /// </summary>
        private void CheckAll_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            // The flag is raised for the whole sweep and cleared before the single recomputation
            // below.
            checkingAll = true;
            foreach (var item in SheetCollection)
            {
                item.IsSheetEnabled = (sender as CheckBoxControl).IsChecked.Value;
            }

            checkingAll = false;
            // Recomputes the positive button once after all sheets are set, rather than once per
            // sheet.
            UpdatePositiveButtonVisibility();
        }

        /// <summary>
        /// Отключает выделения в листах
        /// </summary>
        private void CheckAll_GotFocus(object sender, RoutedEventArgs e)
        {
            _sheetListBox.SelectedItem = null;
        }

        /// <summary>
        /// Событие по загрузке CheckAll. Проверяет состняие выбранных и не выбранных 
        /// </summary>
        private void CheckAll_Loaded(object sender, RoutedEventArgs e)
        {
            // Works out the three-state value: true if all sheets are enabled, false if none are,
            // and null at the first disagreement. For example, sheets [true, true, false] give
            // true, then true, then null, and the loop stops. With no sheets, the box keeps its
            // current state.
            if (SheetCollection.Count > 0)
            {
                bool? result = null;

                foreach (var item in SheetCollection)
                {
                    if (result == null)
                        result = item.IsSheetEnabled;
                    else if (result != item.IsSheetEnabled)
                    {
                        result = null;
                        break;
                    }
                }
                (sender as CheckBoxControl).IsChecked = result;
            }
        }

        /// <summary>
        /// При (не)выделении выбранного листа CheckBox выполняется поиск и обновление состояния
        /// выделения CheckAll  
        /// </summary>
        private void Sheet_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            // During a check-all sweep this handler does nothing. Otherwise the clicked sheet
            // becomes the selected, focused row and the check-all state is recounted.
            if (!checkingAll)
            {
                var item = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(sender as DependencyObject);

                if (item != null)
                {
                    _sheetListBox.SelectedItem = item.DataContext;
                    item.Focus();
                    UpdateCheckAllState();
                }
            }
        }

        /// <summary>
        ///  Изменение значения CheckBox по нажатию пробела
        /// </summary>
        private void SheetItem_KeyDown(object sender, KeyEventArgs e)
        {
            // Space toggles the row's PART_Checkbox. On a bool?, the lifted ! operator keeps a
            // null state null.
            if (e.Key == Key.Space)
            {
                CheckBoxControl check = GuiUtils.VisualTreeHelper.GetChild<CheckBoxControl>(sender as DependencyObject, "PART_CheckBox");
                if (check != null)
                {
                    check.IsChecked = !check.IsChecked;
                }
            }
        }

        /// <summary>
        /// Обновляет видимость кнопки "Конвертировать" в зависмости от включенных в выбор листов
        /// </summary>
        private void UpdatePositiveButtonVisibility()
        {
            // hasError starts false, so when the Files tab is hidden only the sheet rule below can
            // hide the button.
            bool hasError = false;

            if (FilesTabVisible)
            {
                // For example, with no source error, ReadToFile false and an output error, the
                // result is false, because the output error is ignored in that case.
                hasError = SourceFileHasError || (ReadToFile && OutputFileHasError);
                if (hasError)
                {
                    // All four settings tabs are locked together while a file error exists, and
                    // unlocked together once it clears.
                    TAB_Data.IsEnabled = false;
                    TAB_Properties.IsEnabled = false;
                    TAB_Symbols.IsEnabled = false;
                    TAB_LineTypes.IsEnabled = false;
                }
                else
                {
                    TAB_Data.IsEnabled = true;
                    TAB_Properties.IsEnabled = true;
                    TAB_Symbols.IsEnabled = true;
                    TAB_LineTypes.IsEnabled = true;
                }
            }


            // This rule applies only when one file is read from sheet space. A checked check-all
            // box is enough on its own; otherwise the first enabled sheet in SheetCollection is.
            // For example, three disabled sheets give hasError true and hide the button.
            if (!hasError && OneFile && ReadDataFromSheetSpace)
            {
                bool someSheetEnabled = false;
                CheckBoxControl checkAll = GuiUtils.VisualTreeHelper.GetChild<CheckBoxControl>(_sheetListBox, "PART_CheckAll");
                if (checkAll != null)
                {
                    if (checkAll.IsChecked == true)
                    {
                        someSheetEnabled = true;
                    }
                }

                if (!someSheetEnabled)
                {
                    foreach (var item in SheetCollection)
                    {
                        if (item.IsSheetEnabled)
                        {
                            someSheetEnabled = true;
                            break;
                        }
                    }
                }

                hasError = !someSheetEnabled;
            }

            // Visibility is set on every call, so this one method both hides and re-shows the
            // positive button.
            _dialog.ButtonBar.SetButtonVisibility(Dialogs.BaseDialogControls.Buttons.Positive, !hasError);            
        }

        /// <summary>
        /// Обновляет состояние checkAll
        /// </summary>
        private void UpdateCheckAllState()
        {
            // Counting stops once both enabled and disabled sheets have been seen, because the
            // result is indeterminate whatever follows. With no sheets, both counts stay 0 and the
            // box is set to false.
            CheckBoxControl checkAll = GuiUtils.VisualTreeHelper.GetChild<CheckBoxControl>(_sheetListBox, "PART_CheckAll");
            if (checkAll != null)
            {
                int enabledCount = 0;
                int disabledCount = 0;
                foreach (var item in SheetCollection)
                {
                    if (item.IsSheetEnabled)
                    {
                        ++enabledCount;
                    }
                    else
                    {
                        ++disabledCount;
                    }

                    if (enabledCount > 0 && disabledCount > 0)
                    {
                        break;
                    }
                }

                // The null branch refreshes the positive button itself, and only when the state
                // actually changes to null. The true and false branches rely on the check box's
                // own Checked and Unchecked handling.
                if (enabledCount == 0)
                {
                    checkAll.IsChecked = false;
                }
                else if (disabledCount == 0)
                {
                    checkAll.IsChecked = true;
                }
                else if (checkAll.IsChecked != null)
                {
                    checkAll.IsChecked = null;
                    UpdatePositiveButtonVisibility();
                }


            }                
        }


        /// <summary>
        /// For the focused spin, this first refills an empty text from _lastValue or records the
        /// current text, then pushes the text to the bound source, then validates. On failure it
        /// brings the given tab forward or shows the message, focuses the spin, selects its text
        /// and returns false. A null control also returns false.
        /// </summary>
        private bool CheckSpinControlValidation(SpinControl control, TabItem tab)
        {
            if (control != null)
            {
                if (control.IsKeyboardFocusWithin)
                {
                    if (string.IsNullOrEmpty(control.Text))
                        control.Text = _lastValue;
                    else
                        _lastValue = control.Text;

                    // Commits the typed text to the bound Value before validation, since focus has
                    // not left the control yet.
                    BindingExpression bindingExpression = BindingOperations.GetBindingExpression(control, SpinControl.ValueProperty);
                    if (bindingExpression != null)
                        bindingExpression.UpdateSource();
                }

                var validator = control.Validator as NumericRangeValidator;
                if (validator != null && !validator.CheckValue(control.Text))
                {
                    // When the tab is hidden, the flag is set instead of calling ShowMessage, and
                    // UpdateLayout builds the tab's content so that Focus can reach the spin.
                    if (!tab.IsSelected)
                    {
                        validator.ShowMessageWhenValidate = true;
                        tab.IsSelected = true;
                        UpdateLayout();
                    }
                    else
                        validator.ShowMessage();
                    control.Focus();
                    control.SelectAll();

                    return false;
                }
                else
                    return true;
                
            }

            return false;
        }

        /// <summary>
        /// Runs the same sequence as the spin check. Unlike it, this one always sets
        /// ShowMessageWhenValidate and always calls UpdateLayout, and it leaves the direct
        /// ShowMessage call to PositiveButtonClick.
        /// </summary>
        private bool CheckDoubleComboValidation(DoubleComboBox control, TabItem tab)
        {
            if (control != null)
            {
                if (control.IsKeyboardFocusWithin)
                {
                    if (string.IsNullOrEmpty(control.DisplayText))
                        control.DisplayText = _lastValue;
                    else
                        _lastValue = control.DisplayText;

                    BindingExpression bindingExpression = BindingOperations.GetBindingExpression(control, DoubleComboBox.ValueProperty);
                    if (bindingExpression != null)
                        bindingExpression.UpdateSource();
                }

                var validator = control.Validator as NumericRangeValidator;
                if (validator != null && !validator.CheckValue(control.DisplayText))
                {
                    validator.ShowMessageWhenValidate = true;

                    if (!tab.IsSelected)
                        tab.IsSelected = true;

                    UpdateLayout();
                    control.Focus();
                    control.SelectAll();

                    return false;
                }
                else
                    return true;
            }

            return false;
        }

        #region Implement IBaseDialogControl
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so the user is taken to one
        /// bad field at a time. The order is the three combos, then Spin-type rows of the objects
        /// table, then thickness spins when conformity is on. Rows without a generated container
        /// are not checked, and returning false keeps the dialog open.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            if (!CheckDoubleComboValidation(_scaleComboBox, TAB_Properties))
            {
                _scaleComboBox.Validator.ShowMessage();

                return false;
            }
            if (!CheckDoubleComboValidation(_textsNarrowComboBox, TAB_Properties))
            {
                _textsNarrowComboBox.Validator.ShowMessage();

                return false;
            }
            if (!CheckDoubleComboValidation(_textHeightCoefficientComboBox, TAB_Properties))
            {
                _textHeightCoefficientComboBox.Validator.ShowMessage();

                return false;
            }

            foreach (var item in ConvertObjectCollection)
            {
                // Only Spin-type parameters have a range to check. Their failures select
                // TAB_Properties, as is passed here.
                if (item.BraverioObj.ParamType == ConvertObjectItemModel.ParameterType.Spin)
                {
                    var convertObjectItem = _paramObjsTableControl.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                    if (convertObjectItem != null)
                    {
                        SpinControl control = GuiUtils.VisualTreeHelper.GetChild<SpinControl>(convertObjectItem);
                        if (control != null && !CheckSpinControlValidation(control, TAB_Properties))
                            return false;
                    }
                }
            }

            // Thickness spins are validated only while line-style conformity is enabled, matching
            // the state of the delete button.
            if (SetLineStylesConformity)
            {
                foreach (var item in LineTypeCollection)
                {
                    var lineType = _lineTypesTableControl.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                    if (lineType != null)
                    {
                        SpinControl control = GuiUtils.VisualTreeHelper.GetChild<SpinControl>(lineType);
                        if (control != null && !CheckSpinControlValidation(control, TAB_LineTypes))
                            return false;
                    }
                }
            }

            // TryPositiveClose is raised only after every field check has passed. Its subscribers
            // can veto the close through CanPositiveClose.
            TryPositiveClose?.Invoke();

            return (CanPositiveClose);
        }

        /// <summary>
        /// The other buttons always allow closing. GetData returns nothing and no element is given
        /// initial focus.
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

        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }
        #endregion
    }
}
