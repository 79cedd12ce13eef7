/*
 * Edits a list of tab stops, each with a position, a filling and an alignment. The Position,
 * Filling and Alignment dependency properties hold the values being edited. Add updates the tab at
 * that exact position or inserts a new one in ascending order, and selecting a tab copies its
 * values back into the properties. Filling is mirrored both ways with a combo box of seven
 * entries, and _isChanging stops the two handlers from triggering each other. On load a range
 * validator is attached to the position box and the list is sorted. An emptied position box is
 * refilled with the last valid value.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.UIControls;
using GuiElements.Utils;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Interaction logic for TabulationDlg.xaml
    /// </summary>
    public partial class TabulationDlg : IBaseDialogControl
    {
        #region Dependency properties

        /// <summary>
        /// Defaults to 0.0. AddButton_Click uses it both to find an existing tab and to choose
        /// where a new one is inserted.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(double), typeof(TabulationDlg),
                new PropertyMetadata(0.0));

        public double Position
        {
            get => (double)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        /// <summary>
        /// Changes made from code or binding are mirrored to the combo box by OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty FillingProperty =
            DependencyProperty.Register("Filling", typeof(FillingEnum), typeof(TabulationDlg),
                new PropertyMetadata(FillingEnum.NoFilling));

        public FillingEnum Filling
        {
            get => (FillingEnum)GetValue(FillingProperty);
            set => SetValue(FillingProperty, value);
        }

        public static readonly DependencyProperty AlignmentProperty =
            DependencyProperty.Register("Alignment", typeof(AlignmentEnum), typeof(TabulationDlg),
                new PropertyMetadata(AlignmentEnum.Left));

        public AlignmentEnum Alignment
        {
            get => (AlignmentEnum)GetValue(AlignmentProperty);
            set => SetValue(AlignmentProperty, value);
        }

        /// <summary>
        /// Read only in the Loaded handler to build the validator, so changes after loading have no
        /// effect. The defaults are 0 and 100000.
        /// </summary>
        public double PositionMinValue { get; set; }
        
        public double PositionMaxValue { get; set; } = 100000.0;

        #endregion

        #region Public fields

        /// <summary>
        /// The Filling values are compared with CommandParams.WParam as uint, so each combo entry
        /// maps to an enum member by its number.
        /// </summary>
        public enum AlignmentEnum : uint
        {
            Left = 0,
            Center = 1,
            Right = 2,
            DecimalPoint = 3
        };
        
        public enum FillingEnum : uint
        {
            NoFilling = 0,
            BaseLine = 1,
            MidLine = 2,
            BasePoints = 3,
            MidPoints = 4,
            BaseDottedLine = 5,
            MidDottedLine = 6
        };

        /// <summary>
        /// Each setter raises a notification only on a real change, so setting Position to 12.5
        /// twice notifies once.
        /// </summary>
        public class TabModel : BaseModel
        {
            private double _position;
            public double Position
            {
                get => _position;
                set
                {
                    if (value != _position)
                    {
                        _position = value;
                        NotifyPropertyChanged("Position");
                    }
                }
            }
            private FillingEnum _filling;
            public FillingEnum Filling
            {
                get => _filling;
                set
                {
                    if (value != _filling)
                    {
                        _filling = value;
                        NotifyPropertyChanged("Filling");
                    }
                }
            }
            private AlignmentEnum _alignment;
            public AlignmentEnum Alignment
            {
                get => _alignment;
                set
                {
                    if (value != _alignment)
                    {
                        _alignment = value;
                        NotifyPropertyChanged("Alignment");
                    }
                }
            }
        }

        /// <summary>
        /// Kept in ascending Position order by AddButton_Click and by SortTabCollection on load, so
        /// tabs supplied in any order are sorted when the dialog loads.
        /// </summary>
        public ObservableItemsCollection<TabModel> TabCollection { get; private set; }
        
        /// <summary>
        /// Holds one entry per FillingEnum member, and each WParam holds that member's value.
        /// </summary>
        public ObservableItemsCollection<FontButtonModel> FillingCollection { get; private set; }

        #endregion

        #region Private fields

        /// <summary>
        /// Set while one side of the Filling and combo-box sync is writing, so the other side's
        /// change handler returns without writing back.
        /// </summary>
        private bool _isChanging;
        /// <summary>
        /// Restored into the position box when the user leaves it empty.
        /// </summary>
        private double _lastValidPosition;
        /// <summary>
        /// Numbers the test-mode Uids. After the constructor it is only incremented, so numbers
        /// from removed tabs are not reused.
        /// </summary>
        private int _currentListboxItemIndex;

        #endregion

        #region Constructor and init

        static TabulationDlg()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (TabulationDlg), 
                new FrameworkPropertyMetadata(typeof(TabulationDlg)));
        }

        public TabulationDlg()
        {
            InitializeComponent();
            Loaded += TabulationDlg_Loaded;
            TabCollection = new ObservableItemsCollection<TabModel>();
            // Subscribed before any tab can be added, so in test mode every added tab receives a
            // Uid.
            TabCollection.CollectionChanged += TabCollection_CollectionChanged;
            FillingCollection = new ObservableItemsCollection<FontButtonModel>();
            // Entries follow the FillingEnum order, and each header is a localized resource
            // string.
            FillingCollection.Add(new FontButtonModel()
            {
                Command = new CommandParams { WParam = (uint)FillingEnum.NoFilling }, 
                Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_NoFilling, "Braverio"),
                IconSymbol = char.ConvertFromUtf32(0xF719)
            });
            
            FillingCollection.Add(new FontButtonModel()
            {
                Command = new CommandParams { WParam = (uint)FillingEnum.BaseLine }, 
                Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_BaseLine, "Braverio"),
                IconSymbol = char.ConvertFromUtf32(0xEC3A)
            });
            
            FillingCollection.Add(new FontButtonModel()
            {
                Command = new CommandParams { WParam = (uint)FillingEnum.MidLine }, 
                Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_MidLine, "Braverio"),
                IconSymbol = char.ConvertFromUtf32(0xEC3B)
            });
            
            FillingCollection.Add(new FontButtonModel()
            {
                Command = new CommandParams { WParam = (uint)FillingEnum.BasePoints }, 
                Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_BasePoints, "Braverio"),
                IconSymbol = char.ConvertFromUtf32(0xEC3C)
            });
            
            FillingCollection.Add(new FontButtonModel()
            {
                Command = new CommandParams { WParam = (uint)FillingEnum.MidPoints }, 
                Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_MidPoints, "Braverio"),
                IconSymbol = char.ConvertFromUtf32(0xEC3D)
            });
            
            FillingCollection.Add(new FontButtonModel()
            {
                Command = new CommandParams { WParam = (uint)FillingEnum.BaseDottedLine }, 
                Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_BaseDottedLine, "Braverio"),
                IconSymbol = char.ConvertFromUtf32(0xEC3E)
            });
            
            FillingCollection.Add(new FontButtonModel()
            {
                Command = new CommandParams { WParam = (uint)FillingEnum.MidDottedLine }, 
                Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_MidDottedLine, "Braverio"),
                IconSymbol = char.ConvertFromUtf32(0xEC3F)
            });
            _currentListboxItemIndex = 0;
        }
        
        private void TabCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only in test mode, added tabs get "|ListBoxItem_" plus the counter, e.g. the first
            // three get suffixes 0, 1 and 2.
            if (GuiSettings.ProductInfo.IsTestMode && e.NewItems != null)
            {
                foreach (TabModel item in e.NewItems)
                {
                    item.Uid = "|ListBoxItem_" + _currentListboxItemIndex++;
                }
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // When Filling changes outside the combo box, the matching entry is selected. If no
            // entry matches, the selection becomes null.
            if (e.Property == FillingProperty && !_isChanging)
            {
                _isChanging = true;
                _fillingComboBox.SelectedItem = FillingCollection.Where(n => n.Command.WParam == (uint)e.NewValue).FirstOrDefault();
                _isChanging = false;
            }
        }

        private void TabulationDlg_Loaded(object sender, RoutedEventArgs e)
        {
            _positionBox.Validator = new NumericRangeValidator(PositionMinValue, PositionMaxValue);
            // Synced here because a Filling left at its default never raises OnPropertyChanged.
            _fillingComboBox.SelectedItem = FillingCollection.Where(n => n.Command.WParam == (uint)Filling).FirstOrDefault();
            _lastValidPosition = Position;
            UpdateDeleteButton();
            // Sorting here orders tabs that were added before the dialog loaded.
            SortTabCollection();
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // An invalid entry shows the validator's message and adds nothing.
            if (!_positionBox.IsValidValue)
            {
                _positionBox.Validator.ShowMessage();
                return;
            }
            
            // An exact match on position updates the existing tab instead of creating a duplicate.
            var tab = TabCollection.Where(n => n.Position == this.Position).FirstOrDefault();
            if (tab == null)
            {
                tab = new TabModel();
                var isAdded = false;
                // Inserts before the first tab with a greater position, e.g. existing 10 and 30
                // with new 20 puts it at index 1. A new 40 finds no greater position and is
                // appended.
                for (int i = 0, count = TabCollection.Count; i < count; i++)
                {
                    if (TabCollection[i].Position > Position)
                    {
                        TabCollection.Insert(i, tab);
                        isAdded = true;
                        break;
                    }
                }
                if (!isAdded)
                    TabCollection.Add(tab);
            }
            // Applied after insertion, so for an existing tab only the values that actually differ
            // raise notifications.
            tab.Position = Position;
            tab.Filling = Filling;
            tab.Alignment = Alignment;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Walks backwards because removing an item from the source also removes it from
            // SelectedItems, which would shift the indices in a forward loop.
            for (int i = _tabListBox.SelectedItems.Count - 1; i >= 0; i--)
            {
                TabCollection.Remove(_tabListBox.SelectedItems[i] as TabModel);
            }
        }

        private void TabListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateDeleteButton();
            var tab = _tabListBox.SelectedItem as TabModel;
            if (tab != null)
            {
                // Loads the selected tab into the editing values, so pressing Add afterwards
                // updates that tab unless Position is changed. Setting Filling also updates the
                // combo box.
                Position = tab.Position;
                Filling = tab.Filling;
                Alignment = tab.Alignment;
            }
        }

        private void TabListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Reuses the delete button's Click handling by raising its ClickEvent. With
                // nothing selected, the loop removes nothing.
                _deleteButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }

        private void PositionBox_SpinValueChanged(object sender, RoutedEventArgs e)
        {
            // Records Position as the fallback only while the validator accepts it and the box
            // holds a number.
            if (_positionBox.Validator.IsValid && !double.IsNaN(_positionBox.Value))
            {
                _lastValidPosition = Position;
            }
        }

        private void PositionBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_positionBox.Text))
            {
                _positionBox.Value = _lastValidPosition;
            }
        }
        
        private void FillingComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isChanging)
            {
                _isChanging = true;
                // Writes the chosen entry's WParam back into Filling. The flag keeps
                // OnPropertyChanged from selecting the entry again.
                Filling = (FillingEnum)((sender as ComboBoxImage).SelectedItem as FontButtonModel).Command.WParam;
                _isChanging = false;
            }
        }

        private void UpdateDeleteButton()
        {
            // SelectedIndex is −1 when nothing is selected, which disables the button.
            _deleteButton.IsEnabled = _tabListBox.SelectedIndex >= 0;
        }

        private void SortTabCollection()
        {
            // An in-place bubble sort by ascending Position that swaps only on strictly greater
            // values, so equal positions keep their order. For example, 30, 10, 20 becomes 10, 30,
            // 20 and then 10, 20, 30 in the first pass.
            for (int i = 0, count = TabCollection.Count; i < count - 1; i++)
            {
                for (int j = 0; j < count - i - 1; j++)
                {
                    if (TabCollection[j].Position > TabCollection[j+1].Position)
                    {
                        var temp = TabCollection[j];
                        TabCollection[j] = TabCollection[j+1];
                        TabCollection[j+1] = temp;
                    }
                }
            }
        }

        #endregion
        
        #region Virtual methods

        /// <summary>
        /// Default hooks return true and do nothing, and subclasses may override them.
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
            // The position box is the element offered for initial focus.
            return _positionBox;
        }

        /// <summary>
        /// Does nothing, so parent notifications never resize this dialog.
        /// </summary>
        public void OnParentNotify(System.IntPtr wParam, System.IntPtr lParam)
        {
        }

        #endregion
    }
}
