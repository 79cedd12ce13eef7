/*
 * Implements a WPF tolerance editor control that keeps up to three tolerance records under the
 * keys "P1", "P2" and "P3" and shows the one named by _currentDicKey. OnApplyTemplate resolves the
 * template parts. The Loaded handler subscribes their events, picks the starting record, loads fit
 * tables from the SQLite reader for each linear record's nominal, and fills the per-record name
 * validators and the search drop-down. User edits flow from the search box, deviation boxes and
 * check boxes into CurrentToleranceParams and out through ToleranceParamsChanged. The Update
 * methods write the record back into the controls with IsUserInput cleared, so the check box
 * handlers ignore those writes. IsValidValue checks every enabled record for the dialog type and
 * switches the display to the first one that fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiUtils.ToleranceDataBaseReader;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using GuiElements.UIControls.ComboBoxSearch;
using GuiElements.Panels;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Логика взаимодействия для ToleranceDlg.xaml
    /// </summary>
    public partial class ToleranceDlg : UserControl, IBaseDialogControl, IMultiline
    {
        /// <summary>
        /// Флаг активности контролов, для выбора и настройки допусков.
        /// </summary>
        public bool ToleranceControlsEnabled
        {
            // After load, changing this reruns UpdateControlsEnabledProperty through
            // OnPropertyChanged. When it is false, every editing control is disabled, while the
            // deviation visibility and nominal-in-frame check boxes stay enabled as long as the
            // current record's tolerance is on.
            get => (bool)GetValue(ToleranceControlsEnabledProperty);
            set => SetValue(ToleranceControlsEnabledProperty, value);
        }

        /// <summary>
        /// Тип диалога: линейный, угловой, ХУ, ХУZ, RAB, RAZ, RA, AB, AZ
        /// </summary>
        public ToleranceDialogTypeEnum ToleranceDialogType
        {
            // The type decides which selector buttons exist for which record keys, whether linear
            // or angle deviation boxes are shown, and which records IsValidValue checks. It is
            // read in the Loaded handler and is not handled in OnPropertyChanged, so setting it
            // after load does not reload tables or reset the selected record.
            get => (ToleranceDialogTypeEnum)GetValue(ToleranceDialogTypeProperty);
            set => SetValue(ToleranceDialogTypeProperty, value);
        }

        /// <summary>
        /// Значение свойства, определяющего скрытые контролы диалога, если допуск не выбран.
        /// </summary>
        public bool HideIfToleranceDisabled
        {
            // When true and the current record's tolerance is off, UpdateControlsVisibility hides
            // the editing controls. The same flag turns on Enter-moves-focus-down in the key
            // handlers, and makes the ValueByText methods require a passing validator before they
            // read a box.
            get => (bool)GetValue(HideIfToleranceDisabledProperty);
            set => SetValue(HideIfToleranceDisabledProperty, value);
        }

        /// <summary>
        /// Единицы измерения угла
        /// </summary>
        public AngleUnitsEnum AngleUnits
        {
            // Applied to both angle boxes in the Loaded handler and, through OnPropertyChanged,
            // whenever it changes after load. AngleDefectBox_UnitsChanged writes it back when the
            // user switches units inside one of the boxes.
            get => (AngleUnitsEnum)GetValue(AngleUnitsProperty);
            set => SetValue(AngleUnitsProperty, value);
        }

        /// <summary>
        /// Событие, возникающее при изменении параметров допуска.
        /// </summary>
        public event Action<ToleranceParams> ToleranceParamsChanged;

        /// <summary>
        /// Событие, возникающее при изменении единиц измерения угла.
        /// </summary>
        public event Action<AngleUnitsEnum> AngleUnitsChanged;

        /// <summary>
        /// Событие, возникающее при нажатии кнопки "Библиотека" для выбора допуска.
        /// </summary>
        public event Action ToleranceLibraryButtonClicked;

        #region BaseDialogControl Members

        /// <summary>
        /// Выполняет валидацию значения, введенного в контрол и возвращает значение,
        /// показывающее корректность введенного значения.
        /// </summary>
        /// <returns></returns>
        public virtual bool PositiveButtonClick()
        {
            // IsValidValue can commit the focused box and select another record by clicking its
            // button, so the controls already show the failing record when the message appears.
            if (IsValidValue())
                return true;
            ShowValidatorMessage();
            return false;
        }

        /// <summary>
        /// Обработка нажатия кнопки "Нет".
        /// </summary>
        /// <returns>Значение корректно или нет.</returns>
        public virtual bool NegativeButtonClick()
        {
            // Declining needs no check, so this path always lets the dialog close; the cancel and
            // additional handlers below behave the same way.
            return true;
        }


        /// <summary>
        /// Обработка нажатия кнопки "Отмена".
        /// </summary>
        /// <returns>Значение корректно или нет.</returns>
        public virtual bool CancelButtonClick()
        {
            return true;
        }


        /// <summary>
        /// Обработка нажатия кнопки "Дополнительно".
        /// </summary>
        /// <returns>Значение корректно или нет.</returns>
        public virtual bool AdditionalButtonClick()
        {
            return true;
        }


        /// <summary>
        /// Обработка нажатия кнопки "Помощь".
        /// </summary>
        public virtual void HelpButtonClick()
        {
        }


        /// <summary>
        /// Возвращает объект, хранящий все данные диалога.
        /// </summary>
        /// <returns>Объект хранения данных диалога.</returns>
        public virtual object GetData()
        {
            // Returns only the record for the selected key, not all three; GetToleranceParams1,
            // GetToleranceParams2 and GetToleranceParams3 give each record by key.
            return CurrentToleranceParams;
        }


        /// <summary>
        /// Возвращает элемент, которому нужно установить фокус сразу после открытия диалога.
        /// </summary>
        /// <returns></returns>
        public virtual UIElement GetElementToFocus()
        {
            // The dialog opens with focus on the tolerance on/off switch.
            return _toleranceSwitcher;
        }


        /// <summary>
        /// Фильтр оконных сообщений для диалога.
        /// </summary>
        /// <param name="wParam">wParam.</param>
        /// <param name="lParam">lParam.</param>
        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }

        #endregion

        #region IMultiline implementation

        /// <summary>
        /// Определяет нужно ли разбивать текст на строки.
        /// </summary>
        public bool IsMultiline
        {
            get
            {
                // True if any of the six labels exists, is visible and reports itself multiline.
                // The labels stay null until OnApplyTemplate runs, and the null checks let this be
                // read before then.
                return (_axisLabel != null && _axisLabel.Visibility == Visibility.Visible && _axisLabel.IsMultiline) ||
                    (_toleranceMainSwitchLabel != null && _toleranceMainSwitchLabel.Visibility == Visibility.Visible && _toleranceMainSwitchLabel.IsMultiline) ||
                    (_toleranceClassLabel != null && _toleranceClassLabel.Visibility == Visibility.Visible && _toleranceClassLabel.IsMultiline) ||
                    (_modeSwitchLabel != null && _modeSwitchLabel.Visibility == Visibility.Visible && _modeSwitchLabel.IsMultiline) ||
                    (_highDefectLabel != null && _highDefectLabel.Visibility == Visibility.Visible && _highDefectLabel.IsMultiline) ||
                    (_lowDefectLabel != null && _lowDefectLabel.Visibility == Visibility.Visible && _lowDefectLabel.IsMultiline);
            }
        }

        /// <summary>
        /// Определяет ширину текста, при которой единственно допустимо разбивать текст новой строкой.
        /// </summary>
        public double MultilineTextWidth
        {
            // Always zero; no width threshold is reported for wrapping.
            get => 0;
        }

        /// <summary>
        /// Обновляет статус мультилинии.
        /// </summary>
        public void UpdateMultilineStatus()
        {
        }
        #endregion

        #region Поля DependencyProperty

        /// <summary>
        /// Defaults: editing controls enabled, ToleranceDialogTypeEnum.Linear, controls not hidden
        /// when the tolerance is off, and AngleUnitsEnum.Denary for the angle boxes.
        /// </summary>
        public static readonly DependencyProperty ToleranceControlsEnabledProperty =
            DependencyProperty.Register("ToleranceControlsEnabled",
            typeof(bool),
            typeof(ToleranceDlg),
            new PropertyMetadata(true));
        public static readonly DependencyProperty ToleranceDialogTypeProperty =
            DependencyProperty.Register("ToleranceDialogType",
            typeof(ToleranceDialogTypeEnum),
            typeof(ToleranceDlg),
            new PropertyMetadata(ToleranceDialogTypeEnum.Linear));

        public static readonly DependencyProperty HideIfToleranceDisabledProperty =
            DependencyProperty.Register("HideIfToleranceDisabled",
            typeof(bool),
            typeof(ToleranceDlg),
            new PropertyMetadata(false));

        public static readonly DependencyProperty AngleUnitsProperty =
            DependencyProperty.Register("AngleUnits",
            typeof(AngleUnitsEnum),
            typeof(ToleranceDlg),
            new PropertyMetadata(AngleUnitsEnum.Denary));
        #endregion

        #region Поля и свойства

        /// <summary>
        /// Template parts resolved by name in OnApplyTemplate. Each one is null if the template
        /// lacks the part or holds it under another type, and the Loaded handler expects all of
        /// them to be present.
        /// </summary>
        private MultiButton _buttonsPanel;
        /// <summary>
        /// Param_Button_Click maps the six selector buttons to record keys: X and R to P1, Y and A
        /// to P2, Z and B to P3.
        /// </summary>
        private ToolButton _X_Button;
        private ToolButton _Y_Button;
        private ToolButton _Z_Button;
        private ToolButton _R_Button;
        private ToolButton _A_Button;
        private ToolButton _B_Button;
        private SwitcherControl _toleranceSwitcher;
        private ValidatedSearchBox _toleranceSearchBox;
        private ToolButton _toleranceLibraryButton;
        private CheckBoxControl _toleranceVisibilityCheck;
        private TwinRadioButton _defectSwitcher;
        private RegExTextBox _highDefectBox;
        private RegExTextBox _lowDefectBox;
        private AngleControl _angleHighDefectBox;
        private AngleControl _angleLowDefectBox;
        private ToolButton _plusMinusButton;
        private CheckBoxControl _defectsVisibilityCheck;
        private CheckBoxControl _nominalInFarmeCheck;
        private TwoLineTextBlock _axisLabel;
        private TwoLineTextBlock _toleranceMainSwitchLabel;
        private TwoLineTextBlock _toleranceClassLabel;
        private TwoLineTextBlock _modeSwitchLabel;
        private TwoLineTextBlock _highDefectLabel;
        private TwoLineTextBlock _lowDefectLabel;

        /// <summary>
        /// Text of the linear deviation box that last got focus, restored if that box is left
        /// empty. The high and low boxes share it, so it only holds the value of the most recently
        /// focused one.
        /// </summary>
        private String _lastValue;
        /// <summary>
        /// Value of the angle box that last got focus, restored when the box is left holding NaN.
        /// Like _lastValue, it is shared by the high and low boxes.
        /// </summary>
        private double _lastAngle;
        /// <summary>
        /// Key of the record shown in the controls: "P1", "P2" or "P3". CurrentToleranceParams and
        /// FillToleranceSearchBox both index by it.
        /// </summary>
        private String _currentDicKey;
        /// <summary>
        /// The three tolerance records, created in the constructor and never removed, so lookups by
        /// the three keys succeed.
        /// </summary>
        private Dictionary<String, ToleranceParams> _toleranceParamsDic;
        /// <summary>
        /// One list validator per record. Each record can have its own nominal and therefore its
        /// own nominal range, so each keeps its own list of allowed fit names.
        /// </summary>
        private Dictionary<String, Utils.ListValidator> _toleranceSearchValidatorsDic;
        /// <summary>
        /// Integer bounds of the nominal range whose fits are in the tables. It is null before the
        /// first load and (-1, -1) after a nominal matched no range. RefillDictionaries reads the
        /// database again only when these bounds change.
        /// </summary>
        private Tuple<int, int> _currentNominalRange;
        /// <summary>
        /// Tables from fit name to (upper, lower) deviation for the loaded nominal range, split by
        /// hole or shaft and by class. The reader fills them by ref. All records share them, so
        /// they hold the fits for whichever nominal was refilled last.
        /// </summary>
        private Dictionary<String, Tuple<double, double>> _prefShaftToleranceDictionary;
        private Dictionary<String, Tuple<double, double>> _baseShaftToleranceDictionary;
        private Dictionary<String, Tuple<double, double>> _addShaftToleranceDictionary;
        private Dictionary<String, Tuple<double, double>> _otherShaftToleranceDictionary;
        private Dictionary<String, Tuple<double, double>> _prefHoleToleranceDictionary;
        private Dictionary<String, Tuple<double, double>> _baseHoleToleranceDictionary;
        private Dictionary<String, Tuple<double, double>> _addHoleToleranceDictionary;
        private Dictionary<String, Tuple<double, double>> _otherHoleToleranceDictionary;
        /// <summary>
        /// Set once the parts are fetched. The Loaded and Unloaded handlers do nothing until then.
        /// </summary>
        private bool _templateApplied;

        /// <summary>
        /// Строковое представление полного пути к БД.
        /// </summary>
        private String _fullPathToDataBase;
        /// <summary>
        /// Read only when RefillDictionaries first creates the reader, so it must be set before the
        /// control loads. A later change has no effect once DBReader exists.
        /// </summary>
        public String FullPathToDataBase
        {
            get => _fullPathToDataBase;
            set => _fullPathToDataBase = value;
        }

        /// <summary>
        /// Элемент поиска допуска (по библиотеке).
        /// </summary>
        private SearchToleranceSource _searchToleranceSource;
        /// <summary>
        /// Token list behind the search drop-down. FillToleranceSearchBox rebuilds it, and
        /// AddToleranceSearchToken appends to it.
        /// </summary>
        public SearchToleranceSource ToleranceSearchSource
        {
            get => _searchToleranceSource;
        }

        /// <summary>
        /// Значение свойства, определяющего, пользователь изменяет состояние контролов или разработчик в коде.
        /// </summary>
        bool IsUserInput { get; set; }

        /// <summary>
        /// Интерфейс работы с БД SQLite хранения справочника допусков и посадок.
        /// </summary>
        ToleranceDBReader DBReader { get; set; }

        /// <summary>
        /// Обработчик события "Команда выполнена".
        /// </summary>
        RoutedEventHandler CommandExecuted { get; set; }

        /// <summary>
        /// Значение свойства, определяющего активен ли был последним контрол для ввода верхнего отклонения.
        /// </summary>
        bool HightDefectLastFocused { get; set; }

        /// <summary>
        /// Текущий параметр допуска.
        /// </summary>
        public ToleranceParams CurrentToleranceParams
        {
            // Returns the record object stored under the current key. Callers mutate it in place,
            // so the dictionary sees every change.
            get => _toleranceParamsDic[_currentDicKey];
            set
            {
                // Compares with the old record before replacing it, so a change of nominal can be
                // detected. A new nominal reloads the fit tables for that nominal, then refills
                // this record's allowed names and the drop-down. An unchanged nominal skips the
                // database.
                bool nominalChanged = CurrentToleranceParams.Nominal != value.Nominal;
                _toleranceParamsDic[_currentDicKey] = value;
                if (nominalChanged)
                {
                    // With no argument, RefillDictionaries uses CurrentToleranceParams.Nominal,
                    // which is already the new record's value here.
                    RefillDictionaries();
                    FillListValidator(_toleranceSearchValidatorsDic[_currentDicKey]);
                    FillToleranceSearchBox();
                }
                // Keeps the drop-down closed while code sets the search text. It is cleared again
                // at the end of the setter.
                _toleranceSearchBox.PopupForbidden = true;
                // Order matters: values are written first so that the name check runs on the new
                // text, then enabled state and visibility follow from the new record's flags.
                UpdateControlsValuesByToleranceParams();
                ValidateToleranceSearchBox();
                UpdateControlsEnabledProperty();
                UpdateControlsVisibility();
                _toleranceSearchBox.PopupForbidden = false;
            }
        }

        /// <summary>
        /// Словарь предпочтительных посадок вала.
        /// </summary>
        public Dictionary<String, Tuple<double, double>> PreferShaftToleranceDictionary
        {
            get => _prefShaftToleranceDictionary;
            set => _prefShaftToleranceDictionary = value;
        }
        /// <summary>
        /// Словарь базовых посадок вала.
        /// </summary>
        public Dictionary<String, Tuple<double, double>> BaseShaftToleranceDictionary
        {
            get => _baseShaftToleranceDictionary;
            set => _baseShaftToleranceDictionary = value;
        }
        /// <summary>
        /// Словарь дополнительных посадок вала.
        /// </summary>
        public Dictionary<String, Tuple<double, double>> AdditionalShaftToleranceDictionary
        {
            get => _addShaftToleranceDictionary;
            set => _addShaftToleranceDictionary = value;
        }
        /// <summary>
        /// Словарь прочих посадок вала.
        /// </summary>
        public Dictionary<String, Tuple<double, double>> OtherShaftToleranceDictionary
        {
            get => _otherShaftToleranceDictionary;
            set => _otherShaftToleranceDictionary = value;
        }

        /// <summary>
        /// Словарь предпочтительных посадок отверстия.
        /// </summary>
        public Dictionary<String, Tuple<double, double>> PreferHoleToleranceDictionary
        {
            get => _prefHoleToleranceDictionary;
            set => _prefHoleToleranceDictionary = value;
        }
        /// <summary>
        /// Словарь базовых посадок отверстия.
        /// </summary>
        public Dictionary<String, Tuple<double, double>> BaseHoleToleranceDictionary
        {
            get => _baseHoleToleranceDictionary;
            set => _baseHoleToleranceDictionary = value;
        }
        /// <summary>
        /// Словарь дополнительных посадок отверстия.
        /// </summary>
        public Dictionary<String, Tuple<double, double>> AdditionalHoleToleranceDictionary
        {
            get => _addHoleToleranceDictionary;
            set => _addHoleToleranceDictionary = value;
        }
        /// <summary>
        /// Словарь прочих посадок отверстия.
        /// </summary>
        public Dictionary<String, Tuple<double, double>> OtherHoleToleranceDictionary
        {
            get => _otherHoleToleranceDictionary;
            set => _otherHoleToleranceDictionary = value;
        }
        #endregion

        #region Переопределенные методы

        /// <summary>
        /// Вызывается каждый раз, когда процесс внутренней компоновки
        /// элементов управления приводит к созданию новых сущностей визуального дерева.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is looked up by its template name and cast with as, so a missing or
            // differently typed part leaves its field null rather than throwing.
            _buttonsPanel = GetTemplateChild("PART_ButtonsPanel") as MultiButton;
            _X_Button = GetTemplateChild("PART_X_Button") as ToolButton;
            _Y_Button = GetTemplateChild("PART_Y_Button") as ToolButton;
            _Z_Button = GetTemplateChild("PART_Z_Button") as ToolButton;
            _R_Button = GetTemplateChild("PART_R_Button") as ToolButton;
            _A_Button = GetTemplateChild("PART_A_Button") as ToolButton;
            _B_Button = GetTemplateChild("PART_B_Button") as ToolButton;
            _toleranceSwitcher = GetTemplateChild("PART_ToleranceSwitcher") as SwitcherControl;
            _toleranceSearchBox = GetTemplateChild("PART_ToleranceSearchBox") as ValidatedSearchBox;
            _toleranceLibraryButton = GetTemplateChild("PART_ToleranceLibraryButton") as ToolButton;
            _toleranceVisibilityCheck = GetTemplateChild("PART_ToleranceVisibilityCheck") as CheckBoxControl;
            _defectSwitcher = GetTemplateChild("PART_DefectSwitcher") as TwinRadioButton;
            _highDefectBox = GetTemplateChild("PART_HighDefectBox") as RegExTextBox;
            _lowDefectBox = GetTemplateChild("PART_LowDefectBox") as RegExTextBox;
            _angleHighDefectBox = GetTemplateChild("PART_AngleHighDefectBox") as AngleControl;
            _angleLowDefectBox = GetTemplateChild("PART_AngleLowDefectBox") as AngleControl;
            _plusMinusButton = GetTemplateChild("PART_PlusMinusButton") as ToolButton;
            _defectsVisibilityCheck = GetTemplateChild("PART_DefectsVisibilityCheck") as CheckBoxControl;
            _nominalInFarmeCheck = GetTemplateChild("PART_NominalInFrameCheck") as CheckBoxControl;
            _axisLabel = GetTemplateChild("PART_ButtonsPanelText") as TwoLineTextBlock;
            _toleranceMainSwitchLabel = GetTemplateChild("PART_ToleranceMainSwitch") as TwoLineTextBlock;
            _toleranceClassLabel = GetTemplateChild("PART_ToleranceClassText") as TwoLineTextBlock;
            _modeSwitchLabel = GetTemplateChild("PART_ModeSwitch") as TwoLineTextBlock;
            _highDefectLabel = GetTemplateChild("PART_HighDefectTxt") as TwoLineTextBlock;
            _lowDefectLabel = GetTemplateChild("PART_LowDefectTxt") as TwoLineTextBlock;

            _templateApplied = true;
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Before Loaded the parts may not be wired yet. The Loaded handler applies AngleUnits
            // and the enabled state itself, so changes made before load still take effect.
            if (!IsLoaded)
                return;

            if (e.Property == AngleUnitsProperty)
            {
                // Both angle boxes always share one unit setting.
                _angleLowDefectBox.Units = AngleUnits;
                _angleHighDefectBox.Units = AngleUnits;
            }
            else if (e.Property == ToleranceControlsEnabledProperty)
            {
                UpdateControlsEnabledProperty();
            }
        }
        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ToleranceDlg()
        {
            // Three empty records exist from the start, so CurrentToleranceParams works before
            // load. The key defaults to P1, and ResetCurrentDicKey sets it again in the Loaded
            // handler.
            InitializeComponent();
            _currentDicKey = "P1";
            _toleranceParamsDic = new Dictionary<String, ToleranceParams>
            {
                { "P1", new ToleranceParams() },
                { "P2", new ToleranceParams() },
                { "P3", new ToleranceParams() },
            };
            // One localized error text is shared by all three name validators.
            string toleranceValidationErrorText = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_Tolerance_ValidationErrorText, "Braverio");
            _toleranceSearchValidatorsDic = new Dictionary<String, Utils.ListValidator>
            {
                {
                    "P1",
                    new Utils.ListValidator()
                    {
                        ValidationErrorText = toleranceValidationErrorText,
                    }
                },
                {
                    "P2",
                    new Utils.ListValidator()
                    {
                        ValidationErrorText = toleranceValidationErrorText,
                    }
                },
                {
                    "P3",
                    new Utils.ListValidator()
                    {
                        ValidationErrorText = toleranceValidationErrorText,
                    }
                },
            };
            // Starts true so the check box handlers react to the user. The Update methods clear it
            // while they write to the controls.
            IsUserInput = true;
            // The reader is created lazily on the first RefillDictionaries call, which lets
            // FullPathToDataBase be set after construction.
            DBReader = null;
            _fullPathToDataBase = String.Empty;
            _searchToleranceSource = new SearchToleranceSource();
            // Kept in a property so that the same delegate instance is passed to AddHandler.
            CommandExecuted = new RoutedEventHandler(Command_Executed);
            // The plus-minus button builds the symmetric pair from the high deviation unless the
            // low box was edited last; this initial value selects the high deviation.
            HightDefectLastFocused = true;
            // All eight tables start empty, so FillListValidator and FillToleranceSearchBox find
            // no fits until RefillDictionaries loads a range.
            _prefShaftToleranceDictionary = new Dictionary<String, Tuple<double, double>>();
            _baseShaftToleranceDictionary = new Dictionary<String, Tuple<double, double>>();
            _addShaftToleranceDictionary = new Dictionary<String, Tuple<double, double>>();
            _otherShaftToleranceDictionary = new Dictionary<String, Tuple<double, double>>();
            _prefHoleToleranceDictionary = new Dictionary<String, Tuple<double, double>>();
            _baseHoleToleranceDictionary = new Dictionary<String, Tuple<double, double>>();
            _addHoleToleranceDictionary = new Dictionary<String, Tuple<double, double>>();
            _otherHoleToleranceDictionary = new Dictionary<String, Tuple<double, double>>();

            // Event wiring waits for Loaded because the part fields are only set after
            // OnApplyTemplate.
            Loaded += ToleranceDlg_Loaded;
            Unloaded += ToleranceDlg_Unloaded;
        }

        static ToleranceDlg()
        {
            // Makes WPF look up the default style, and with it the template that carries the PART_
            // names, by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToleranceDlg), new FrameworkPropertyMetadata(typeof(ToleranceDlg)));
        }
        #endregion

        #region Обработчики событий

        /// <summary>
        /// Событие "Загружен".
        /// </summary>
        private void ToleranceDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an applied template the part fields are null, so nothing is wired or
            // initialised.
            if (!_templateApplied)
                return;

            _X_Button.Click += Param_Button_Click;
            _Y_Button.Click += Param_Button_Click;
            _Z_Button.Click += Param_Button_Click;
            _R_Button.Click += Param_Button_Click;
            _A_Button.Click += Param_Button_Click;
            _B_Button.Click += Param_Button_Click;

            _toleranceSwitcher.Checked += ToleranceSwitcher_CheckedUnchecked;
            _toleranceSwitcher.Unchecked += ToleranceSwitcher_CheckedUnchecked;

            // Fit names typed into the search box are limited to 64 characters.
            _toleranceSearchBox.MaxLength = 64;
            _toleranceSearchBox.Loaded += ToleranceSearchBox_Loaded;
            _toleranceSearchBox.PreviewTextInput += ToleranceSearchBox_PreviewTextInput;
            _toleranceSearchBox.PreviewKeyDown += ToleranceSearchBox_PreviewKeyDown;
            _toleranceSearchBox.LostFocus += ToleranceSearchBox_LostFocus;
            _toleranceSearchBox.SearchTextChanged += ToleranceSearchBox_SearchTextChanged;
            _toleranceSearchBox.ClearButtonClicked += ToleranceSearchBox_ClearButtonClicked;
            _toleranceSearchBox.ReturnPressed += ToleranceSearchBox_ReturnPressed;
            _toleranceSearchBox.EscapePressed += ToleranceSearchBox_EscapePressed;
            _toleranceLibraryButton.Click += ToleranceLibraryButton_Click;
            _toleranceVisibilityCheck.Checked += ToleranceVisibilityCheck_CheckedUnchecked;
            _toleranceVisibilityCheck.Unchecked += ToleranceVisibilityCheck_CheckedUnchecked;

            _defectSwitcher.Checked += DefectSwitcher_CheckedUnchecked;
            _defectSwitcher.Unchecked += DefectSwitcher_CheckedUnchecked;
            _defectSwitcher.PreviewKeyDown += DefectSwitcher_PreviewKeyDown;

            _highDefectBox.MouseDoubleClick += DefectBox_MouseDoubleClick;
            _highDefectBox.GotFocus += HighDefectBox_GotFocus;
            _highDefectBox.LostFocus += HighDefectBox_LostFocus;
            _highDefectBox.PreviewKeyDown += HighDefectBox_PreviewKeyDown;

            _lowDefectBox.MouseDoubleClick += DefectBox_MouseDoubleClick;
            _lowDefectBox.GotFocus += LowDefectBox_GotFocus;
            _lowDefectBox.LostFocus += LowDefectBox_LostFocus;
            _lowDefectBox.PreviewKeyDown += LowDefectBox_PreviewKeyDown;

            _angleHighDefectBox.UnitsChanged += AngleDefectBox_UnitsChanged;
            _angleHighDefectBox.GotFocus += AngleHighDefectBox_GotFocus;
            _angleHighDefectBox.LostFocus += AngleHighDefectBox_LostFocus;
            _angleHighDefectBox.PreviewKeyDown += AngleHighDefectBox_PreviewKeyDown;

            _angleLowDefectBox.UnitsChanged += AngleDefectBox_UnitsChanged;
            _angleLowDefectBox.GotFocus += AngleLowDefectBox_GotFocus;
            _angleLowDefectBox.LostFocus += AngleLowDefectBox_LostFocus;
            _angleLowDefectBox.PreviewKeyDown += AngleLowDefectBox_PreviewKeyDown;

            _plusMinusButton.Click += PlusMinusButton_Click;
            _plusMinusButton.PreviewKeyDown += PlusMinusButton_PreviewKeyDown;
            _defectsVisibilityCheck.Checked += DefectsVisibilityCheck_CheckedUnchecked;
            _defectsVisibilityCheck.Unchecked += DefectsVisibilityCheck_CheckedUnchecked;
            _nominalInFarmeCheck.Checked += NominalInFarmeCheck_CheckedUnchecked;
            _nominalInFarmeCheck.Unchecked += NominalInFarmeCheck_CheckedUnchecked;

            // Picks the starting key and checks its button before anything else, because
            // IsAngleTypeDialogControls and the final Update calls read which button is checked.
            ResetCurrentDicKey();
            // Loads fit tables for each linear record and fills that record's allowed names. Every
            // RefillDictionaries call overwrites the shared tables, so the record shown first is
            // always refilled last, and the drop-down is built from its fits. For XYZ, for
            // example, P2, then P3, then P1 are loaded, leaving P1's fits in the tables when
            // FillToleranceSearchBox runs. Angular, AngularLight and AB have no case here and load
            // no tables.
            switch (ToleranceDialogType)
            {
                case ToleranceDialogTypeEnum.Linear:
                case ToleranceDialogTypeEnum.LinearLight:
                    {
                        RefillDictionaries(_toleranceParamsDic["P1"].Nominal);
                        FillListValidator(_toleranceSearchValidatorsDic["P1"]);
                        FillToleranceSearchBox();
                    }
                    break;
                case ToleranceDialogTypeEnum.XYZ:
                    {
                        RefillDictionaries(_toleranceParamsDic["P2"].Nominal);
                        FillListValidator(_toleranceSearchValidatorsDic["P2"]);
                        RefillDictionaries(_toleranceParamsDic["P3"].Nominal);
                        FillListValidator(_toleranceSearchValidatorsDic["P3"]);
                        RefillDictionaries(_toleranceParamsDic["P1"].Nominal);
                        FillListValidator(_toleranceSearchValidatorsDic["P1"]);
                        FillToleranceSearchBox();
                    }
                    break;
                // RAB has one linear record, R in P1; A and B are angle records and need no fit
                // tables.
                case ToleranceDialogTypeEnum.RAB:
                    {
                        RefillDictionaries(_toleranceParamsDic["P1"].Nominal);
                        FillListValidator(_toleranceSearchValidatorsDic["P1"]);
                        FillToleranceSearchBox();
                    }
                    break;
                // RAZ loads Z in P3 first and R in P1 last, so the drop-down shows R's fits.
                case ToleranceDialogTypeEnum.RAZ:
                    {
                        RefillDictionaries(_toleranceParamsDic["P3"].Nominal);
                        FillListValidator(_toleranceSearchValidatorsDic["P3"]);
                        RefillDictionaries(_toleranceParamsDic["P1"].Nominal);
                        FillListValidator(_toleranceSearchValidatorsDic["P1"]);
                        FillToleranceSearchBox();
                    }
                    break;
                case ToleranceDialogTypeEnum.XY:
                    {
                        RefillDictionaries(_toleranceParamsDic["P2"].Nominal);
                        FillListValidator(_toleranceSearchValidatorsDic["P2"]);
                        RefillDictionaries(_toleranceParamsDic["P1"].Nominal);
                        FillListValidator(_toleranceSearchValidatorsDic["P1"]);
                        FillToleranceSearchBox();
                    }
                    break;
                case ToleranceDialogTypeEnum.RA:
                    {
                        RefillDictionaries(_toleranceParamsDic["P1"].Nominal);
                        FillListValidator(_toleranceSearchValidatorsDic["P1"]);
                        FillToleranceSearchBox();
                    }
                    break;
                // AZ loads only Z in P3 and does not build the drop-down, because the starting
                // record A is an angle record.
                case ToleranceDialogTypeEnum.AZ:
                    {
                        RefillDictionaries(_toleranceParamsDic["P3"].Nominal);
                        FillListValidator(_toleranceSearchValidatorsDic["P3"]);
                    }
                    break;
            }
            // The validators depend on the current record's ShowLimits, so they are set after the
            // starting record is known.
            UpdateDefectsValidators();
            // Catches CommandExecutedEvent raised by drop-down tokens and by
            // UpdateToleranceBySearchBox, and routes it to Command_Executed.
            AddHandler(Property.CommandExecutedEvent, CommandExecuted);
            _angleHighDefectBox.Units = AngleUnits;
            _angleLowDefectBox.Units = AngleUnits;
            // The current record is pushed into the controls first, then enabled state, then
            // visibility. Visibility depends on the button checked by ResetCurrentDicKey.
            UpdateControlsValuesByToleranceParams();
            UpdateControlsEnabledProperty();
            UpdateControlsVisibility();
        }
        /// <summary>
        /// Событие "Выгружен".
        /// </summary>
        private void ToleranceDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches the handlers attached to the template parts in the Loaded handler.
            if (!_templateApplied)
                return;

            _X_Button.Click -= Param_Button_Click;
            _Y_Button.Click -= Param_Button_Click;
            _Z_Button.Click -= Param_Button_Click;
            _R_Button.Click -= Param_Button_Click;
            _A_Button.Click -= Param_Button_Click;
            _B_Button.Click -= Param_Button_Click;

            _toleranceSwitcher.Checked -= ToleranceSwitcher_CheckedUnchecked;
            _toleranceSwitcher.Unchecked -= ToleranceSwitcher_CheckedUnchecked;

            _toleranceSearchBox.Loaded -= ToleranceSearchBox_Loaded;
            _toleranceSearchBox.PreviewTextInput -= ToleranceSearchBox_PreviewTextInput;
            _toleranceSearchBox.PreviewKeyDown -= ToleranceSearchBox_PreviewKeyDown;
            _toleranceSearchBox.LostFocus -= ToleranceSearchBox_LostFocus;
            _toleranceSearchBox.SearchTextChanged -= ToleranceSearchBox_SearchTextChanged;
            _toleranceSearchBox.ClearButtonClicked -= ToleranceSearchBox_ClearButtonClicked;
            _toleranceSearchBox.ReturnPressed -= ToleranceSearchBox_ReturnPressed;
            _toleranceSearchBox.EscapePressed -= ToleranceSearchBox_EscapePressed;
            _toleranceLibraryButton.Click -= ToleranceLibraryButton_Click;
            _toleranceVisibilityCheck.Checked -= ToleranceVisibilityCheck_CheckedUnchecked;
            _toleranceVisibilityCheck.Unchecked -= ToleranceVisibilityCheck_CheckedUnchecked;

            _defectSwitcher.Checked -= DefectSwitcher_CheckedUnchecked;
            _defectSwitcher.Unchecked -= DefectSwitcher_CheckedUnchecked;
            _defectSwitcher.PreviewKeyDown -= DefectSwitcher_PreviewKeyDown;

            _highDefectBox.MouseDoubleClick -= DefectBox_MouseDoubleClick;
            _highDefectBox.LostFocus -= HighDefectBox_LostFocus;
            _highDefectBox.PreviewKeyDown -= HighDefectBox_PreviewKeyDown;

            _lowDefectBox.MouseDoubleClick -= DefectBox_MouseDoubleClick;
            _lowDefectBox.LostFocus -= LowDefectBox_LostFocus;
            _lowDefectBox.PreviewKeyDown -= LowDefectBox_PreviewKeyDown;

            _angleHighDefectBox.UnitsChanged -= AngleDefectBox_UnitsChanged;
            _angleHighDefectBox.LostFocus -= AngleHighDefectBox_LostFocus;
            _angleHighDefectBox.PreviewKeyDown -= AngleHighDefectBox_PreviewKeyDown;

            _angleLowDefectBox.UnitsChanged -= AngleDefectBox_UnitsChanged;
            _angleLowDefectBox.LostFocus -= AngleLowDefectBox_LostFocus;
            _angleLowDefectBox.PreviewKeyDown -= AngleLowDefectBox_PreviewKeyDown;

            _plusMinusButton.Click -= PlusMinusButton_Click;
            _plusMinusButton.PreviewKeyDown -= PlusMinusButton_PreviewKeyDown;
            _defectsVisibilityCheck.Checked -= DefectsVisibilityCheck_CheckedUnchecked;
            _defectsVisibilityCheck.Unchecked -= DefectsVisibilityCheck_CheckedUnchecked;
            _nominalInFarmeCheck.Checked -= NominalInFarmeCheck_CheckedUnchecked;
            _nominalInFarmeCheck.Unchecked -= NominalInFarmeCheck_CheckedUnchecked;
        }
        /// <summary>
        /// Событие "Нажата кнопка выбора опорного элемнта/размера".
        /// </summary>
        private void Param_Button_Click(object sender, RoutedEventArgs e)
        {
            // Maps the clicked button's template name to a record key. A name not listed here
            // leaves the key unchanged.
            switch ((sender as FrameworkElement).Name)
            {
                case "PART_X_Button":
                    _currentDicKey = "P1";
                    break;
                case "PART_Y_Button":
                    _currentDicKey = "P2";
                    break;
                case "PART_Z_Button":
                    _currentDicKey = "P3";
                    break;
                case "PART_R_Button":
                    _currentDicKey = "P1";
                    break;
                case "PART_A_Button":
                    _currentDicKey = "P2";
                    break;
                case "PART_B_Button":
                    _currentDicKey = "P3";
                    break;
            }
            // Only linear records use fit tables, so the tables are reloaded for the new record's
            // nominal and the drop-down is rebuilt; angle records leave the tables as they are.
            // IsAngleTypeDialogControls reads the checked state, so the clicked button must
            // already be checked when this runs.
            if (!IsAngleTypeDialogControls())
            {
                RefillDictionaries();
                FillToleranceSearchBox();
            }
            // With the drop-down held shut, the controls are refreshed for the new record, and
            // then its name is checked for an exact match.
            _toleranceSearchBox.PopupForbidden = true;
            UpdateControlsValuesByToleranceParams();
            UpdateControlsEnabledProperty();
            UpdateControlsVisibility();
            ValidateToleranceSearchBox();
            _toleranceSearchBox.PopupForbidden = false;
        }

        /// <summary>
        /// Событие "Включен/выключен допуска вручную".
        /// </summary>
        void ToleranceSwitcher_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            // Writes made by UpdateControlsValuesByToleranceParams happen with IsUserInput false,
            // so they are ignored here.
            if (!IsUserInput)
                return;

            // Takes the switcher's new state as the record's enabled flag. A full refresh follows
            // because turning the tolerance off blanks the texts and disables or hides the other
            // controls.
            CurrentToleranceParams.ToleranceEnabled = (sender as CheckBox).IsChecked.Value;
            UpdateControlsValuesByToleranceParams();
            UpdateControlsEnabledProperty();
            UpdateControlsVisibility();
            if (ToleranceParamsChanged != null)
                ToleranceParamsChanged(CurrentToleranceParams);
        }

        /// <summary>
        /// Событие "Доступно для взаимодействия с пользователем" поля для поиска и отображения допуска.
        /// </summary>
        private void ToleranceSearchBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the exact-match check as soon as the box is ready, so a preset name that is not
            // in the list is flagged when the dialog opens.
            ValidateToleranceSearchBox();
        }

        /// <summary>
        /// Событие "Вводится текст" в поле для поиска и отображения допуска.
        /// </summary>
        private void ToleranceSearchBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects typed text whose last character is not a control character, digit or letter.
            // Names such as "H7" or "js6" can be typed, but "+", "." or a space cannot. Only the
            // last character of a composition is tested.
            if (e.Text.Length > 0)
            {
                if (!char.IsControl(e.Text, e.Text.Length - 1) &&
                    !char.IsDigit(e.Text, e.Text.Length - 1) &&
                    !char.IsLetter(e.Text, e.Text.Length - 1))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Событие "Нажата клавиши клавиатуры" в поле для поиска и отображения допуска.
        /// </summary>
        private void ToleranceSearchBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Acts only when HideIfToleranceDisabled is set. When it is not set,
            // ToleranceSearchBox_ReturnPressed handles Enter instead, so the two paths do not
            // overlap.
            if (!HideIfToleranceDisabled)
                return;

            switch (e.Key)
            {
                case Key.Return:
                    // Commits the text, then moves focus to the next control down if the name
                    // passed validation, and otherwise shows the validator message and keeps focus
                    // here.
                    UpdateToleranceBySearchBox();
                    if (_toleranceSearchBox.Validator.IsValid)
                    {
                        TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Down);
                        (Keyboard.FocusedElement as UIElement).MoveFocus(request);
                    }
                    else
                    {
                        _toleranceSearchBox.Validator.ShowMessage();
                    }
                    break;
                case Key.Escape:
                    // Escape puts the committed name back into the box without opening the
                    // drop-down, sends focus to the MDI host, and marks the key as handled.
                    if (!String.Equals(_toleranceSearchBox.Text, CurrentToleranceParams.ToleranceName))
                    {
                        _toleranceSearchBox.PopupForbidden = true;
                        _toleranceSearchBox.Text = CurrentToleranceParams.ToleranceName;
                        _toleranceSearchBox.PopupForbidden = false;
                    }
                    RaiseEvent(new RoutedEventArgs(Utils.Events.RoutedEvents.FocusMDIHostEvent));
                    e.Handled = true;
                    break;
            };
        }

        /// <summary>
        /// Событие "Фокуса не введен" в поле для поиска и отображения допуска.
        /// </summary>
        private void ToleranceSearchBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus bubbles up from the box's inner parts. The text is committed only when
            // keyboard focus has left the whole search box and the text differs from the committed
            // name.
            if (!(sender as ValidatedSearchBox).IsKeyboardFocusWithin &&
                _toleranceSearchBox.Text != CurrentToleranceParams.ToleranceName)
            {
                UpdateToleranceBySearchBox();
            }
        }

        /// <summary>
        /// Событие "Изменился введенный текст" в поле для поиска и отображения допуска.
        /// </summary>
        private void ToleranceSearchBox_SearchTextChanged(string text)
        {
            // An empty name leaves nothing to show, so the visibility check box is disabled and
            // unchecked, and the chained assignment clears the record's ToleranceVisible at the
            // same time.
            if (String.IsNullOrEmpty(text))
            {
                _toleranceVisibilityCheck.IsEnabled = false;
                _toleranceVisibilityCheck.IsChecked = CurrentToleranceParams.ToleranceVisible = false;
            }
            else
            {
                _toleranceVisibilityCheck.IsEnabled = true;
            }
        }

        /// <summary>
        /// Событие "Нажата кнопка очистки поля ввода с поиском" в поле для поиска и отображения допуска.
        /// </summary>
        private void ToleranceSearchBox_ClearButtonClicked()
        {
            // After a clear, the empty text normally passes validation, and
            // UpdateToleranceBySearchBox then stores an empty name and keeps the deviations.
            UpdateToleranceBySearchBox();
        }

        /// <summary>
        /// Событие "Нажата клавиша Enter" в поле для поиска и отображения допуска.
        /// </summary>
        private void ToleranceSearchBox_ReturnPressed()
        {
            // In the default mode, Enter commits the typed name. It confirms the dialog only if
            // the drop-down is closed and the box text now equals the committed name character for
            // character, so an open list or a rejected name keeps the dialog open.
            if (!HideIfToleranceDisabled)
            {
                UpdateToleranceBySearchBox();
                if (!_toleranceSearchBox.IsPopupOpen() &&
                    String.CompareOrdinal(_toleranceSearchBox.Text, CurrentToleranceParams.ToleranceName) == 0)
                    RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Affirmative));
            }
        }

        /// <summary>
        /// Событие "Нажата клавиша Esc" в поле для поиска и отображения допуска.
        /// </summary>
        private void ToleranceSearchBox_EscapePressed()
        {
            // Escape cancels the dialog only when the drop-down is closed.
            if (!_toleranceSearchBox.IsPopupOpen())
                RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Cancel));
        }
        /// <summary>
        /// Событие "Изменилось состояние видимости допуска через контрол".
        /// </summary>
        void ToleranceVisibilityCheck_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            // Ignores writes made while IsUserInput is false, for example in
            // UpdateControlsValuesByToleranceParams or by SearchTextChanged when the name is
            // cleared.
            if (!IsUserInput)
                return;

            CurrentToleranceParams.ToleranceVisible = (sender as CheckBox).IsChecked.Value;
            if (ToleranceParamsChanged != null)
                ToleranceParamsChanged(CurrentToleranceParams);
        }
        /// <summary>
        /// Событие "Нажата кнопка выбора допуска в библиотеке".
        /// </summary>
        private void ToleranceLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            // The control does not open the library itself; subscribers to
            // ToleranceLibraryButtonClicked do, and can apply the result through
            // UpdateToleranceParams.
            if (ToleranceLibraryButtonClicked != null)
                ToleranceLibraryButtonClicked();
        }

        /// <summary>
        /// Событие "Изменилось состояние переключателя отображения типа задания допуска" 
        /// (типы "Поле допуска" / "Отклонения").
        /// </summary>
        private void DefectSwitcher_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            // Switches between entering deviations and entering limit values, where each limit is
            // the nominal plus the deviation. The stored deviations stay the same; only validators
            // and texts are rebuilt. For example, with nominal 20 and high deviation 0.021,
            // deviation mode shows "+0.021" and limit mode shows "20.021".
            if (!IsUserInput)
                return;
            CurrentToleranceParams.ShowLimits = _defectSwitcher.IsChecked.HasValue ?
                _defectSwitcher.IsChecked.Value : false;
            // Validators are replaced before the texts are rewritten because the allowed ranges
            // differ between modes. Decimals are padded after both texts are set, and enabled
            // state is refreshed because the plus-minus button is only enabled in deviation mode.
            UpdateDefectsValidators();
            UpdateHighDefect_TextByValue();
            UpdateLowDefect_TextByValue();
            UpdateNonsignificantZero();
            UpdateControlsEnabledProperty();

            if (ToleranceParamsChanged != null)
                ToleranceParamsChanged(CurrentToleranceParams);
        }

        /// <summary>
        /// Событие "Нажата клавиша клавиатуры" в переключателе отображения типа задания допуска 
        /// (типы "Поле допуска" / "Отклонения").
        /// </summary>
        void DefectSwitcher_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In hide mode, Enter moves focus to the next control down instead of reaching other
            // handlers.
            if (e.Key == Key.Return && HideIfToleranceDisabled)
            {
                e.Handled = true;
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                element.MoveFocus
                (
                    new TraversalRequest(FocusNavigationDirection.Down)
                );
            }
        }

        /// <summary>
        /// Событие "Фокус введен" в поле ввода верхнего отклонения.
        /// </summary>
        private void HighDefectBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Remembers the text on entry so that an emptied box can be restored when it loses
            // focus.
            _lastValue = (sender as TextBox).Text;
        }

        /// <summary>
        /// Событие "Фокуса не введен" в поле ввода верхнего отклонения.
        /// </summary>
        private void HighDefectBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // A box left empty gets back the text it had when it was focused, so clearing it and
            // leaving restores the previous deviation instead of storing nothing.
            var textBox = sender as TextBox;
            if (textBox != null && String.IsNullOrEmpty(textBox.Text))
                textBox.Text = _lastValue;
            UpdateHighDefect();
        }

        /// <summary>
        /// Событие "Нажата клавиша клавиатуры" в поле ввода верхнего отклонения.
        /// </summary>
        private void HighDefectBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In hide mode, Enter moves focus down only if the value is valid; otherwise the
            // validator message is shown and focus stays in the box.
            if (e.Key == Key.Return && HideIfToleranceDisabled)
            {
                e.Handled = true;
                if (_highDefectBox.Validator.IsValid)
                {
                    FrameworkElement element = e.OriginalSource as FrameworkElement;
                    element.MoveFocus
                    (
                        new TraversalRequest(FocusNavigationDirection.Down)
                    );
                }
                else
                    _highDefectBox.Validator.ShowMessage();
            }
        }

        /// <summary>
        /// Обновление верхнего отклонения.
        /// </summary>
        private void UpdateHighDefect()
        {
            // Parses and stores the value, notifies listeners, then pads both boxes to the same
            // number of decimals. It records that the high deviation was edited last, for the
            // plus-minus button.
            UpdateHighDefect_ValueByText();
            if (ToleranceParamsChanged != null)
                ToleranceParamsChanged(CurrentToleranceParams);
            UpdateNonsignificantZero();
            HightDefectLastFocused = true;
        }

        /// <summary>
        /// Событие "Фокус введен" в поле ввода нижнего отклонения.
        /// </summary>
        private void LowDefectBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Same as the high box: remembers the text on entry in the shared _lastValue.
            _lastValue = (sender as TextBox).Text;
        }

        /// <summary>
        /// Событие "Фокуса не введен" в поле ввода нижнего отклонения.
        /// </summary>
        private void LowDefectBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // An emptied low box gets back its entry text before the value is parsed.
            var textBox = sender as TextBox;
            if (textBox != null && String.IsNullOrEmpty(textBox.Text))
                textBox.Text = _lastValue;
            UpdateLowDefect();
        }

        /// <summary>
        /// Событие "Нажата клавиша клавиатуры" в поле ввода нижнего отклонения.
        /// </summary>
        private void LowDefectBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter handling matches the high box: move down if valid, otherwise show the message.
            if (e.Key == Key.Return && HideIfToleranceDisabled)
            {
                e.Handled = true;
                if (_lowDefectBox.Validator.IsValid)
                {
                    FrameworkElement element = e.OriginalSource as FrameworkElement;
                    element.MoveFocus
                    (
                        new TraversalRequest(FocusNavigationDirection.Down)
                    );
                }
                else
                    _lowDefectBox.Validator.ShowMessage();
            }
        }

        /// <summary>
        /// Обновление нижнего отклонения.
        /// </summary>
        private void UpdateLowDefect()
        {
            // Mirrors UpdateHighDefect, but clears HightDefectLastFocused so the plus-minus button
            // takes the low deviation as its source.
            UpdateLowDefect_ValueByText();
            if (ToleranceParamsChanged != null)
                ToleranceParamsChanged(CurrentToleranceParams);
            UpdateNonsignificantZero();
            HightDefectLastFocused = false;
        }

        /// <summary>
        /// Событие "Произошел двойной щелчок левой кнопкой мыши" в поле численных значений отклонений.
        /// </summary>
        void DefectBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// Событие "Фокус введен" в поле ввода верхнего углового отклонения.
        /// </summary>
        private void AngleHighDefectBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Stores the value on entry; an empty angle box reads as NaN.
            _lastAngle = (sender as AngleControl).Value;
        }

        /// <summary>
        /// Событие "Фокуса не введен" в поле ввода верхнего углового отклонения.
        /// </summary>
        private void AngleHighDefectBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var angleControl = sender as AngleControl;
            // An angle box left empty reads as NaN and is refilled with the value it had on entry
            // before the value is committed.
            if (angleControl != null && double.IsNaN(angleControl.Value))
            {
                angleControl.Value = _lastAngle;
            }
            UpdateAngleHighDefect();
        }

        /// <summary>
        /// Событие "Нажата клавиша клавиатуры" в поле ввода верхнего углового отклонения.
        /// </summary>
        private void AngleHighDefectBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && HideIfToleranceDisabled)
            {
                e.Handled = true;
                if (_angleHighDefectBox.Validator.IsValid)
                {
                    FrameworkElement element = e.OriginalSource as FrameworkElement;
                    element.MoveFocus
                    (
                        new TraversalRequest(FocusNavigationDirection.Down)
                    );
                }
                else
                    _angleHighDefectBox.Validator.ShowMessage();
            }
        }

        /// <summary>
        /// Обновление верхнего отклонения.
        /// </summary>
        private void UpdateAngleHighDefect()
        {
            // UpdateHighDefect_ValueByText takes its angle branch here. Unlike UpdateHighDefect,
            // this does not pad decimals, since UpdateNonsignificantZero only edits the linear
            // text boxes.
            UpdateHighDefect_ValueByText();
            if (ToleranceParamsChanged != null)
                ToleranceParamsChanged(CurrentToleranceParams);
            HightDefectLastFocused = true;
        }

        /// <summary>
        /// Событие "Фокус введен" в поле ввода нижнего углового отклонения.
        /// </summary>
        private void AngleLowDefectBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Stores the low angle value on entry in the shared _lastAngle.
            _lastAngle = (sender as AngleControl).Value;
        }

        /// <summary>
        /// Событие "Фокуса не введен" в поле ввода нижнего углового отклонения.
        /// </summary>
        private void AngleLowDefectBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Restores the entry value when the low angle box is left empty, then commits it.
            var angleControl = sender as AngleControl;
            if (angleControl != null && double.IsNaN(angleControl.Value))
            {
                angleControl.Value = _lastAngle;
            }
            UpdateAngleLowDefect();
        }

        /// <summary>
        /// Событие "Нажата клавиша клавиатуры" в поле ввода нижнего углового отклонения.
        /// </summary>
        private void AngleLowDefectBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter handling matches the high angle box.
            if (e.Key == Key.Return && HideIfToleranceDisabled)
            {
                e.Handled = true;
                if (_angleLowDefectBox.Validator.IsValid)
                {
                    FrameworkElement element = e.OriginalSource as FrameworkElement;
                    element.MoveFocus
                    (
                        new TraversalRequest(FocusNavigationDirection.Down)
                    );
                }
                else
                    _angleLowDefectBox.Validator.ShowMessage();
            }
        }

        /// <summary>
        /// Обновление нижнего отклонения.
        /// </summary>
        private void UpdateAngleLowDefect()
        {
            // Commits the low angle deviation and marks the low side as edited last.
            UpdateLowDefect_ValueByText();
            if (ToleranceParamsChanged != null)
                ToleranceParamsChanged(CurrentToleranceParams);
            HightDefectLastFocused = false;
        }

        /// <summary>
        /// Событие "Изменилось состояние единиц измерения углового отклонения".
        /// </summary>
        private void AngleDefectBox_UnitsChanged(AngleUnitsEnum newUnits)
        {
            // Only a real change is stored and reported. A repeated notification for the units
            // already in effect changes nothing and raises no event.
            if (newUnits != AngleUnits)
            {
                AngleUnits = newUnits;
                if (AngleUnitsChanged != null)
                    AngleUnitsChanged(AngleUnits);
            }
        }

        /// <summary>
        /// Событие "Нажата кнопка смены знака отклонений".
        /// </summary>
        private void PlusMinusButton_Click(object sender, RoutedEventArgs e)
        {
            // Makes the deviations a symmetric plus/minus pair and clears the fit name. If the
            // high deviation was edited last and is +0.021, the result is high 0.021 and low
            // -0.021. If low -0.013 was edited last, high becomes -0.013, flips to 0.013, and low
            // becomes -0.013.
            CurrentToleranceParams.ToleranceName = string.Empty;
            _toleranceSearchBox.Text = CurrentToleranceParams.ToleranceName;
            if (!HightDefectLastFocused)
                CurrentToleranceParams.HighDefect = CurrentToleranceParams.LowDefect;

            // Forces the upper value to be non-negative, so the lower one is always its negative.
            if (CurrentToleranceParams.HighDefect < 0)
                CurrentToleranceParams.HighDefect *= -1;

            CurrentToleranceParams.LowDefect = -CurrentToleranceParams.HighDefect;
            UpdateHighDefect_TextByValue();
            UpdateLowDefect_TextByValue();

            if (ToleranceParamsChanged != null)
                ToleranceParamsChanged(CurrentToleranceParams);
        }

        /// <summary>
        /// Событие "Нажата клавиша клавиатуры" в кнопке смены знака отклонений.
        /// </summary>
        private void PlusMinusButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter on this button confirms the dialog whatever HideIfToleranceDisabled is set to.
            if (e.Key == Key.Return)
                RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Affirmative));
        }

        /// <summary>
        /// Событие "Изменилось состояние видимости отклонений через контрол".
        /// </summary>
        void DefectsVisibilityCheck_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            if (!IsUserInput)
                return;

            // The sender's check state becomes the record's deviation visibility flag.
            CurrentToleranceParams.DefectsVisible = (sender as CheckBox).IsChecked.Value;
            if (ToleranceParamsChanged != null)
                ToleranceParamsChanged(CurrentToleranceParams);
        }

        /// <summary>
        /// Событие "Изменилось состояние отображения номинала в рамке через контрол"
        /// </summary>
        void NominalInFarmeCheck_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            if (!IsUserInput)
                return;

            // Turning frame mode on also clears tolerance and deviation visibility in both the
            // record and the check boxes; turning it off restores neither. If those boxes were
            // checked, unchecking them runs their own handlers, which write the same false and
            // raise ToleranceParamsChanged as well, so one click can produce several
            // notifications.
            CurrentToleranceParams.NominalInFrame = (sender as CheckBox).IsChecked.Value;
            if (CurrentToleranceParams.NominalInFrame)
            {
                CurrentToleranceParams.ToleranceVisible = false;
                _toleranceVisibilityCheck.IsChecked = false;
                CurrentToleranceParams.DefectsVisible = false;
                _defectsVisibilityCheck.IsChecked = false;
            }
            if (ToleranceParamsChanged != null)
                ToleranceParamsChanged(CurrentToleranceParams);
        }
        #endregion

        #region Методы

        /// <summary>
        /// Обработчик команды для выполнения действия в поле поиска и отображения допуска при его смене из БД SQLite.
        /// </summary>
        private void Command_Executed(object sender, RoutedEventArgs e)
        {
            // Marks the event handled so it stops here. The command data is taken from the
            // source's attached CommandProperty, or from the source itself when it is not a
            // DependencyObject. UpdateToleranceBySearchBox uses the second form by passing a
            // token's command as the event source.
            e.Handled = true;
            CommandParams param = null;
            DependencyObject source = e.OriginalSource as DependencyObject;
            if (source != null)
                param = (CommandParams)source.GetValue(Property.CommandProperty);
            else
                param = e.OriginalSource as CommandParams;
            if (param != null)
            {
                // The case of the first letter decides hole or shaft: "H7" counts as a hole and
                // "h7" as a shaft. Any first character that is not lowercase, a digit for example,
                // counts as a hole.
                CurrentToleranceParams.IsHoleTolerance = !char.IsLower(param.SParam[0]);
                Dictionary<String, Tuple<double, double>> toleranceDictionary = null;
                // LParam carries the fit class, which together with the hole or shaft flag picks
                // one of the eight tables. A class not listed leaves the table null, and nothing
                // else changes.
                switch ((ToleranceClassEnum)(int)param.LParam)
                {
                    case ToleranceClassEnum.Prefer:
                        toleranceDictionary = CurrentToleranceParams.IsHoleTolerance ?
                            PreferHoleToleranceDictionary : PreferShaftToleranceDictionary;
                        break;
                    case ToleranceClassEnum.Base:
                        toleranceDictionary = CurrentToleranceParams.IsHoleTolerance ?
                            BaseHoleToleranceDictionary : BaseShaftToleranceDictionary;
                        break;
                    case ToleranceClassEnum.Additional:
                        toleranceDictionary = CurrentToleranceParams.IsHoleTolerance ?
                            AdditionalHoleToleranceDictionary : AdditionalShaftToleranceDictionary;
                        break;
                    case ToleranceClassEnum.Other:
                        toleranceDictionary = CurrentToleranceParams.IsHoleTolerance ?
                            OtherHoleToleranceDictionary : OtherShaftToleranceDictionary;
                        break;
                }

                if (toleranceDictionary != null)
                {
                    // The new name is stored even when the table has no entry for it.
                    CurrentToleranceParams.ToleranceName = param.SParam;
                    Tuple<double, double> tolerance;
                    // A name that is not in the fit table keeps the current deviations.
                    if (!toleranceDictionary.TryGetValue(param.SParam, out tolerance))
                        tolerance = new Tuple<double, double>(CurrentToleranceParams.HighDefect, CurrentToleranceParams.LowDefect);

                    // A zero nominal forces both deviations to zero even for a listed fit.
                    // Otherwise Item1 is the upper deviation and Item2 the lower: a table entry of
                    // (0.021, 0) gives high 0.021 and low 0.
                    CurrentToleranceParams.HighDefect = (CurrentToleranceParams.Nominal == 0) ? 0 : tolerance.Item1;
                    UpdateHighDefect_TextByValue();

                    CurrentToleranceParams.LowDefect = (CurrentToleranceParams.Nominal == 0) ? 0 : tolerance.Item2;
                    UpdateLowDefect_TextByValue();
                    if (_toleranceSearchBox != null)
                    {
                        // Shows the chosen name without reopening the drop-down.
                        _toleranceSearchBox.PopupForbidden = true;
                        _toleranceSearchBox.Text = CurrentToleranceParams.ToleranceName;
                        _toleranceSearchBox.PopupForbidden = false;
                    }

                    // Pads decimals, returns focus to the search box, and then notifies listeners
                    // with the filled record.
                    UpdateNonsignificantZero();
                    _toleranceSearchBox.Focus();
                    if (ToleranceParamsChanged != null)
                        ToleranceParamsChanged(CurrentToleranceParams);
                }
            }
        }

        /// <summary>
        /// Обновление состояния контролов, выбора и отображения допуска.
        /// </summary>
        private void UpdateControlsEnabledProperty()
        {
            //Контрол выбора и отображения допуска.
            if (CurrentToleranceParams.ToleranceEnabled)
            {
                // Three levels apply. If the record's tolerance is off, everything is disabled. If
                // it is on but the dialog-wide flag is off or the record is ReadOnly, editing is
                // disabled but the deviation visibility and frame check boxes stay usable.
                // Otherwise editing is enabled. The tolerance visibility check box is enabled only
                // when a name exists, and never when the dialog-wide flag is off.
                if (ToleranceControlsEnabled)
                {
                    // A read-only record keeps its display options editable but locks the name,
                    // deviations and mode.
                    if (CurrentToleranceParams.ReadOnly)
                    {
                        _toleranceSearchBox.IsEnabled = false;
                        _toleranceLibraryButton.IsEnabled = false;
                        _toleranceVisibilityCheck.IsEnabled = !String.IsNullOrEmpty(CurrentToleranceParams.ToleranceName);
                        _defectSwitcher.IsEnabled = false;
                        _highDefectLabel.IsEnabled = false;
                        _lowDefectLabel.IsEnabled = false;
                        _highDefectBox.IsEnabled = false;
                        _lowDefectBox.IsEnabled = false;
                        _angleHighDefectBox.IsEnabled = false;
                        _angleLowDefectBox.IsEnabled = false;
                        _plusMinusButton.IsEnabled = false;
                        _defectsVisibilityCheck.IsEnabled = true;
                        _nominalInFarmeCheck.IsEnabled = true;
                    }
                    else
                    {
                        _toleranceSearchBox.IsEnabled = true;
                        _toleranceLibraryButton.IsEnabled = true;
                        _toleranceVisibilityCheck.IsEnabled = !String.IsNullOrEmpty(CurrentToleranceParams.ToleranceName);
                        _defectSwitcher.IsEnabled = true;
                        _highDefectLabel.IsEnabled = true;
                        _lowDefectLabel.IsEnabled = true;
                        _highDefectBox.IsEnabled = true;
                        _lowDefectBox.IsEnabled = true;
                        _angleHighDefectBox.IsEnabled = true;
                        _angleLowDefectBox.IsEnabled = true;
                        // The plus-minus button only makes sense for deviations, so it is disabled
                        // in limit mode.
                        _plusMinusButton.IsEnabled = !CurrentToleranceParams.ShowLimits;
                        _defectsVisibilityCheck.IsEnabled = true;
                        _nominalInFarmeCheck.IsEnabled = true;
                    }
                }
                else
                {
                    _toleranceSearchBox.IsEnabled = false;
                    _toleranceLibraryButton.IsEnabled = false;
                    _toleranceVisibilityCheck.IsEnabled = false;
                    _defectSwitcher.IsEnabled = false;
                    _highDefectLabel.IsEnabled = false;
                    _lowDefectLabel.IsEnabled = false;
                    _highDefectBox.IsEnabled = false;
                    _lowDefectBox.IsEnabled = false;
                    _angleHighDefectBox.IsEnabled = false;
                    _angleLowDefectBox.IsEnabled = false;
                    _plusMinusButton.IsEnabled = false;
                    _defectsVisibilityCheck.IsEnabled = true;
                    _nominalInFarmeCheck.IsEnabled = true;
                }
            }
            else
            {
                // With the tolerance off, every control listed here is disabled; the on/off switch
                // itself is not touched, so the user can turn the tolerance back on.
                _toleranceSearchBox.IsEnabled = false;
                _toleranceLibraryButton.IsEnabled = false;
                _toleranceVisibilityCheck.IsEnabled = false;
                _defectSwitcher.IsEnabled = false;
                _highDefectLabel.IsEnabled = false;
                _lowDefectLabel.IsEnabled = false;
                _highDefectBox.IsEnabled = false;
                _lowDefectBox.IsEnabled = false;
                _angleHighDefectBox.IsEnabled = false;
                _angleLowDefectBox.IsEnabled = false;
                _plusMinusButton.IsEnabled = false;
                _defectsVisibilityCheck.IsEnabled = false;
                _nominalInFarmeCheck.IsEnabled = false;
            }
        }

        /// <summary>
        /// Обновление видимости контролов.
        /// </summary>
        private void UpdateControlsVisibility()
        {
            // Hidden keeps each control's layout space, so the dialog keeps its size when the
            // tolerance is switched off. The on/off switch is not hidden here, so it stays
            // reachable.
            if (HideIfToleranceDisabled &&
                !CurrentToleranceParams.ToleranceEnabled)
            {
                _toleranceSearchBox.Visibility = Visibility.Hidden;
                _toleranceVisibilityCheck.Visibility = Visibility.Hidden;
                _defectSwitcher.Visibility = Visibility.Hidden;
                _highDefectLabel.Visibility = Visibility.Hidden;
                _lowDefectLabel.Visibility = Visibility.Hidden;
                _highDefectBox.Visibility = Visibility.Hidden;
                _lowDefectBox.Visibility = Visibility.Hidden;
                _angleHighDefectBox.Visibility = Visibility.Hidden;
                _angleLowDefectBox.Visibility = Visibility.Hidden;
                _plusMinusButton.Visibility = Visibility.Hidden;
                _defectsVisibilityCheck.Visibility = Visibility.Hidden;
                _nominalInFarmeCheck.Visibility = Visibility.Hidden;
            }
            else
            {
                // Angle records have no fit names, so the search box and its visibility check box
                // are hidden, and the angle boxes replace the linear ones.
                if (IsAngleTypeDialogControls())
                {
                    _toleranceSearchBox.Visibility = Visibility.Hidden;
                    _toleranceVisibilityCheck.Visibility = Visibility.Hidden;
                    _highDefectBox.Visibility = Visibility.Hidden;
                    _lowDefectBox.Visibility = Visibility.Hidden;
                    _angleHighDefectBox.Visibility = Visibility.Visible;
                    _angleLowDefectBox.Visibility = Visibility.Visible;
                }
                else
                {
                    _toleranceSearchBox.Visibility = Visibility.Visible;
                    // Light types collapse the tolerance visibility check box as well as, below,
                    // the on/off switch, the mode switch and both display check boxes, removing
                    // them from the layout.
                    _toleranceVisibilityCheck.Visibility = (IsLightDialogType()) ?
                        Visibility.Collapsed : Visibility.Visible;
                    _highDefectBox.Visibility = Visibility.Visible;
                    _lowDefectBox.Visibility = Visibility.Visible;
                    _angleHighDefectBox.Visibility = Visibility.Hidden;
                    _angleLowDefectBox.Visibility = Visibility.Hidden;
                }
                _toleranceSwitcher.Visibility = (IsLightDialogType()) ?
                    Visibility.Collapsed : Visibility.Visible;
                _defectSwitcher.Visibility = (IsLightDialogType()) ?
                    Visibility.Collapsed : Visibility.Visible;
                _plusMinusButton.Visibility = Visibility.Visible;
                _highDefectLabel.Visibility = Visibility.Visible;
                _lowDefectLabel.Visibility = Visibility.Visible;
                _defectsVisibilityCheck.Visibility = (IsLightDialogType()) ?
                    Visibility.Collapsed : Visibility.Visible;
                _nominalInFarmeCheck.Visibility = (IsLightDialogType()) ?
                    Visibility.Collapsed : Visibility.Visible;
            }
        }

        private bool IsAngleTypeDialogControls()
        {
            // Decides from the dialog type and the checked buttons whether the current record uses
            // angle boxes. Angular types always do. RAB and AB do when A or B is checked. RAZ, RA
            // and AZ do when A is checked. Every other case is linear. For example, RAZ with Z
            // checked gives false, so Z uses fit names and linear boxes.
            switch (ToleranceDialogType)
            {
                case ToleranceDialogTypeEnum.Angular:
                case ToleranceDialogTypeEnum.AngularLight:
                    return true;
                case ToleranceDialogTypeEnum.RAB:
                case ToleranceDialogTypeEnum.AB:
                    return _A_Button.IsChecked.GetValueOrDefault()
                        || _B_Button.IsChecked.GetValueOrDefault();
                case ToleranceDialogTypeEnum.RAZ:
                case ToleranceDialogTypeEnum.RA:
                case ToleranceDialogTypeEnum.AZ:
                    return _A_Button.IsChecked.GetValueOrDefault();
            }
            return false;
        }

        private bool IsLightDialogType()
        {
            // Light types are the two that collapse the optional controls in
            // UpdateControlsVisibility.
            return ToleranceDialogType == ToleranceDialogTypeEnum.LinearLight ||
                ToleranceDialogType == ToleranceDialogTypeEnum.AngularLight;
        }

        private void ValidateToleranceSearchBox()
        {
            // Switches the validator to exact matching to judge the committed text, then restores
            // ContainsValue as the mode left in place.
            _toleranceSearchBox.Validator.ValidationType = Utils.ListValidationTypeEnum.ValueСoincidence;
            _toleranceSearchBox.Validator.Validate(_toleranceSearchBox.Text, false);
            _toleranceSearchBox.Validator.ValidationType = Utils.ListValidationTypeEnum.ContainsValue;
        }

        private void UpdateToleranceBySearchBox()
        {
            // Commits the search box text. A valid, non-empty name is looked up among the
            // drop-down tokens with a case-sensitive String.Compare. A match raises that token's
            // command from the search box, which reaches Command_Executed through the handler
            // added on Loaded. A valid name with no matching token changes nothing.
            if (!_toleranceSearchBox.IsValidationError)
            {
                if (!String.IsNullOrEmpty(_toleranceSearchBox.Text))
                {
                    ToleranceSearchToken menuItem =
                        _searchToleranceSource.SearchTokens.Find(delegate (ToleranceSearchToken n)
                        {
                            return String.Compare(n.Text, _toleranceSearchBox.Text) == 0;
                        });

                    if (menuItem != null)
                        _toleranceSearchBox.RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, menuItem.Command));
                }
                else
                {
                    // An empty, valid name is stored as-is, and the deviations keep their values.
                    CurrentToleranceParams.ToleranceName = _toleranceSearchBox.Text;
                    if (ToleranceParamsChanged != null)
                        ToleranceParamsChanged(CurrentToleranceParams);
                }
            }
            else
            {
                // A name that fails validation is still stored, and both deviations are reset to
                // zero. Typing a name not in the list, for example, leaves that name with high 0
                // and low 0.
                CurrentToleranceParams.ToleranceName = _toleranceSearchBox.Text;
                CurrentToleranceParams.HighDefect = 0.0;
                CurrentToleranceParams.LowDefect = 0.0;
                UpdateHighDefect_TextByValue();
                UpdateLowDefect_TextByValue();
                if (ToleranceParamsChanged != null)
                    ToleranceParamsChanged(CurrentToleranceParams);
            }
        }

        private void UpdateDefectsValidators()
        {
            // Limit mode validates against the length limit range and deviation mode against the
            // deviation range. The angle boxes always accept -360 to 360. A new validator object
            // replaces the old one on every call.
            if (CurrentToleranceParams.ShowLimits)
            {
                _highDefectBox.Validator = new Utils.NumericRangeValidator(Constants.MinLengthLimit, Constants.MaxLengthLimit);
                _lowDefectBox.Validator = new Utils.NumericRangeValidator(Constants.MinLengthLimit, Constants.MaxLengthLimit);
            }
            else
            {
                _highDefectBox.Validator = new Utils.NumericRangeValidator(Constants.MinLengthDefect, Constants.MaxLengthDefect);
                _lowDefectBox.Validator = new Utils.NumericRangeValidator(Constants.MinLengthDefect, Constants.MaxLengthDefect);
            }
            _angleHighDefectBox.Validator = new Utils.AngleValidator(-360, 360);
            _angleLowDefectBox.Validator = new Utils.AngleValidator(-360, 360);
        }

        private void UpdateHighDefect_TextByValue()
        {
            // Saves and restores IsUserInput instead of forcing it back to true, so a call from
            // inside UpdateControlsValuesByToleranceParams leaves the outer state as it was.
            bool isUserInput = IsUserInput;
            IsUserInput = false;
            if (IsAngleTypeDialogControls())
            {
                // Angle display: NaN, shown as an empty box, when the tolerance is off; the
                // deviation itself in deviation mode; nominal plus deviation in limit mode.
                if (!CurrentToleranceParams.ToleranceEnabled)
                    _angleHighDefectBox.Value = double.NaN;
                else
                    if (!CurrentToleranceParams.ShowLimits)
                    _angleHighDefectBox.Value = CurrentToleranceParams.HighDefect;
                else
                    _angleHighDefectBox.Value = CurrentToleranceParams.Nominal + CurrentToleranceParams.HighDefect;
            }
            else
            {
                // Linear display: empty when the tolerance is off. A positive deviation gets an
                // explicit "+", and the "0.######" format keeps up to six decimals and drops
                // trailing zeros. Examples: 0.021 gives "+0.021", -0.0135 gives "-0.0135", 0 gives
                // "0", and in limit mode nominal 20 with high -0.02 gives "19.98".
                String result = String.Empty;
                if (CurrentToleranceParams.ToleranceEnabled)
                {
                    if (!CurrentToleranceParams.ShowLimits &&
                        CurrentToleranceParams.HighDefect > 0.0)
                        result = "+";
                    if (!CurrentToleranceParams.ShowLimits)
                        result += CurrentToleranceParams.HighDefect.ToString("0.######");
                    else
                        result += (CurrentToleranceParams.Nominal + CurrentToleranceParams.HighDefect).ToString("0.######");
                }
                _highDefectBox.Text = result;
            }
            IsUserInput = isUserInput;
        }

        private void UpdateHighDefect_ValueByText()
        {
            // In hide mode the box's validator must pass before its text is read; otherwise the
            // text is read regardless. In both cases the text is then rewritten from the stored
            // value.
            if ((HideIfToleranceDisabled &&
                (IsAngleTypeDialogControls() ?
                       _angleHighDefectBox.Validator.IsValid : _highDefectBox.Validator.IsValid)) ||
                !HideIfToleranceDisabled)
            {
                if (IsAngleTypeDialogControls())
                {
                    // A lone sign or separator such as "-", "+." or "," counts as unfinished input
                    // and leaves the stored value unchanged. The angle branch does not touch the
                    // fit name.
                    var val = _angleHighDefectBox.GetText();
                    if (!String.IsNullOrEmpty(val) && val != "." && val != "," && val != "+" &&
                        val != "-" && val != "+." && val != "+," && val != "-." && val != "-,")
                    {
                        if (!CurrentToleranceParams.ShowLimits)
                            CurrentToleranceParams.HighDefect = _angleHighDefectBox.Value;
                        else
                            CurrentToleranceParams.HighDefect = _angleHighDefectBox.Value - CurrentToleranceParams.Nominal;
                    }
                }
                else
                {
                    // Starts from the stored value, so text that is skipped below keeps the
                    // current deviation.
                    double highDefect = CurrentToleranceParams.HighDefect;
                    if (!String.IsNullOrEmpty(_highDefectBox.Text) && _highDefectBox.Text != "." && _highDefectBox.Text != "," && _highDefectBox.Text != "+" &&
                                         _highDefectBox.Text != "-" && _highDefectBox.Text != "+." && _highDefectBox.Text != "+," && _highDefectBox.Text != "-." && _highDefectBox.Text != "-,")
                    {
                        GuiUtils.FormatValue.ConvertToDouble(_highDefectBox.Text, out highDefect);
                        // In limit mode the nominal is subtracted: nominal 20 and text "20.021"
                        // store 0.021.
                        if (CurrentToleranceParams.ShowLimits)
                            highDefect -= CurrentToleranceParams.Nominal;
                    }
                    // When a name is shown and the parsed deviation differs from the stored one by
                    // more than 1e-8, the values no longer come from that fit, so the name and
                    // search text are cleared. A stored NaN replaced by a number also counts as a
                    // change. Typing 0.025 over a fit's 0.021 clears the name, for example.
                    if (!String.IsNullOrEmpty(_toleranceSearchBox.Text))
                    {
                        if ((double.IsNaN(CurrentToleranceParams.HighDefect) &&
                            !double.IsNaN(highDefect)) ||
                            (Math.Abs(CurrentToleranceParams.HighDefect - highDefect) > 1e-8))
                        {
                            CurrentToleranceParams.ToleranceName = String.Empty;
                            _toleranceSearchBox.Text = String.Empty;
                        }
                    }
                    CurrentToleranceParams.HighDefect = highDefect;
                }
            }
            // Rewrites the text from the stored value, so entered text is normalised, for example
            // "0.0210" becomes "+0.021".
            UpdateHighDefect_TextByValue();
        }
        private void UpdateLowDefect_TextByValue()
        {
            // Mirror of UpdateHighDefect_TextByValue for the lower deviation. A positive lower
            // deviation also gets an explicit "+", so 0.005 shows as "+0.005".
            bool isUserInput = IsUserInput;
            IsUserInput = false;
            if (IsAngleTypeDialogControls())
            {
                if (!CurrentToleranceParams.ToleranceEnabled)
                    _angleLowDefectBox.Value = double.NaN;
                else
                    if (!CurrentToleranceParams.ShowLimits)
                    _angleLowDefectBox.Value = CurrentToleranceParams.LowDefect;
                else
                    _angleLowDefectBox.Value = CurrentToleranceParams.Nominal + CurrentToleranceParams.LowDefect;
            }
            else
            {
                String result = String.Empty;
                if (CurrentToleranceParams.ToleranceEnabled)
                {
                    if (!CurrentToleranceParams.ShowLimits &&
                        CurrentToleranceParams.LowDefect > 0.0)
                        result = "+";
                    if (!CurrentToleranceParams.ShowLimits)
                        result += CurrentToleranceParams.LowDefect.ToString("0.######");
                    else
                        result += (CurrentToleranceParams.Nominal + CurrentToleranceParams.LowDefect).ToString("0.######");
                }
                _lowDefectBox.Text = result;
            }
            IsUserInput = isUserInput;
        }

        private void UpdateLowDefect_ValueByText()
        {
            // Mirror of UpdateHighDefect_ValueByText for the lower deviation, with the same
            // unfinished-input strings, limit-mode subtraction and name clearing.
            if ((HideIfToleranceDisabled &&
                (IsAngleTypeDialogControls() ?
                       _angleLowDefectBox.Validator.IsValid : _lowDefectBox.Validator.IsValid)) ||
                !HideIfToleranceDisabled)
            {
                if (IsAngleTypeDialogControls())
                {
                    var val = _angleLowDefectBox.GetText();
                    if (!String.IsNullOrEmpty(val) && val != "." && val != "," && val != "+" &&
                        val != "-" && val != "+." && val != "+," && val != "-." && val != "-,")
                    {
                        if (!CurrentToleranceParams.ShowLimits)
                            CurrentToleranceParams.LowDefect = _angleLowDefectBox.Value;
                        else
                            CurrentToleranceParams.LowDefect = _angleLowDefectBox.Value - CurrentToleranceParams.Nominal;
                    }
                }
                else
                {
                    double lowDefect = CurrentToleranceParams.LowDefect;
                    if (!String.IsNullOrEmpty(_lowDefectBox.Text) && _lowDefectBox.Text != "." && _lowDefectBox.Text != "," && _lowDefectBox.Text != "+" &&
                                         _lowDefectBox.Text != "-" && _lowDefectBox.Text != "+." && _lowDefectBox.Text != "+," && _lowDefectBox.Text != "-." && _lowDefectBox.Text != "-,")
                    {
                        // In limit mode the nominal is subtracted, so nominal 20 with text "19.98"
                        // stores -0.02.
                        GuiUtils.FormatValue.ConvertToDouble(_lowDefectBox.Text, out lowDefect);
                        if (CurrentToleranceParams.ShowLimits)
                            lowDefect -= CurrentToleranceParams.Nominal;
                    }
                    // Any change of more than 1e-8 against a shown fit name clears the name and
                    // search text.
                    if (!String.IsNullOrEmpty(_toleranceSearchBox.Text))
                    {
                        if ((double.IsNaN(CurrentToleranceParams.LowDefect) &&
                            !double.IsNaN(lowDefect)) ||
                            (Math.Abs(CurrentToleranceParams.LowDefect - lowDefect) > 1e-8))
                        {
                            CurrentToleranceParams.ToleranceName = String.Empty;
                            _toleranceSearchBox.Text = String.Empty;
                        }
                    }
                    CurrentToleranceParams.LowDefect = lowDefect;
                }
            }
            UpdateLowDefect_TextByValue();
        }

        private void UpdateNonsignificantZero()
        {
            // Works on the linear texts only; the record is not changed. IsUserInput is saved and
            // restored around the text writes.
            bool isUserInput = IsUserInput;
            IsUserInput = false;
            String currentSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // Rewrites the other separator into the culture's one, so "0,5" becomes "0.5" under a
            // "." culture. A culture with any other separator skips this step.
            switch (currentSeparator)
            {
                case ".":
                    _highDefectBox.Text = _highDefectBox.Text.Replace(",", currentSeparator);
                    _lowDefectBox.Text = _lowDefectBox.Text.Replace(",", currentSeparator);
                    break;
                case ",":
                    _highDefectBox.Text = _highDefectBox.Text.Replace(".", currentSeparator);
                    _lowDefectBox.Text = _lowDefectBox.Text.Replace(".", currentSeparator);
                    break;
            }
            int highDefectPos = _highDefectBox.Text.IndexOf(currentSeparator[0]);
            int lowDefectPos = _lowDefectBox.Text.IndexOf(currentSeparator[0]);

            // Counts the characters after the first separator, or zero when there is none:
            // "+0.021" gives 3 and "0" gives 0.
            int highDefectNonzero = highDefectPos >= 0 ? _highDefectBox.Text.Length - (highDefectPos + 1) : 0;
            int lowDefectNonzero = lowDefectPos >= 0 ? _lowDefectBox.Text.Length - (lowDefectPos + 1) : 0;

            // Pads the shorter side with zeros, adding a separator first if it has none. With high
            // "+0.021" and low "0", the difference is 3, so low becomes "0.000". Two empty texts
            // both count 0 and stay empty.
            if (highDefectNonzero != lowDefectNonzero)
            {
                int diff = Math.Abs(highDefectNonzero - lowDefectNonzero);
                if (highDefectNonzero > lowDefectNonzero)
                {
                    String text = _lowDefectBox.Text;
                    if (lowDefectPos == -1)
                    {
                        text += currentSeparator;
                    }
                    for (int i = 0; i < diff; i++)
                        text += "0";
                    _lowDefectBox.Text = text;
                }
                else
                {
                    String text = _highDefectBox.Text;
                    if (highDefectPos == -1)
                    {
                        text += currentSeparator;
                    }
                    for (int i = 0; i < diff; i++)
                        text += "0";
                    _highDefectBox.Text = text;
                }
            }
            IsUserInput = isUserInput;
        }

        private void UpdateControlsValuesByToleranceParams()
        {
            // IsUserInput is set back to true at the end, not restored to an earlier value, so the
            // switch and check box handlers ignore every write in between.
            IsUserInput = false;

            // A linear record with zero nominal and a fit name gets both deviations zeroed, the
            // same rule Command_Executed applies.
            if (!IsAngleTypeDialogControls() &&
                CurrentToleranceParams.Nominal == 0 &&
                !String.IsNullOrEmpty(CurrentToleranceParams.ToleranceName))
            {
                CurrentToleranceParams.HighDefect = 0;
                CurrentToleranceParams.LowDefect = 0;
            }

            _toleranceSwitcher.IsChecked = CurrentToleranceParams.ToleranceEnabled;
            _defectSwitcher.IsChecked = CurrentToleranceParams.ShowLimits;
            // With the tolerance off, the controls show an empty name and unchecked boxes, but the
            // record keeps its name and flags.
            if (CurrentToleranceParams.ToleranceEnabled)
            {
                _toleranceSearchBox.Text = CurrentToleranceParams.ToleranceName;
                _toleranceVisibilityCheck.IsChecked = CurrentToleranceParams.ToleranceVisible;
                _defectsVisibilityCheck.IsChecked = CurrentToleranceParams.DefectsVisible;
                _nominalInFarmeCheck.IsChecked = CurrentToleranceParams.NominalInFrame;
            }
            else
            {
                _toleranceSearchBox.Text = String.Empty;
                _toleranceVisibilityCheck.IsChecked = false;
                _defectsVisibilityCheck.IsChecked = false;
                _nominalInFarmeCheck.IsChecked = false;
            }
            UpdateHighDefect_TextByValue();
            UpdateLowDefect_TextByValue();
            // Padding runs after both texts are written, because it compares the two.
            UpdateNonsignificantZero();
            IsUserInput = true;
        }

        /// <summary>
        /// Сброс ключа "текущего" параметра допуска. 
        /// </summary>
        private void ResetCurrentDicKey()
        {
            // Unchecks every selector, then checks the first one for the type. RAB, RAZ and RA
            // start on R with P1. XYZ and XY start on X with P1. AZ and AB start on A with P2. Any
            // other type uses P1 with no button checked. This must run before
            // IsAngleTypeDialogControls is used, since that method reads these buttons.
            _X_Button.IsChecked = false;
            _Y_Button.IsChecked = false;
            _Z_Button.IsChecked = false;
            _R_Button.IsChecked = false;
            _A_Button.IsChecked = false;
            _B_Button.IsChecked = false;
            if (ToleranceDialogType == ToleranceDialogTypeEnum.RAB ||
                ToleranceDialogType == ToleranceDialogTypeEnum.RAZ ||
                ToleranceDialogType == ToleranceDialogTypeEnum.RA)
            {
                _currentDicKey = "P1";
                _R_Button.IsChecked = true;
            }
            else if (ToleranceDialogType == ToleranceDialogTypeEnum.XYZ ||
                     ToleranceDialogType == ToleranceDialogTypeEnum.XY)
            {
                _currentDicKey = "P1";
                _X_Button.IsChecked = true;
            }
            else if (ToleranceDialogType == ToleranceDialogTypeEnum.AZ ||
                     ToleranceDialogType == ToleranceDialogTypeEnum.AB)
            {
                _currentDicKey = "P2";
                _A_Button.IsChecked = true;
            }
            else
                _currentDicKey = "P1";
        }

        /// <summary>
        /// Обновление данных в словарх допусков для вала и отверстия.
        /// </summary>
        /// <param name="nominal">Номинальное (базовое) значение.</param>
        private void RefillDictionaries(double? nominal = null)
        {
            // Loads the eight tables for the range containing the given nominal, or the current
            // record's nominal when none is given. If the reader reports it is not usable, the
            // tables are left unchanged.
            if (DBReader == null)
                DBReader = new ToleranceDBReader(FullPathToDataBase);

            if (!DBReader.IsGood())
                return;

            // Range strings are two integers joined by "_". The nominal is rounded to six decimals
            // and matches when lower < nominal <= upper, or when it equals both bounds. For
            // example, "10_18" matches 10.5 and 18 but not 10. Find returns the first match in
            // list order.
            String nominalRange = DBReader.NominalRanges.Find
             (
                 delegate (String n)
                 {
                     String[] limits = Regex.Split(n, "_");
                     int lower = Convert.ToInt32(limits[0]);
                     int upper = Convert.ToInt32(limits[1]);

                     double normalizedNominal = Math.Round(nominal ?? CurrentToleranceParams.Nominal, 6);

                     if (normalizedNominal == lower &&
                         normalizedNominal == upper)
                         return true;
                     return (normalizedNominal > lower &&
                             normalizedNominal <= upper);
                 }
             );
            // When no range matches, the tables are emptied and the range is set to (-1, -1), so
            // any later match counts as a change and loads again.
            if (String.IsNullOrEmpty(nominalRange))
            {
                _currentNominalRange = new Tuple<int, int>(-1, -1);
                _prefShaftToleranceDictionary.Clear();
                _baseShaftToleranceDictionary.Clear();
                _addShaftToleranceDictionary.Clear();
                _otherShaftToleranceDictionary.Clear();
                _prefHoleToleranceDictionary.Clear();
                _baseHoleToleranceDictionary.Clear();
                _addHoleToleranceDictionary.Clear();
                _otherHoleToleranceDictionary.Clear();
            }
            else
            {
                String[] limits = Regex.Split(nominalRange, "_");
                int lower = Convert.ToInt32(limits[0]);
                int upper = Convert.ToInt32(limits[1]);

                // Reloads only when the bounds differ from the range already loaded. Because the
                // tables are shared by all records, this compares with whichever record's range
                // was loaded last.
                if (_currentNominalRange == null ||
                    (_currentNominalRange.Item1 != lower || _currentNominalRange.Item2 != upper))
                {
                    _currentNominalRange = new Tuple<int, int>(lower, upper);
                    DBReader.FillToleranceDictionaries
                    (
                        _currentNominalRange,
                        ref _prefShaftToleranceDictionary,
                        ref _baseShaftToleranceDictionary,
                        ref _addShaftToleranceDictionary,
                        ref _otherShaftToleranceDictionary,
                        ref _prefHoleToleranceDictionary,
                        ref _baseHoleToleranceDictionary,
                        ref _addHoleToleranceDictionary,
                        ref _otherHoleToleranceDictionary
                    );
                }
            }
        }

        /// <summary>
        /// Заполнение валидатора списка допусков.
        /// </summary>
        /// <param name="listValidator">Валидатор.</param>
        private void FillListValidator(Utils.ListValidator listValidator)
        {
            // Replaces the allowed names with every key in the eight tables, holes first and then
            // shafts, class by class. It uses whatever tables were loaded last, so it must follow
            // the RefillDictionaries call for the same record. A null validator is skipped.
            if (listValidator != null)
            {
                listValidator.ListOfAllowedValues.Clear();

                foreach (var pair in PreferHoleToleranceDictionary)
                    listValidator.ListOfAllowedValues.Add(pair.Key);
                foreach (var pair in BaseHoleToleranceDictionary)
                    listValidator.ListOfAllowedValues.Add(pair.Key);
                foreach (var pair in AdditionalHoleToleranceDictionary)
                    listValidator.ListOfAllowedValues.Add(pair.Key);
                foreach (var pair in OtherHoleToleranceDictionary)
                    listValidator.ListOfAllowedValues.Add(pair.Key);

                foreach (var pair in PreferShaftToleranceDictionary)
                    listValidator.ListOfAllowedValues.Add(pair.Key);
                foreach (var pair in BaseShaftToleranceDictionary)
                    listValidator.ListOfAllowedValues.Add(pair.Key);
                foreach (var pair in AdditionalShaftToleranceDictionary)
                    listValidator.ListOfAllowedValues.Add(pair.Key);
                foreach (var pair in OtherShaftToleranceDictionary)
                    listValidator.ListOfAllowedValues.Add(pair.Key);
            }
        }

        /// <summary>
        /// Наполнение выпадающего списка допусков.
        /// </summary>
        private void FillToleranceSearchBox()
        {
            // Points the search box at the current record's validator, then rebuilds the drop-down
            // with one token per fit in the tables. Each token is tagged with its class so
            // Command_Executed can find the table again; hole and shaft tokens share classes and
            // are told apart by the letter case of the name.
            _toleranceSearchBox.Validator = _toleranceSearchValidatorsDic[_currentDicKey];
            if (ToleranceSearchSource != null)
            {
                ToleranceSearchSource.Clear();
                foreach (var pair in PreferHoleToleranceDictionary)
                {
                    ToleranceSearchToken token = new ToleranceSearchToken(ToleranceClassEnum.Prefer, pair.Key, this);
                    ToleranceSearchSource.Add(token);
                }
                foreach (var pair in BaseHoleToleranceDictionary)
                {
                    ToleranceSearchToken token = new ToleranceSearchToken(ToleranceClassEnum.Base, pair.Key, this);
                    ToleranceSearchSource.Add(token);
                }
                foreach (var pair in AdditionalHoleToleranceDictionary)
                {
                    ToleranceSearchToken token = new ToleranceSearchToken(ToleranceClassEnum.Additional, pair.Key, this);
                    ToleranceSearchSource.Add(token);
                }
                foreach (var pair in OtherHoleToleranceDictionary)
                {
                    ToleranceSearchToken token = new ToleranceSearchToken(ToleranceClassEnum.Other, pair.Key, this);
                    ToleranceSearchSource.Add(token);
                }

                foreach (var pair in PreferShaftToleranceDictionary)
                {
                    ToleranceSearchToken token = new ToleranceSearchToken(ToleranceClassEnum.Prefer, pair.Key, this);
                    ToleranceSearchSource.Add(token);
                }
                foreach (var pair in BaseShaftToleranceDictionary)
                {
                    ToleranceSearchToken token = new ToleranceSearchToken(ToleranceClassEnum.Base, pair.Key, this);
                    ToleranceSearchSource.Add(token);
                }
                foreach (var pair in AdditionalShaftToleranceDictionary)
                {
                    ToleranceSearchToken token = new ToleranceSearchToken(ToleranceClassEnum.Additional, pair.Key, this);
                    ToleranceSearchSource.Add(token);
                }
                foreach (var pair in OtherShaftToleranceDictionary)
                {
                    ToleranceSearchToken token = new ToleranceSearchToken(ToleranceClassEnum.Other, pair.Key, this);
                    ToleranceSearchSource.Add(token);
                }
                SortToleranceSearchSource();
            }
        }

        /// <summary>
        /// Добавление элемента в поисковом выпадающем списке.
        /// </summary>
        private void AddToleranceSearchToken(String toleranceName)
        {
            // Adds a name that is not already in the drop-down as an Other-class token, then
            // sorts, so a name set through UpdateToleranceParams shows up in the list and can be
            // matched. Names already present are left alone; the match uses the same
            // case-sensitive comparison as UpdateToleranceBySearchBox.
            ToleranceSearchToken token =
                ToleranceSearchSource.SearchTokens.Find(delegate (ToleranceSearchToken n)
                {
                    return String.Compare(n.Text, toleranceName) == 0;
                });

            if (token == null)
            {
                token = new ToleranceSearchToken(ToleranceClassEnum.Other, toleranceName, this);
                ToleranceSearchSource.Add(token);
                SortToleranceSearchSource();
            }
        }

        /// <summary>
        /// Сортировка выпадающего списка поиска допуска.
        /// </summary>
        private void SortToleranceSearchSource()
        {
            // Orders names by their letter part, then by their number as an integer, so "H7" comes
            // before "H11" even though plain text order would put "H11" first. The split happens
            // at each letter-to-digit boundary: "js6" gives "js" and "6". Each name is expected to
            // be letters followed by digits.
            ToleranceSearchSource.SearchTokens.Sort(
                delegate (ToleranceSearchToken p1, ToleranceSearchToken p2)
                {
                    String[] str1 = Regex.Split(p1.Text, @"(?<=\p{L})(?=\p{N})");
                    String[] str2 = Regex.Split(p2.Text, @"(?<=\p{L})(?=\p{N})");
                    var res = str1[0].CompareTo(str2[0]);
                    if (res == 0)
                    {
                        int num1 = Convert.ToInt32(str1[1]);
                        int num2 = Convert.ToInt32(str2[1]);
                        if (num1 != num2)
                            res = num1 > num2 ? 1 : -1;
                    }
                    return res;
                });
        }

        #region IBaseDialogControl implementation

        /// <summary>
        /// Определяет корретность значения.
        /// </summary>
        public bool IsValidValue()
        {
            // First commits any focused deviation box, restoring emptied input from the last entry
            // value, so the validators see the latest input. It then checks the records for the
            // dialog type, selects the first failing record by clicking its button, and returns
            // false; otherwise it returns whether the shown boxes are valid.
            Utils.ListValidator toleranceNameValidator = _toleranceSearchBox.Validator;
            // Cast with as: UpdateDefectsValidators installs NumericRangeValidator instances on
            // the linear boxes.
            Utils.NumericRangeValidator upperLimitValidator = _highDefectBox.Validator as Utils.NumericRangeValidator;
            Utils.NumericRangeValidator lowerLimitValidator = _lowDefectBox.Validator as Utils.NumericRangeValidator;

            Utils.NumericRangeValidator upperAngleLimitValidator = _angleHighDefectBox.Validator;
            Utils.NumericRangeValidator lowerAngleLimitValidator = _angleLowDefectBox.Validator;

            // Only the box that has focus is committed, because values in other boxes were already
            // committed when they lost focus.
            if (IsAngleTypeDialogControls())
            {
                if (_angleHighDefectBox.IsFocused)
                {
                    if (double.IsNaN(_angleHighDefectBox.Value))
                    {
                        _angleHighDefectBox.Value = _lastAngle;
                    }
                    UpdateAngleHighDefect();
                }
                else if (_angleLowDefectBox.IsFocused)
                {
                    if (double.IsNaN(_angleLowDefectBox.Value))
                    {
                        _angleLowDefectBox.Value = _lastAngle;
                    }
                    UpdateAngleLowDefect();
                }
            }
            else
            {
                if (_highDefectBox.IsFocused)
                {
	                if (String.IsNullOrEmpty(_highDefectBox.Text))
	                {
						 _highDefectBox.Text = _lastValue;
					}
					UpdateHighDefect();
                }
                else if (_lowDefectBox.IsFocused)
                {
					if (String.IsNullOrEmpty(_lowDefectBox.Text))
	                {
						 _lowDefectBox.Text = _lastValue;
					}
					UpdateLowDefect();
                }
            }

            switch (ToleranceDialogType)
            {
                case ToleranceDialogTypeEnum.Linear:
                case ToleranceDialogTypeEnum.LinearLight:
                    {
                        // Single-record linear types show only P1, so the live validator states of
                        // the name and deviation boxes decide.
                        return toleranceNameValidator.IsValid &&
                               upperLimitValidator.IsValid &&
                               lowerLimitValidator.IsValid;
                    }

                case ToleranceDialogTypeEnum.Angular:
                case ToleranceDialogTypeEnum.AngularLight:
                    {
                        // Single-record angular types only need both angle ranges to pass.
                        return upperAngleLimitValidator.IsValid &&
                               lowerAngleLimitValidator.IsValid;
                    }

                // Every enabled record is checked from its stored values, since only the shown
                // record has live box state. A linear record needs an exact name match in its own
                // list, and both deviations, formatted with ToString() in the current culture,
                // must pass the range validators of the shown boxes. Disabled records are skipped,
                // and checking goes in P1, P2, P3 order.
                case ToleranceDialogTypeEnum.XYZ:
                    {
                        if (_toleranceParamsDic["P1"].ToleranceEnabled)
                        {
                            if (!_toleranceSearchValidatorsDic["P1"].CheckValue(_toleranceParamsDic["P1"].ToleranceName,
                                                                    Utils.ListValidationTypeEnum.ValueСoincidence) ||
                                !upperLimitValidator.CheckValue(_toleranceParamsDic["P1"].HighDefect.ToString()) ||
                                !lowerLimitValidator.CheckValue(_toleranceParamsDic["P1"].LowDefect.ToString()))
                            {
                                // Checks and clicks the failing record's button only if it is not
                                // already shown; the click runs Param_Button_Click, which displays
                                // that record.
                                if (!_X_Button.IsChecked.GetValueOrDefault())
                                {
                                    _X_Button.IsChecked = true;
                                    _X_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        // Y, in P2, follows the same linear rules as X.
                        if (_toleranceParamsDic["P2"].ToleranceEnabled)
                        {
                            if (!_toleranceSearchValidatorsDic["P2"].CheckValue(_toleranceParamsDic["P2"].ToleranceName,
                                                                    Utils.ListValidationTypeEnum.ValueСoincidence) ||
                                !upperLimitValidator.CheckValue(_toleranceParamsDic["P2"].HighDefect.ToString()) ||
                                !lowerLimitValidator.CheckValue(_toleranceParamsDic["P2"].LowDefect.ToString()))
                            {
                                if (!_Y_Button.IsChecked.GetValueOrDefault())
                                {
                                    _Y_Button.IsChecked = true;
                                    _Y_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        // Z, in P3, follows the same linear rules; the first failure in key order
                        // is the one shown.
                        if (_toleranceParamsDic["P3"].ToleranceEnabled)
                        {
                            if (!_toleranceSearchValidatorsDic["P3"].CheckValue(_toleranceParamsDic["P3"].ToleranceName,
                                                                    Utils.ListValidationTypeEnum.ValueСoincidence) ||
                                !upperLimitValidator.CheckValue(_toleranceParamsDic["P3"].HighDefect.ToString()) ||
                                !lowerLimitValidator.CheckValue(_toleranceParamsDic["P3"].LowDefect.ToString()))
                            {
                                if (!_Z_Button.IsChecked.GetValueOrDefault())
                                {
                                    _Z_Button.IsChecked = true;
                                    _Z_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        break;
                    }

                // XY checks X and Y with the same linear rules as XYZ.
                case ToleranceDialogTypeEnum.XY:
                    {
                        if (_toleranceParamsDic["P1"].ToleranceEnabled)
                        {
                            if (!_toleranceSearchValidatorsDic["P1"].CheckValue(_toleranceParamsDic["P1"].ToleranceName,
                                                                    Utils.ListValidationTypeEnum.ValueСoincidence) ||
                                !upperLimitValidator.CheckValue(_toleranceParamsDic["P1"].HighDefect.ToString()) ||
                                !lowerLimitValidator.CheckValue(_toleranceParamsDic["P1"].LowDefect.ToString()))
                            {
                                if (!_X_Button.IsChecked.GetValueOrDefault())
                                {
                                    _X_Button.IsChecked = true;
                                    _X_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        if (_toleranceParamsDic["P2"].ToleranceEnabled)
                        {
                            if (!_toleranceSearchValidatorsDic["P2"].CheckValue(_toleranceParamsDic["P2"].ToleranceName,
                                                                    Utils.ListValidationTypeEnum.ValueСoincidence) ||
                                !upperLimitValidator.CheckValue(_toleranceParamsDic["P2"].HighDefect.ToString()) ||
                                !lowerLimitValidator.CheckValue(_toleranceParamsDic["P2"].LowDefect.ToString()))
                            {
                                if (!_Y_Button.IsChecked.GetValueOrDefault())
                                {
                                    _Y_Button.IsChecked = true;
                                    _Y_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        break;
                    }

                // RAB checks R in P1 with the linear rules, and A in P2 and B in P3 against the
                // angle ranges only, since angle records have no fit names.
                case ToleranceDialogTypeEnum.RAB:
                    {
                        if (_toleranceParamsDic["P1"].ToleranceEnabled)
                        {
                            if (!_toleranceSearchValidatorsDic["P1"].CheckValue(_toleranceParamsDic["P1"].ToleranceName,
                                                                    Utils.ListValidationTypeEnum.ValueСoincidence) ||
                                !upperLimitValidator.CheckValue(_toleranceParamsDic["P1"].HighDefect.ToString()) ||
                                !lowerLimitValidator.CheckValue(_toleranceParamsDic["P1"].LowDefect.ToString()))
                            {
                                if (!_R_Button.IsChecked.GetValueOrDefault())
                                {
                                    _R_Button.IsChecked = true;
                                    _R_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        if (_toleranceParamsDic["P2"].ToleranceEnabled)
                        {
                            if (!upperAngleLimitValidator.CheckValue(_toleranceParamsDic["P2"].HighDefect.ToString()) ||
                                !lowerAngleLimitValidator.CheckValue(_toleranceParamsDic["P2"].LowDefect.ToString()))
                            {
                                if (!_A_Button.IsChecked.GetValueOrDefault())
                                {
                                    _A_Button.IsChecked = true;
                                    _A_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        if (_toleranceParamsDic["P3"].ToleranceEnabled)
                        {
                            if (!upperAngleLimitValidator.CheckValue(_toleranceParamsDic["P3"].HighDefect.ToString()) ||
                                !lowerAngleLimitValidator.CheckValue(_toleranceParamsDic["P3"].LowDefect.ToString()))
                            {
                                if (!_B_Button.IsChecked.GetValueOrDefault())
                                {
                                    _B_Button.IsChecked = true;
                                    _B_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        break;
                    }

                // RAZ checks R as linear, A as an angle, and Z in P3 as linear with its own name
                // list.
                case ToleranceDialogTypeEnum.RAZ:
                    {
                        if (_toleranceParamsDic["P1"].ToleranceEnabled)
                        {
                            if (!_toleranceSearchValidatorsDic["P1"].CheckValue(_toleranceParamsDic["P1"].ToleranceName,
                                                                    Utils.ListValidationTypeEnum.ValueСoincidence) ||
                                !upperLimitValidator.CheckValue(_toleranceParamsDic["P1"].HighDefect.ToString()) ||
                                !lowerLimitValidator.CheckValue(_toleranceParamsDic["P1"].LowDefect.ToString()))
                            {
                                if (!_R_Button.IsChecked.GetValueOrDefault())
                                {
                                    _R_Button.IsChecked = true;
                                    _R_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        if (_toleranceParamsDic["P2"].ToleranceEnabled)
                        {
                            if (!upperAngleLimitValidator.CheckValue(_toleranceParamsDic["P2"].HighDefect.ToString()) ||
                                !lowerAngleLimitValidator.CheckValue(_toleranceParamsDic["P2"].LowDefect.ToString()))
                            {
                                if (!_A_Button.IsChecked.GetValueOrDefault())
                                {
                                    _A_Button.IsChecked = true;
                                    _A_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        if (_toleranceParamsDic["P3"].ToleranceEnabled)
                        {
                            if (!_toleranceSearchValidatorsDic["P3"].CheckValue(_toleranceParamsDic["P3"].ToleranceName,
                                                                    Utils.ListValidationTypeEnum.ValueСoincidence) ||
                                !upperLimitValidator.CheckValue(_toleranceParamsDic["P3"].HighDefect.ToString()) ||
                                !lowerLimitValidator.CheckValue(_toleranceParamsDic["P3"].LowDefect.ToString()))
                            {
                                if (!_Z_Button.IsChecked.GetValueOrDefault())
                                {
                                    _Z_Button.IsChecked = true;
                                    _Z_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        break;
                    }

                // RA checks R as linear and A as an angle.
                case ToleranceDialogTypeEnum.RA:
                    {
                        if (_toleranceParamsDic["P1"].ToleranceEnabled)
                        {
                            if (!_toleranceSearchValidatorsDic["P1"].CheckValue(_toleranceParamsDic["P1"].ToleranceName,
                                                Utils.ListValidationTypeEnum.ValueСoincidence) ||
                                !upperLimitValidator.CheckValue(_toleranceParamsDic["P1"].HighDefect.ToString()) ||
                                !lowerLimitValidator.CheckValue(_toleranceParamsDic["P1"].LowDefect.ToString()))
                            {
                                if (!_R_Button.IsChecked.GetValueOrDefault())
                                {
                                    _R_Button.IsChecked = true;
                                    _R_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        if (_toleranceParamsDic["P2"].ToleranceEnabled)
                        {
                            if (!upperAngleLimitValidator.CheckValue(_toleranceParamsDic["P2"].HighDefect.ToString()) ||
                                !lowerAngleLimitValidator.CheckValue(_toleranceParamsDic["P2"].LowDefect.ToString()))
                            {
                                if (!_A_Button.IsChecked.GetValueOrDefault())
                                {
                                    _A_Button.IsChecked = true;
                                    _A_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        break;
                    }

                // AB has only angle records, A in P2 and B in P3, so only the angle ranges are
                // checked.
                case ToleranceDialogTypeEnum.AB:
                    {
                        if (_toleranceParamsDic["P2"].ToleranceEnabled)
                        {
                            if (!upperAngleLimitValidator.CheckValue(_toleranceParamsDic["P2"].HighDefect.ToString()) ||
                                !lowerAngleLimitValidator.CheckValue(_toleranceParamsDic["P2"].LowDefect.ToString()))
                            {
                                if (!_A_Button.IsChecked.GetValueOrDefault())
                                {
                                    _A_Button.IsChecked = true;
                                    _A_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        if (_toleranceParamsDic["P3"].ToleranceEnabled)
                        {
                            if (!upperAngleLimitValidator.CheckValue(_toleranceParamsDic["P3"].HighDefect.ToString()) ||
                                !lowerAngleLimitValidator.CheckValue(_toleranceParamsDic["P3"].LowDefect.ToString()))
                            {
                                if (!_B_Button.IsChecked.GetValueOrDefault())
                                {
                                    _B_Button.IsChecked = true;
                                    _B_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        break;
                    }

                // AZ checks A in P2 as an angle and Z in P3 as linear with its name list.
                case ToleranceDialogTypeEnum.AZ:
                    {
                        if (_toleranceParamsDic["P2"].ToleranceEnabled)
                        {
                            if (!upperAngleLimitValidator.CheckValue(_toleranceParamsDic["P2"].HighDefect.ToString()) ||
                                !lowerAngleLimitValidator.CheckValue(_toleranceParamsDic["P2"].LowDefect.ToString()))
                            {
                                if (!_A_Button.IsChecked.GetValueOrDefault())
                                {
                                    _A_Button.IsChecked = true;
                                    _A_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        if (_toleranceParamsDic["P3"].ToleranceEnabled)
                        {
                            if (!_toleranceSearchValidatorsDic["P3"].CheckValue(_toleranceParamsDic["P3"].ToleranceName,
                                                                    Utils.ListValidationTypeEnum.ValueСoincidence) ||
                                !upperLimitValidator.CheckValue(_toleranceParamsDic["P3"].HighDefect.ToString()) ||
                                !lowerLimitValidator.CheckValue(_toleranceParamsDic["P3"].LowDefect.ToString()))
                            {
                                if (!_Z_Button.IsChecked.GetValueOrDefault())
                                {
                                    _Z_Button.IsChecked = true;
                                    _Z_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                                }
                                return false;
                            }
                        }
                        break;
                    }
            }

            // Reached by the multi-record types when no enabled record failed. The focused box is
            // committed once more, and the result is the validity of the boxes currently shown.
            if (IsAngleTypeDialogControls())
            {
                if (_angleHighDefectBox.IsFocused)
                {
                    UpdateAngleHighDefect();
                }
                else if (_angleLowDefectBox.IsFocused)
                {
                    UpdateAngleLowDefect();
                }
                return _angleHighDefectBox.IsValidValue && _angleLowDefectBox.IsValidValue;
            }
            else
            {
                if (_highDefectBox.IsFocused)
                {
                    // An emptied linear box gets back its entry text before the final commit.
                    if (String.IsNullOrEmpty(_highDefectBox.Text))
                    {
                        _highDefectBox.Text = _lastValue;
                    }
                    UpdateHighDefect();
                }
                else if (_lowDefectBox.IsFocused)
                {
                    if (String.IsNullOrEmpty(_lowDefectBox.Text))
                    {
                        _lowDefectBox.Text = _lastValue;
                    }
                    UpdateLowDefect();
                }
                return _highDefectBox.IsValidValue && _lowDefectBox.IsValidValue;
            }
        }

        /// <summary>
        /// Отображает сообщение валидатора.
        /// </summary>
        public void ShowValidatorMessage()
        {
            // Focuses the first invalid box in display order and shows only its message: high then
            // low for angle records; name, high, low for linear ones, with the text selected for
            // retyping.
            if (IsAngleTypeDialogControls())
            {
                if (!_angleHighDefectBox.IsValidValue)
                {
                    _angleHighDefectBox.Focus();
                    _angleHighDefectBox.Validator.ShowMessage();
                }
                else if (!_angleLowDefectBox.IsValidValue)
                {
                    _angleLowDefectBox.Focus();
                    _angleLowDefectBox.Validator.ShowMessage();
                }
            }
            else
            {
                if (!_toleranceSearchBox.IsValidValue)
                {
                    _toleranceSearchBox.Focus();
                    _toleranceSearchBox.SelectAll();
                    _toleranceSearchBox.Validator.ShowMessage();
                }
                else if (!_highDefectBox.IsValidValue)
                {
                    _highDefectBox.Focus();
                    _highDefectBox.SelectAll();
                    _highDefectBox.Validator.ShowMessage();
                }
                else if (!_lowDefectBox.IsValidValue)
                {
                    _lowDefectBox.Focus();
                    _lowDefectBox.SelectAll();
                    _lowDefectBox.Validator.ShowMessage();
                }
            }
        }
        //Доступ к текущим данным, если DialogType равен ToleranceDialogTypeEnum.Linear/ToleranceDialogTypeEnum.LinearLight/ToleranceDialogTypeEnum.Angular/ToleranceDialogTypeEnum.AngularLight.
        public ToleranceParams GetToleranceParams()
        {
            // Returns the stored record object itself, so changes a caller makes to it reach the
            // dialog's data but not the controls until they are refreshed.
            return _toleranceParamsDic["P1"];
        }
        /// <summary>
        /// The numbered getters return the records by key: 1 for P1, 2 for P2, 3 for P3.
        /// </summary>
        public ToleranceParams GetToleranceParams1()
        {
            return _toleranceParamsDic["P1"];
        }
        public ToleranceParams GetToleranceParams2()
        {
            return _toleranceParamsDic["P2"];
        }
        public ToleranceParams GetToleranceParams3()
        {
            return _toleranceParamsDic["P3"];
        }

        /// <summary>
        /// Обновление параметров допуска.
        /// </summary>
        /// <param name="toleranceName">Имя допуска.</param>
        /// <param name="highDefect">Верхнее отклонение.</param>
        /// <param name="lowDefect">Нижнее отклонение.</param>
        /// <param name="isHole">Допуск отверстия.</param>
        public void UpdateToleranceParams(String toleranceName, double highDefect, double lowDefect, bool isHole)
        {
            // Applies a fit chosen outside the search box. It does nothing when the name equals
            // the current one, even if the deviations differ. The drop-down is rebuilt when the
            // hole or shaft flag changes, and the name is added as a token so the shown text
            // matches an entry. The deviations are stored as given, without the zero-nominal rule,
            // and decimals are not padded. IsUserInput is cleared during the update and set back
            // to true afterwards.
            if (CurrentToleranceParams.ToleranceName != toleranceName)
            {
                IsUserInput = false;
                bool isHoleTolerance = CurrentToleranceParams.IsHoleTolerance;
                CurrentToleranceParams.IsHoleTolerance = isHole;
                if (CurrentToleranceParams.IsHoleTolerance != isHoleTolerance)
                    FillToleranceSearchBox();
                CurrentToleranceParams.ToleranceName = toleranceName;
                AddToleranceSearchToken(CurrentToleranceParams.ToleranceName);
                _toleranceSearchBox.PopupForbidden = true;
                _toleranceSearchBox.Text = CurrentToleranceParams.ToleranceName;
                _toleranceSearchBox.PopupForbidden = false;

                CurrentToleranceParams.HighDefect = highDefect;
                UpdateHighDefect_TextByValue();

                CurrentToleranceParams.LowDefect = lowDefect;
                UpdateLowDefect_TextByValue();

                if (ToleranceParamsChanged != null)
                    ToleranceParamsChanged(CurrentToleranceParams);
                IsUserInput = true;
            }
        }
        #endregion

        /// <summary>
        /// Проверяет корректность имени выбранного допуска.
        /// </summary>
        /// <returns></returns>
        public bool IsToleranceNameValid()
        {
            // Gives false before the control is loaded or without a search box; otherwise it
            // reports the box's current validity.
            if (IsLoaded)
            {
                if (_toleranceSearchBox != null)
                    return _toleranceSearchBox.IsValidValue;
            }
            return false;
        }
        #endregion
    }
}
