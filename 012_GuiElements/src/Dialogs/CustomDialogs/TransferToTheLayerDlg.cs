/*
 * Shows an editable table of layer models with filter and sort controls in its column headers, and
 * keeps the grid, the filters and the hosting dialog in step. The host fills LayersCollection,
 * which is wrapped in its default ICollectionView. Loaded subscribes to each layer, assigns
 * validators, applies the filter and a sort by number, and focuses the selected row. Edits to a
 * layer re-run the filter when the matching filter is active and are passed on through the
 * Layer*Changed events. Filter combos and filter dependency properties update each other under the
 * _isChanging guard. ClearFilter uses _filterClearing so the filter is rebuilt once instead of
 * eight times.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Localization.Provider;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiUtils;
using LocResources = GuiElements.Properties.Resources;
using LocUtils = GuiElements.Localization.Provider.Utils;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Логика взаимодействия для TransferToTheLayerDlg.xaml
    /// </summary>
    public partial class TransferToTheLayerDlg : UserControl, IBaseDialogControl
    {
        #region LayerModel
        /// <summary>
        /// One row of the layer table. Every setter stores the value and raises PropertyChanged
        /// only when the new value differs from the old one, so Layer_PropertyChanged in the
        /// control sees only real changes.
        /// </summary>
        public class LayerModel : BaseModel
        {
            #region Fields
            private bool _isVisible;
            private bool _isActive;
            private bool _isPrintable;
            /// <summary>
            /// Read by the status filter: "True" keeps layers where this is false, and "False"
            /// keeps layers where it is true.
            /// </summary>
            private bool _isLayerEmpty;
            private Color _color;
            private int _number;
            private string _layerName;
            private string _comment;
            private int _tableIndex;
            //
            private Validator _numberValidator;
            private Validator _nameValidator;
            #endregion
            #region .ctor
            /// <summary>
            /// The validators stay null here; the control assigns them in its Loaded handler, or in
            /// its CollectionChanged handler for layers added later. TableIndex keeps its default
            /// of 0 until IndexRows writes it.
            /// </summary>
            public LayerModel()
            {
                _isVisible = false;
                _isActive = false;
                _isPrintable = false;
                _isLayerEmpty = false;
                _color = Colors.Black;
                // -1 is below the MinValue of 0 or 1 that the control gives every
                // LayerNumberValidator, so a number that is never set cannot pass the range check.
                _number = -1;
                OriginalLayerNumber = -1;
                _layerName = string.Empty;
                _comment = string.Empty;
            }
            #endregion
            #region Properties
            /// <summary>
            /// Layer_PropertyChanged re-runs the filter after a change only when FilterVisibility
            /// is not Any, and raises LayerVisibilityChanged in every case.
            /// </summary>
            public bool IsVisible
            {
                get => _isVisible;

                set
                {
                    if (_isVisible != value)
                    {
                        _isVisible = value;
                        NotifyPropertyChanged(nameof(IsVisible));
                    }
                }
            }

            public bool IsActive
            {
                get => _isActive;

                set
                {
                    if (_isActive != value)
                    {
                        _isActive = value;
                        NotifyPropertyChanged(nameof(IsActive));
                    }
                }
            }

            public bool IsPrintable
            {
                get => _isPrintable;

                set
                {
                    if (_isPrintable != value)
                    {
                        _isPrintable = value;
                        NotifyPropertyChanged(nameof(IsPrintable));
                    }
                }
            }

            /// <summary>
            /// Layer_PropertyChanged has no case for this property, so changing it raises no
            /// control event and does not rebuild the filter.
            /// </summary>
            public bool IsLayerEmpty
            {
                get => _isLayerEmpty;

                set
                {
                    if (_isLayerEmpty != value)
                    {
                        _isLayerEmpty = value;
                        NotifyPropertyChanged(nameof(IsLayerEmpty));
                    }
                }
            }

            /// <summary>
            /// Compared by ARGB channels. The color filter keeps only exact matches, so a layer
            /// whose alpha differs slightly from the filter color is hidden.
            /// </summary>
            public Color Color
            {
                get => _color;

                set
                {
                    if (_color != value)
                    {
                        _color = value;
                        NotifyPropertyChanged(nameof(Color));
                    }
                }
            }

            /// <summary>
            /// The filter tests this value as decimal text, and LayerNumberValidator checks that no
            /// other layer in the collection already uses it.
            /// </summary>
            public int Number
            {
                get => _number;

                set
                {
                    if (_number != value)
                    {
                        _number = value;
                        NotifyPropertyChanged(nameof(Number));
                    }
                }
            }

            public string LayerName
            {
                get => _layerName;

                set
                {
                    if (_layerName != value)
                    {
                        _layerName = value;
                        NotifyPropertyChanged(nameof(LayerName));
                    }
                }
            }

            public string Comment
            {
                get => _comment;

                set
                {
                    if (_comment != value)
                    {
                        _comment = value;
                        NotifyPropertyChanged(nameof(Comment));
                    }
                }
            }

            /// <summary>
            /// Written only by IndexRows, and only in test mode. It holds the position in
            /// LayersCollection, not the position in the sorted or filtered view.
            /// </summary>
            public int TableIndex
            {
                get => _tableIndex;

                set
                {
                    if (_tableIndex != value)
                    {
                        _tableIndex = value;
                        NotifyPropertyChanged(nameof(TableIndex));
                    }
                }
            }

            /// <summary>
            /// Each LayerNumberValidator holds the shared LayersCollection, so it checks for
            /// duplicates against the collection as it is when Validate runs.
            /// </summary>
            public Validator NumberValidator
            {
                get => _numberValidator;

                set
                {
                    if (_numberValidator != value)
                    {
                        _numberValidator = value;
                        NotifyPropertyChanged(nameof(NumberValidator));
                    }
                }
            }

            public Validator NameValidator
            {
                get => _nameValidator;

                set
                {
                    if (_nameValidator != value)
                    {
                        _nameValidator = value;
                        NotifyPropertyChanged(nameof(NameValidator));
                    }
                }
            }

            /// <summary>
            /// A plain auto-property with no change notification. The constructor sets it to -1,
            /// and nothing else in this file writes it.
            /// </summary>
            public int OriginalLayerNumber { get; set; }
            #endregion
        }
        #endregion

        #region LayerNumberValidator
        /// <summary>
        /// Adds a uniqueness check to the numeric range check. A number passes only if it is within
        /// range and no other layer in the shared collection already has it.
        /// </summary>
        public class LayerNumberValidator : NumericRangeValidator
        {
            #region Fields
            /// <summary>
            /// The same collection instance the control displays, so layers added or renumbered
            /// after construction are included in the check.
            /// </summary>
            private readonly ObservableCollection<LayerModel> _layers;
            #endregion
            #region .ctor
            public LayerNumberValidator(ObservableCollection<LayerModel> layers)
            {
                _layers = layers;
                // Empty input is refused as a layer number. LocalValidate lets empty strings
                // through on its own, so the base check makes that decision.
                AllowEmptyValue = false;
            }
            #endregion
            #region Validator methods
            /// <summary>
            /// Runs the base range check first, passing true so the base treats this as a nested
            /// call. The duplicate check runs only when the range check succeeds, so
            /// Convert.ToInt32 gets text that already passed the base check. The error is reset
            /// only by the outermost call, and only when both checks pass.
            /// </summary>
            public override bool Validate(string value, bool callFromDerived = false)
            {
                var validateBase = base.Validate(value, true);

                if (validateBase)
                {
                    validateBase = LocalValidate(value);
                }

                if (validateBase && !callFromDerived)
                {
                    ResetError();
                }

                // ShowMessageWhenValidate works once: it is cleared after this validation whether
                // or not a message was shown.
                if (ShowMessageWhenValidate)
                {
                    if (!validateBase)
                    {
                        ShowMessage();
                    }

                    ShowMessageWhenValidate = false;
                }

                return validateBase;
            }
            #endregion
            #region Private methods
            /// <summary>
            /// Finds every layer with the typed number and compares each one with the DataContext
            /// of the edited element, which is the row's own model. Example: layers 1, 2 and 3, row
            /// of layer 2 being edited. Typing 3 finds layer 3, which is not the DataContext, so an
            /// error is set. Typing 2 finds only layer 2 itself, so the result is valid.
            /// </summary>
            private bool LocalValidate(string value)
            {
                bool result = true;

                if (!string.IsNullOrEmpty(value) && _layers != null)
                {
                    int validateValue = Convert.ToInt32(value);
                    var findLayers = _layers.Where(n => n.Number == validateValue).ToList();
                    if (findLayers.Count > 0)
                    {
                        var dataContext = (UIElement as FrameworkElement).DataContext;
                        // A row container detached from its item has the DisconnectedSource
                        // sentinel as DataContext. In that case the duplicate check is skipped and
                        // the value counts as valid.
                        if (BindingOperations.DisconnectedSource != dataContext)
                        {
                            foreach (var layer in findLayers)
                            {
                                // Only a layer other than the edited row counts as a duplicate,
                                // because the edited model may still hold the number being
                                // retyped. The first such layer sets the error, and the loop
                                // stops.
                                if (layer != dataContext)
                                {
                                    ErrorMessage = LocUtils.LocText(LocResources.Dialog_LayerNumberError, "Braverio");
                                    ErrorType = ValidationErrorTypeEnum.Error;
                                    result = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                return result;
            }
            #endregion
        }
        #endregion

        #region Filter enums
        /// <summary>
        /// Any adds no constraint; True or False require the tested flag to be set or cleared. The
        /// numeric values are stored as WParam in the combo items and cast back on selection.
        /// </summary>
        public enum FilterComboValueEnum : uint
        {
            Any = 0,
            True = 1,
            False = 2
        }
        #endregion

        #region Dependency properties
        /// <summary>
        /// SelectedLayer decides whether the dialog's Positive button is shown, and which row gets
        /// focus on load.
        /// </summary>
        public static readonly DependencyProperty SelectedLayerProperty = DependencyProperty.Register("SelectedLayer", typeof(LayerModel), typeof(TransferToTheLayerDlg),
                                                                                                  new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty FilterVisibilityProperty = DependencyProperty.Register("FilterVisibility", typeof(FilterComboValueEnum), typeof(TransferToTheLayerDlg),
                                                                                                                 new FrameworkPropertyMetadata(FilterComboValueEnum.Any));
        public static readonly DependencyProperty FilterActivityProperty = DependencyProperty.Register("FilterActivity", typeof(FilterComboValueEnum), typeof(TransferToTheLayerDlg),
                                                                                                                 new FrameworkPropertyMetadata(FilterComboValueEnum.Any));
        public static readonly DependencyProperty FilterPrintProperty = DependencyProperty.Register("FilterPrint", typeof(FilterComboValueEnum), typeof(TransferToTheLayerDlg),
                                                                                                                 new FrameworkPropertyMetadata(FilterComboValueEnum.Any));
        /// <summary>
        /// Transparent means "no color filter", so the filter cannot be narrowed to layers of
        /// exactly that color.
        /// </summary>
        public static readonly DependencyProperty FilterColorProperty = DependencyProperty.Register("FilterColor", typeof(Color), typeof(TransferToTheLayerDlg),
                                                                                                                 new FrameworkPropertyMetadata(Colors.Transparent));
        public static readonly DependencyProperty FilterStatusProperty = DependencyProperty.Register("StatusFilter", typeof(FilterComboValueEnum), typeof(TransferToTheLayerDlg),
                                                                                                                 new FrameworkPropertyMetadata(FilterComboValueEnum.Any));
        /// <summary>
        /// An empty string matches every number, because every string contains the empty string.
        /// </summary>
        public static readonly DependencyProperty FilterNumberProperty = DependencyProperty.Register("FilterNumber", typeof(string), typeof(TransferToTheLayerDlg),
                                                                                               new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty FilterLayerNameProperty = DependencyProperty.Register("FilterLayerName", typeof(string), typeof(TransferToTheLayerDlg),
                                                                                           new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty FilterCommentProperty = DependencyProperty.Register("FilterComment", typeof(string), typeof(TransferToTheLayerDlg),
                                                                                            new FrameworkPropertyMetadata(string.Empty));

        public LayerModel SelectedLayer
        {
            get => (LayerModel)GetValue(SelectedLayerProperty);
            set => SetValue(SelectedLayerProperty, value);
        }

        public FilterComboValueEnum FilterVisibility
        {
            get => (FilterComboValueEnum)GetValue(FilterVisibilityProperty);
            set => SetValue(FilterVisibilityProperty, value);
        }

        public FilterComboValueEnum FilterActivity
        {
            get => (FilterComboValueEnum)GetValue(FilterActivityProperty);
            set => SetValue(FilterActivityProperty, value);
        }

        public FilterComboValueEnum FilterPrint
        {
            get => (FilterComboValueEnum)GetValue(FilterPrintProperty);
            set => SetValue(FilterPrintProperty, value);
        }

        public FilterComboValueEnum FilterStatus
        {
            get => (FilterComboValueEnum)GetValue(FilterStatusProperty);
            set => SetValue(FilterStatusProperty, value);
        }

        public Color FilterColor
        {
            get => (Color)GetValue(FilterColorProperty);
            set => SetValue(FilterColorProperty, value);
        }

        public string FilterNumber
        {
            get => (string)GetValue(FilterNumberProperty);
            set => SetValue(FilterNumberProperty, value);
        }

        public string FilterLayerName
        {
            get => (string)GetValue(FilterLayerNameProperty);
            set => SetValue(FilterLayerNameProperty, value);
        }

        public string FilterComment
        {
            get => (string)GetValue(FilterCommentProperty);
            set => SetValue(FilterCommentProperty, value);
        }
        #endregion
        #region Fields
        /// <summary>
        /// The default view of LayersCollection. WPF returns the same default view for a collection
        /// every time, so the filter and sort set on it apply wherever the collection is bound
        /// through its default view.
        /// </summary>
        private ICollectionView _layersSource;
        /// <summary>
        /// Set while one side of the combo-to-property link writes to the other, so the handler on
        /// the receiving side skips the echo and does not write back.
        /// </summary>
        private bool _isChanging = false;
        /// <summary>
        /// True only inside ClearFilter. It stops OnPropertyChanged from rebuilding the filter for
        /// each of the eight properties being reset.
        /// </summary>
        private bool _filterClearing = false;
        //
        private ContentDialog _dialog;
        /// <summary>
        /// Stored so that Unloaded can remove the same delegate instance that Loaded added.
        /// </summary>
        private KeyEventHandler _kHandler;
        #endregion
        #region Filter events
        /// <summary>
        /// Raised by AddLayerToolButton_Click after the filters are cleared, so a layer the host
        /// adds is not hidden by a filter left active.
        /// </summary>
        public event Action AddLayerButtonClick;
        #endregion
        #region Change events
        /// <summary>
        /// Each change event is raised after the model has already changed, with the changed
        /// LayerModel as its argument.
        /// </summary>
        public event Action<LayerModel> LayerVisibilityChanged;
        public event Action<LayerModel> LayerActivityChanged;
        public event Action<LayerModel> LayerPrintabilityChanged;
        public event Action<LayerModel> LayerColorChanged;
        public event Action<LayerModel> LayerNumberChanged;
        public event Action<LayerModel> LayerNameChanged;
        public event Action<LayerModel> LayerCommentChanged;
        #endregion
        #region .ctor
        public TransferToTheLayerDlg()
        {
            InitializeComponent();

            LayersCollection = new ObservableCollection<LayerModel>();
            // The view is created before any layer exists, so layers the host adds later pass
            // through the same filter and sort.
            _layersSource    = CollectionViewSource.GetDefaultView(LayersCollection);
            //
            VisibilityFilterCollection = new ObservableCollection<FontButtonModel>();
            // Each of the four option lists is filled in the same order (Any, True, False), and
            // WParam carries the enum value. This lets a selected item map back by a cast and a
            // property value map to its item by matching WParam.
            ActivityFilterCollection   = new ObservableCollection<FontButtonModel>();
            PrintFilterCollection      = new ObservableCollection<FontButtonModel>();
            StatusFilterCollection     = new ObservableCollection<FontButtonModel>();
            //
            VisibilityFilterCollection.Add(new FontButtonModel() { Command    = new GuiElements.Commands.CommandParams() { WParam = (uint)FilterComboValueEnum.Any },
                                                                   Header     = LocUtils.LocText(LocResources.Dialog_Any, "Braverio"),
                                                                   IconSymbol = char.ConvertFromUtf32(0xECBB) });
            // For visibility, the True option matches layers whose IsVisible is set.
            VisibilityFilterCollection.Add(new FontButtonModel() { Command    = new GuiElements.Commands.CommandParams() { WParam = (uint)FilterComboValueEnum.True },
                                                                   Header     = LocUtils.LocText(LocResources.Dialog_Visible, "Braverio"),
                                                                   IconSymbol = char.ConvertFromUtf32(0xE866) });
            VisibilityFilterCollection.Add(new FontButtonModel() { Command    = new GuiElements.Commands.CommandParams() { WParam = (uint)FilterComboValueEnum.False },
                                                                   Header     = LocUtils.LocText(LocResources.Dialog_Faded, "Braverio"),
                                                                   IconSymbol = char.ConvertFromUtf32(0xE865) });
            //
            ActivityFilterCollection.Add(new FontButtonModel() { Command    = new GuiElements.Commands.CommandParams() { WParam = (uint)FilterComboValueEnum.Any },
                                                                 Header     = LocUtils.LocText(LocResources.Dialog_Any, "Braverio"),
                                                                 IconSymbol = char.ConvertFromUtf32(0xECBB) });
            ActivityFilterCollection.Add(new FontButtonModel() { Command    = new GuiElements.Commands.CommandParams() { WParam = (uint)FilterComboValueEnum.True },
                                                                 Header     = LocUtils.LocText(LocResources.Dialog_Active, "Braverio"),
                                                                 IconSymbol = char.ConvertFromUtf32(0xE84D) });
            ActivityFilterCollection.Add(new FontButtonModel() { Command    = new GuiElements.Commands.CommandParams() { WParam = (uint)FilterComboValueEnum.False },
                                                                 Header     = LocUtils.LocText(LocResources.Dialog_Background, "Braverio"),
                                                                 IconSymbol = char.ConvertFromUtf32(0xE84E) });
            //
            PrintFilterCollection.Add(new FontButtonModel() { Command    = new GuiElements.Commands.CommandParams() { WParam = (uint)FilterComboValueEnum.Any },
                                                              Header     = LocUtils.LocText(LocResources.Dialog_Any, "Braverio"),
                                                              IconSymbol = char.ConvertFromUtf32(0xECBB) });
            PrintFilterCollection.Add(new FontButtonModel() { Command    = new GuiElements.Commands.CommandParams() { WParam = (uint)FilterComboValueEnum.True },
                                                              Header     = LocUtils.LocText(LocResources.Dialog_PrintEnabled, "Braverio"),
                                                              IconSymbol = char.ConvertFromUtf32(0xE84F) });
            PrintFilterCollection.Add(new FontButtonModel() { Command    = new GuiElements.Commands.CommandParams() { WParam = (uint)FilterComboValueEnum.False },
                                                              Header     = LocUtils.LocText(LocResources.Dialog_PrintDisabled, "Braverio"),
                                                              IconSymbol = char.ConvertFromUtf32(0xE850) });
            //
            StatusFilterCollection.Add(new FontButtonModel() { Command    = new GuiElements.Commands.CommandParams() { WParam = (uint)FilterComboValueEnum.Any },
                                                               Header     = LocUtils.LocText(LocResources.Dialog_Any, "Braverio"),
                                                               IconSymbol = char.ConvertFromUtf32(0xECBB) });
            // For the status filter, True means "with objects", which the filter checks as
            // IsLayerEmpty being false.
            StatusFilterCollection.Add(new FontButtonModel() { Command    = new GuiElements.Commands.CommandParams() { WParam = (uint)FilterComboValueEnum.True },
                                                               Header     = LocUtils.LocText(LocResources.Dialog_WithObjects, "Braverio"),
                                                               IconSymbol = char.ConvertFromUtf32(0xE858) });
            StatusFilterCollection.Add(new FontButtonModel() { Command    = new GuiElements.Commands.CommandParams() { WParam = (uint)FilterComboValueEnum.False },
                                                               Header     = LocUtils.LocText(LocResources.Dialog_Empty, "Braverio"),
                                                               IconSymbol = char.ConvertFromUtf32(0xE89E) });
            //
            Loaded   += TransferToTheLayerDlg_Loaded;
            // All other wiring waits for Loaded, because the hosting window is only available
            // there. Unloaded undoes the subscriptions so a later load can make them again.
            Unloaded += TransferToTheLayerDlg_Unloaded;
        }
        #endregion
        #region Event methods
        /// <summary>
        /// The order matters. The hosting window must be found before
        /// UpdatePositiveButtonVisibility uses it. The filter and sort must be in place before
        /// IndexRows and FocusSelectedLayer, so the selected row is located in the final view.
        /// Validators assigned here use MinValue 0, while layers added later through
        /// CollectionChanged get MinValue 1.
        /// </summary>
        private void TransferToTheLayerDlg_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var layer in LayersCollection)
            {
                layer.PropertyChanged += Layer_PropertyChanged;
            }

            LayersCollection.CollectionChanged += LayersCollection_CollectionChanged;
            _layersTable.SelectionChanged      += LayersTable_SelectionChanged;
            _kHandler = new KeyEventHandler(OnPreviewKeyDown);
            // Passing true for handledEventsToo means OnPreviewKeyDown still runs when an inner
            // control has already marked the key as handled.
            AddHandler(PreviewKeyDownEvent, _kHandler, true);
            //
            foreach (var layer in LayersCollection)
            {
                // Validators are created fresh on every load and replace any that were assigned
                // before.
                layer.NumberValidator = new LayerNumberValidator(LayersCollection) { MinValue = 0, MaxValue = int.MaxValue };
                layer.NameValidator   = new RegExValidator() { ValidateMask = ".+" };
            }
            //
            _dialog = Window.GetWindow(this) as ContentDialog;
            UpdateLayersFilter();
            UpdateClearFilterButton();
            UpdatePositiveButtonVisibility();
            // This is the default order. SortButton_Click clears it and puts its own single sort
            // in its place.
            LayersSource.SortDescriptions.Add(new SortDescription("Number", ListSortDirection.Ascending));
            IndexRows();
            FocusSelectedLayer();
        }

        /// <summary>
        /// Reverses the subscriptions made in Loaded. The validators and the sort description stay
        /// on the models and the view.
        /// </summary>
        private void TransferToTheLayerDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            foreach (var layer in LayersCollection)
            {
                layer.PropertyChanged -= Layer_PropertyChanged;
            }

            LayersCollection.CollectionChanged -= LayersCollection_CollectionChanged;
            _layersTable.SelectionChanged      -= LayersTable_SelectionChanged;
            RemoveHandler(PreviewKeyDownEvent, _kHandler);
        }

        /// <summary>
        /// These header controls are not generated fields. Each one reports itself through its
        /// Loaded event and is matched by Name. Until a control has reported in, OnPropertyChanged,
        /// SortButton_Click and ClearFilter have no reference to write to. Each combo is given a
        /// selection from the current property value, because any change to that property made
        /// before this point could not reach the combo.
        /// </summary>
        private void HeaderControl_Loaded(object sender, RoutedEventArgs e)
        {
            var c = sender as Control;
            switch (c.Name)
            {
                case "PART_FilterVisibilityCombo":
                    {
                        _filterVisibilityCombo = c as ComboBoxFontImage;
                        _filterVisibilityCombo.SelectedItem = VisibilityFilterCollection.Where(n => n.Command.WParam == (uint)FilterVisibility).FirstOrDefault();
                        break;
                    }

                case "PART_FilterActivityCombo":
                    {
                        _filterActivityCombo = c as ComboBoxFontImage;
                        _filterActivityCombo.SelectedItem = ActivityFilterCollection.Where(n => n.Command.WParam == (uint)FilterActivity).FirstOrDefault();
                        break;
                    }

                case "PART_FilterPrintCombo":
                    {
                        _filterPrintCombo = c as ComboBoxFontImage;
                        _filterPrintCombo.SelectedItem = PrintFilterCollection.Where(n => n.Command.WParam == (uint)FilterPrint).FirstOrDefault();
                        break;
                    }

                case "PART_FilterColorBox":
                    {
                        _filterColorBox = c as ColorBox;
                        break;
                    }

                case "PART_FilterStatusCombo":
                    {
                        _filterStatusCombo = c as ComboBoxFontImage;
                        _filterStatusCombo.SelectedItem = StatusFilterCollection.Where(n => n.Command.WParam == (uint)FilterStatus).FirstOrDefault();
                        break;
                    }

                case "PART_FilterNumberTextBox":
                    {
                        _filterNumberTextBox = c as TextBoxControl;
                        break;
                    }

                case "PART_FilterNameTextBox":
                    {
                        _filterNameTextBox = c as TextBoxControl;
                        break;
                    }

                case "PART_FilterCommentTextBox":
                    {
                        _filterCommentTextBox = c as TextBoxControl;
                        break;
                    }

                case "PART_BtnNumber":
                    {
                        _btnNumber = c as ToggleButton;
                        break;
                    }

                case "PART_BtnLayerName":
                    {
                        _btnLayerName = c as ToggleButton;
                        break;
                    }

                case "PART_BtnComment":
                    {
                        _btnComment = c as ToggleButton;
                        break;
                    }
            }
        }

        /// <summary>
        /// New layers get the property subscription and their own validators. Removed layers lose
        /// the subscription, so a removed model no longer drives the filter or the change events.
        /// Row indices are then recomputed.
        /// </summary>
        private void LayersCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (LayerModel item in e.NewItems)
                {
                    item.PropertyChanged += Layer_PropertyChanged;
                    item.NumberValidator = new LayerNumberValidator(LayersCollection) { MinValue = 1, MaxValue = int.MaxValue };
                    item.NameValidator   = new RegExValidator() { ValidateMask = ".+" };
                }
            }

            if (e.OldItems != null)
            {
                foreach (LayerModel item in e.OldItems)
                {
                    item.PropertyChanged -= Layer_PropertyChanged;
                }
            }

            IndexRows();
        }

        /// <summary>
        /// Only runs in test mode. IndexOf scans from the start for each layer, so the pass is
        /// quadratic in the number of layers. With three layers the indices are 0, 1 and 2 in
        /// collection order, whatever the view's sort.
        /// </summary>
        private void IndexRows()
        {
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                foreach (var layer in LayersCollection)
                {
                    layer.TableIndex = LayersCollection.IndexOf(layer);
                }
            }
        }

        /// <summary>
        /// The Positive button is shown only while a layer is selected.
        /// </summary>
        private void UpdatePositiveButtonVisibility()
        {
            _dialog.ButtonBar.SetButtonVisibility(Buttons.Positive, SelectedLayer != null);
        }

        private void LayersTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdatePositiveButtonVisibility();
        }

        /// <summary>
        /// Return in a text box moves focus to the enclosing cell, which runs the lost-focus
        /// handlers, and the key is swallowed. Return on a ColorBox closes it if it is open, and
        /// otherwise confirms the dialog. Return on a cell or check box confirms the dialog. Any
        /// other key on an open ColorBox only closes it.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (e.OriginalSource is TextBoxControl)
                {
                    // Moving focus to the cell takes keyboard focus away from the text box, so
                    // NameTextBox_LostKeyboardFocus can restore text that failed validation.
                    var cell = VisualTreeHelper.GetParent<DataGridCell>(e.OriginalSource as DependencyObject);
                    cell?.Focus();
                    e.Handled = true;
                }
                else if (e.OriginalSource is ColorBox)
                {
                    var colorBox = e.OriginalSource as ColorBox;
                    if (colorBox.IsChecked == true)
                    {
                        colorBox.IsChecked = false;
                        var cell = VisualTreeHelper.GetParent<DataGridCell>(colorBox);
                        cell?.Focus();
                    }
                    else
                    {
                        // Raised as a routed event from this control, so the dialog window handles
                        // Affirmative as if the Positive button had been pressed.
                        RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Affirmative));
                    }

                    e.Handled = true;
                }
                else if (e.OriginalSource is DataGridCell || e.OriginalSource is CheckBoxControl)
                {
                    RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent, DialogCommandEnum.Affirmative));
                    e.Handled = true;
                }
            }
            else if (e.OriginalSource is ColorBox)
            {
                var colorBox = e.OriginalSource as ColorBox;
                if (colorBox.IsChecked == true)
                {
                    colorBox.IsChecked = false;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Each case rebuilds the filter only when its own filter is active. With that filter at
        /// Any, the change cannot alter which rows are shown. Example: with FilterVisibility set to
        /// True, hiding a layer rebuilds the filter and the row drops out. The matching event is
        /// then raised whether or not the filter was rebuilt.
        /// </summary>
        private void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(LayerModel.IsVisible):
                    {
                        if (FilterVisibility != FilterComboValueEnum.Any)
                        {
                            UpdateLayersFilter();
                        }
                        LayerVisibilityChanged?.Invoke(sender as LayerModel);
                        break;
                    }

                case nameof(LayerModel.IsActive):
                    {
                        if (FilterActivity != FilterComboValueEnum.Any)
                        {
                            UpdateLayersFilter();
                        }
                        LayerActivityChanged?.Invoke(sender as LayerModel);
                        break;
                    }

                case nameof(LayerModel.IsPrintable):
                    {
                        if (FilterPrint != FilterComboValueEnum.Any)
                        {
                            UpdateLayersFilter();
                        }
                        LayerPrintabilityChanged?.Invoke(sender as LayerModel);
                        break;
                    }

                case nameof(LayerModel.Color):
                    {
                        if (FilterColor != Colors.Transparent)
                        {
                            UpdateLayersFilter();
                        }
                        LayerColorChanged?.Invoke(sender as LayerModel);
                        break;
                    }

                case nameof(LayerModel.Number):
                    {
                        if (!string.IsNullOrEmpty(FilterNumber))
                        {
                            UpdateLayersFilter();
                        }
                        LayerNumberChanged?.Invoke(sender as LayerModel);
                        break;
                    }

                case nameof(LayerModel.LayerName):
                    {
                        if (!string.IsNullOrEmpty(FilterLayerName))
                        {
                            UpdateLayersFilter();
                        }
                        LayerNameChanged?.Invoke(sender as LayerModel);
                        break;
                    }

                case nameof(LayerModel.Comment):
                    {
                        if (!string.IsNullOrEmpty(FilterComment))
                        {
                            UpdateLayersFilter();
                        }
                        LayerCommentChanged?.Invoke(sender as LayerModel);
                        break;
                    }
            }
        }

        /// <summary>
        /// Keeps at most one sort. The other two toggles are set to null so they show as unsorted.
        /// Checked sorts in descending order and unchecked in ascending order. If the clicked
        /// toggle is null, the description keeps its default direction, which is ascending.
        /// </summary>
        private void SortButton_Click(object sender, RoutedEventArgs e)
        {
            LayersSource.SortDescriptions.Clear();
            if (sender is ToggleButton btn)
            {
                var desc = new SortDescription();
                switch (btn.Name)
                {
                    case "PART_BtnNumber":
                        {
                            desc.PropertyName = nameof(LayerModel.Number);
                            _btnLayerName.IsChecked = null;
                            _btnComment.IsChecked = null;
                            break;
                        }

                    case "PART_BtnLayerName":
                        {
                            desc.PropertyName = nameof(LayerModel.LayerName);
                            _btnNumber.IsChecked = null;
                            _btnComment.IsChecked = null;
                            break;
                        }

                    case "PART_BtnComment":
                        {
                            desc.PropertyName = nameof(LayerModel.Comment);
                            _btnNumber.IsChecked = null;
                            _btnLayerName.IsChecked = null;
                            break;
                        }
                }
                if (btn.IsChecked == true)
                {
                    desc.Direction = ListSortDirection.Descending;
                }
                else if (btn.IsChecked == false)
                {
                    desc.Direction = ListSortDirection.Ascending;
                }
                LayersSource.SortDescriptions.Add(desc);
            }
        }

        /// <summary>
        /// The filters are cleared first, so a layer added by the handler is shown whatever filter
        /// was active.
        /// </summary>
        private void AddLayerToolButton_Click(object sender, RoutedEventArgs e)
        {
            ClearFilter();
            AddLayerButtonClick?.Invoke();
        }

        private void ClearFilterToolButton_Click(object sender, RoutedEventArgs e)
        {
            ClearFilter();
        }

        /// <summary>
        /// Writes the chosen option into FilterVisibility. Example: choosing the item with WParam 1
        /// sets True. OnPropertyChanged then skips syncing the combo, because _isChanging is set,
        /// but still rebuilds the filter and updates the clear button.
        /// </summary>
        private void FilterVisibilityCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isChanging)
            {
                var model = (sender as ComboBoxFontImage).SelectedItem as FontButtonModel;
                if (model != null)
                {
                    _isChanging = true;
                    FilterVisibility = (FilterComboValueEnum)model.Command.WParam;
                    _isChanging = false;
                }
            }
        }

        /// <summary>
        /// Same path as the visibility combo, for FilterActivity.
        /// </summary>
        private void FilterActivityCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isChanging)
            {
                var model = (sender as ComboBoxFontImage).SelectedItem as FontButtonModel;
                if (model != null)
                {
                    _isChanging = true;
                    FilterActivity = (FilterComboValueEnum)model.Command.WParam;
                    _isChanging = false;
                }
            }
        }

        /// <summary>
        /// Same path as the visibility combo, for FilterPrint.
        /// </summary>
        private void FilterPrintCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isChanging)
            {
                var model = (sender as ComboBoxFontImage).SelectedItem as FontButtonModel;
                if (model != null)
                {
                    _isChanging = true;
                    FilterPrint = (FilterComboValueEnum)model.Command.WParam;
                    _isChanging = false;
                }
            }
        }

        /// <summary>
        /// Same path as the visibility combo, for FilterStatus.
        /// </summary>
        private void FilterStatusCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isChanging)
            {
                var model = (sender as ComboBoxFontImage).SelectedItem as FontButtonModel;
                if (model != null)
                {
                    _isChanging = true;
                    FilterStatus = (FilterComboValueEnum)model.Command.WParam;
                    _isChanging = false;
                }
            }
        }

        /// <summary>
        /// Selects the row whose editor got focus, so the grid selection follows keyboard editing.
        /// This raises SelectionChanged, which updates the Positive button.
        /// </summary>
        private void LayerItemElement_GotFocus(object sender, RoutedEventArgs e)
        {
            _layersTable.SelectedItem = (sender as FrameworkElement).DataContext;
        }

        /// <summary>
        /// Takes a snapshot of the value on entry. A single field serves every number spin, which
        /// works because only one spin can have keyboard focus at a time.
        /// </summary>
        private void NumberSpin_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var sct = sender as SpinControl;
            if (sct != null)
            {
                _lastValidValue = sct.Value;
            }
        }

        /// <summary>
        /// If validation failed when focus leaves, the value goes back to the snapshot. Example:
        /// layer 5 is retyped as 3 while another layer already uses 3, so on leaving the field the
        /// value becomes 5 again.
        /// </summary>
        private void NumberSpin_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var sct = sender as SpinControl;
            if (sct != null && !sct.Validator.IsValid)
            {
                sct.Value = _lastValidValue;
            }
        }

        /// <summary>
        /// Takes a snapshot of the name on entry, in a single field shared by every name box, as
        /// for the number spins.
        /// </summary>
        private void NameTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var tb = sender as TextBoxControl;
            if (tb != null)
            {
                _lastValidText = tb.Text;
            }
        }

        /// <summary>
        /// The name validator's mask ".+" rejects empty text, so a name that is cleared and then
        /// left is restored to the snapshot.
        /// </summary>
        private void NameTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var tb = sender as TextBoxControl;
            if (tb != null && !tb.Validator.IsValid)
            {
                tb.Text = _lastValidText;
            }
        }
        #endregion
        #region Common methods
        public LayerNumberValidator NumberValidator { get; private set; }
        #endregion
        #region OnPropertyChanged
        /// <summary>
        /// Works in two phases. First, a change to one of the four enum filters selects the
        /// matching combo item, unless the combo itself caused the change. Second, a change to any
        /// of the eight filter properties rebuilds the filter and the clear button, unless
        /// ClearFilter is running. Combo syncing still runs during clearing, so the combos show Any
        /// afterwards.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == FilterVisibilityProperty && !_isChanging)
            {
                _isChanging = true;
                // NewValue is a boxed FilterComboValueEnum. Unboxing an enum to its underlying
                // uint type is allowed, so it can be compared directly with WParam.
                _filterVisibilityCombo.SelectedItem = VisibilityFilterCollection.Where(n => n.Command.WParam == (uint)e.NewValue).FirstOrDefault();
                _isChanging = false;
            }
            else if (e.Property == FilterActivityProperty && !_isChanging)
            {
                _isChanging = true;
                _filterActivityCombo.SelectedItem = ActivityFilterCollection.Where(n => n.Command.WParam == (uint)e.NewValue).FirstOrDefault();
                _isChanging = false;
            }
            else if (e.Property == FilterPrintProperty && !_isChanging)
            {
                _isChanging = true;
                _filterPrintCombo.SelectedItem = PrintFilterCollection.Where(n => n.Command.WParam == (uint)e.NewValue).FirstOrDefault();
                _isChanging = false;
            }
            else if (e.Property == FilterStatusProperty && !_isChanging)
            {
                _isChanging = true;
                _filterStatusCombo.SelectedItem = StatusFilterCollection.Where(n => n.Command.WParam == (uint)e.NewValue).FirstOrDefault();
                _isChanging = false;
            }

            if (!_filterClearing)
            {
                if (e.Property == FilterVisibilityProperty || e.Property == FilterActivityProperty || e.Property == FilterPrintProperty ||
                    e.Property == FilterStatusProperty || e.Property == FilterColorProperty || e.Property == FilterNumberProperty || e.Property == FilterLayerNameProperty ||
                    e.Property == FilterCommentProperty)
                {
                    UpdateLayersFilter();
                    UpdateClearFilterButton();
                }
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Item sources for the four filter combos. Each list holds Any, True and False in that
        /// order.
        /// </summary>
        public ObservableCollection<FontButtonModel> VisibilityFilterCollection { get; private set; }
        public ObservableCollection<FontButtonModel> ActivityFilterCollection { get; private set; }
        public ObservableCollection<FontButtonModel> PrintFilterCollection { get; private set; }
        public ObservableCollection<FontButtonModel> StatusFilterCollection { get; private set; }
        public ObservableCollection<LayerModel> LayersCollection { get; private set; }
        /// <summary>
        /// The shared default view. The filter and sort set through it decide which layers the grid
        /// shows and in what order.
        /// </summary>
        public ICollectionView LayersSource
        {
            get
            {
                return _layersSource;
            }
        }
        #endregion
        #region Filter methods
        /// <summary>
        /// Assigns a new predicate, which makes the view refresh. The predicate reads the filter
        /// properties each time a layer is tested, rather than copying them. All criteria must
        /// hold, and the first one that fails rejects the layer.
        /// </summary>
        private void UpdateLayersFilter()
        {
            LayersSource.Filter = (item) =>
            {
                var l = item as LayerModel;

                // Visibility
                switch (FilterVisibility)
                {
                    case FilterComboValueEnum.True:
                        {
                            if (!l.IsVisible)
                            {
                                return false;
                            }
                            break;
                        }

                    case FilterComboValueEnum.False:
                        {
                            if (l.IsVisible)
                            {
                                return false;
                            }
                            break;
                        }
                }

                // Activity
                switch (FilterActivity)
                {
                    case FilterComboValueEnum.True:
                        {
                            if (!l.IsActive)
                            {
                                return false;
                            }
                            break;
                        }

                    case FilterComboValueEnum.False:
                        {
                            if (l.IsActive)
                            {
                                return false;
                            }
                            break;
                        }
                }

                // Print
                switch (FilterPrint)
                {
                    case FilterComboValueEnum.True:
                        {
                            if (!l.IsPrintable)
                            {
                                return false;
                            }
                            break;
                        }

                    case FilterComboValueEnum.False:
                        {
                            if (l.IsPrintable)
                            {
                                return false;
                            }
                            break;
                        }
                }

                // Status
                switch (FilterStatus)
                {
                    case FilterComboValueEnum.True:
                        {
                            if (l.IsLayerEmpty)
                            {
                                return false;
                            }
                            break;
                        }

                    case FilterComboValueEnum.False:
                        {
                            if (!l.IsLayerEmpty)
                            {
                                return false;
                            }
                            break;
                        }
                }

                // Color
                if (FilterColor != Colors.Transparent)
                {
                    // Color must match exactly, on all four ARGB channels.
                    if (l.Color != FilterColor)
                    {
                        return false;
                    }
                }

                // Number
                if (!l.Number.ToString().Contains(FilterNumber))
                {
                    return false;
                }

                // Layer name
                if (!string.IsNullOrEmpty(FilterLayerName) && DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf(l.LayerName,
                                                                                                                                 FilterLayerName,
                                                                                                                                 CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) < 0)
                {
                    return false;
                }

                // Comment
                if (!string.IsNullOrEmpty(FilterComment) && DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf(l.Comment,
                                                                                                                               FilterComment,
                                                                                                                               CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) < 0)
                {
                    return false;
                }

                return true;
            };
        }

        /// <summary>
        /// The clear button is visible exactly when at least one of the eight filters differs from
        /// its default.
        /// </summary>
        private void UpdateClearFilterButton()
        {
            if (FilterVisibility != FilterComboValueEnum.Any || FilterActivity != FilterComboValueEnum.Any || FilterPrint != FilterComboValueEnum.Any ||
                FilterStatus != FilterComboValueEnum.Any || FilterColor != Colors.Transparent || !string.IsNullOrEmpty(FilterNumber) || !string.IsNullOrEmpty(FilterLayerName) || !string.IsNullOrEmpty(FilterComment))
            {
                _clearFilterButton.Visibility = Visibility.Visible;
            }
            else
            {
                _clearFilterButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Resets the eight filters with _filterClearing set, rebuilds the filter once, and hides
        /// the clear button directly because every filter is now at its default. The color filter
        /// is reset through the header ColorBox rather than by writing FilterColor here.
        /// </summary>
        private void ClearFilter()
        {
            _filterClearing = true;
            FilterVisibility = FilterComboValueEnum.Any;
            FilterActivity = FilterComboValueEnum.Any;
            FilterPrint = FilterComboValueEnum.Any;
            FilterStatus = FilterComboValueEnum.Any;
            _filterColorBox.IsColorDefault = true;
            FilterNumber = string.Empty;
            FilterLayerName = string.Empty;
            FilterComment = string.Empty;
            _filterClearing = false;
            UpdateLayersFilter();
            _clearFilterButton.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region Focus methods
        /// <summary>
        /// Used by the host to move focus to a layer's name editor, selecting the first layer with
        /// that number. ScrollIntoView asks the grid to create the row's container. If there is
        /// still no container, for example because the row is filtered out, the method returns
        /// false.
        /// </summary>
        public bool FocusLayerNameByNumber(int layerNumber)
        {
            var layer = LayersCollection.Where(n => n.Number == layerNumber).FirstOrDefault();
            if (layer != null)
            {
                var gen = _layersTable.ItemContainerGenerator;
                if (gen != null)
                {
                    _layersTable.ScrollIntoView(layer);
                    if (gen.ContainerFromItem(layer) is DataGridRow item)
                    {
                        // Updating the layout first makes sure the row's template has been applied
                        // before its name box is looked up by name.
                        _layersTable.UpdateLayout();
                        var cellLayerName = VisualTreeHelper.GetChild<TextBoxControl>(item, "PART_NameTextBox");
                        if (cellLayerName != null)
                        {
                            cellLayerName.Focus();
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scrolls to the selected layer and focuses the cell that holds its "PART_Status" text
        /// block, so keyboard navigation starts on that row. If the row has no container yet,
        /// nothing is focused.
        /// </summary>
        private void FocusSelectedLayer()
        {
            if (SelectedLayer != null)
            {
                _layersTable.ScrollIntoView(SelectedLayer);
                var row = _layersTable.ItemContainerGenerator.ContainerFromItem(SelectedLayer) as UIElement;
                if (row != null)
                {
                    var status = VisualTreeHelper.GetChild<TextBlock>(row, "PART_Status");
                    if (status != null)
                    {
                        var cell = VisualTreeHelper.GetParent<DataGridCell>(status);
                        if (cell != null)
                        {
                            cell.Focus();
                        }
                    }
                }
            }
        }
        #endregion
        #region IBaseDialogControl implementation
        /// <summary>
        /// Every button handler returns true, so none of them stops the dialog from going ahead.
        /// GetData returns null, so no result is passed through it; the chosen layer is available
        /// through SelectedLayer. The methods are virtual, so a subclass can change any of them.
        /// </summary>
        public virtual bool PositiveButtonClick() { return true; }
        public virtual bool NegativeButtonClick() { return true; }
        public virtual bool CancelButtonClick() { return true; }
        public virtual bool AdditionalButtonClick() { return true; }
        public virtual void HelpButtonClick() { }
        public virtual object GetData() { return null; }
        public virtual UIElement GetElementToFocus() { return null; }
        #endregion
        #region IHandlerDialogControl implementation
        /// <summary>
        /// Ignores notifications from the parent.
        /// </summary>
        public void OnParentNotify(IntPtr wParam, IntPtr lParam) { }
        #endregion
        #region Fields
        /// <summary>
        /// Header controls captured by HeaderControl_Loaded. Each one stays null until its control
        /// has loaded.
        /// </summary>
        private ComboBoxFontImage _filterVisibilityCombo;
        private ComboBoxFontImage _filterActivityCombo;
        private ComboBoxFontImage _filterPrintCombo;
        private ColorBox _filterColorBox;
        private ComboBoxFontImage _filterStatusCombo;
        private TextBoxControl _filterNumberTextBox;
        private TextBoxControl _filterNameTextBox;
        private TextBoxControl _filterCommentTextBox;
        private ToggleButton _btnNumber;
        private ToggleButton _btnLayerName;
        private ToggleButton _btnComment;
        /// <summary>
        /// Values last seen when a number spin or name box got focus. They are restored when that
        /// editor loses focus while its validator reports the value as invalid.
        /// </summary>
        private double _lastValidValue;
        private string _lastValidText;
        #endregion
    }
}
