/*
 * Code-behind for a user control that gathers settings for exporting drawings to DWG/DXF: files,
 * format, text compression, symbol and layer mappings, and sheet layout. Most settings are
 * dependency properties that the markup binds to, and the host reads and writes them. File and
 * table buttons only raise events, so subscribers do the picking, loading and saving. Loaded
 * builds the range validators, finds the hosting ContentDialog, subscribes the focus handlers and
 * applies error state set before loading; Unloaded removes those handlers. PositiveButtonClick
 * checks each numeric field in a fixed order and switches to the tab of the first invalid one.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using GuiElements.Common.Models;
using System.Collections.ObjectModel;
using GuiElements.Localization.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Utils;
using GuiElements.Dialogs.BaseDialogControls;
using GuiUtils;
using GuiElements.UIControls;
using System.Windows.Data;
using System.Windows.Automation;
using GuiElements.Properties;

namespace GuiElements.Dialogs.CustomDialogs {
	/// <summary>
	/// Interaction logic for ConverterDwgDxfExportDlg.xaml
	/// </summary>
	public partial class ConverterDwgDxfExportDlg : UserControl, IBaseDialogControl {

		#region Члены и вызовы событий

		/// <summary>
		/// Raised by CurrentCheckBox_CheckedUnchecked only after the control is loaded. It carries
		/// the CurrentDocument value at that moment, so changes made while the control is being
		/// built are not reported.
		/// </summary>
		public event Action<bool> CurrentDocumentCheckBoxValueChanged;


		/// <summary>
		/// Raised by SourceFileButton_Click with no arguments. This class never chooses a file
		/// itself, so a subscriber must set SourceFile and the error properties in response.
		/// </summary>
		public event Action SourceFileButtonClick;

		/// <summary>
		/// Raised by OutputFileButton_Click. The button is labelled for a single file or a folder
		/// depending on OneFile, but the event is the same in both cases.
		/// </summary>
		public event Action WriteToFileButtonClick;


		/// <summary>
		/// The three symbol events are raised by the Symbols tab buttons. This class only forwards
		/// the clicks and never touches SymbolCorrespondingCollection or SymbolsFilePath itself.
		/// </summary>
		public event Action SymbolsFileButtonClick;

		public event Action SymbolsDefaultFileButtonClick;

		public event Action SymbolsSaveButtonClick;


		/// <summary>
		/// The three layer events mirror the symbol ones for the Layers tab. The class does not
		/// change KomObjOnAutoCADLayerCollection or LayersFilePath when they fire.
		/// </summary>
		public event Action LayersFileButtonClick;

		public event Action LayersDefaultFileButtonClick;

		public event Action LayersSaveButtonClick;

		#endregion

		/// <summary>
		/// Decides which tab Loaded selects first. When true the Files tab is selected, otherwise
		/// the Properties tab. It is read only in Loaded, so a change after loading does not switch
		/// tabs.
		/// </summary>
		public bool FilesTabVisible {
			get { return (bool)GetValue(FilesTabVisibleProperty); }
			set { SetValue(FilesTabVisibleProperty,value); }
		}
		public static readonly DependencyProperty FilesTabVisibleProperty =
			 DependencyProperty.Register( "FilesTabVisible", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		/// <summary>
		/// Chooses the caption of the output button. True shows the write-to-file text; false shows
		/// the folder text and the files-to-folder tooltip. OnPropertyChanged applies a change at
		/// any time, and Loaded applies the folder text for the default false, which never raises a
		/// change.
		/// </summary>
		public bool OneFile {
			get { return (bool)GetValue(OneFileProperty); }
			set { SetValue(OneFileProperty,value); }
		}
		public static readonly DependencyProperty OneFileProperty =
			 DependencyProperty.Register( "OneFile", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		/// <summary>
		/// Two-way state of the current-document check box. CurrentDocumentCheckBoxValueChanged
		/// passes this value on.
		/// </summary>
		public bool CurrentDocument {
			get { return (bool)GetValue(CurrentDocumentProperty); }
			set { SetValue(CurrentDocumentProperty, value); }
		}
		public static readonly DependencyProperty CurrentDocumentProperty =
			 DependencyProperty.Register( "CurrentDocument", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		public bool CurrentDocumentEnabled {
			get { return (bool)GetValue(CurrentDocumentEnabledProperty); }
			set { SetValue(CurrentDocumentEnabledProperty, value); }
		}
		public static readonly DependencyProperty CurrentDocumentEnabledProperty =
			 DependencyProperty.Register( "CurrentDocumentEnabled", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );


		public string SourceFile {
			get { return (string)GetValue(SourceFileProperty); }
			set { SetValue(SourceFileProperty, value); }
		}
		public static readonly DependencyProperty SourceFileProperty =
			 DependencyProperty.Register( "SourceFile", typeof( string ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( string.Empty ) );

		public string OutputFile {
			get { return (string)GetValue(OutputFileProperty); }
			set { SetValue(OutputFileProperty, value); }
		}
		public static readonly DependencyProperty OutputFileProperty =
			 DependencyProperty.Register( "OutputFile", typeof( string ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( string.Empty ) );

		/// <summary>
		/// When true, the source button gets a colored border and UpdatePositiveButtonVisibility
		/// hides the positive button and disables the settings tabs. Both steps happen in
		/// OnPropertyChanged after load, or in Loaded when the flag was set earlier.
		/// </summary>
		public bool SourceFileHasError {
			get { return (bool)GetValue(SourceFileHasErrorProperty); }
			set { SetValue(SourceFileHasErrorProperty, value); }
		}
		public static readonly DependencyProperty SourceFileHasErrorProperty =
			 DependencyProperty.Register( "SourceFileHasError", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		/// <summary>
		/// The error message for the source file comes in three separate pieces: text before the
		/// path, the path itself, and text after it. The same split is used for the output file
		/// below.
		/// </summary>
		public string SourceFileErrorTextBefore {
			get { return (string)GetValue(SourceFileErrorTextBeforeProperty); }
			set { SetValue(SourceFileErrorTextBeforeProperty, value); }
		}
		public static readonly DependencyProperty SourceFileErrorTextBeforeProperty =
			 DependencyProperty.Register( "SourceFileErrorTextBefore", typeof( string ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( string.Empty ) );

		public string SourceFileErrorFilePath {
			get { return (string)GetValue(SourceFileErrorFilePathProperty); }
			set { SetValue(SourceFileErrorFilePathProperty, value); }
		}
		public static readonly DependencyProperty SourceFileErrorFilePathProperty =
			 DependencyProperty.Register( "SourceFileErrorFilePath", typeof( string ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( string.Empty ) );

		public string SourceFileErrorTextAfter {
			get { return (string)GetValue(SourceFileErrorTextAfterProperty); }
			set { SetValue(SourceFileErrorTextAfterProperty, value); }
		}
		public static readonly DependencyProperty SourceFileErrorTextAfterProperty =
			 DependencyProperty.Register( "SourceFileErrorTextAfter", typeof( string ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( string.Empty ) );

		/// <summary>
		/// Counterpart of SourceFileHasError for the output button. Either flag alone is enough to
		/// block confirmation.
		/// </summary>
		public bool OutputFileHasError {
			get { return (bool)GetValue(OutputFileHasErrorProperty); }
			set { SetValue(OutputFileHasErrorProperty, value); }
		}
		public static readonly DependencyProperty OutputFileHasErrorProperty =
			 DependencyProperty.Register( "OutputFileHasError", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		public string OutputFileErrorTextBefore {
			get { return (string)GetValue(OutputFileErrorTextBeforeProperty); }
			set { SetValue(OutputFileErrorTextBeforeProperty, value); }
		}
		public static readonly DependencyProperty OutputFileErrorTextBeforeProperty =
			 DependencyProperty.Register( "OutputFileErrorTextBefore", typeof( string ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( string.Empty ) );

		public string OutputFileErrorFilePath {
			get { return (string)GetValue(OutputFileErrorFilePathProperty); }
			set { SetValue(OutputFileErrorFilePathProperty,value); }
		}
		public static readonly DependencyProperty OutputFileErrorFilePathProperty =
			 DependencyProperty.Register( "OutputFileErrorFilePath", typeof( string ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( string.Empty ) );

		public string OutputFileErrorTextAfter {
			get { return (string)GetValue(OutputFileErrorTextAfterProperty); }
			set { SetValue(OutputFileErrorTextAfterProperty,value); }
		}
		public static readonly DependencyProperty OutputFileErrorTextAfterProperty =
			 DependencyProperty.Register( "OutputFileErrorTextAfter", typeof( string ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( string.Empty ) );


		public string FormatVersion {
			get { return (string)GetValue(FormatVersionProperty); }
			set { SetValue(FormatVersionProperty, value); }
		}
		public static readonly DependencyProperty FormatVersionProperty =
			 DependencyProperty.Register( "FormatVersion", typeof( string ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( string.Empty ) );

		public bool ConsiderLinesThickness {
			get { return (bool)GetValue(ConsiderLinesThicknessProperty); }
			set { SetValue(ConsiderLinesThicknessProperty,value); }
		}
		public static readonly DependencyProperty ConsiderLinesThicknessProperty =
			 DependencyProperty.Register( "ConsiderLinesThickness", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		public bool TransformLinesIntoPolylines {
			get { return (bool)GetValue(TransformLinesIntoPolylinesProperty); }
			set { SetValue(TransformLinesIntoPolylinesProperty, value); }
		}
		public static readonly DependencyProperty TransformLinesIntoPolylinesProperty =
			 DependencyProperty.Register( "TransformLinesIntoPolylines", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		public bool TransferPointsLikeMacroObjects {
			get { return (bool)GetValue(TransferPointsLikeMacroObjectsProperty); }
			set { SetValue(TransferPointsLikeMacroObjectsProperty,value); }
		}
		public static readonly DependencyProperty TransferPointsLikeMacroObjectsProperty =
			 DependencyProperty.Register( "TransferPointsLikeMacroObjects", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		public bool TransferColorSetForLayer {
			get { return (bool)GetValue(TransferColorSetForLayerProperty); }
			set { SetValue(TransferColorSetForLayerProperty,value); }
		}
		public static readonly DependencyProperty TransferColorSetForLayerProperty =
			 DependencyProperty.Register( "TransferColorSetForLayer", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( true ) );

		/// <summary>
		/// Default 16 equals MaxNumberOfDecimalPlaces. The validator built in Loaded limits the
		/// field to the 0..16 range.
		/// </summary>
		public int NumberOfDecimalPlaces {
			get { return (int)GetValue(NumberOfDecimalPlacesProperty); }
			set { SetValue(NumberOfDecimalPlacesProperty,value); }
		}
		public static readonly DependencyProperty NumberOfDecimalPlacesProperty =
			 DependencyProperty.Register( "NumberOfDecimalPlaces", typeof( int ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( 16 ) );

		public bool UseAutoCadFont {
			get { return (bool)GetValue(UseAutoCadFontProperty); }
			set { SetValue(UseAutoCadFontProperty,value); }
		}
		public static readonly DependencyProperty UseAutoCadFontProperty =
			 DependencyProperty.Register( "UseAutoCadFont", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		/// <summary>
		/// Switches the five text-compression fields between validated and unvalidated.
		/// PositiveButtonClick checks those fields only while this is true.
		/// </summary>
		public bool TextNarrowsSetByUser {
			get { return (bool)GetValue(TextNarrowsSetByUserProperty); }
			set { SetValue(TextNarrowsSetByUserProperty,value); }
		}
		public static readonly DependencyProperty TextNarrowsSetByUserProperty =
			 DependencyProperty.Register( "TextNarrowsSetByUser", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		/// <summary>
		/// The default, minimum and maximum below are plain CLR properties. Loaded reads the limits
		/// once when it creates the validators. The five compression dependency properties
		/// hard-code 0.96 as their own default, so changing TextNarrowsDefaultValue changes
		/// DefaultButton_Click and UpdateIsTextValuesDefault but not the starting values.
		/// </summary>
		public double TextNarrowsDefaultValue { get; set; } = 0.96d;
		public double TextNarrowsMinValue { get; set; } = 0.1d;
		public double TextNarrowsMaxValue { get; set; } = 3.0d;

		public double TextNarrowsOnDraft {
			get { return (double)GetValue(TextNarrowsOnDraftProperty); }
			set { SetValue(TextNarrowsOnDraftProperty,value); }
		}
		public static readonly DependencyProperty TextNarrowsOnDraftProperty =
			 DependencyProperty.Register( "TextNarrowsOnDraft", typeof( double ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( 0.96d ) );

		public double AnnotationObjectsTextNarrows {
			get { return (double)GetValue(AnnotationObjectsTextNarrowsProperty); }
			set { SetValue(AnnotationObjectsTextNarrowsProperty,value); }
		}
		public static readonly DependencyProperty AnnotationObjectsTextNarrowsProperty =
			 DependencyProperty.Register( "AnnotationObjectsTextNarrows", typeof( double ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( 0.96d ) );

		public double TablesTextNarrows {
			get { return (double)GetValue(TablesTextNarrowsProperty); }
			set { SetValue(TablesTextNarrowsProperty,value); }
		}
		public static readonly DependencyProperty TablesTextNarrowsProperty =
			 DependencyProperty.Register( "TablesTextNarrows", typeof( double ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( 0.96d ) );

		public double TechDemandsTextNarrows {
			get { return (double)GetValue(TechDemandsTextNarrowsProperty); }
			set { SetValue(TechDemandsTextNarrowsProperty,value); }
		}
		public static readonly DependencyProperty TechDemandsTextNarrowsProperty =
			 DependencyProperty.Register( "TechDemandsTextNarrows", typeof( double ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( 0.96d ) );

		public double MainInscriptionTextNarrows {
			get { return (double)GetValue(MainInscriptionTextNarrowsProperty); }
			set { SetValue(MainInscriptionTextNarrowsProperty,value); }
		}
		public static readonly DependencyProperty MainInscriptionTextNarrowsProperty =
			 DependencyProperty.Register( "MainInscriptionTextNarrows", typeof( double ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( 0.96d ) );

		/// <summary>
		/// Derived flag recomputed by UpdateIsTextValuesDefault whenever any of the five
		/// compression values changes, and once in Loaded. Outside code can still set it directly,
		/// but the next recompute will overwrite that value.
		/// </summary>
		public bool IsTextNarrowsDefault {
			get { return (bool)GetValue(IsTextNarrowsDefaultProperty); }
			set { SetValue(IsTextNarrowsDefaultProperty, value); }
		}
		public static readonly DependencyProperty IsTextNarrowsDefaultProperty =
			 DependencyProperty.Register( "IsTextNarrowsDefault", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		public string SymbolsFilePath {
			get { return (string)GetValue(SymbolsFilePathProperty); }
			set { SetValue(SymbolsFilePathProperty, value); }
		}
		public static readonly DependencyProperty SymbolsFilePathProperty =
			 DependencyProperty.Register( "SymbolsFilePath", typeof( string ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( string.Empty ) );


		public bool UniteLayersWithEqualNames {
			get { return (bool)GetValue(UniteLayersWithEqualNamesProperty); }
			set { SetValue(UniteLayersWithEqualNamesProperty, value); }
		}
		public static readonly DependencyProperty UniteLayersWithEqualNamesProperty =
			 DependencyProperty.Register( "UniteLayersWithEqualNames", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		public bool DistributeBraverioObjectsOnAutoCADLayers {
			get { return (bool)GetValue(DistributeBraverioObjectsOnAutoCADLayersProperty); }
			set { SetValue(DistributeBraverioObjectsOnAutoCADLayersProperty, value); }
		}
		public static readonly DependencyProperty DistributeBraverioObjectsOnAutoCADLayersProperty =
			 DependencyProperty.Register( "DistributeBraverioObjectsOnAutoCADLayers", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		public string LayersFilePath {
			get { return (string)GetValue(LayersFilePathProperty); }
			set { SetValue(LayersFilePathProperty, value); }
		}
		public static readonly DependencyProperty LayersFilePathProperty =
			 DependencyProperty.Register( "LayersFilePath", typeof( string ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( string.Empty ) );


		/// <summary>
		/// Default true, unlike most flags here. This class stores the value but does not read it.
		/// </summary>
		public bool SpecificationSheetsAssemblingTabVisible {
			get { return (bool)GetValue(SpecificationSheetsAssemblingTabVisibleProperty); }
			set { SetValue(SpecificationSheetsAssemblingTabVisibleProperty, value); }
		}
		public static readonly DependencyProperty SpecificationSheetsAssemblingTabVisibleProperty =
			 DependencyProperty.Register( "SpecificationSheetsAssemblingTabVisible", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( true ) );

		/// <summary>
		/// Starts at 1, the lower limit of MinSheetsInRow. The allowed range is 1..200 once Loaded
		/// builds the validator.
		/// </summary>
		public int SheetsInRow {
			get { return (int)GetValue(SheetsInRowProperty); }
			set { SetValue(SheetsInRowProperty, value); }
		}
		public static readonly DependencyProperty SheetsInRowProperty =
			 DependencyProperty.Register( "SheetsInRow", typeof( int ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( 1 ) );

		/// <summary>
		/// Sheet-layout limits are read only when validators are built in Loaded. Changing them
		/// after loading has no effect until the control loads again.
		/// </summary>
		public int MinSheetsInRow { get; set; } = 1;
		public int MaxSheetsInRow { get; set; } = 200;

		public int SpaceBetweenSheets {
			get { return (int)GetValue(SpaceBetweenSheetsProperty); }
			set { SetValue(SpaceBetweenSheetsProperty, value); }
		}
		public static readonly DependencyProperty SpaceBetweenSheetsProperty =
			 DependencyProperty.Register( "SpaceBetweenSheets", typeof( int ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( 1 ) );

		/// <summary>
		/// No initializer, so the minimum space between sheets is 0; combined with the maximum, the
		/// allowed range is 0..50.
		/// </summary>
		public int MinSpaceBetweenSheets { get; set; }
		public int MaxSpaceBetweenSheets { get; set; } = 50;

		public bool SeparateSheets {
			get { return (bool)GetValue(SeparateSheetsProperty); }
			set { SetValue(SeparateSheetsProperty, value); }
		}
		public static readonly DependencyProperty SeparateSheetsProperty =
			 DependencyProperty.Register( "SeparateSheets", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );
		
		public bool LineStyleByLayer {
			get { return (bool)GetValue(LineStyleByLayerProperty); }
			set { SetValue(LineStyleByLayerProperty, value); }
		}
		public static readonly DependencyProperty LineStyleByLayerProperty =
			 DependencyProperty.Register( "LineStyleByLayer", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		public bool ExportBrushAsWipeout {
			get { return (bool)GetValue(ExportBrushAsWipeoutProperty); }
			set { SetValue(ExportBrushAsWipeoutProperty, value); }
		}
		public static readonly DependencyProperty ExportBrushAsWipeoutProperty =
			 DependencyProperty.Register( "ExportBrushAsWipeout", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		public bool WritePreview {
			get { return (bool)GetValue(WritePreviewProperty); }
			set { SetValue(WritePreviewProperty, value); }
		}
		public static readonly DependencyProperty WritePreviewProperty =
			 DependencyProperty.Register( "WritePreview", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		public bool ExportFragmentsToBlockReference {
			get { return (bool)GetValue(ExportFragmentsToBlockReferenceProperty); }
			set { SetValue(ExportFragmentsToBlockReferenceProperty, value); }
		}
		public static readonly DependencyProperty ExportFragmentsToBlockReferenceProperty =
			 DependencyProperty.Register( "ExportFragmentsToBlockReference", typeof( bool ), typeof( ConverterDwgDxfExportDlg ), new FrameworkPropertyMetadata( false ) );

		/// <summary>
		/// Limits for the decimal-places validator. The 16 here matches the default of
		/// NumberOfDecimalPlaces.
		/// </summary>
		public int MinNumberOfDecimalPlaces { get; set; } = 0;
		public int MaxNumberOfDecimalPlaces { get; set; } = 16;


		#region Поля

		/// <summary>
		/// Text of the spin field that most recently got focus. It is shared by all eight numeric
		/// fields and restored into a field that is left empty. Example: the field shows "3", the
		/// user deletes it and tabs away, and the field shows "3" again.
		/// </summary>
		private string _lastValue;

		/// <summary>
		/// Window that hosts this control, found in Loaded. It stays null before the first load,
		/// which is why the handlers that use it run only after loading.
		/// </summary>
		private ContentDialog _dialog;

		#endregion


		/// <summary>
		/// Created empty in the constructor and never filled by this class, so the host must add
		/// the format choices.
		/// </summary>
		public ObservableCollection<string> FormatVersionCollection { get; private set; }

		#region ListViewSymbolsCorrespondingCollection

		/// <summary>
		/// Rows of the symbol table. This class creates the list but adds nothing to it.
		/// </summary>
		public ObservableCollection<SymbolCorresponding> SymbolCorrespondingCollection { get; private set; }


		/// <summary>
		/// Plain row type for the symbol table. It does not derive from BaseModel and raises no
		/// change notifications, so later property changes are not reported to bindings.
		/// </summary>
		public class SymbolCorresponding {
			public SymbolCorresponding( int number, string braverio, string autocad ) {
				this.SymbolNumber = number;
				this.BraverioSymbol = braverio;
				this.AutoCADSymbol = autocad;
			}

			public int SymbolNumber { get; set; }
			public string BraverioSymbol { get; set; }
			public string AutoCADSymbol { get; set; }
		}

		#endregion

		#region KomObjOnAutoCADLayerCollection

		public ObservableCollection<KomObjOnAutoCADLayer> KomObjOnAutoCADLayerCollection { get; private set; }

		/// <summary>
		/// Row type for the layer table. Each setter raises a notification only when the value
		/// actually changes, so assigning the same value again triggers nothing.
		/// </summary>
		public class KomObjOnAutoCADLayer : BaseModel {
			private bool _changeLayer;
			private Color _color;
			private string _category;
			private string _layer;

			/// <summary>
			/// Default row: layer change off, black color, empty category and layer.
			/// </summary>
			public KomObjOnAutoCADLayer() {
				this._changeLayer = false;
				this._color = Colors.Black;
				this._category = String.Empty;
				this._layer = String.Empty;
			}
			public KomObjOnAutoCADLayer( bool changeLayer, Color color, string category, string layer ) {
				this._changeLayer = changeLayer;
				this._color = color;
				this._category = category;
				this._layer = layer;
			}

			public bool ChangeLayer {
				get {
					return this._changeLayer;
				}
				set {
					if ( this._changeLayer != value ) {
						this._changeLayer = value;
						NotifyPropertyChanged( "ChangeLayer" );
					}
				}
			}

			public Color Color {
				get {
					return this._color;
				}
				set {
					if ( this._color != value ) {
						this._color = value;
						NotifyPropertyChanged( "Color" );
					}
				}
			}

			public string Category {
				get {
					return this._category;
				}
				set {
					if ( this._category != value ) {
						this._category = value;
						NotifyPropertyChanged( "Category" );
					}
				}
			}
			public string Layer {
				get {
					return this._layer;
				}
				set {
					if ( this._layer != value ) {
						this._layer = value;
						NotifyPropertyChanged( "Layer" );
					}
				}
			}
		}

		#endregion


		/// <summary>
		/// The collections are created after InitializeComponent and are exposed through private
		/// setters. Loaded and Unloaded are wired here, so validator setup and event subscriptions
		/// repeat on every load and are undone on every unload.
		/// </summary>
		public ConverterDwgDxfExportDlg() {
			InitializeComponent();

			FormatVersionCollection = new ObservableCollection<string>();

			SymbolCorrespondingCollection = new ObservableCollection<SymbolCorresponding>();

			KomObjOnAutoCADLayerCollection = new ObservableCollection<KomObjOnAutoCADLayer>();

			this.Loaded += ConverterDwgDxfExportDlg_Loaded;
			this.Unloaded += ConverterDwgDxfExportDlg_Unloaded;
		}

		/// <summary>
		/// Central change hook for the dependency properties. Branches that touch validators or
		/// _dialog run only when IsLoaded is true, because Loaded creates those objects; Loaded
		/// also replays the same effects for values set earlier. The OneFile branch and the five
		/// compression branches run whenever a change occurs.
		/// </summary>
		protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e ) {
			base.OnPropertyChanged( e );

			if ( e.Property == TextNarrowsSetByUserProperty ) {
				if ( this.IsLoaded ) {
					TextNarrowsEnableValidation( (bool)e.NewValue );
				}
			} else if ( e.Property == OneFileProperty ) {
				if ( ((bool)e.NewValue) ) {
					_writeToFileButton.Header = Localization.Provider.Utils.LocText( Properties.Resources.Dialog_WriteToFile, "Braverio" );
					_writeToFileButton.ToolTip = Localization.Provider.Utils.LocText( Properties.Resources.Dialog_WriteToFile, "Braverio" );
				} else {
					_writeToFileButton.Header = Localization.Provider.Utils.LocText( Properties.Resources.Dialog_WriteToFolder, "Braverio" );
					_writeToFileButton.ToolTip = Localization.Provider.Utils.LocText( Properties.Resources.Dialog_WriteFilesToFolder, "Braverio" );
				}
			} else if ( e.Property == SourceFileHasErrorProperty ) {
				if ( this.IsLoaded ) {
					if ( SourceFileHasError ) {
						// The border takes its color from the error text's foreground, so the
						// error message and the border match. If that foreground is not a
						// SolidColorBrush, null is passed.
						Property.AddColoredBorderAdorner( _sourceFileButton, _sourceFileErrorText.Foreground as SolidColorBrush );
					} else {
						Property.RemoveAdorner( _sourceFileButton, AdornerKind.ColoredBorder );
					}
					UpdatePositiveButtonVisibility();
				}
			} else if ( e.Property == OutputFileHasErrorProperty ) {
				if ( this.IsLoaded ) {
					if ( OutputFileHasError ) {
						Property.AddColoredBorderAdorner( _outputFileButton, _outputFileErrorText.Foreground as SolidColorBrush );
					} else {
						Property.RemoveAdorner( _outputFileButton, AdornerKind.ColoredBorder );
					}
					UpdatePositiveButtonVisibility();
				}

			} else if ( e.Property == TextNarrowsOnDraftProperty ) {
				// Each of the five compression properties takes the same path, so the default flag
				// follows every edit, including each of the five assignments in
				// DefaultButton_Click.
				UpdateIsTextValuesDefault();
			} else if ( e.Property == AnnotationObjectsTextNarrowsProperty ) {
				UpdateIsTextValuesDefault();
			} else if ( e.Property == TablesTextNarrowsProperty ) {
				UpdateIsTextValuesDefault();
			} else if ( e.Property == TechDemandsTextNarrowsProperty ) {
				UpdateIsTextValuesDefault();
			} else if ( e.Property == MainInscriptionTextNarrowsProperty ) {
				UpdateIsTextValuesDefault();
			}
		}

		/// <summary>
		/// Validators must exist before TextNarrowsEnableValidation runs a few lines below, because
		/// that method writes to each validator's EnableValidation. Each load replaces the previous
		/// validators with new ones built from the current limit properties.
		/// </summary>
		private void ConverterDwgDxfExportDlg_Loaded( object sender, RoutedEventArgs e ) {
			_numberOfDecimalPlacesControl.Validator = new NumericRangeValidator( MinNumberOfDecimalPlaces, MaxNumberOfDecimalPlaces );

			_textNarrowsOnDraftControl.Validator = new NumericRangeValidator( TextNarrowsMinValue, TextNarrowsMaxValue );
			_annotationObjectsTextNarrowsControl.Validator = new NumericRangeValidator( TextNarrowsMinValue, TextNarrowsMaxValue );
			_tablesTextNarrowsControl.Validator = new NumericRangeValidator( TextNarrowsMinValue, TextNarrowsMaxValue );
			_techDemandsTextNarrowsControl.Validator = new NumericRangeValidator( TextNarrowsMinValue, TextNarrowsMaxValue );
			_mainInscriptionTextNarrowsControl.Validator = new NumericRangeValidator( TextNarrowsMinValue, TextNarrowsMaxValue );

			_sheetsInRowControl.Validator = new NumericRangeValidator( MinSheetsInRow, MaxSheetsInRow );
			_spaceBetweenSheetsControl.Validator = new NumericRangeValidator( MinSpaceBetweenSheets, MaxSpaceBetweenSheets );

			// If the host window is not a ContentDialog, _dialog stays null, and the subscription
			// below and UpdatePositiveButtonVisibility depend on it.
			_dialog = Window.GetWindow( this ) as ContentDialog;

			// Applies the current values now, because OnPropertyChanged skipped these steps while
			// the control was not loaded.
			TextNarrowsEnableValidation( this.TextNarrowsSetByUser );
			UpdateIsTextValuesDefault();

			_tabControl.SelectedItem = FilesTabVisible ? TAB_Files : TAB_Properties;

			// OneFile defaults to false and raises no change for that default, so the folder
			// caption has to be applied here.
			if ( !OneFile ) {
				_writeToFileButton.Header = Localization.Provider.Utils.LocText( Properties.Resources.Dialog_WriteToFolder, "Braverio" );
				_writeToFileButton.ToolTip = Localization.Provider.Utils.LocText( Properties.Resources.Dialog_WriteFilesToFolder, "Braverio" );
			}

			// Replays error state that was set before loading, when OnPropertyChanged ignored it.
			// With no errors nothing changes, so the positive button and tabs keep their current
			// state.
			if ( SourceFileHasError || OutputFileHasError ) {
				if ( SourceFileHasError ) {
					Property.AddColoredBorderAdorner( _sourceFileButton, _sourceFileErrorText.Foreground as SolidColorBrush );
				}
				if ( OutputFileHasError ) {
					Property.AddColoredBorderAdorner( _outputFileButton, _outputFileErrorText.Foreground as SolidColorBrush );
				}
				UpdatePositiveButtonVisibility();
			}
			// Every subscription here is matched by one removal in the Unloaded handler. Adding a
			// spin field means updating both lists, plus DialogWindow_Deactivated and
			// PositiveButtonClick.
			_dialog.Deactivated += DialogWindow_Deactivated;
			_sourceFileButton.Loaded += SourceFileButton_Loaded;
			_outputFileButton.Loaded += OutputFileButton_Loaded;
			// All eight numeric fields share the focus-in and focus-out handlers. Those handlers
			// cooperate through the single _lastValue field.
			_numberOfDecimalPlacesControl.GotFocus += Spin_GotFocus;
			_textNarrowsOnDraftControl.GotFocus += Spin_GotFocus;
			_annotationObjectsTextNarrowsControl.GotFocus += Spin_GotFocus;
			_tablesTextNarrowsControl.GotFocus += Spin_GotFocus;
			_techDemandsTextNarrowsControl.GotFocus += Spin_GotFocus;
			_mainInscriptionTextNarrowsControl.GotFocus += Spin_GotFocus;
			_sheetsInRowControl.GotFocus += Spin_GotFocus;
			_spaceBetweenSheetsControl.GotFocus += Spin_GotFocus;
			_numberOfDecimalPlacesControl.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
			_textNarrowsOnDraftControl.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
			_annotationObjectsTextNarrowsControl.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
			_tablesTextNarrowsControl.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
			_techDemandsTextNarrowsControl.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
			_mainInscriptionTextNarrowsControl.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
			_sheetsInRowControl.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
			_spaceBetweenSheetsControl.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
		}

		/// <summary>
		/// Removes exactly what Loaded added, so a control that is loaded again does not receive
		/// each event twice.
		/// </summary>
		private void ConverterDwgDxfExportDlg_Unloaded( object sender, RoutedEventArgs e ) {
			_dialog.Deactivated -= DialogWindow_Deactivated;
			_sourceFileButton.Loaded -= SourceFileButton_Loaded;
			_outputFileButton.Loaded -= OutputFileButton_Loaded;
			_numberOfDecimalPlacesControl.GotFocus -= Spin_GotFocus;
			_textNarrowsOnDraftControl.GotFocus -= Spin_GotFocus;
			_annotationObjectsTextNarrowsControl.GotFocus -= Spin_GotFocus;
			_tablesTextNarrowsControl.GotFocus -= Spin_GotFocus;
			_techDemandsTextNarrowsControl.GotFocus -= Spin_GotFocus;
			_mainInscriptionTextNarrowsControl.GotFocus -= Spin_GotFocus;
			_sheetsInRowControl.GotFocus -= Spin_GotFocus;
			_spaceBetweenSheetsControl.GotFocus -= Spin_GotFocus;
			_numberOfDecimalPlacesControl.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
			_textNarrowsOnDraftControl.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
			_annotationObjectsTextNarrowsControl.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
			_tablesTextNarrowsControl.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
			_techDemandsTextNarrowsControl.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
			_mainInscriptionTextNarrowsControl.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
			_sheetsInRowControl.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
			_spaceBetweenSheetsControl.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
		}

		/// <summary>
		/// When the dialog window loses activation, focus may stay in a numeric field without a
		/// lost-focus event. This handler restores an emptied field there. Only the eight numeric
		/// fields are checked; any other focused text box is ignored.
		/// </summary>
		private void DialogWindow_Deactivated( object sender, EventArgs e ) {
			TextBox focusedElement = Keyboard.FocusedElement as TextBox;
			if ( focusedElement != null ) {
				if ( focusedElement == _numberOfDecimalPlacesControl
					|| focusedElement == _textNarrowsOnDraftControl
					|| focusedElement == _annotationObjectsTextNarrowsControl
					|| focusedElement == _tablesTextNarrowsControl
					|| focusedElement == _techDemandsTextNarrowsControl
					|| focusedElement == _mainInscriptionTextNarrowsControl
					|| focusedElement == _sheetsInRowControl
					|| focusedElement == _spaceBetweenSheetsControl ) {

					this.CheckAndRestoreBackUpValue( focusedElement );
				}
			}
		}

		/// <summary>
		/// When a file button is loaded again while its error flag is set, the border is removed
		/// and then added again. Removing first means repeated Loaded events do not stack up
		/// borders.
		/// </summary>
		private void SourceFileButton_Loaded( object sender, RoutedEventArgs e ) {
			if ( this.SourceFileHasError ) {
				Property.RemoveAdorner( _sourceFileButton, AdornerKind.ColoredBorder );
				Property.AddColoredBorderAdorner( _sourceFileButton, _sourceFileErrorText.Foreground as SolidColorBrush );
			}
		}

		private void OutputFileButton_Loaded( object sender, RoutedEventArgs e ) {
			if ( this.OutputFileHasError ) {
				Property.RemoveAdorner( _outputFileButton, AdornerKind.ColoredBorder );
				Property.AddColoredBorderAdorner( _outputFileButton, _outputFileErrorText.Foreground as SolidColorBrush );
			}
		}

		/// <summary>
		/// Remembers the text at focus-in so that CheckAndRestoreBackUpValue can put it back. A
		/// field that gains focus while empty records an empty string.
		/// </summary>
		private void Spin_GotFocus( object sender, RoutedEventArgs e ) {
			this._lastValue = ( sender as TextBox ).Text;
		}

		/// <summary>
		/// Focus moving to this field's own context menu is not treated as leaving the field.
		/// Right-clicking an emptied field therefore does not refill it; any other focus target
		/// triggers the restore.
		/// </summary>
		private void Spin_PreviewLostKeyboardFocus( object sender, KeyboardFocusChangedEventArgs e ) {
			TextBox txtBox = sender as TextBox;
			ContextMenu newFocus = e.NewFocus as ContextMenu;
			if ( newFocus == null || newFocus.PlacementTarget != txtBox ) {
				CheckAndRestoreBackUpValue( txtBox );
			}
		}

		/// <summary>
		/// Only an empty or null Text is replaced. Out-of-range text is left as it is for the
		/// validators and PositiveButtonClick to handle.
		/// </summary>
		private void CheckAndRestoreBackUpValue( TextBox tb ) {
			if ( tb != null ) {
				if ( string.IsNullOrEmpty( tb.Text ) ) {
					tb.Text = this._lastValue;
				}
			}
		}

		/// <summary>
		/// The IsLoaded guard stops notifications caused by initial binding or template setup
		/// before the control appears.
		/// </summary>
		private void CurrentCheckBox_CheckedUnchecked( object sender, RoutedEventArgs e ) {
			if ( this.IsLoaded ) {
				this.CurrentDocumentCheckBoxValueChanged?.Invoke( CurrentDocument );
			}
		}

		private void SourceFileButton_Click( object sender, RoutedEventArgs e ) {
			this.SourceFileButtonClick?.Invoke();
		}

		private void OutputFileButton_Click( object sender, RoutedEventArgs e ) {
			this.WriteToFileButtonClick?.Invoke();
		}

		/// <summary>
		/// Copies the current SourceFile string, which may be empty, to the clipboard through
		/// ClipboardUtils.
		/// </summary>
		private void SourceFile_CopyClick( object sender, RoutedEventArgs e ) {
			ClipboardUtils.SetDataObject( this.SourceFile, true );
		}

		private void OutputFile_CopyClick( object sender, RoutedEventArgs e ) {
			ClipboardUtils.SetDataObject( this.OutputFile, true );
		}

		/// <summary>
		/// Any file error hides the positive button and disables all six settings tabs but not the
		/// Files tab, so the user can still pick another path. Clearing both errors restores
		/// everything. This method dereferences _dialog and is therefore called only after loading.
		/// </summary>
		private void UpdatePositiveButtonVisibility() {
			if ( SourceFileHasError || OutputFileHasError ) {
				this._dialog.ButtonBar.SetButtonVisibility( Buttons.Positive, false );
				TAB_Properties.IsEnabled = false;
				TAB_Text.IsEnabled = false;
				TAB_Symbols.IsEnabled = false;
				TAB_Layers.IsEnabled = false;
				TAB_SpecificationSheetsAssembling.IsEnabled = false;
				TAB_Additional.IsEnabled = false;
			} else {
				this._dialog.ButtonBar.SetButtonVisibility( Buttons.Positive, true );
				TAB_Properties.IsEnabled = true;
				TAB_Text.IsEnabled = true;
				TAB_Symbols.IsEnabled = true;
				TAB_Layers.IsEnabled = true;
				TAB_SpecificationSheetsAssembling.IsEnabled = true;
				TAB_Additional.IsEnabled = true;
			}
		}

		/// <summary>
		/// Sets all five compression values to TextNarrowsDefaultValue, one at a time. Each
		/// assignment passes through OnPropertyChanged, so IsTextNarrowsDefault is recomputed after
		/// every step, not once at the end.
		/// </summary>
		private void DefaultButton_Click( object sender, RoutedEventArgs e ) {
			this.TextNarrowsOnDraft = TextNarrowsDefaultValue;
			this.AnnotationObjectsTextNarrows = TextNarrowsDefaultValue;
			this.TablesTextNarrows = TextNarrowsDefaultValue;
			this.TechDemandsTextNarrows = TextNarrowsDefaultValue;
			this.MainInscriptionTextNarrows = TextNarrowsDefaultValue;
		}

		/// <summary>
		/// Turns range checking on or off together for the five compression validators. It requires
		/// Loaded to have created them.
		/// </summary>
		private void TextNarrowsEnableValidation( bool enable ) {
			this._textNarrowsOnDraftControl.Validator.EnableValidation = enable;
			this._annotationObjectsTextNarrowsControl.Validator.EnableValidation = enable;
			this._tablesTextNarrowsControl.Validator.EnableValidation = enable;
			this._techDemandsTextNarrowsControl.Validator.EnableValidation = enable;
			this._mainInscriptionTextNarrowsControl.Validator.EnableValidation = enable;
		}

		/// <summary>
		/// Each value goes through FormatValue.Round before an exact == comparison with the
		/// default. &amp;&amp; stops at the first value that differs, so one changed field, for
		/// example tables at 1.2, makes the flag false.
		/// </summary>
		private void UpdateIsTextValuesDefault() {
			this.IsTextNarrowsDefault = FormatValue.Round( this.TextNarrowsOnDraft ) == this.TextNarrowsDefaultValue
									 && FormatValue.Round( this.AnnotationObjectsTextNarrows ) == this.TextNarrowsDefaultValue
									 && FormatValue.Round( this.TablesTextNarrows ) == this.TextNarrowsDefaultValue
									 && FormatValue.Round( this.TechDemandsTextNarrows ) == this.TextNarrowsDefaultValue
									 && FormatValue.Round( this.MainInscriptionTextNarrows ) == this.TextNarrowsDefaultValue;
		}


		private void SymbolsFileButton_Click( object sender, RoutedEventArgs e ) {
			this.SymbolsFileButtonClick?.Invoke();
		}

		private void SymbolsClearButton_Click( object sender, RoutedEventArgs e ) {
			this.SymbolsDefaultFileButtonClick?.Invoke();
		}

		private void SymbolsSaveButton_Click( object sender, RoutedEventArgs e ) {
			this.SymbolsSaveButtonClick?.Invoke();
		}

		/// <summary>
		/// A focused element inside a table row may not select its row by itself. This walks up to
		/// the enclosing ListBoxItem and selects its data item, so editing a cell also selects that
		/// row. If there is no such ancestor, the selection is left unchanged.
		/// </summary>
		private void SymbolItemElement_GotFocus( object sender, RoutedEventArgs e ) {
			ListBoxItem row = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>( sender as System.Windows.DependencyObject, null );
			if ( row != null ) {
				_symbolsTableControl.SelectedItem = row.DataContext;
			}
		}

		private void LayersFileButton_Click( object sender, RoutedEventArgs e ) {
			this.LayersFileButtonClick?.Invoke();
		}

		private void LayersClearButton_Click( object sender, RoutedEventArgs e ) {
			this.LayersDefaultFileButtonClick?.Invoke();
		}

		private void LayersSaveButton_Click( object sender, RoutedEventArgs e ) {
			this.LayersSaveButtonClick?.Invoke();
		}

		/// <summary>
		/// Same row-selection behavior as SymbolItemElement_GotFocus, applied to the layers table.
		/// </summary>
		private void LayerItemElement_GotFocus( object sender, RoutedEventArgs e ) {
			ListBoxItem row = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>( sender as System.Windows.DependencyObject, null );
			if ( row != null ) {
				_layersTableControl.SelectedItem = row.DataContext;
			}
		}


		/// <summary>
		/// Validates one numeric field before confirmation. If the field still has keyboard focus,
		/// it is committed first: empty text is replaced by _lastValue, other text becomes the new
		/// _lastValue, and the Value binding is pushed to its source so the property matches the
		/// text. A null control fails; a control without a NumericRangeValidator passes.
		/// </summary>
		private bool CheckSpinControlValidation( SpinControl control, TabItem tab ) {
			if ( control != null ) {
				if ( control.IsKeyboardFocusWithin ) {
					if ( string.IsNullOrEmpty( control.Text ) ) {
						control.Text = this._lastValue;
					} else {
						this._lastValue = control.Text;
					}
					// Without UpdateSource, text still being typed might not yet have reached the
					// bound property when the host reads it after confirmation.
					BindingExpression be = BindingOperations.GetBindingExpression( control, SpinControl.ValueProperty );
					if ( be != null ) {
						be.UpdateSource();
					}
				}
				NumericRangeValidator v = control.Validator as NumericRangeValidator;
				if ( v != null && !v.CheckValue( control.Text ) ) {
					// If the failing field is on a hidden tab, the message is deferred through
					// ShowMessageWhenValidate, the tab is selected, and UpdateLayout runs so the
					// field exists on screen before it receives focus. On the visible tab the
					// message is shown right away.
					if ( !tab.IsSelected ) {
						v.ShowMessageWhenValidate = true;
						tab.IsSelected = true;
						this.UpdateLayout();
					} else {
						v.ShowMessage();
					}
					// Focusing the field and selecting its text lets the user retype the value
					// directly. Returning false stops PositiveButtonClick at this field.
					control.Focus();
					control.SelectAll();
					return false;
				}
				return true;
			}
			return false;
		}


		/// <summary>
		/// Runs the checks in a fixed order and stops at the first failure, so only one field is
		/// reported at a time. The five compression fields are checked only while
		/// TextNarrowsSetByUser is true, which matches their validators being disabled otherwise.
		/// The result is true only when every checked field passes.
		/// </summary>
		public virtual bool PositiveButtonClick() {
			if ( !CheckSpinControlValidation( _numberOfDecimalPlacesControl, TAB_Properties ) ) {
				return false;
			}
			if ( this.TextNarrowsSetByUser && !CheckSpinControlValidation( _textNarrowsOnDraftControl, TAB_Text ) ) {
				return false;
			}
			if ( this.TextNarrowsSetByUser && !CheckSpinControlValidation( _annotationObjectsTextNarrowsControl, TAB_Text ) ) {
				return false;
			}
			if ( this.TextNarrowsSetByUser && !CheckSpinControlValidation( _tablesTextNarrowsControl, TAB_Text ) ) {
				return false;
			}
			if ( this.TextNarrowsSetByUser && !CheckSpinControlValidation( _techDemandsTextNarrowsControl, TAB_Text ) ) {
				return false;
			}
			if ( this.TextNarrowsSetByUser && !CheckSpinControlValidation( _mainInscriptionTextNarrowsControl, TAB_Text ) ) {
				return false;
			}
			if ( !CheckSpinControlValidation( _sheetsInRowControl, TAB_SpecificationSheetsAssembling ) ) {
				return false;
			}
			if ( !CheckSpinControlValidation( _spaceBetweenSheetsControl, TAB_SpecificationSheetsAssembling ) ) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// The negative, cancel and additional handlers do no work and always return true.
		/// </summary>
		public virtual bool NegativeButtonClick() {
			return true;
		}

		public virtual bool CancelButtonClick() {
			return true;
		}

		public virtual bool AdditionalButtonClick() {
			return true;
		}

		public virtual void HelpButtonClick() {
			return;
		}

		/// <summary>
		/// Returns null; the host reads the settings from the public properties instead.
		/// </summary>
		public virtual object GetData() {
			return default;
		}

		/// <summary>
		/// Returns null, so this control names no element to receive initial focus.
		/// </summary>
		public virtual UIElement GetElementToFocus() {
			return default;
		}

		/// <summary>
		/// Empty body: parent notifications are ignored.
		/// </summary>
		public void OnParentNotify( IntPtr wParam, IntPtr lParam ) {
		}
	}
}
