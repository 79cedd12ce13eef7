/*
 * A WPF user control that holds an import's settings: the format, a configuration file, which
 * kinds of geometry to bring in, surface sewing with its accuracy, and a table that maps names
 * from the file to BraverioProperty choices. The settings are mostly dependency properties for
 * binding. The control does no file or table work itself; each button press or table edit only
 * raises an event for the host. Handlers for the table rows, the sew accuracy field and the window
 * are attached in Loaded and detached in Unloaded, and PropertiesComparisonHash records which rows
 * carry a handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;

namespace GuiElements.Dialogs.CustomDialogs
{
	/// <summary>
	/// Логика диалогового окна импортирования файлов сборочных сборок
	/// Interaction logic for ConverterImportDlg.xaml
	/// </summary>
	public partial class ConverterImportDlg : UserControl, IBaseDialogControl
	{
		/// <summary>
		/// One row of the property mapping table: a name from the imported file and the Braverio
		/// property chosen for it from BraverioPropertiesCollection.
		/// </summary>
		public class PropertiesComparisonModel : BaseModel
		{
			#region Members

			private int _number;
			private string _propertyName;
			private string _braverioProperty;
			private bool _isReadOnly;

			#endregion

			#region Constructors

			/// <summary>
			/// Starts an empty row: number 0, empty strings, editable, and no choices to pick from.
			/// </summary>
			public PropertiesComparisonModel()
			{
				_number = 0;
				_propertyName = string.Empty;
				_braverioProperty = string.Empty;
				_isReadOnly = false;
				// Each row gets its own list of choices, so rows can offer different options; the
				// list stays empty until the host fills it.
				BraverioPropertiesCollection = new ObservableCollection<string>();
			}


			public PropertiesComparisonModel(int number,
											 string propertyName,
											 string propertyBraverio)
			{
				_number = number;
				_propertyName = propertyName;
				_braverioProperty = propertyBraverio;
				_isReadOnly = false;
				BraverioPropertiesCollection = new ObservableCollection<string>();
			}

			#endregion
			
			#region Properties

			/// <summary>
			/// Number is kept apart from the row's position; the dialog reports rows by their index
			/// in PropertiesComparisonCollection, not by this value.
			/// </summary>
			public int Number
			{
				set
				{
					// Like every setter here, it raises PropertyChanged only when the value really
					// differs, so assigning the same value again raises no event.
					if (_number != value)
					{
						_number = value;
						NotifyPropertyChanged("Number");
					}
				}
				get { return _number; }
			}


			/// <summary>
			/// A change here raises PropertyChanged, which the dialog passes on as
			/// PropertyNameChanged with the row's index.
			/// </summary>
			public string PropertyName
			{
				set
				{
					if (_propertyName != value)
					{
						_propertyName = value;
						NotifyPropertyChanged("PropertyName");
					}
				}
				get { return _propertyName; }
			}


			/// <summary>
			/// The dialog does not pass on changes to this property; a new selection is reported
			/// through BraverioProperty_Changed from the combo box instead.
			/// </summary>
			public string BraverioProperty
			{
				set
				{
					if (_braverioProperty != value)
					{
						_braverioProperty = value;
						NotifyPropertyChanged("BraverioProperty");
					}
				}
				get { return _braverioProperty; }
			}


			public bool IsReadOnly
			{
				set
				{
					if (_isReadOnly != value)
					{
						_isReadOnly = value;
						NotifyPropertyChanged("IsReadOnly");
					}
				}
				get { return _isReadOnly; }
			}


			/// <summary>
			/// The choices shown in this row's combo box; BraverioProperty holds the selected one.
			/// </summary>
			public ObservableCollection<string> BraverioPropertiesCollection { set; get; }

			#endregion
		}


		#region Enums

		/// <summary>
		/// Kept in ImportConverterType, whose default is STEP.
		/// </summary>
		public enum ConverterType
		{
			STEP = 0,
			IGES = 1,
			JT = 2,
			NX = 3,
		}

		#endregion


		#region DependencyProperties

		/// <summary>
		/// Each property below has its default in its metadata: false for the switches and an empty
		/// string for the file paths.
		/// </summary>
		public static readonly DependencyProperty ImportConverterTypeProperty =
			DependencyProperty.Register("ImportConverterType",
										typeof(ConverterType),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(ConverterType.STEP));

		public static readonly DependencyProperty ConfigurationFileProperty =
			DependencyProperty.Register("ConfigurationFile",
										typeof(string),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(string.Empty));

		public static readonly DependencyProperty EnableBodiesProperty =
			DependencyProperty.Register("EnableBodies",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty EnableSurfacesProperty =
			DependencyProperty.Register("EnableSurfaces",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty EnableCurvesProperty =
			DependencyProperty.Register("EnableCurves",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty EnablePointsProperty =
			DependencyProperty.Register("EnablePoints",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty EnableDesignElementsProperty =
			DependencyProperty.Register("EnableDesignElements",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty EnableTechnicalDemandsProperty =
			DependencyProperty.Register("EnableTechnicalDemands",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));

		public static readonly
			DependencyProperty EnableDisplayPropertiesProperty =
			DependencyProperty.Register("EnableDisplayProperties",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));


		public static readonly
			DependencyProperty EnableCreateComponentsFilesProperty =
			DependencyProperty.Register("EnableCreateComponentsFiles",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));

		
		public static readonly DependencyProperty EnableSewSurfacesProperty =
			DependencyProperty.Register("EnableSewSurfaces",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));


		public static readonly DependencyProperty EnableMCCParamsProperty =
			DependencyProperty.Register("EnableMCCParams",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));
										

		/// <summary>
		/// The default is NaN, so there is no numeric accuracy until one is set or bound.
		/// </summary>
		public static readonly DependencyProperty SewAccuracyProperty =
			DependencyProperty.Register("SewAccuracy",
										typeof(double),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(double.NaN));


		public static readonly DependencyProperty EnableTriangulationProperty =
			DependencyProperty.Register("EnableTriangulation",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));


		public static readonly DependencyProperty EnableBREpProperty =
			DependencyProperty.Register("EnableBREp",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));


		public static readonly DependencyProperty SetPropertiesComparisonProperty =
			DependencyProperty.Register("SetPropertiesComparison",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));


		public static readonly
			DependencyProperty PropertiesComparisonFileProperty =
			DependencyProperty.Register("PropertiesComparisonFile",
										typeof(string),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(string.Empty));


		/// <summary>
		/// The default of -1 is the WPF selector value for no selected row;
		/// PropertiesTableControl_SelectionChanged passes this value on as is.
		/// </summary>
		public static readonly
			DependencyProperty SelectedPropertiesComparisonIndexProperty =
			DependencyProperty.Register("SelectedPropertiesComparisonIndex",
										typeof(Int32),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(-1));


		public static readonly DependencyProperty AllowDeleteProperty =
			DependencyProperty.Register("AllowDelete",
										typeof(bool),
										typeof(ConverterImportDlg),
										new FrameworkPropertyMetadata(false));

		#endregion


		#region Members

		/// <summary>
		/// Kept so that Unloaded can detach from the same window that Loaded attached to.
		/// </summary>
		private Window _dialogWindow;
		/// <summary>
		/// Text of the sew accuracy field when it last gained focus or last passed the check, put
		/// back if the field is left empty.
		/// </summary>
		private string _lastValue;

		#endregion


		#region Events

		/// <summary>
		/// Each button handler only raises one of these events; the host does the file and table
		/// work.
		/// </summary>
		public event Action ConfigurationFileButtonClick;
		public event Action ConfigurationFileToDefaultButtonClick;
		public event Action ConfigurationWriteToFileButtonClick;

		/// <summary>
		/// Carries the new value of SetPropertiesComparison each time the box is checked or
		/// unchecked.
		/// </summary>
		public event Action<bool> PropertiesComparisonChecked;
		public event Action PropertiesFileButtonClick;
		public event Action PropertiesFileClearButtonClick;
		public event Action PropertiesWriteToFileButtonClick;
		public event Action PropertiesReadFromFileButtonClick;
		public event Action PropertiesAddButtonClick;
		public event Action PropertiesDeleteButtonClick;
		/// <summary>
		/// Row index arguments come from IndexOf and are -1 for a row that is not in the
		/// collection.
		/// </summary>
		public event Action<int> PropertiesTableSelectionChanged;
		public event Action<int> PropertyNameChanged;
		/// <summary>
		/// The arguments are the row index, the previously selected string and the newly selected
		/// string.
		/// </summary>
		public event Action<int, string, string> BraverioPropertyChanged;

		#endregion


		#region Properties

		public double SewAccuracySpin { set; get; } = 0.1;
		/// <summary>
		/// This and SewAccuracyMinValue are read only in Loaded to build the field's validator, so
		/// they must be set before the control loads; the minimum stays 0 unless set.
		/// </summary>
		public double SewAccuracyMaxValue { set; get; } = 1000;


		public ObservableCollection<PropertiesComparisonModel>
			PropertiesComparisonCollection { private set; get; }

		/// <summary>
		/// Holds the rows that currently have PropertiesComparisonItem_PropertyChanged attached, so
		/// the handler can still be removed on a Reset, which carries no list of old items.
		/// </summary>
		private HashSet<PropertiesComparisonModel> PropertiesComparisonHash
		{
			set; get;
		}


		public double SewAccuracyMinValue { set; get; }
		public ConverterType ImportConverterType
		{
			get => (ConverterType)GetValue(ImportConverterTypeProperty);
			set => SetValue(ImportConverterTypeProperty, value);
		}

		public string ConfigurationFile
		{
			get => (string)GetValue(ConfigurationFileProperty);
			set => SetValue(ConfigurationFileProperty, value);
		}

		public bool EnableBodies
		{
			get => (bool)GetValue(EnableBodiesProperty);
			set => SetValue(EnableBodiesProperty, value);
		}

		public bool EnableSurfaces
		{
			get => (bool)GetValue(EnableSurfacesProperty);
			set => SetValue(EnableSurfacesProperty, value);
		}

		public bool EnableCurves
		{
			get => (bool)GetValue(EnableCurvesProperty);
			set => SetValue(EnableCurvesProperty, value);
		}

		public bool EnablePoints
		{
			get => (bool)GetValue(EnablePointsProperty);
			set => SetValue(EnablePointsProperty, value);
		}

		public bool EnableDesignElements
		{
			get => (bool)GetValue(EnableDesignElementsProperty);
			set => SetValue(EnableDesignElementsProperty, value);
		}

		public bool EnableTechnicalDemands
		{
			get => (bool)GetValue(EnableTechnicalDemandsProperty);
			set => SetValue(EnableTechnicalDemandsProperty, value);
		}

		public bool EnableDisplayProperties
		{
			get => (bool)GetValue(EnableDisplayPropertiesProperty);
			set => SetValue(EnableDisplayPropertiesProperty, value);
		}


		public bool EnableCreateComponentsFiles
		{
			get => (bool)GetValue(EnableCreateComponentsFilesProperty);
			set => SetValue(EnableCreateComponentsFilesProperty, value);
		}


		public bool EnableMCCParams
		{
			get => (bool)GetValue(EnableMCCParamsProperty);
			set => SetValue(EnableMCCParamsProperty, value);
		}

		public bool EnableSewSurfaces
		{
			get => (bool)GetValue(EnableSewSurfacesProperty);
			set => SetValue(EnableSewSurfacesProperty, value);
		}

		public double SewAccuracy
		{
			get => (double)GetValue(SewAccuracyProperty);
			set => SetValue(SewAccuracyProperty, value);
		}

		public bool EnableTriangulation
		{
			get => (bool)GetValue(EnableTriangulationProperty);
			set => SetValue(EnableTriangulationProperty, value);
		}

		public bool EnableBREp
		{
			get => (bool)GetValue(EnableBREpProperty);
			set => SetValue(EnableBREpProperty, value);
		}

		public bool SetPropertiesComparison
		{
			get => (bool)GetValue(SetPropertiesComparisonProperty);
			set => SetValue(SetPropertiesComparisonProperty, value);
		}

		public string PropertiesComparisonFile
		{
			get => (string)GetValue(PropertiesComparisonFileProperty);
			set => SetValue(PropertiesComparisonFileProperty, value);
		}

		public int SelectedPropertiesComparisonIndex
		{
			get => (int)GetValue(SelectedPropertiesComparisonIndexProperty);
			set => SetValue(SelectedPropertiesComparisonIndexProperty, value);
		}

		public bool AllowDelete
		{
			get => (bool)GetValue(AllowDeleteProperty);
			set => SetValue(AllowDeleteProperty, value);
		}

		#endregion
		

		#region Constructors

		/// <summary>
		/// The constructor only attaches Loaded and Unloaded; the rest of the wiring waits for
		/// Loaded, so rows added before then are picked up there.
		/// </summary>
		public ConverterImportDlg()
		{
			InitializeComponent();

			PropertiesComparisonCollection =
				new ObservableCollection<PropertiesComparisonModel>();
			PropertiesComparisonHash = new HashSet<PropertiesComparisonModel>();

			//подписка на события
			Loaded += ConverterImportDlg_Loaded;
			Unloaded += ConverterImportDlg_Unloaded;
		}

		#endregion


		#region EventHandlers

		private void ConverterImportDlg_Loaded(object	   sender,
											   RoutedEventArgs e)
		{
			// выбор вкладки по умолчанию
			_tabControl.SelectedItem = TAB_Data;
			
			// установка валидации для точности сшивки
			_sewAccuracySpin.Validator =
				new Utils.NumericRangeValidator(SewAccuracyMinValue,
												SewAccuracyMaxValue);

			// подписка на события элементов
			foreach (var item in PropertiesComparisonCollection)
			{
				// Rows added before loading are tracked here because CollectionChanged ignores
				// changes until the control is loaded.
				PropertiesComparisonHash.Add(item);
				item.PropertyChanged += PropertiesComparisonItem_PropertyChanged;
			}
			PropertiesComparisonCollection.CollectionChanged +=
			PropertiesComparisonCollection_CollectionChanged;

			// подписка на события диалога
			_dialogWindow = Window.GetWindow(this);
			// Also handling window deactivation lets an empty sew accuracy field be restored when
			// the window loses activation while the field still holds focus.
			_dialogWindow.Deactivated	   += DialogWindow_Deactivated;
			
			// подписка на события интерфейсных элементов
			_sewAccuracySpin.GotFocus += Spin_GotFocus;
			_sewAccuracySpin.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
			_propertiesComparisonCheck.Checked += PropertiesComparisonCheck_CheckedUnchecked;
			_propertiesComparisonCheck.Unchecked += PropertiesComparisonCheck_CheckedUnchecked;
		}

		/// <summary>
		/// Undoes everything Loaded attached, so the rows, the collection and the window keep no
		/// reference to this control through its handlers.
		/// </summary>
		private void ConverterImportDlg_Unloaded(object	   sender,
												 RoutedEventArgs e)
		{
			foreach (var item in PropertiesComparisonCollection)
			{
				item.PropertyChanged -= PropertiesComparisonItem_PropertyChanged;
			}
			PropertiesComparisonCollection.CollectionChanged -=
			PropertiesComparisonCollection_CollectionChanged;
			
			_dialogWindow.Deactivated -= DialogWindow_Deactivated;
			
			_sewAccuracySpin.GotFocus -= Spin_GotFocus;
			_sewAccuracySpin.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
			_propertiesComparisonCheck.Checked -= PropertiesComparisonCheck_CheckedUnchecked;
			_propertiesComparisonCheck.Unchecked -= PropertiesComparisonCheck_CheckedUnchecked;
		}
		
		private void ConfigurationFileButton_Click(object	   sender,
												   RoutedEventArgs e)
		{
			ConfigurationFileButtonClick?.Invoke();
		}

		private void ConfigurationFileToDefaultButton_Click(object sender, RoutedEventArgs e)
		{
			ConfigurationFileToDefaultButtonClick?.Invoke();
		}

		private void ConfigurationWriteToFileButton_Click(object		sender, 
														  RoutedEventArgs e)
		{
			ConfigurationWriteToFileButtonClick?.Invoke();
		}


		/// <summary>
		/// Copies the current configuration path text to the clipboard.
		/// </summary>
		private void Configuration_CopyClick(object sender, RoutedEventArgs e)
		{
			GuiUtils.ClipboardUtils.SetDataObject(ConfigurationFile, true);
		}


		private void PropertiesComparison_CopyClick(object sender, RoutedEventArgs e)
		{
			GuiUtils.ClipboardUtils.SetDataObject(PropertiesComparisonFile, true);
		}


		private void Spin_GotFocus(object sender, RoutedEventArgs e)
		{
			var tb = sender as TextBox;

			// Stores the text on entry, so CheckAndRestoreBackUpValue can put it back if the user
			// clears the field.
			_lastValue = tb.Text;
		}
		
		
		private void Spin_PreviewLostKeyboardFocus(object					sender,
												   KeyboardFocusChangedEventArgs e)
		{
			var tb = sender as TextBox;
			var cm = e.NewFocus as ContextMenu;
			// Opening the field's own context menu also moves focus away; that case is skipped so
			// a right-click does not restore the old text.
			if (cm == null || cm.PlacementTarget != tb)
			{
				CheckAndRestoreBackUpValue(tb);
			}
		}


		// обработка события изменения свойства
		private void PropertiesComparisonItem_PropertyChanged(object					 sender,
															  PropertyChangedEventArgs e)
		{
			// The name must match the string that PropertiesComparisonModel passes to
			// NotifyPropertyChanged; ordinal comparison needs an exact match.
			if (string.CompareOrdinal(e.PropertyName, "PropertyName") == 0)
			{
				PropertyNameChanged?.Invoke(PropertiesComparisonCollection.IndexOf(
				sender as PropertiesComparisonModel));
			}
		}

		private void PropertiesComparisonCollection_CollectionChanged(object						sender
																	, NotifyCollectionChangedEventArgs e)
		{
			// Before loading, Loaded itself takes in every row present, so handling events here as
			// well would attach handlers twice.
			if (!IsLoaded)
			{
				return;
			}

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				{
					foreach (PropertiesComparisonModel item in e.NewItems)
					{
						PropertiesComparisonHash.Add(item);
						item.PropertyChanged += PropertiesComparisonItem_PropertyChanged;
					}

					break;
				}
				case NotifyCollectionChangedAction.Remove:
				{
					foreach (PropertiesComparisonModel item in e.OldItems)
					{
						PropertiesComparisonHash.Remove(item);
						item.PropertyChanged -= PropertiesComparisonItem_PropertyChanged;
					}

					break;
				}
				case NotifyCollectionChangedAction.Reset:
				{
					// A Reset gives no old items, so the handlers are removed from every row the
					// hash tracks and the hash is emptied; rows still in the collection get no
					// handler back.
					foreach (var item in PropertiesComparisonHash)
					{
						item.PropertyChanged -= PropertiesComparisonItem_PropertyChanged;
					}
					PropertiesComparisonHash.Clear();

					break;
				}
				// Other actions change no handlers.
				default:
				{
					break;
				}
			}
		}


		private void PropertiesFileButton_Click(object					sender, 
												RoutedEventArgs e)
		{
			PropertiesFileButtonClick?.Invoke();
		}


		private void PropertiesFileClearButton_Click(object				sender,
													 RoutedEventArgs e)
		{
			PropertiesFileClearButtonClick?.Invoke();
		}


		private void PropertiesWriteToFileButton_Click(object				sender, 
													   RoutedEventArgs e)
		{
			PropertiesWriteToFileButtonClick?.Invoke();
		}


		private void PropertiesReadFromFileButton_Click(object				sender, 
														RoutedEventArgs e)
		{
			PropertiesReadFromFileButtonClick?.Invoke();
		}


		private void PropertiesAddButton_Click(object				sender, 
											   RoutedEventArgs e)
		{
			PropertiesAddButtonClick?.Invoke();
		}


		private void PropertiesDeleteButton_Click(object				sender, 
												  RoutedEventArgs e)
		{
			PropertiesDeleteButtonClick?.Invoke();
		}


		/// <summary>
		/// Focusing an editor inside a row selects that row, so the table selection follows
		/// keyboard focus.
		/// </summary>
		private void TableElement_GotFocus(object				sender, 
										   RoutedEventArgs e)
		{
			var item = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(sender as DependencyObject);
			if (item != null)
			{
				_propertiesTableControl.SelectedItem = item.DataContext;
			}
		}


		private void CellItem_Loaded(object sender, RoutedEventArgs e)
		{
			// In test mode each cell gets a Uid built from its row index; for example, the name
			// box in row 2 gets "|PropertyNameTextBox_2".
			if (GuiSettings.ProductInfo.IsTestMode)
			{
				if (e.OriginalSource is FrameworkElement cell)
				{
					if (string.CompareOrdinal(@"PART_PropertyNameTB", cell.Name) == 0)
					{
						cell.Uid = string.Format(@"|PropertyNameTextBox_{0}",
											 PropertiesComparisonCollection.IndexOf(
												 cell.DataContext as PropertiesComparisonModel));
					}
					else if (string.CompareOrdinal(@"PART_BraverioPropCB", cell.Name) == 0)
					{
						cell.Uid = string.Format(@"|BraverioPropertyComboBox_{0}|",
												 PropertiesComparisonCollection.IndexOf(
													 cell.DataContext as PropertiesComparisonModel));
					}
				}
			}
		}

		private void PropertiesTableControl_SelectionChanged(object					sender,
															 SelectionChangedEventArgs e)
		{
			// Passes the index from SelectedPropertiesComparisonIndex instead of reading the event
			// arguments.
			PropertiesTableSelectionChanged?.Invoke(SelectedPropertiesComparisonIndex);
		}

		private void PropertiesComparisonCheck_CheckedUnchecked(object		  sender,
																RoutedEventArgs e)
		{
			PropertiesComparisonChecked?.Invoke(SetPropertiesComparison);
		}

		private void BraverioProperty_Changed(object                sender,
		                                    SelectionChangedEventArgs e)
		{
			// SelectionChanged is a routed event, so a change in the table itself also reaches
			// this handler; only the row combo box named PART_BraverioPropCB goes on.
			if (e.OriginalSource is ComboBoxControl comboBox && comboBox.Name == "PART_BraverioPropCB")
			{
				var oldString = string.Empty;
				var newString = string.Empty;
				// The first selection in a row has nothing removed, so the old string stays empty;
				// switching from "A" to "B" reports the row with "A" and "B".
				if (e.RemovedItems != null && e.RemovedItems.Count > 0)
				{
					oldString = e.RemovedItems[0] as string;
				}
				if (e.AddedItems != null && e.AddedItems.Count > 0)
				{
					newString = e.AddedItems[0] as string;
				}

				BraverioPropertyChanged?.Invoke(PropertiesComparisonCollection.IndexOf(
				                              comboBox.DataContext as PropertiesComparisonModel),
				                              oldString, newString);
			}
		}

		/// <summary>
		/// Returns false when not loaded, when the row index is out of range, or when the row's
		/// container or combo box is not found. A Braverio index of -1 clears the selection. With 3
		/// rows, a row index of 3 returns false.
		/// </summary>
		public bool SelectBraverioPropertyByIndex(int propertiesComparisonIndex, 
											          int braverioPropertyIndex)
		{
			if (IsLoaded && _propertiesTableControl != null && propertiesComparisonIndex >= 0 &&
				propertiesComparisonIndex < PropertiesComparisonCollection.Count)
			{
				var selectedItem = PropertiesComparisonCollection[propertiesComparisonIndex];
				// ContainerFromItem gives null for a row whose container has not been generated,
				// so that case also returns false.
				var container = _propertiesTableControl.ItemContainerGenerator.ContainerFromItem(selectedItem);

				if (container != null)
				{
					var comboBox = GuiUtils.VisualTreeHelper.GetChild<ComboBoxControl>(container);
					// -1 is accepted so callers can clear the row's selection; any other index
					// must fall inside that row's own list of choices.
					if (comboBox != null && braverioPropertyIndex >= -1 &&
						braverioPropertyIndex < selectedItem.BraverioPropertiesCollection.Count)
					{
						comboBox.SelectedIndex = braverioPropertyIndex;
						return true;
					}
				}
			}

			return false;
		}

		#endregion


		#region Methods

		/// <summary>
		/// Only empty text is replaced, for example a cleared "0.5" becomes "0.5" again; text that
		/// is present but invalid is left for CheckSpinControlValidation.
		/// </summary>
		private void CheckAndRestoreBackUpValue(TextBox tb)
		{
			if (tb != null && string.IsNullOrEmpty(tb.Text))
			{
				tb.Text = _lastValue;
			}
		}


		private void DialogWindow_Deactivated(object sender, EventArgs e)
		{
			// Acts only when the sew accuracy field is the focused element; other text boxes are
			// not touched.
			if (Keyboard.FocusedElement is TextBox tb && tb == _sewAccuracySpin)
			{
				CheckAndRestoreBackUpValue(tb);
			}
		}


		/// <summary>
		/// Returns false for a null control or a value the validator rejects; in the rejected case
		/// it shows the message, focuses the field and selects its text.
		/// </summary>
		bool CheckSpinControlValidation(SpinControl control)
		{
			if (control == null)
			{
				return false;
			}

			//поле "теряет" фокус
			if (control.IsKeyboardFocusWithin)
			{
				//ctrl.Text == string.Empty (ошибка)
				if (string.IsNullOrEmpty(control.Text))
				{
					control.Text = _lastValue;
				}
				else
				{
					_lastValue = control.Text;
				}

				//назначение источника данных, вследствие возможной
				//ошибки введенного значения
				var expr = control.GetBindingExpression(SpinControl.ValueProperty);
				if (expr != null)
				{
					expr.UpdateSource();
				}
			}

			//валидация контрола
			if (!control.IsValidValue)
			{
				//сборка сообщения
				control.Validator.ShowMessage();
				//перевод фокуса на поле с ошибкой
				control.Focus();
				//выделеие некорректного текста в поле
				control.SelectAll();

				return false;
			}

			return true;
		}
		#endregion


		#region IBaseDialogControl Members

		/// <summary>
		/// The sew accuracy field is checked only when sewing is on, so a bad value there cannot
		/// block confirming when sewing is off.
		/// </summary>
		public virtual bool PositiveButtonClick()
		{
			if (EnableSewSurfaces)
			{
				if (!CheckSpinControlValidation(_sewAccuracySpin))
				{
					return false;
				}
			}


			return true;
		}


		/// <summary>
		/// These perform no checks and always return true.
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
		/// Returns null; the settings are held in the public properties above.
		/// </summary>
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

		#endregion
	}
}
