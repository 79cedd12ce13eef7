/*
 * Models a grid of text cells whose styling comes from a shared category. ItemCategory holds a
 * category's name, tooltip text, text colour, background brush and font weight. CategoricItemModel
 * is one bindable cell that copies those styling values into its own properties whenever its
 * Category is assigned, and each value can then be overridden per cell. CategoricGridModel owns
 * the cells and the row and column header strings as observable collections that callers fill in
 * place.
 */
using GuiElements.Common.Models;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Public fields rather than properties, so editing a field on an existing category raises no
    /// notification and does not reach cells that already copied its values.
    /// </summary>
    public class ItemCategory
    {
        public string CategoryName;
        public string ToolTipStr;
        public Color Foreground;
        public SolidColorBrush BackgroundColor;
        public System.Windows.FontWeight FontWeight;

        /// <summary>
        /// The defaults are black text on the shared Brushes.Transparent instance at normal weight,
        /// with no tooltip.
        /// </summary>
        public ItemCategory(string name)
        {
            CategoryName = name;

            ToolTipStr = null;
            Foreground = Colors.Black;
            BackgroundColor = Brushes.Transparent;
            FontWeight = System.Windows.FontWeights.Normal;
        }
    }

    public class CategoricItemModel : BaseModel
    {
        #region Variables
        ItemCategory _itemCategory;

        string _itemText;
        string _itemToolTip;
        double _opacity;
        Brush _foreground;
        Brush _backgroundColor;
        System.Windows.Thickness _borderThickness;
        Brush _borderBrush;
        System.Windows.FontWeight _fontWeight;
        #endregion

        #region Constructors
        /// <summary>
        /// The category is stored without copying its styling. Foreground, BackgroundColor and
        /// FontWeight keep their defaults (null brushes and the default FontWeight value) until the
        /// Category property is assigned, and opacity starts fully opaque.
        /// </summary>
        public CategoricItemModel(ItemCategory category)
        {
            _itemText = string.Empty;
            _itemToolTip = null;
            _opacity = 1.0;

            _itemCategory = category;
        }
        #endregion

        #region Interface
        public ItemCategory Category
        {
            get { return _itemCategory; }
            // Unlike the other setters this has no equality check, so reassigning the same
            // category re-applies its styling and notifies again. A null value throws as soon as
            // its fields are read.
            set
            {
                _itemCategory = value;
                // A new brush is built from the category's Color on every assignment, so
                // Foreground's reference comparison always sees a change. BackgroundColor instead
                // shares the category's brush instance.
                Foreground = new SolidColorBrush(_itemCategory.Foreground);
                BackgroundColor = _itemCategory.BackgroundColor;
                FontWeight = _itemCategory.FontWeight;

                NotifyPropertyChanged(nameof(Category));
            }
        }
        public string ItemText
        {
            get { return _itemText; }
            set
            {
                if (_itemText != value)
                {
                    _itemText = value;
                    NotifyPropertyChanged(nameof(ItemText));
                }
            }
        }
        public string ItemToolTip
        {
            get { return _itemToolTip; }
            set
            {
                if (_itemToolTip != value)
                {
                    _itemToolTip = value;
                    NotifyPropertyChanged(nameof(ItemToolTip));
                }
            }
        }
        public double Opacity
        {
            get { return _opacity; }
            set
            {
                if (_opacity != value)
                {
                    _opacity = value;
                    NotifyPropertyChanged(nameof(Opacity));
                }
            }
        }
        public Brush Foreground
        {
            get { return _foreground; }
            set
            {
                // Brush does not overload !=, so this compares references, and a different
                // instance of the same colour still counts as a change.
                if (_foreground != value)
                {
                    _foreground = value;
                    NotifyPropertyChanged(nameof(Foreground));
                }
            }
        }
        public Brush BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    NotifyPropertyChanged(nameof(BackgroundColor));
                }
            }
        }
        public System.Windows.Thickness BorderThickness
        {
            get { return _borderThickness; }
            set
            {
                // Thickness compares by value, so assigning the same four edge widths again raises
                // no notification.
                if (_borderThickness != value)
                {
                    _borderThickness = value;
                    NotifyPropertyChanged(nameof(BorderThickness));
                }
            }
        }
        public Brush BorderBrush
        {
            get { return _borderBrush; }
            set
            {
                if (_borderBrush != value)
                {
                    _borderBrush = value;
                    NotifyPropertyChanged(nameof(BorderBrush));
                }
            }
        }
        public System.Windows.FontWeight FontWeight
        {
            get { return _fontWeight; }
            set
            {
                if (_fontWeight != value)
                {
                    _fontWeight = value;
                    NotifyPropertyChanged(nameof(FontWeight));
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// The three collections are created once and exposed without setters, so bindings to these
    /// properties keep their instances and only their contents change. Nothing here ties the number
    /// of items to the header counts.
    /// </summary>
    public class CategoricGridModel : BaseModel
    {
        #region Variables
        ObservableCollection<CategoricItemModel> _items;
        ObservableCollection<string> _columnHeaders;
        ObservableCollection<string> _rowHeaders;
        #endregion

        #region Constructors
        public CategoricGridModel()
        {
            _items = new ObservableCollection<CategoricItemModel>();
            _columnHeaders = new ObservableCollection<string>();
            _rowHeaders = new ObservableCollection<string>();
        }
        #endregion

        #region Interface
        public ObservableCollection<CategoricItemModel> Items
        {
            get { return _items; }
        }
        public ObservableCollection<string> ColumnHeaderCollection
        {
            get { return _columnHeaders; }
        }
        public ObservableCollection<string> RowHeaderCollection
        {
            get { return _rowHeaders; }
        }
        #endregion
    }
}
