/*
 * A WPF user control that holds the settings for exporting to one of several converter formats.
 * Its values live in dependency properties that the XAML binds to. For JT, STL and VRML it turns
 * on a tolerance flag whenever that tolerance value changes after load, and raises clamped linear
 * or angular deviation events. It restores a tolerance spin box's emptied text from a shared
 * backup, keeps the last checked tolerance box from being cleared, and validates all three spins
 * when the positive button is pressed. Preview callbacks and limit values must be set before the
 * Loaded event, because the Loaded handler reads them once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using GuiElements.UIControls;
using GuiUtils;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.CustomDialogs
{
	/// <summary>
	/// Interaction logic for ConverterExportDlg.xaml
	/// </summary>
	public partial class ConverterExportDlg : UserControl, IBaseDialogControl
	{
		/// <summary>
		/// Create/destroy callback pair for the linear deviation preview. The setter methods store
		/// them and only the Loaded handler reads them, so a callback set after load has no effect.
		/// A null create callback means no preview host is built.
		/// </summary>
		private ControlHost.CreateControlDelegate _ccFuncMaxLinearDeviation = null;
		private ControlHost.CreateControlDelegate _dcFuncMaxLinearDeviation = null;

		/// <summary>
		/// Same create/destroy pair for the angular deviation preview, with the same rule that it
		/// must be set before load.
		/// </summary>
		private ControlHost.CreateControlDelegate _ccFuncMaxAngularDeviation = null;
		private ControlHost.CreateControlDelegate _dcFuncMaxAngularDeviation = null;

		/// <summary>
		/// Window found in the Loaded handler; it is kept so that Unloaded can remove the
		/// Deactivated handler from that same window.
		/// </summary>
		private Window _dialogWindow;
		/// <summary>
		/// One text backup shared by all three spins. It holds the text a spin had when it gained
		/// focus, or the last non-empty text committed by CheckSpinControlValidation. Emptied text
		/// is restored from it.
		/// </summary>
		private string _lastValue;

		/// <summary>
		/// Selects the export format. OnPropertyChanged reacts to tolerance changes only for JT,
		/// STL and VRML; the other values leave those changes as plain property sets.
		/// </summary>
		public enum ConverterType
		{
			AP203,
			AP214,
			AP242,
			IGES,
			JT,
			STL,
			VRML,
			C3D
		};

		/// <summary>
		/// Identifiers registered in the static constructor. Each one backs the CLR wrapper
		/// property of the same name further down.
		/// </summary>
		public static readonly DependencyProperty ExportConverterTypeProperty;
		public static readonly DependencyProperty ConfigurationFileProperty;
		public static readonly DependencyProperty EnableBodiesProperty;
		public static readonly DependencyProperty EnableSurfacesProperty;
		public static readonly DependencyProperty EnableCurvesProperty;
		public static readonly DependencyProperty EnablePointsProperty;
		public static readonly DependencyProperty EnableThreadsProperty;
		public static readonly DependencyProperty EnableDesignElementsProperty;
		public static readonly DependencyProperty EnableConventionalDesignationsProperty;
		public static readonly DependencyProperty EnableTechnicalDemandsProperty;
		public static readonly DependencyProperty EnableSketchesProperty;
		public static readonly DependencyProperty EnableOnlyVisibleObjectsProperty;
		public static readonly DependencyProperty EnableDisplayPropertiesProperty;
		public static readonly DependencyProperty EnableMCCParamsProperty;
		public static readonly DependencyProperty EnablePropertiesProperty;
		public static readonly DependencyProperty EnableTextGeometryProperty;
		public static readonly DependencyProperty EnableTopologyProperty;
		public static readonly DependencyProperty EnableTriangulationProperty;
		public static readonly DependencyProperty EnableBREpProperty;
		public static readonly DependencyProperty EnableBREpTriangulationProperty;
		public static readonly DependencyProperty EnableTextFormatProperty;
		public static readonly DependencyProperty EnableBinaryFormatProperty;
		public static readonly DependencyProperty EnableMaxLinearDeviationProperty;
		public static readonly DependencyProperty EnableMaxAngularDeviationProperty;
		public static readonly DependencyProperty EnableMaxEdgeLengthProperty;
		public static readonly DependencyProperty IsMaxEdgeLengthVisibleProperty;
		public static readonly DependencyProperty MaxLinearDeviationProperty;
		public static readonly DependencyProperty MaxAngularDeviationProperty;
		public static readonly DependencyProperty MaxEdgeLengthProperty;
		public static readonly DependencyProperty LengthMeasureProperty;
		public static readonly DependencyProperty CoordinateSystemProperty;
		public static readonly DependencyProperty AuthorProperty;
		public static readonly DependencyProperty OrganizationProperty;
		public static readonly DependencyProperty CommentProperty;

		/// <summary>
		/// Registers every property with its default: false for each Enable flag, true for
		/// IsMaxEdgeLengthVisible, 0.0 for the three tolerance numbers, an empty string for the
		/// text values and STL for the converter type.
		/// </summary>
		static ConverterExportDlg()
		{
			ExportConverterTypeProperty		   = DependencyProperty.Register("ExportConverterType", typeof(ConverterType), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(ConverterType.STL));
			ConfigurationFileProperty		   = DependencyProperty.Register("ConfigurationFile", typeof(string), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(string.Empty));
			EnableBodiesProperty			   = DependencyProperty.Register("EnableBodies", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableSurfacesProperty			   = DependencyProperty.Register("EnableSurfaces", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableCurvesProperty			   = DependencyProperty.Register("EnableCurves", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnablePointsProperty			   = DependencyProperty.Register("EnablePoints", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableThreadsProperty			   = DependencyProperty.Register("EnableThreads", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableDesignElementsProperty	   = DependencyProperty.Register("EnableDesignElements", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableConventionalDesignationsProperty = DependencyProperty.Register("EnableConventionalDesignations", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableTechnicalDemandsProperty	   = DependencyProperty.Register("EnableTechnicalDemands", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableSketchesProperty			   = DependencyProperty.Register("EnableSketches", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableOnlyVisibleObjectsProperty   = DependencyProperty.Register("EnableOnlyVisibleObjects", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableDisplayPropertiesProperty	   = DependencyProperty.Register("EnableDisplayProperties", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableMCCParamsProperty			   = DependencyProperty.Register("EnableMCCParams", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnablePropertiesProperty		   = DependencyProperty.Register("EnableProperties", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableTextGeometryProperty		   = DependencyProperty.Register("EnableTextGeometry", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableTopologyProperty			   = DependencyProperty.Register("EnableTopology", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableTriangulationProperty		   = DependencyProperty.Register("EnableTriangulation", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableBREpProperty				   = DependencyProperty.Register("EnableBREp", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableBREpTriangulationProperty	   = DependencyProperty.Register("EnableBREpTriangulation", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableTextFormatProperty		   = DependencyProperty.Register("EnableTextFormat", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableBinaryFormatProperty		   = DependencyProperty.Register("EnableBinaryFormat", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableMaxLinearDeviationProperty   = DependencyProperty.Register("EnableMaxLinearDeviation", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableMaxAngularDeviationProperty  = DependencyProperty.Register("EnableMaxAngularDeviation", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			EnableMaxEdgeLengthProperty		   = DependencyProperty.Register("EnableMaxEdgeLength", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(false));
			// Unlike the Enable flags, this one defaults to true, so the edge length option shows
			// unless the host turns it off.
			IsMaxEdgeLengthVisibleProperty	   = DependencyProperty.Register("IsMaxEdgeLengthVisible", typeof(bool), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(true));
			// The 0.0 defaults lie below the minimum limits, for example 0.0 against the linear
			// minimum of 0.001. When such a value reaches OnPropertyChanged after load, the raised
			// event clamps it up to the minimum.
			MaxLinearDeviationProperty		   = DependencyProperty.Register("MaxLinearDeviation", typeof(double), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(0.0));
			MaxAngularDeviationProperty		   = DependencyProperty.Register("MaxAngularDeviation", typeof(double), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(0.0));
			MaxEdgeLengthProperty			   = DependencyProperty.Register("MaxEdgeLength", typeof(double), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(0.0));
			LengthMeasureProperty			   = DependencyProperty.Register("LengthMeasure", typeof(string), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(string.Empty));
			CoordinateSystemProperty		   = DependencyProperty.Register("CoordinateSystem", typeof(string), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(string.Empty));
			AuthorProperty					   = DependencyProperty.Register("Author", typeof(string), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(string.Empty));
			OrganizationProperty			   = DependencyProperty.Register("Organization", typeof(string), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(string.Empty));
			CommentProperty					   = DependencyProperty.Register("Comment", typeof(string), typeof(ConverterExportDlg),
																   new FrameworkPropertyMetadata(string.Empty));
		}

		/// <summary>
		/// Raised from OnPropertyChanged with the value already clamped to its limits, never the
		/// raw property value. No event exists for edge length.
		/// </summary>
		public event Action<double> MaxLinearDeviationChanged;
		public event Action<double> MaxAngularDeviationChanged;

		/// <summary>
		/// Raised with no arguments by the configuration buttons; the subscriber does all the file
		/// work.
		/// </summary>
		public event Action ConfigurationFileButtonClick;
		public event Action ConfigurationFileToDefaultButtonClick;
		public event Action ConfigurationWriteToFileButtonClick;

		/// <summary>
		/// The initializers set these to null, but the constructor replaces them with empty
		/// collections, so they are never null after construction. A coordinate system collection
		/// holding exactly one entry at load disables its combo box.
		/// </summary>
		public ObservableCollection<string> LengthMeasureCollection { get; private set; } = null;
		public ObservableCollection<string> CoordinateSystemCollection { get; private set; } = null;

		/// <summary>
		/// Created in the Loaded handler only when the matching create callback was set; otherwise
		/// they stay null.
		/// </summary>
		public ComponentPreviewControlHost MaxLinearDeviationPreviewHWNDHost { get; private set; } = null;
		public ComponentPreviewControlHost MaxAngularDeviationPreviewHWNDHost { get; private set; } = null;

		public double MaxLinearDeviationSpinInterval { get; set; } = 0.001;
		public double MaxAngularDeviationSpinInterval { get; set; } = 1.0;
		public double MaxEdgeLengthSpinInterval { get; set; } = 1.0;

		/// <summary>
		/// Linear limits. The minimum and SpinMaxValue feed both the spin validator built at load
		/// and the clamp in OnPropertyChanged. Changing them after load changes the clamp but not
		/// the validator already built.
		/// </summary>
		public double MaxLinearDeviationMinValue { get; set; } = 0.001;
		public double MaxLinearDeviationMaxValue { get; set; } = 1.0;
		public double MaxLinearDeviationSpinMaxValue { get; set; } = 1.0;

		/// <summary>
		/// Angular limits, used for the validator and the clamp. Example: 120 is raised as 90, and
		/// 0.05 is raised as 0.1.
		/// </summary>
		public double MaxAngularDeviationMinValue { get; set; } = 0.1;
		public double MaxAngularDeviationMaxValue { get; set; } = 90.0;

		/// <summary>
		/// Edge length limits, used only for the validator built in the Loaded handler.
		/// </summary>
		public double MaxEdgeLengthMinValue { get; set; } = 0.0474342;
		public double MaxEdgeLengthMaxValue { get; set; } = 99.4987;

		/// <summary>
		/// Each wrapper just calls GetValue or SetValue. WPF bindings set the dependency property
		/// directly and skip these wrappers, so reactions to changes belong in OnPropertyChanged,
		/// not in these setters.
		/// </summary>
		public ConverterType ExportConverterType
		{
			set
			{
				SetValue(ExportConverterTypeProperty, value);
			}
			get
			{
				return (ConverterType)GetValue(ExportConverterTypeProperty);
			}
		}

		public string ConfigurationFile
		{
			set
			{
				SetValue(ConfigurationFileProperty, value);
			}
			get
			{
				return (string)GetValue(ConfigurationFileProperty);
			}
		}

		public bool EnableBodies
		{
			set
			{
				SetValue(EnableBodiesProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableBodiesProperty);
			}
		}

		public bool EnableSurfaces
		{
			set
			{
				SetValue(EnableSurfacesProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableSurfacesProperty);
			}
		}

		public bool EnableCurves
		{
			set
			{
				SetValue(EnableCurvesProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableCurvesProperty);
			}
		}

		public bool EnablePoints
		{
			set
			{
				SetValue(EnablePointsProperty, value);
			}
			get
			{
				return (bool)GetValue(EnablePointsProperty);
			}
		}

		public bool EnableThreads
		{
			set
			{
				SetValue(EnableThreadsProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableThreadsProperty);
			}
		}

		public bool EnableDesignElements
		{
			set
			{
				SetValue(EnableDesignElementsProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableDesignElementsProperty);
			}
		}

		public bool EnableConventionalDesignations
		{
			set
			{
				SetValue(EnableConventionalDesignationsProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableConventionalDesignationsProperty);
			}
		}

		public bool EnableTechnicalDemands
		{
			set
			{
				SetValue(EnableTechnicalDemandsProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableTechnicalDemandsProperty);
			}
		}

		public bool EnableSketches
		{
			set
			{
				SetValue(EnableSketchesProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableSketchesProperty);
			}
		}

		public bool EnableOnlyVisibleObjects
		{
			set
			{
				SetValue(EnableOnlyVisibleObjectsProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableOnlyVisibleObjectsProperty);
			}
		}

		public bool EnableDisplayProperties
		{
			set
			{
				SetValue(EnableDisplayPropertiesProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableDisplayPropertiesProperty);
			}
		}

		public bool EnableMCCParams
		{
			set
			{
				SetValue(EnableMCCParamsProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableMCCParamsProperty);
			}
		}

		public bool EnableProperties
		{
			set
			{
				SetValue(EnablePropertiesProperty, value);
			}
			get
			{
				return (bool)GetValue(EnablePropertiesProperty);
			}
		}

		public bool EnableTextGeometry
		{
			set
			{
				SetValue(EnableTextGeometryProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableTextGeometryProperty);
			}
		}

		public bool EnableTopology
		{
			set
			{
				SetValue(EnableTopologyProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableTopologyProperty);
			}
		}

		public bool EnableTriangulation
		{
			set
			{
				SetValue(EnableTriangulationProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableTriangulationProperty);
			}
		}

		public bool EnableBREp
		{
			set
			{
				SetValue(EnableBREpProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableBREpProperty);
			}
		}

		public bool EnableBREpTriangulation
		{
			set
			{
				SetValue(EnableBREpTriangulationProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableBREpTriangulationProperty);
			}
		}

		public bool EnableTextFormat
		{
			set
			{
				SetValue(EnableTextFormatProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableTextFormatProperty);
			}
		}

		public bool EnableBinaryFormat
		{
			set
			{
				SetValue(EnableBinaryFormatProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableBinaryFormatProperty);
			}
		}

		public bool EnableMaxLinearDeviation
		{
			set
			{
				SetValue(EnableMaxLinearDeviationProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableMaxLinearDeviationProperty);
			}
		}

		public bool EnableMaxAngularDeviation
		{
			set
			{
				SetValue(EnableMaxAngularDeviationProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableMaxAngularDeviationProperty);
			}
		}

		public bool EnableMaxEdgeLength
		{
			set
			{
				SetValue(EnableMaxEdgeLengthProperty, value);
			}
			get
			{
				return (bool)GetValue(EnableMaxEdgeLengthProperty);
			}
		}

		public bool IsMaxEdgeLengthVisible
		{
			set
			{
				SetValue(IsMaxEdgeLengthVisibleProperty, value);
			}
			get
			{
				return (bool)GetValue(IsMaxEdgeLengthVisibleProperty);
			}
		}

		/// <summary>
		/// Setting this after load, with a JT, STL or VRML converter, also switches
		/// EnableMaxLinearDeviation on and raises MaxLinearDeviationChanged.
		/// </summary>
		public double MaxLinearDeviation
		{
			set
			{
				SetValue(MaxLinearDeviationProperty, value);
			}
			get
			{
				return (double)GetValue(MaxLinearDeviationProperty);
			}
		}

		public double MaxAngularDeviation
		{
			set
			{
				SetValue(MaxAngularDeviationProperty, value);
			}
			get
			{
				return (double)GetValue(MaxAngularDeviationProperty);
			}
		}

		public double MaxEdgeLength
		{
			set
			{
				SetValue(MaxEdgeLengthProperty, value);
			}
			get
			{
				return (double)GetValue(MaxEdgeLengthProperty);
			}
		}

		public string LengthMeasure
		{
			set
			{
				SetValue(LengthMeasureProperty, value);
			}
			get
			{
				return (string)GetValue(LengthMeasureProperty);
			}
		}

		public string CoordinateSystem
		{
			set
			{
				SetValue(CoordinateSystemProperty, value);
			}
			get
			{
				return (string)GetValue(CoordinateSystemProperty);
			}
		}

		public string Author
		{
			set
			{
				SetValue(AuthorProperty, value);
			}
			get
			{
				return (string)GetValue(AuthorProperty);
			}
		}

		public string Organization
		{
			set
			{
				SetValue(OrganizationProperty, value);
			}
			get
			{
				return (string)GetValue(OrganizationProperty);
			}
		}

		public string Comment
		{
			set
			{
				SetValue(CommentProperty, value);
			}
			get
			{
				return (string)GetValue(CommentProperty);
			}
		}

		/// <summary>
		/// InitializeComponent must run first, so the named parts exist before the Loaded handler
		/// uses them. The Loaded and Unloaded handlers add and remove the focus and window handlers
		/// in matching pairs.
		/// </summary>
		public ConverterExportDlg()
		{
			InitializeComponent();

			LengthMeasureCollection = new ObservableCollection<string>();
			CoordinateSystemCollection = new ObservableCollection<string>();

			Loaded += ConverterExportDlg_Loaded;
			Unloaded += ConverterExportDlg_Unloaded;
		}

		/// <summary>
		/// Runs for every dependency property change on this control, including changes made by
		/// bindings and by the wrapper setters.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// Skips all changes that happen before load, such as values pushed in while the
			// control is being initialized or bound, so none of them flips Enable flags or raises
			// events.
			if (!IsLoaded) return;

			// Only these three formats react to tolerance values. For the others the flags and
			// events stay untouched.
			if (ExportConverterType == ConverterType.JT || ExportConverterType == ConverterType.STL || ExportConverterType == ConverterType.VRML)
			{
				if (e.Property == MaxLinearDeviationProperty)
				{
					// Setting the flag here calls OnPropertyChanged again for the Enable property.
					// That property matches none of the branches below, so the nested call does
					// nothing more.
					if (!EnableMaxLinearDeviation)
					{
						EnableMaxLinearDeviation = true;
					}
					// Clamps the value to the range from MaxLinearDeviationMinValue to
					// MaxLinearDeviationSpinMaxValue. With the defaults, 0.0005 is raised as
					// 0.001, 2.5 as 1.0, and 0.2 unchanged. The property itself keeps the raw
					// value.
					MaxLinearDeviationChanged?.Invoke(MaxLinearDeviation < MaxLinearDeviationMinValue ? 
																	MaxLinearDeviationMinValue :
																	MaxLinearDeviation > MaxLinearDeviationSpinMaxValue ? MaxLinearDeviationSpinMaxValue : MaxLinearDeviation);
				}
				else if (e.Property == MaxAngularDeviationProperty)
				{
					if (!EnableMaxAngularDeviation)
					{
						EnableMaxAngularDeviation = true;
					}
					// Same clamp for the angular value, using the range from
					// MaxAngularDeviationMinValue to MaxAngularDeviationMaxValue (0.1 to 90 by
					// default).
					MaxAngularDeviationChanged?.Invoke(MaxAngularDeviation < MaxAngularDeviationMinValue ?
																	MaxAngularDeviationMinValue :
																	MaxAngularDeviation > MaxAngularDeviationMaxValue ? MaxAngularDeviationMaxValue : MaxAngularDeviation);
				}
				else if (e.Property == MaxEdgeLengthProperty)
				{
					// Edge length only turns its flag on; no event is raised for it.
					if (!EnableMaxEdgeLength)
					{
						EnableMaxEdgeLength = true;
					}
				}
			}
		}

		/// <summary>
		/// Wires up the parts that depend on host settings: the combo state, the validators, the
		/// preview hosts, the window and the focus handlers. Anything the host sets after this runs
		/// is not picked up here.
		/// </summary>
		private void ConverterExportDlg_Loaded(object sender, RoutedEventArgs e)
		{
			// With a single coordinate system there is nothing to choose, so the combo box is
			// locked. Entries added after load do not unlock it.
			if (CoordinateSystemCollection.Count == 1)
			{
				_coordinateSystemCombo.IsEnabled = false;
			}

			// Validators take the limits as they stand at this moment. The linear one uses
			// SpinMaxValue as its upper bound, the same bound used by the clamp.
			_maxLinearDeviationSpin.Validator = new Utils.NumericRangeValidator(MaxLinearDeviationMinValue, MaxLinearDeviationSpinMaxValue);
			_maxAngularDeviationSpin.Validator = new Utils.NumericRangeValidator(MaxAngularDeviationMinValue, MaxAngularDeviationMaxValue);
			_maxEdgeLengthSpin.Validator = new Utils.NumericRangeValidator(MaxEdgeLengthMinValue, MaxEdgeLengthMaxValue);

			// A host is built only when a create callback was set. It gets both callbacks and
			// becomes the content of the named preview placeholder.
			if (_ccFuncMaxLinearDeviation != null)
			{
				MaxLinearDeviationPreviewHWNDHost = new ComponentPreviewControlHost();
				MaxLinearDeviationPreviewHWNDHost.SetCreateChildCallback(_ccFuncMaxLinearDeviation);
				MaxLinearDeviationPreviewHWNDHost.SetDestroyChildCallback(_dcFuncMaxLinearDeviation);
				_maxLinearDeviationPreviewHost.Content = MaxLinearDeviationPreviewHWNDHost;
			}
			if (_ccFuncMaxAngularDeviation != null)
			{
				MaxAngularDeviationPreviewHWNDHost = new ComponentPreviewControlHost();
				MaxAngularDeviationPreviewHWNDHost.SetCreateChildCallback(_ccFuncMaxAngularDeviation);
				MaxAngularDeviationPreviewHWNDHost.SetDestroyChildCallback(_dcFuncMaxAngularDeviation);
				_maxAngularDeviationPreviewHost.Content = MaxAngularDeviationPreviewHWNDHost;
			}

			// The window is stored so the Unloaded handler can remove the same Deactivated handler
			// from it.
			_dialogWindow = Window.GetWindow(this);
			_dialogWindow.Deactivated += DialogWindow_Deactivated;

			// GotFocus stores the text a spin holds when focus enters it. PreviewLostKeyboardFocus
			// restores that text if the user leaves the box empty.
			_maxLinearDeviationSpin.GotFocus += Spin_GotFocus;
			_maxAngularDeviationSpin.GotFocus += Spin_GotFocus;
			_maxEdgeLengthSpin.GotFocus += Spin_GotFocus;

			_maxLinearDeviationSpin.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
			_maxAngularDeviationSpin.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
			_maxEdgeLengthSpin.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
		}

		/// <summary>
		/// Mirrors the subscriptions made in the Loaded handler, so repeated load and unload cycles
		/// do not stack handlers. The preview hosts are left as they are.
		/// </summary>
		private void ConverterExportDlg_Unloaded(object sender, RoutedEventArgs e)
		{
			_dialogWindow.Deactivated -= DialogWindow_Deactivated;

			_maxLinearDeviationSpin.GotFocus -= Spin_GotFocus;
			_maxAngularDeviationSpin.GotFocus -= Spin_GotFocus;
			_maxEdgeLengthSpin.GotFocus -= Spin_GotFocus;

			_maxLinearDeviationSpin.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
			_maxAngularDeviationSpin.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
			_maxEdgeLengthSpin.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
		}

		/// <summary>
		/// Forwards the click to the subscribers; nothing happens if there are none.
		/// </summary>
		private void ConfigurationFileButton_Click(object sender, RoutedEventArgs e)
		{
			ConfigurationFileButtonClick?.Invoke();
		}

		private void ConfigurationFileToDefaultButton_Click(object sender, RoutedEventArgs e)
		{
			ConfigurationFileToDefaultButtonClick?.Invoke();
		}

		private void ConfigurationWriteToFileButton_Click(object sender, RoutedEventArgs e)
		{
			ConfigurationWriteToFileButtonClick?.Invoke();
		}

		/// <summary>
		/// Puts the current ConfigurationFile text on the clipboard.
		/// </summary>
		private void Configuration_CopyClick(object sender, RoutedEventArgs e)
		{
			ClipboardUtils.SetDataObject(ConfigurationFile, true);
		}

		/// <summary>
		/// When the dialog window loses activation while one of the three spins is the focused
		/// element, an emptied spin gets its backed-up text back. Other focused elements are
		/// ignored.
		/// </summary>
		private void DialogWindow_Deactivated(object sender, EventArgs e)
		{
			if (Keyboard.FocusedElement is TextBox tb)
			{
				if (tb == _maxLinearDeviationSpin || tb == _maxAngularDeviationSpin || tb == _maxEdgeLengthSpin)
				{
					CheckAndRestoreBackUpValue(tb);
				}
			}
		}

		/// <summary>
		/// Records the spin's text as it is when focus arrives. This is the value restored later if
		/// the box is left empty.
		/// </summary>
		private void Spin_GotFocus(object sender, RoutedEventArgs e)
		{
			_lastValue = (sender as TextBox).Text;
		}

		/// <summary>
		/// Restores only when focus really leaves the spin. If the new focus is this spin's own
		/// context menu, the text is left empty, so the user can, for example, clear the box and
		/// paste from the menu.
		/// </summary>
		private void Spin_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var tb = sender as TextBox;

			var contextMenu = e.NewFocus as ContextMenu;
			if (contextMenu == null || contextMenu.PlacementTarget != tb)
			{
				CheckAndRestoreBackUpValue(tb);
			}
		}

		/// <summary>
		/// Only empty text is replaced. Non-empty text, even out of range, stays as it is for the
		/// validator to report.
		/// </summary>
		private void CheckAndRestoreBackUpValue(TextBox tb)
		{
			if (tb != null && string.IsNullOrEmpty(tb.Text))
			{
				tb.Text = _lastValue;
			}
		}

		/// <summary>
		/// Keeps at least one tolerance checkbox checked by disabling the last one left checked.
		/// When linear is checked and was the only one, its own box is locked. When another box was
		/// the sole checked one, that box is unlocked again. When linear is cleared and a single
		/// other box remains checked, that box is locked. The handler reads the Enable properties,
		/// so they must already match the boxes when it runs.
		/// </summary>
		private void MaxLinearDeviationCheckBox_CheckedUnchecked(object sender, RoutedEventArgs e)
		{
			if (EnableMaxLinearDeviation)
			{
				if (!EnableMaxAngularDeviation && !EnableMaxEdgeLength)
				{
					_maxLinearDeviationCheckBox.IsEnabled = false;
				}
				else if (!EnableMaxAngularDeviation)
				{
					_maxEdgeLengthCheckBox.IsEnabled = true;
				}
				else if (!EnableMaxEdgeLength)
				{
					_maxAngularDeviationCheckBox.IsEnabled = true;
				}
			}
			else
			{
				if (!EnableMaxAngularDeviation)
				{
					_maxEdgeLengthCheckBox.IsEnabled = false;
				}
				else if (!EnableMaxEdgeLength)
				{
					_maxAngularDeviationCheckBox.IsEnabled = false;
				}
			}
		}

		/// <summary>
		/// Same rule as the linear handler, seen from the angular box. Checking angular as the only
		/// one locks it. Clearing it locks whichever of linear or edge length remains as the sole
		/// checked box.
		/// </summary>
		private void MaxAngularDeviationChackBox_CheckedUnchecked(object sender, RoutedEventArgs e)
		{
			if (EnableMaxAngularDeviation)
			{
				if (!EnableMaxLinearDeviation && !EnableMaxEdgeLength)
				{
					_maxAngularDeviationCheckBox.IsEnabled = false;
				}
				else if (!EnableMaxLinearDeviation)
				{
					_maxEdgeLengthCheckBox.IsEnabled = true;
				}
				else if (!EnableMaxEdgeLength)
				{
					_maxLinearDeviationCheckBox.IsEnabled = true;
				}
			}
			else
			{
				if (!EnableMaxLinearDeviation)
				{
					_maxEdgeLengthCheckBox.IsEnabled = false;
				}
				else if (!EnableMaxEdgeLength)
				{
					_maxLinearDeviationCheckBox.IsEnabled = false;
				}
			}
		}

		/// <summary>
		/// Same rule, seen from the edge length box. Example: linear checked and angular cleared,
		/// then edge length cleared, leaves linear as the only one checked, so the linear box is
		/// disabled.
		/// </summary>
		private void MaxEdgeLengthCheckBox_CheckedUnchecked(object sender, RoutedEventArgs e)
		{
			if (EnableMaxEdgeLength)
			{
				if (!EnableMaxLinearDeviation && !EnableMaxAngularDeviation)
				{
					_maxEdgeLengthCheckBox.IsEnabled = false;
				}
				else if (!EnableMaxLinearDeviation)
				{
					_maxAngularDeviationCheckBox.IsEnabled = true;
				}
				else if (!EnableMaxAngularDeviation)
				{
					_maxLinearDeviationCheckBox.IsEnabled = true;
				}
			}
			else
			{
				if (!EnableMaxLinearDeviation)
				{
					_maxAngularDeviationCheckBox.IsEnabled = false;
				}
				else if (!EnableMaxAngularDeviation)
				{
					_maxLinearDeviationCheckBox.IsEnabled = false;
				}
			}
		}

		/// <summary>
		/// These setters only store the delegate. They must be called before the control loads for
		/// a preview host to be created. The destroy setters take the same delegate type as the
		/// create ones.
		/// </summary>
		public void SetMaxLinearDeviationCreateChildCallback(ControlHost.CreateControlDelegate funcPtr)
		{
			_ccFuncMaxLinearDeviation = funcPtr;
		}

		public void SetMaxLinearDeviationDestroyChildCallback(ControlHost.CreateControlDelegate funcPtr)
		{
			_dcFuncMaxLinearDeviation = funcPtr;
		}

		public void SetMaxAngularDeviationCreateChildCallback(ControlHost.CreateControlDelegate funcPtr)
		{
			_ccFuncMaxAngularDeviation = funcPtr;
		}

		public void SetMaxAngularDeviationDestroyChildCallback(ControlHost.CreateControlDelegate funcPtr)
		{
			_dcFuncMaxAngularDeviation = funcPtr;
		}

		/// <summary>
		/// Commits and checks one spin. If the spin holds keyboard focus, empty text is restored
		/// from the backup, and non-empty text becomes the new backup. The binding is then pushed
		/// to its source now rather than waiting for its usual trigger. If the value is invalid,
		/// the validator shows its message and the spin is focused with its text selected. A null
		/// control also returns false.
		/// </summary>
		private bool CheckSpinControlValidation(SpinControl control)
		{
			if (control != null)
			{
				if (control.IsKeyboardFocusWithin)
				{
					if (string.IsNullOrEmpty(control.Text))
					{
						control.Text = _lastValue;
					}
					else
					{
						_lastValue = control.Text;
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

				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks linear, then angular, then edge length, and stops at the first failure, so only
		/// one message appears and focus lands on that spin. All three are checked whatever their
		/// Enable flags or visibility. Returning false keeps the dialog open.
		/// </summary>
		public virtual bool PositiveButtonClick()
		{
			if (!CheckSpinControlValidation(_maxLinearDeviationSpin))
			{
				return false;
			}
			if (!CheckSpinControlValidation(_maxAngularDeviationSpin))
			{
				return false;
			}
			if (!CheckSpinControlValidation(_maxEdgeLengthSpin))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The remaining dialog callbacks accept by default and can be overridden by subclasses.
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
		/// No result object is returned; callers read the dependency properties instead.
		/// </summary>
		public virtual object GetData()
		{
			return null;
		}

		/// <summary>
		/// Null here means this control names no element for the dialog to focus.
		/// </summary>
		public virtual UIElement GetElementToFocus()
		{
			return null;
		}

		public void OnParentNotify(IntPtr wParam, IntPtr lParam)
		{
		}
	}
}
