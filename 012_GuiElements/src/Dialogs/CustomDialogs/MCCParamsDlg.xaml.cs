/*
 * Hosts the editing panel for a body's mass, density, material, centre of mass, 3×3 inertia
 * moments and hatch style, with every value exposed as a dependency property for binding.
 * OnApplyTemplate finds the named template parts. Loaded then queues a dispatcher callback that
 * attaches handlers, installs range validators and captures the host window, and Unloaded detaches
 * those handlers. Button clicks and switch changes are passed on to the host as Action events.
 * Inertia cell edits go through the InertiaMomentValueChanged callback, which may accept, replace
 * or reject them, and upper-triangle values are copied into the disabled lower-triangle cells.
 * PositiveButtonClick validates each visible numeric field, and RecalcDialogSize switches the host
 * window between two fixed heights.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Логика взаимодействия для MCCParamsDlg.xaml
    /// </summary>
    public partial class MCCParamsDlg : UserControl, BaseDialogControls.IBaseDialogControl
    {
        #region Enums
        /// <summary>
        /// Row indices of InertiaMomentsCollection; the names also become the row captions through
        /// ToString, so renaming a member changes the text shown in the table.
        /// </summary>
        private enum InertiaMomentRows : int
        {
            Jx = 0,
            Jy = 1,
            Jz = 2
        }
        /// <summary>
        /// Column indices passed to InertiaMomentValueChanged as its column argument, in the same
        /// order as the X, Y and Z properties of a row.
        /// </summary>
        private enum InertiaMomentColumns : int
        {
            X = 0,
            Y = 1,
            Z = 2
        }
        #endregion
        #region Delegates
        /// <summary>
        /// Called when an inertia cell loses focus with changed text. Returning true makes the
        /// dialog store the out value, which may be a normalised form of the input; returning false
        /// restores the text the cell had when it got focus. The callback must assign value,
        /// because the handlers' initial newValue is overwritten by the out parameter.
        /// </summary>
        public delegate bool InertiaMomentValueChangedDelegate(int row, int column, out string value);
        #endregion
        #region Events
        /// <summary>
        /// A single delegate rather than an event, so only one handler is active at a time. When it
        /// is null, edited inertia text is kept as typed, and the Y and Z handlers still copy it
        /// into the lower triangle.
        /// </summary>
        public InertiaMomentValueChangedDelegate InertiaMomentValueChanged;

        #endregion
        #region Dependency Properties
        public static readonly DependencyProperty IsGroupModeProperty =
            DependencyProperty.Register(nameof(IsGroupMode), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(false));
        public bool IsGroupMode
        {
            get { return (bool)GetValue(IsGroupModeProperty); }
            set { SetValue(IsGroupModeProperty, value); }
        }

        public static readonly DependencyProperty WayOfCalculationProperty =
            DependencyProperty.Register(nameof(WayOfCalculation), typeof(WayOfCalculationEnum), typeof(MCCParamsDlg),
                new PropertyMetadata(WayOfCalculationEnum.BySourceData));
        /// <summary>
        /// Its value is used at load to pick the matching WayOfCalculationCollection item in the
        /// combo, and it is overwritten whenever the user selects another item.
        /// </summary>
        public WayOfCalculationEnum WayOfCalculation
        {
            get { return (WayOfCalculationEnum)GetValue(WayOfCalculationProperty); }
            set { SetValue(WayOfCalculationProperty, value); }
        }

        public static readonly DependencyProperty IsWayOfCalcEnabledProperty =
            DependencyProperty.Register(nameof(IsWayOfCalcEnabled), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(false));
        public bool IsWayOfCalcEnabled
        {
            get { return (bool)GetValue(IsWayOfCalcEnabledProperty); }
            set { SetValue(IsWayOfCalcEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsWayOfCalcVisibleProperty =
            DependencyProperty.Register(nameof(IsWayOfCalcVisible), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(true));
        public bool IsWayOfCalcVisible
        {
            get { return (bool)GetValue(IsWayOfCalcVisibleProperty); }
            set { SetValue(IsWayOfCalcVisibleProperty, value); }
        }

        public static readonly DependencyProperty MassProperty =
            DependencyProperty.Register(nameof(Mass), typeof(double), typeof(MCCParamsDlg),
                new PropertyMetadata(0.0));
        /// <summary>
        /// The bounds enforced on this value come from MinMass and MaxMass through the validator on
        /// the mass spin control, not from property metadata, so a value set in code is not
        /// range-checked here.
        /// </summary>
        public double Mass
        {
            get { return (double)GetValue(MassProperty); }
            set { SetValue(MassProperty, value); }
        }

        public static readonly DependencyProperty IsMassEnabledProperty =
            DependencyProperty.Register(nameof(IsMassEnabled), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(false));
        public bool IsMassEnabled
        {
            get { return (bool)GetValue(IsMassEnabledProperty); }
            set { SetValue(IsMassEnabledProperty, value); }
        }

        public static readonly DependencyProperty MassIsNaNProperty =
            DependencyProperty.Register(nameof(MassIsNaN), typeof(NaNValueEnum), typeof(MCCParamsDlg),
                new PropertyMetadata(NaNValueEnum.Undefined));
        public NaNValueEnum MassIsNaN
        {
            get { return (NaNValueEnum)GetValue(MassIsNaNProperty); }
            set { SetValue(MassIsNaNProperty, value); }
        }

        public static readonly DependencyProperty MassUnitsProperty =
            DependencyProperty.Register(nameof(MassUnits), typeof(string), typeof(MCCParamsDlg),
                new PropertyMetadata(string.Empty));
        public string MassUnits
        {
            get { return (string)GetValue(MassUnitsProperty); }
            set { SetValue(MassUnitsProperty, value); }
        }

        public static readonly DependencyProperty DensityProperty =
            DependencyProperty.Register(nameof(Density), typeof(double), typeof(MCCParamsDlg),
                new PropertyMetadata(0.0));
        public double Density
        {
            get { return (double)GetValue(DensityProperty); }
            set { SetValue(DensityProperty, value); }
        }

        public static readonly DependencyProperty IsDensityEnabledProperty =
            DependencyProperty.Register(nameof(IsDensityEnabled), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(false));
        public bool IsDensityEnabled
        {
            get { return (bool)GetValue(IsDensityEnabledProperty); }
            set { SetValue(IsDensityEnabledProperty, value); }
        }

        public static readonly DependencyProperty DensityIsNaNProperty =
            DependencyProperty.Register(nameof(DensityIsNaN), typeof(NaNValueEnum), typeof(MCCParamsDlg),
                new PropertyMetadata(NaNValueEnum.Undefined));
        public NaNValueEnum DensityIsNaN
        {
            get { return (NaNValueEnum)GetValue(DensityIsNaNProperty); }
            set { SetValue(DensityIsNaNProperty, value); }
        }

        public static readonly DependencyProperty DensityUnitsProperty =
            DependencyProperty.Register(nameof(DensityUnits), typeof(string), typeof(MCCParamsDlg),
                new PropertyMetadata(string.Empty));
        public string DensityUnits
        {
            get { return (string)GetValue(DensityUnitsProperty); }
            set { SetValue(DensityUnitsProperty, value); }
        }

        /// <summary>
        /// The current value is passed as the argument of DensityFromBookButtonClick when the
        /// density book button is clicked.
        /// </summary>
        public static readonly DependencyProperty DensityFromBookProperty =
            DependencyProperty.Register(nameof(DensityFromBook), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(false));
        public bool DensityFromBook
        {
            get { return (bool)GetValue(DensityFromBookProperty); }
            set { SetValue(DensityFromBookProperty, value); }
        }

        public static readonly DependencyProperty IsDensityFromBookEnabledProperty =
            DependencyProperty.Register(nameof(IsDensityFromBookEnabled), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(false));
        public bool IsDensityFromBookEnabled
        {
            get { return (bool)GetValue(IsDensityFromBookEnabledProperty); }
            set { SetValue(IsDensityFromBookEnabledProperty, value); }
        }

        /// <summary>
        /// Registered with a default of true, so the material editing parts start enabled unless
        /// the host turns them off.
        /// </summary>
        public static readonly DependencyProperty IsMaterialEnabledProperty =
            DependencyProperty.Register(nameof(IsMaterialEnabled), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsCenterOfMassVisibleProperty =
            DependencyProperty.Register(nameof(IsCenterOfMassVisible), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(true));
        public bool IsCenterOfMassVisible
        {
            get { return (bool)GetValue(IsCenterOfMassVisibleProperty); }
            set { SetValue(IsCenterOfMassVisibleProperty, value); }
        }
                
        public static readonly DependencyProperty CenterOfMassProperty =
            DependencyProperty.Register(nameof(CenterOfMass), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(false));
        /// <summary>
        /// Read by RecalcDialogSize together with InertiaMoments to decide whether the window needs
        /// the taller layout.
        /// </summary>
        public bool CenterOfMass
        {
            get { return (bool)GetValue(CenterOfMassProperty); }
            set { SetValue(CenterOfMassProperty, value); }
        }

        public static readonly DependencyProperty CenterOfMassXProperty =
            DependencyProperty.Register(nameof(CenterOfMassX), typeof(double), typeof(MCCParamsDlg),
                new PropertyMetadata(0.0));
        public double CenterOfMassX
        {
            get { return (double)GetValue(CenterOfMassXProperty); }
            set { SetValue(CenterOfMassXProperty, value); }
        }

        public static readonly DependencyProperty CenterOfMassYProperty =
            DependencyProperty.Register(nameof(CenterOfMassY), typeof(double), typeof(MCCParamsDlg),
                new PropertyMetadata(0.0));
        public double CenterOfMassY
        {
            get { return (double)GetValue(CenterOfMassYProperty); }
            set { SetValue(CenterOfMassYProperty, value); }
        }

        public static readonly DependencyProperty CenterOfMassZProperty =
            DependencyProperty.Register(nameof(CenterOfMassZ), typeof(double), typeof(MCCParamsDlg),
                new PropertyMetadata(0.0));
        public double CenterOfMassZ
        {
            get { return (double)GetValue(CenterOfMassZProperty); }
            set { SetValue(CenterOfMassZProperty, value); }
        }

        public static readonly DependencyProperty MaterialProperty =
            DependencyProperty.Register(nameof(Material), typeof(string), typeof(MCCParamsDlg),
                new PropertyMetadata(string.Empty));
        /// <summary>
        /// Cleared by the material clear button before MaterialClearButtonClick is raised, and
        /// copied to the clipboard by the copy menu item when it is not empty.
        /// </summary>
        public string Material
        {
            get { return (string)GetValue(MaterialProperty); }
            set { SetValue(MaterialProperty, value); }
        }
        public bool IsMaterialEnabled
        {
            get { return (bool)GetValue(IsMaterialEnabledProperty); }
            set { SetValue(IsMaterialEnabledProperty, value); }
        }

        public static readonly DependencyProperty HatchEditEnabledProperty =
            DependencyProperty.Register(nameof(HatchEditEnabled), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(false));
        public bool HatchEditEnabled
        {
            get { return (bool)GetValue(HatchEditEnabledProperty); }
            set { SetValue(HatchEditEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsHatchVisibleProperty =
            DependencyProperty.Register(nameof(IsHatchVisible), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(true));
        public bool IsHatchVisible
        {
            get { return (bool)GetValue(IsHatchVisibleProperty); }
            set { SetValue(IsHatchVisibleProperty, value); }
        }

        public static readonly DependencyProperty HatchStyleModelProperty =
            DependencyProperty.Register(nameof(HatchStyleModel), typeof(ParameterStyleComboBoxModel), typeof(MCCParamsDlg),
                new PropertyMetadata(null));
        public ParameterStyleComboBoxModel HatchStyleModel
        {
            get { return (ParameterStyleComboBoxModel)GetValue(HatchStyleModelProperty); }
            set { SetValue(HatchStyleModelProperty, value); }
        }

        public static readonly DependencyProperty HatchAngleProperty =
            DependencyProperty.Register(nameof(HatchAngle), typeof(double), typeof(MCCParamsDlg),
                new PropertyMetadata(45.0));
        /// <summary>
        /// The default of 45 lies inside the default hatch angle range of -360 to 360 set in the
        /// constructor.
        /// </summary>
        public double HatchAngle
        {
            get { return (double)GetValue(HatchAngleProperty); }
            set { SetValue(HatchAngleProperty, value); }
        }

        public static readonly DependencyProperty HatchColorProperty =
            DependencyProperty.Register(nameof(HatchColor), typeof(Color), typeof(MCCParamsDlg),
                new PropertyMetadata(Colors.Black));
        public Color HatchColor
        {
            get { return (Color)GetValue(HatchColorProperty); }
            set { SetValue(HatchColorProperty, value); }
        }

        public static readonly DependencyProperty IsRecalcEnabledProperty =
            DependencyProperty.Register(nameof(IsRecalcEnabled), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(false));
        /// <summary>
        /// Set to true by any text change in the mass or density controls; nothing in this class
        /// sets it back to false, so the host has to reset it after recalculating.
        /// </summary>
        public bool IsRecalcEnabled
        {
            get { return (bool)GetValue(IsRecalcEnabledProperty); }
            set { SetValue(IsRecalcEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsRecalcVisibleProperty =
            DependencyProperty.Register(nameof(IsRecalcVisible), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(true));
        public bool IsRecalcVisible
        {
            get { return (bool)GetValue(IsRecalcVisibleProperty); }
            set { SetValue(IsRecalcVisibleProperty, value); }
        }

        public static readonly DependencyProperty InertiaMomentsUnitsProperty =
            DependencyProperty.Register(nameof(InertiaMomentsUnits), typeof(string), typeof(MCCParamsDlg),
                new PropertyMetadata(string.Empty));
        public string InertiaMomentsUnits
        {
            get { return (string)GetValue(InertiaMomentsUnitsProperty); }
            set { SetValue(InertiaMomentsUnitsProperty, value); }
        }

        public static readonly DependencyProperty InertiaMomentsProperty =
            DependencyProperty.Register(nameof(InertiaMoments), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(false));
        /// <summary>
        /// Read by RecalcDialogSize; the inertia switch raises InertiaMomentsChanged after the
        /// window has been resized.
        /// </summary>
        public bool InertiaMoments
        {
            get { return (bool)GetValue(InertiaMomentsProperty); }
            set { SetValue(InertiaMomentsProperty, value); }
        }

        public static readonly DependencyProperty IsInertiaMomentsVisibleProperty =
            DependencyProperty.Register(nameof(IsInertiaMomentsVisible), typeof(bool), typeof(MCCParamsDlg),
                new PropertyMetadata(true));
        /// <summary>
        /// Setting a different value resizes the window straight away. Binding and SetValue do not
        /// pass through this wrapper, so a change made that way does not call RecalcDialogSize
        /// until a switch or calculation change triggers it.
        /// </summary>
        public bool IsInertiaMomentsVisible
        {
            get { return (bool)GetValue(IsInertiaMomentsVisibleProperty); }
            set
            {
                if (value != IsInertiaMomentsVisible)
                {
                    SetValue(IsInertiaMomentsVisibleProperty, value);
                    RecalcDialogSize();
                }
            }
        }

        #endregion
        #region Events
        /// <summary>
        /// Raised only from the recalc button's click handler, which is attached in the deferred
        /// Loaded callback.
        /// </summary>
        public event Action RecalcMCCButtonClick;

        /// <summary>
        /// The argument is DensityFromBook as it was at the moment of the click.
        /// </summary>
        public event Action<bool> DensityFromBookButtonClick;

        public event Action MaterialClearButtonClick;
        public event Action MaterialFromBookButtonClick;
        public event Action MaterialFromListButtonClick;

        /// <summary>
        /// Raised after WayOfCalculation already holds the newly selected value, so handlers can
        /// read it directly.
        /// </summary>
        public event Action WayOfCalculationChanged;

        public event Action AutoFillButtonClick;

        /// <summary>
        /// Raised on both check and uncheck of the centre of mass switch, after RecalcDialogSize
        /// has run.
        /// </summary>
        public event Action CenterOfMassChanged;

        public event Action InertiaMomentsChanged;
        #endregion


        #region Static Constructors
        /// <summary>
        /// Overrides the default style key so that the control's default style, and with it the
        /// template whose PART_ elements OnApplyTemplate looks up, is resolved by this type rather
        /// than by UserControl.
        /// </summary>
        static MCCParamsDlg()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MCCParamsDlg), new FrameworkPropertyMetadata(typeof(MCCParamsDlg)));
        }
        #endregion
        #region Constructors
        /// <summary>
        /// The collections are created here so that bindings and the host always find non-null
        /// instances. CollectionChanged is subscribed before any item is added so that every
        /// inertia row is initialised when it arrives. The ranges default to non-negative mass and
        /// density, the full double range for each centre of mass axis, and -360 to 360 degrees for
        /// the hatch angle.
        /// </summary>
        public MCCParamsDlg()
        {            
            InitializeComponent();
            // Handlers are attached on every Loaded and removed on every Unloaded, so a control
            // that is removed from the tree and added again does not collect duplicate
            // subscriptions.
            Loaded += MCCParamsDlg_Loaded;
            Unloaded += MCCParamsDlg_Unloaded;

            WayOfCalculationCollection = new ObservableCollection<WayOfCalculationItem>();
            HatchAngleCollection = new ObservableCollection<double>();

            InertiaMomentsCollection = new ObservableCollection<MomentValues>();
            InertiaMomentsCollection.CollectionChanged += InertiaMomentsCollection_CollectionChanged;

            _minMass = 0.0;
            _maxMass = double.MaxValue;

            _minDensity = 0.0;
            _maxDensity = double.MaxValue;

            _minCenterOfMass = double.MinValue;
            _maxCenterOfMass = double.MaxValue;

            _minHatchAngle = -360.0;
            _maxHatchAngle = 360.0;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// One field shared by all spin and angle controls; it holds the value of whichever control
        /// last got focus, and CheckSpinControlValidation and CheckAngleControlValidation also
        /// overwrite it when they commit a value.
        /// </summary>
        private double _lastValue;
        private ComboBoxControl _wayOfCalculationCombo;
        private ToolButton _recalcMCCButton;
        private Button _materialClearButton;
        private ToolButton _materialFromBookButton;
        private ToolButton _materialFromListButton;
        private ToolButton _densityFromBookButton;
        private ToolButton _autoFillButton;
        private MenuItem _materialCopyMenuItem;

        private SpinControl _massControl;
        private SpinControl _densityControl;
        private SpinControl _centerOfMassX;
        private SpinControl _centerOfMassY;
        private SpinControl _centerOfMassZ;

        private AngleComboControl _hatchAngleControl;

        private ListBox _inertiaMomentsTable;
        /// <summary>
        /// Text of the inertia cell at the moment it got focus; the LostFocus handlers compare
        /// against it to detect an edit and restore it on rejection. One field serves all nine
        /// cells, since only one can have focus.
        /// </summary>
        string _oldInertiaMomentValue;

        private SwitcherControl _centerOfMassSwitch;
        private SwitcherControl _inertiaMomentsSwitch;

        /// <summary>
        /// Captured at the end of the deferred Loaded callback; until then RecalcDialogSize leaves
        /// the window alone.
        /// </summary>
        private Window _dialogWindow;
        #endregion
        #region Value Ranges

        /// <summary>
        /// Before load only the field is stored, and the Loaded callback later builds the validator
        /// from whatever the fields hold. After load each change replaces the validator at once.
        /// The equality check avoids rebuilding it when the same value is assigned again.
        /// </summary>
        private double _minMass;
        public double MinMass
        {
            get { return _minMass; }
            set
            {
                if (_minMass != value)
                {
                    _minMass = value;
                    if(IsLoaded)
                        _massControl.Validator = new GuiElements.Utils.NumericRangeValidator(_minMass, _maxMass);
                }
            }
        }
        private double _maxMass;
        public double MaxMass
        {
            get { return _maxMass; }
            set
            {
                if (_maxMass != value)
                {
                    _maxMass = value;
                    if (IsLoaded)
                        _massControl.Validator = new GuiElements.Utils.NumericRangeValidator(_minMass, _maxMass);
                }
            }
        }
        /// <summary>
        /// Same pattern as the mass range: stored before load, and applied immediately to the
        /// density control's validator after load.
        /// </summary>
        private double _minDensity;
        public double MinDensity
        {
            get { return _minDensity; }
            set
            {
                if (_minDensity != value)
                {
                    _minDensity = value;
                    if(IsLoaded)
                        _densityControl.Validator = new GuiElements.Utils.NumericRangeValidator(_minDensity, _maxDensity);
                }
            }
        }

        private double _maxDensity;
        public double MaxDensity
        {
            get { return _maxDensity; }
            set
            {
                if (_maxDensity != value)
                {
                    _maxDensity = value;
                    if (IsLoaded)
                        _densityControl.Validator = new GuiElements.Utils.NumericRangeValidator(_minDensity, _maxDensity);
                }
            }
        }
        /// <summary>
        /// One range is shared by all three axes, so changing either bound rebuilds the validators
        /// of the X, Y and Z controls together.
        /// </summary>
        private double _minCenterOfMass;
        public double MinCenterOfMass
        {
            get { return _minCenterOfMass; }
            set
            {
                if (_minCenterOfMass != value)
                {
                    _minCenterOfMass = value;
                    if (IsLoaded)
                    {
                        _centerOfMassX.Validator = new GuiElements.Utils.NumericRangeValidator(_minCenterOfMass, _maxCenterOfMass);
                        _centerOfMassY.Validator = new GuiElements.Utils.NumericRangeValidator(_minCenterOfMass, _maxCenterOfMass);
                        _centerOfMassZ.Validator = new GuiElements.Utils.NumericRangeValidator(_minCenterOfMass, _maxCenterOfMass);
                    }
                }
            }
        }
        private double _maxCenterOfMass;
        public double MaxCenterOfMass
        {
            get { return _maxCenterOfMass; }
            set
            {
                if (_maxCenterOfMass != value)
                {
                    _maxCenterOfMass = value;
                    if (IsLoaded)
                    {
                        _centerOfMassX.Validator = new GuiElements.Utils.NumericRangeValidator(_minCenterOfMass, _maxCenterOfMass);
                        _centerOfMassY.Validator = new GuiElements.Utils.NumericRangeValidator(_minCenterOfMass, _maxCenterOfMass);
                        _centerOfMassZ.Validator = new GuiElements.Utils.NumericRangeValidator(_minCenterOfMass, _maxCenterOfMass);
                    }
                }
            }
        }
        /// <summary>
        /// The hatch angle uses AngleValidator instead of NumericRangeValidator; its bounds default
        /// to -360 and 360.
        /// </summary>
        private double _minHatchAngle;
        public double MinHatchAngle
        {
            get { return _minHatchAngle; }
            set
            {
                if (_minHatchAngle != value)
                {
                    _minHatchAngle = value;
                    if (IsLoaded)
                        _hatchAngleControl.Validator = new GuiElements.Utils.AngleValidator(_minHatchAngle, _maxHatchAngle);
                }
            }
        }

        private double _maxHatchAngle;
        public double MaxHatchAngle
        {
            get { return _maxHatchAngle; }
            set
            {
                if (_maxHatchAngle != value)
                {
                    _maxHatchAngle = value;
                    if (IsLoaded)
                        _hatchAngleControl.Validator = new GuiElements.Utils.AngleValidator(_minHatchAngle, _maxHatchAngle);
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Items are supplied by the host; at load the combo's selection is set to the first item
        /// whose WayOfCalculation equals the property.
        /// </summary>
        public ObservableCollection<WayOfCalculationItem> WayOfCalculationCollection { get; private set; }
        public ObservableCollection<double> HatchAngleCollection { get; private set; }
        /// <summary>
        /// The three rows are expected to be added in order Jx, Jy, Jz. The LostFocus handlers
        /// index this collection by each row's Row value and copy values into rows 1 and 2, so all
        /// three rows must be present before cells are edited.
        /// </summary>
        public ObservableCollection<MomentValues> InertiaMomentsCollection { get; private set; }

        /// <summary>
        /// Window resizing happens only when this is true; otherwise RecalcDialogSize does nothing.
        /// </summary>
        public bool IsFullDialog { get; set; }
        #endregion
        #region Private Methods

        /// <summary>
        /// Only additions are handled, and only the first new item at NewStartingIndex. Removals
        /// and resets are ignored, so Row values are never renumbered after a removal.
        /// </summary>
        private void InertiaMomentsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Row records the item's position because the focus handlers locate it through
                // InertiaMomentsCollection[values.Row].
                InertiaMomentsCollection[e.NewStartingIndex].Row = e.NewStartingIndex;
                InertiaMomentsCollection[e.NewStartingIndex].EnableX = true;
                InertiaMomentsCollection[e.NewStartingIndex].EnableY = true;
                InertiaMomentsCollection[e.NewStartingIndex].EnableZ = true;
                // Lower-triangle cells are disabled so that only the diagonal and the upper
                // triangle can be edited. For example, the item added at index 2 becomes "Jz" with
                // X and Y disabled and only Z editable. An item at index 3 or above keeps all
                // cells enabled and gets no name.
                switch (e.NewStartingIndex)
                {
                    case (int)InertiaMomentRows.Jx:
                        {
                            InertiaMomentsCollection[e.NewStartingIndex].Name = InertiaMomentRows.Jx.ToString();
                            break;
                        }
                    case (int)InertiaMomentRows.Jy:
                        {
                            InertiaMomentsCollection[e.NewStartingIndex].Name = InertiaMomentRows.Jy.ToString();
                            InertiaMomentsCollection[e.NewStartingIndex].EnableX = false;
                            break;
                        }
                    case (int)InertiaMomentRows.Jz:
                        {
                            InertiaMomentsCollection[e.NewStartingIndex].Name = InertiaMomentRows.Jz.ToString();
                            InertiaMomentsCollection[e.NewStartingIndex].EnableX = false;
                            InertiaMomentsCollection[e.NewStartingIndex].EnableY = false;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Each part is fetched with a type check, so a missing or differently typed part yields
        /// null; the Loaded and Unloaded handlers skip such parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _wayOfCalculationCombo = GetTemplateChild("PART_WayOfCalculation") as ComboBoxControl;
            _recalcMCCButton = GetTemplateChild("PART_RecalcMCCButton") as ToolButton;
            _materialClearButton = GetTemplateChild("PART_MaterialClearButton") as Button;
            _materialFromBookButton = GetTemplateChild("PART_MaterialFromBookButton") as ToolButton;
            _materialFromListButton = GetTemplateChild("PART_MaterialFromListButton") as ToolButton;
            _densityFromBookButton = GetTemplateChild("PART_DensityFromBookButton") as ToolButton;
            _materialCopyMenuItem = GetTemplateChild("PART_MaterialCopyMenuItem") as MenuItem;

            _massControl = GetTemplateChild("PART_Mass") as SpinControl;
            _densityControl = GetTemplateChild("PART_Density") as SpinControl;
            _centerOfMassX = GetTemplateChild("PART_CenterOfMass_X") as SpinControl;
            _centerOfMassY = GetTemplateChild("PART_CenterOfMass_Y") as SpinControl;
            _centerOfMassZ = GetTemplateChild("PART_CenterOfMass_Z") as SpinControl;

            _hatchAngleControl = GetTemplateChild("PART_HatchAngle") as AngleComboControl;
            _autoFillButton = GetTemplateChild("PART_AutoFillButton") as ToolButton;
            _inertiaMomentsTable = GetTemplateChild("PART_InertiaMomentsTable") as ListBox;
            
            _centerOfMassSwitch = GetTemplateChild("PART_CenterOfMass") as SwitcherControl;
            _inertiaMomentsSwitch = GetTemplateChild("PART_InertiaMoments") as SwitcherControl;
        }
        /// <summary>
        /// Records the focused cell's text only when the sender sits inside a ListBoxItem whose
        /// data is a MomentValues row. The sender is expected to be a TextBoxControl.
        /// </summary>
        private void InertiaValuesItem_GotFocus(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(sender as DependencyObject);
            if (item != null)
            {
                MomentValues values = item.DataContext as MomentValues;
                if (values != null)
                {
                    _oldInertiaMomentValue = (sender as TextBoxControl).Text;
                }
            }
        }

        /// <summary>
        /// If the row's X value still equals the text saved at focus, nothing happens. Otherwise
        /// the callback decides: acceptance stores its out value, and rejection restores the saved
        /// text. X is editable only in the Jx row, where it is a diagonal entry, so nothing is
        /// copied elsewhere.
        /// </summary>
        private void InertiaValuesItemX_LostFocus(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(sender as DependencyObject);
            if (item != null)
            {
                MomentValues values = item.DataContext as MomentValues;
                if (values != null && !string.Equals(_oldInertiaMomentValue, InertiaMomentsCollection[values.Row].X))
                {
                    string newValue = InertiaMomentsCollection[values.Row].X;
                    if (InertiaMomentValueChanged != null)
                    {
                        if (InertiaMomentValueChanged(values.Row, (int)InertiaMomentColumns.X, out newValue))
                        {
                            InertiaMomentsCollection[values.Row].X = newValue;
                        }
                        else
                        {
                            InertiaMomentsCollection[values.Row].X = _oldInertiaMomentValue;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same accept-or-restore flow as X. On rejection the method returns before copying, so the
        /// lower triangle keeps its previous value.
        /// </summary>
        private void InertiaValuesItemY_LostFocus(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(sender as DependencyObject);
            if (item != null)
            {
                MomentValues values = item.DataContext as MomentValues;
                if (values != null && !string.Equals(_oldInertiaMomentValue, InertiaMomentsCollection[values.Row].Y))
                {
                    string newValue = InertiaMomentsCollection[values.Row].Y;
                    if (InertiaMomentValueChanged != null)
                    {
                        if (InertiaMomentValueChanged(values.Row, (int)InertiaMomentColumns.Y, out newValue))
                        {
                            InertiaMomentsCollection[values.Row].Y = newValue;
                        }
                    else
                    {
                            InertiaMomentsCollection[values.Row].Y = _oldInertiaMomentValue;
                            return;
                        }
                    }
                    // Keeps the matrix symmetric: if Jx row Y is accepted as "0.5", the disabled
                    // Jy row X is set to "0.5" as well. For the Jy row, Y is a diagonal entry and
                    // nothing is copied.
                    if (values.Row == (int)InertiaMomentRows.Jx)
                    {
                        InertiaMomentsCollection[(int)InertiaMomentRows.Jy].X = InertiaMomentsCollection[(int)InertiaMomentRows.Jx].Y;
                    }
                }
            }
        }
        /// <summary>
        /// Same flow for the Z column, which is editable in all three rows.
        /// </summary>
        private void InertiaValuesItemZ_LostFocus(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(sender as DependencyObject);
            if (item != null)
            {
                MomentValues values = item.DataContext as MomentValues;
                if (values != null && !string.Equals(_oldInertiaMomentValue, InertiaMomentsCollection[values.Row].Z))
                {
                    string newValue = InertiaMomentsCollection[values.Row].Z;
                    if (InertiaMomentValueChanged != null)
                    {
                        if (InertiaMomentValueChanged(values.Row, (int)InertiaMomentColumns.Z, out newValue))
                        {
                            InertiaMomentsCollection[values.Row].Z = newValue;
                        }
                    else
                    {
                            InertiaMomentsCollection[values.Row].Z = _oldInertiaMomentValue;
                            return;
                        }
                    }
                    // Jx.Z is copied to Jz.X and Jy.Z to Jz.Y; Jz.Z is a diagonal entry and is not
                    // copied.
                    if (values.Row == (int)InertiaMomentRows.Jx)
                    {
                        InertiaMomentsCollection[(int)InertiaMomentRows.Jz].X = InertiaMomentsCollection[(int)InertiaMomentRows.Jx].Z;
                    }
                    else if (values.Row == (int)InertiaMomentRows.Jy)
                    {
                        InertiaMomentsCollection[(int)InertiaMomentRows.Jz].Y = InertiaMomentsCollection[(int)InertiaMomentRows.Jy].Z;
                    }                    
                }
            }
        }
        /// <summary>
        /// The wiring is queued on the dispatcher at Render priority, so it runs after the Loaded
        /// event has finished rather than inside it. The validators are built from the current
        /// range fields, which covers any bound set before load.
        /// </summary>
        private void MCCParamsDlg_Loaded(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                if (_recalcMCCButton != null)
                {
                    _recalcMCCButton.Click += RecalcMCCButton_Click;
                }
                if (_materialClearButton != null)
                {
                    _materialClearButton.Click += MaterialClearButton_Click;
                }
                if (_materialFromBookButton != null)
                {
                    _materialFromBookButton.Click += MaterialFromBookButton_Click;
                }
                if (_materialFromListButton != null)
                {
                    _materialFromListButton.Click += MaterialFromListButton_Click;
                }
                if (_densityFromBookButton != null)
                {
                    _densityFromBookButton.Click += DensityFromBookButton_Click;
                }
                if (_materialCopyMenuItem != null)
                {
                    _materialCopyMenuItem.Click += MaterialCopyMenuItem_Click;
                }
                if (_autoFillButton != null)
                {
                    _autoFillButton.Click += AutoFillButton_Click;
                }
                if (_wayOfCalculationCombo != null)
                {
                    _wayOfCalculationCombo.SelectionChanged += WayOfCalculation_SelectionChanged;
                    // The SelectionChanged handler is attached first, so this assignment raises it
                    // when a matching item exists. That re-assigns the same WayOfCalculation and
                    // raises WayOfCalculationChanged; its RecalcDialogSize call does nothing
                    // because _dialogWindow is only assigned at the end of this callback. When no
                    // item matches, FirstOrDefault gives null and the handler returns early.
                    _wayOfCalculationCombo.SelectedItem = WayOfCalculationCollection.Where(n => n.WayOfCalculation == WayOfCalculation).FirstOrDefault();
                }
                if (_densityControl != null)
                {
                    _densityControl.GotFocus += SpinControl_GotFocus;
                    _densityControl.LostFocus += SpinControl_LostFocus;
                    _densityControl.Validator = new GuiElements.Utils.NumericRangeValidator(_minDensity, _maxDensity);
                    _densityControl.TextChanged += DensityControl_TextChanged;
                }
                if (_massControl != null)
                {
                    _massControl.GotFocus += SpinControl_GotFocus;
                    _massControl.LostFocus += SpinControl_LostFocus;
                    _massControl.Validator = new GuiElements.Utils.NumericRangeValidator(_minMass, _maxMass);
                    _massControl.TextChanged += MassControl_TextChanged;
                }
                if (_centerOfMassX != null)
                {
                    _centerOfMassX.GotFocus += SpinControl_GotFocus;
                    _centerOfMassX.LostFocus += SpinControl_LostFocus;
                    _centerOfMassX.Validator = new GuiElements.Utils.NumericRangeValidator(_minCenterOfMass, _maxCenterOfMass);
                }
                if (_centerOfMassY != null)
                {
                    _centerOfMassY.GotFocus += SpinControl_GotFocus;
                    _centerOfMassY.LostFocus += SpinControl_LostFocus;
                    _centerOfMassY.Validator = new GuiElements.Utils.NumericRangeValidator(_minCenterOfMass, _maxCenterOfMass);
                }
                if (_centerOfMassZ != null)
                {
                    _centerOfMassZ.GotFocus += SpinControl_GotFocus;
                    _centerOfMassZ.LostFocus += SpinControl_LostFocus;
                    _centerOfMassZ.Validator = new GuiElements.Utils.NumericRangeValidator(_minCenterOfMass, _maxCenterOfMass);
                }
                if (_hatchAngleControl != null)
                {
                    _hatchAngleControl.GotFocus += AngleControl_GotFocus;
                    _hatchAngleControl.LostFocus += AngleControl_LostFocus;
                    _hatchAngleControl.Validator = new GuiElements.Utils.AngleValidator(_minHatchAngle, _maxHatchAngle);
                }

                if (_centerOfMassSwitch != null)
                {
                    _centerOfMassSwitch.Checked += CenterOfMassSwitch_CheckedChanged;
                    _centerOfMassSwitch.Unchecked += CenterOfMassSwitch_CheckedChanged;
                }
                if (_inertiaMomentsSwitch != null)
                {
                    _inertiaMomentsSwitch.Checked += InertiaMomentsSwitch_CheckedChanged;
                    _inertiaMomentsSwitch.Unchecked += InertiaMomentsSwitch_CheckedChanged;
                }

                // From this point on, RecalcDialogSize can resize the window. No resize is done
                // here, so the window keeps its initial size until a switch or calculation change
                // occurs.
                _dialogWindow = Window.GetWindow(this);
            }));            
        }

        /// <summary>
        /// Mirrors the subscriptions made in the Loaded callback. Validators and the captured
        /// window are left in place and are replaced again on the next load.
        /// </summary>
        private void MCCParamsDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_recalcMCCButton != null)
            {
                _recalcMCCButton.Click -= RecalcMCCButton_Click;
            }
            if (_materialClearButton != null)
            {
                _materialClearButton.Click -= MaterialClearButton_Click;
            }
            if (_materialFromBookButton != null)
            {
                _materialFromBookButton.Click -= MaterialFromBookButton_Click;
            }
            if (_materialFromListButton != null)
            {
                _materialFromListButton.Click -= MaterialFromListButton_Click;
            }
            if (_densityFromBookButton != null)
            {
                _densityFromBookButton.Click -= DensityFromBookButton_Click;
            }
            if (_materialCopyMenuItem != null)
            {
                _materialCopyMenuItem.Click -= MaterialCopyMenuItem_Click;
            }
            if (_autoFillButton != null)
            {
                _autoFillButton.Click -= AutoFillButton_Click;
            }
            if (_wayOfCalculationCombo != null)
            {
                _wayOfCalculationCombo.SelectionChanged -= WayOfCalculation_SelectionChanged;
            }
            if (_densityControl != null)
            {
                _densityControl.GotFocus -= SpinControl_GotFocus;
                _densityControl.LostFocus -= SpinControl_LostFocus;
                _densityControl.TextChanged -= DensityControl_TextChanged;
            }
            if (_massControl != null)
            {
                _massControl.GotFocus -= SpinControl_GotFocus;
                _massControl.LostFocus -= SpinControl_LostFocus;
                _massControl.TextChanged -= MassControl_TextChanged;
            }
            if (_centerOfMassX != null)
            {
                _centerOfMassX.GotFocus -= SpinControl_GotFocus;
                _centerOfMassX.LostFocus -= SpinControl_LostFocus;
            }
            if (_centerOfMassY != null)
            {
                _centerOfMassY.GotFocus -= SpinControl_GotFocus;
                _centerOfMassY.LostFocus -= SpinControl_LostFocus;
            }
            if (_centerOfMassZ != null)
            {
                _centerOfMassZ.GotFocus -= SpinControl_GotFocus;
                _centerOfMassZ.LostFocus -= SpinControl_LostFocus;
            }
            if (_hatchAngleControl != null)
            {
                _hatchAngleControl.GotFocus -= AngleControl_GotFocus;
                _hatchAngleControl.LostFocus -= AngleControl_LostFocus;
            }

            if (_centerOfMassSwitch != null)
            {               
                _centerOfMassSwitch.Checked -= CenterOfMassSwitch_CheckedChanged;
                _centerOfMassSwitch.Unchecked -= CenterOfMassSwitch_CheckedChanged;
            }
            if (_inertiaMomentsSwitch != null)
            {
                _inertiaMomentsSwitch.Checked -= InertiaMomentsSwitch_CheckedChanged;
                _inertiaMomentsSwitch.Unchecked -= InertiaMomentsSwitch_CheckedChanged;
            }
        }

        /// <summary>
        /// Any edit to the density text enables recalculation, as the mass text handler below does.
        /// </summary>
        private void DensityControl_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsRecalcEnabled = true;
        }

        private void MassControl_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsRecalcEnabled = true;
        }

        private void RecalcMCCButton_Click(object sender, RoutedEventArgs e)
        {
            RecalcMCCButtonClick?.Invoke();
        }

        /// <summary>
        /// Material is cleared before the event is raised, so handlers already see an empty string.
        /// </summary>
        private void MaterialClearButton_Click(object sender, RoutedEventArgs e)
        {
            Material = string.Empty;
            MaterialClearButtonClick?.Invoke();
        }
        private void MaterialFromBookButton_Click(object sender, RoutedEventArgs e)
        {            
            MaterialFromBookButtonClick?.Invoke();
        }
        private void MaterialFromListButton_Click(object sender, RoutedEventArgs e)
        {
            MaterialFromListButtonClick?.Invoke();
        }
        private void DensityFromBookButton_Click(object sender, RoutedEventArgs e)
        {
            DensityFromBookButtonClick?.Invoke(DensityFromBook);
        }

        /// <summary>
        /// A null or empty material is not copied, which leaves the current clipboard contents
        /// unchanged.
        /// </summary>
        private void MaterialCopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.Material))
            {
                ClipboardUtils.SetDataObject(this.Material, true);
            }
        }
        private void AutoFillButton_Click(object sender, RoutedEventArgs e)
        {
            AutoFillButtonClick?.Invoke();
        }

        private void WayOfCalculation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection that is not a WayOfCalculationItem, such as an unmatched FirstOrDefault
            // at load, leaves WayOfCalculation as it is.
            var selectedItem = _wayOfCalculationCombo.SelectedItem as WayOfCalculationItem;
            if (selectedItem == null)
                return;
            // The property is written before the event and the resize, so both work with the new
            // calculation mode.
            WayOfCalculation = selectedItem.WayOfCalculation;

            WayOfCalculationChanged?.Invoke();
            RecalcDialogSize();
        }

        /// <summary>
        /// Remembers the value at focus so that a field left empty or unparsable can be reverted
        /// when focus leaves it.
        /// </summary>
        private void SpinControl_GotFocus(object sender, RoutedEventArgs e)
        {
            _lastValue = (sender as SpinControl).Value;
        }

        /// <summary>
        /// A NaN value, for example after the user clears a mass of 12.5, is replaced by 12.5
        /// again. The binding is then pushed to its source so the bound model reverts too. An
        /// unbound control has no binding expression and is only reset locally.
        /// </summary>
        private void SpinControl_LostFocus(object sender, RoutedEventArgs e)
        {
            var spin = sender as SpinControl;
            if (spin != null && double.IsNaN(spin.Value))
            {
                spin.Value = _lastValue;
                var be = BindingOperations.GetBindingExpression(spin, SpinControl.ValueProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }
            }
        }

        private void AngleControl_GotFocus(object sender, RoutedEventArgs e)
        {
            _lastValue = (sender as AngleComboControl).Value;
        }

        /// <summary>
        /// A NaN angle is reset to the value saved at focus; unlike the spin handler, no binding
        /// update is forced here.
        /// </summary>
        private void AngleControl_LostFocus(object sender, RoutedEventArgs e)
        {
            var angleComboControl = sender as AngleComboControl;
            if (angleComboControl != null && double.IsNaN(angleComboControl.Value))
            {
                angleComboControl.Value = _lastValue;
            }
        }

        /// <summary>
        /// Resizes first and then notifies, so the host's handler runs with the final window
        /// height.
        /// </summary>
        private void InertiaMomentsSwitch_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RecalcDialogSize();
            InertiaMomentsChanged?.Invoke();
        }

        private void CenterOfMassSwitch_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RecalcDialogSize();
            CenterOfMassChanged?.Invoke();
        }

        /// <summary>
        /// Worked cases for a full dialog with a captured window: CenterOfMass true, InertiaMoments
        /// false and IsInertiaMomentsVisible true gives SizeToContent.Height with Height and
        /// MinHeight 340. With IsInertiaMomentsVisible false, or with both switches off, Height and
        /// MinHeight become 270. The 270 branch leaves SizeToContent unchanged.
        /// </summary>
        private void RecalcDialogSize()
        {
            if (_dialogWindow != null && IsFullDialog)
            {
                if (CenterOfMass || InertiaMoments)
                {
                    if (IsInertiaMomentsVisible)
                    {
                        _dialogWindow.SizeToContent = SizeToContent.Height;
                        _dialogWindow.Height = 340;
                        _dialogWindow.MinHeight = 340;
                        return;
                    }
                }
                _dialogWindow.Height = 270;
                _dialogWindow.MinHeight = 270;
            }
        }

        /// <summary>
        /// Used by the positive button while a field may still have focus and an uncommitted value.
        /// A focused control first gets its value settled: NaN is replaced by _lastValue, and any
        /// other value becomes the new _lastValue. The binding is then pushed to its source. An
        /// invalid value shows the validator's message, takes focus and selects all text, and the
        /// method returns false. A null control also yields false.
        /// </summary>
        private bool CheckSpinControlValidation(SpinControl control)
        {
            if (control != null)
            {
                if (control.IsKeyboardFocusWithin)
                {
                    if (double.IsNaN(control.Value))
                    {
                        control.Value = _lastValue;
                    }
                    else
                    {
                        _lastValue = control.Value;
                    }
                    var be = BindingOperations.GetBindingExpression(control, SpinControl.ValueProperty);
                    if (be != null)
                    {
                        be.UpdateSource();
                    }
                }
                if (!control.IsValidValue)
                {
                    control.Validator.ShowMessage();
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
        /// The same commit-then-validate sequence as for spin controls, applied to the hatch angle
        /// control; a null control yields false.
        /// </summary>
        private bool CheckAngleControlValidation(AngleComboControl control)
        {
            if (control != null)
            {
                if (control.IsKeyboardFocusWithin)
                {
                    if (double.IsNaN(control.Value))
                    {
                        control.Value = _lastValue;
                    }
                    else
                    {
                        _lastValue = control.Value;
                    }
                    var be = BindingOperations.GetBindingExpression(control, SpinControl.ValueProperty);
                    if (be != null)
                    {
                        be.UpdateSource();
                    }
                }
                if (!control.IsValidValue)
                {
                    control.Validator.ShowMessage();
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
        /// Checks density, mass, centre of mass X, Y and Z, then hatch angle, stopping at the first
        /// failure, so only one message is shown and focus lands on that field. Hidden fields are
        /// skipped and cannot block the dialog.
        /// </summary>
        private bool IsEverythingValid()
        {
            if (_densityControl.IsVisible && !CheckSpinControlValidation(_densityControl)) return false;
            if (_massControl.IsVisible && !CheckSpinControlValidation(_massControl)) return false;
            if (_centerOfMassX.IsVisible && !CheckSpinControlValidation(_centerOfMassX)) return false;
            if (_centerOfMassY.IsVisible && !CheckSpinControlValidation(_centerOfMassY)) return false;
            if (_centerOfMassZ.IsVisible && !CheckSpinControlValidation(_centerOfMassZ)) return false;
            if (_hatchAngleControl.IsVisible && !CheckAngleControlValidation(_hatchAngleControl)) return false;

            return true;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns the result of IsEverythingValid: false after the first invalid visible field has
        /// been reported and focused, true otherwise. Being virtual, it can be overridden by a
        /// derived dialog to add checks.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            return IsEverythingValid();
        }

        /// <summary>
        /// Always true, so the negative, cancel and additional buttons run no validation.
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

        /// <summary>
        /// Returns null; the entered values are reached through the bound properties and
        /// collections rather than through this method.
        /// </summary>
        public virtual object GetData()
        {
            return null;
        }

        /// <summary>
        /// Returns null, so this control names no element to receive initial focus.
        /// </summary>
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
