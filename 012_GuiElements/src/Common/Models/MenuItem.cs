/*
 * Models a menu entry as a tree. Each item holds its text, shortcut, icon glyph and fonts, layout
 * flags and a child collection, and raises a change notification only when a property really
 * changes. Children share one column-size group because their SharedSizeGroupName is rewritten
 * from the string form of the parent's Command when children are added, when the collection is
 * reset, or when a MenuItems change is announced. FindItem, FindParentItem and RemoveItem walk the
 * tree depth first and match on the command or its WParam. Two items are equal by command when
 * either has a positive WParam, and otherwise by text.
 */
namespace GuiElements.Common.Models
{
    using GuiElements.Commands;
    using GuiElements.Utils;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;

    public class MenuItem : StateAwareModel
    {
        protected MenuItemStyleEnum checkStyle;

        private string _text;

        private string _shortcut;

        private string _sharedSizeGroupName;

        private string _iconSymbol;

        private FontFamily _iconFont;

        private FontFamily _iconAccentFont;

        private FontFamily _iconColor1Font;

        private FontFamily _iconColor2Font;

        private FontFamily _iconColor3Font;

        private bool _isAutoIcon;

        private bool _isClicked;

        private int _columnsCount;

        private int _rowsCount;

        private bool _multiColumn;

        private bool _isNonMainMenuItem;

        private string _itemUid;

        private bool _recognizesAccessKey;

        private bool _isDisplaced;

        private bool _isMonochrome;

        private bool _forceMonochrome;

        public string ResourceId { get; set; } = string.Empty;

        /// <summary>
        /// Fonts, glyph and brush come from application resources, so construction needs
        /// Application.Current with those keys. BackgroundBrush uses `as`, so a missing or wrongly
        /// typed brush gives null instead of throwing. The two handlers are attached last, so the
        /// assignments above trigger neither of them.
        /// </summary>
        public MenuItem()
        {
            this.MenuItems = new ObservableCollection<MenuItem>();
            this.checkStyle = MenuItemStyleEnum.PlainStyle;
            this._iconSymbol = (string)Application.Current.Resources["DefaultIcon"];
            this._iconFont = (FontFamily)Application.Current.Resources["GlyphDefaultFont"];
            this._iconAccentFont = (FontFamily)Application.Current.Resources["GlyphAccentFont"];
            this._iconColor1Font = (FontFamily)Application.Current.Resources["GlyphColor1Font"];
            this._iconColor2Font = (FontFamily)Application.Current.Resources["GlyphColor2Font"];
            this._iconColor3Font = (FontFamily)Application.Current.Resources["GlyphColor3Font"];
            this._isNonMainMenuItem = false;
            this._multiColumn = false;
            this._columnsCount = 1;
            this._itemUid = string.Empty;
            this._isMonochrome = true;
            this._forceMonochrome = false;
            this._recognizesAccessKey = true;
            // This name is only a default. It lasts until the item joins a parent collection,
            // which overwrites it with the parent's command string.
            this._sharedSizeGroupName = "SharedColumnGesture";
            this._isDisplaced = false;
            this.BackgroundBrush = Application.Current.Resources["PopupBackgroundBrush"] as Brush;
            this.MenuItems.CollectionChanged += MenuItems_CollectionChanged;
            this.PropertyChanged += MenuItem_PropertyChanged;
        }

        /// <summary>
        /// An item whose command carries the given id in LParam, as list models look items up.
        /// </summary>
        public MenuItem(int id) : this()
        {
            Command = new CommandParams { LParam = id };
        }

        /// <summary>
        /// Listens to this item's own notifications. When the reported name is MenuItems, every
        /// current child gets the string form of this item's Command as its group, so one submenu
        /// shares its column widths.
        /// </summary>
        private void MenuItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.CompareOrdinal(e.PropertyName, "MenuItems") == 0)
            {
                foreach (MenuItem menuItemModel in MenuItems)
                {
                    menuItemModel.SharedSizeGroupName = Command.ToString();
                }
            }
        }

        /// <summary>
        /// Only Reset and Add are handled, so removed, moved or replaced children keep their group
        /// name. Add touches only the new items, while Reset rewrites every child.
        /// </summary>
        private void MenuItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (MenuItem menuItemModel in MenuItems)
                {
                    menuItemModel.SharedSizeGroupName = Command.ToString();
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    ((MenuItem)item).SharedSizeGroupName = Command.ToString();
                }
            }
        }

        public Brush? BackgroundBrush { get; set; }

        public ObservableCollection<MenuItem> MenuItems { get; internal set; }

        /// <summary>
        /// Alias of Text. It reads the same field and writes through Text, so the notification is
        /// raised under the name Text, not Header.
        /// </summary>
        public string Header
        {
            get => this._text;
            set => this.Text = value;
        }

        public string Text
        {
            get => this._text;
            set
            {
                if (this._text != value)
                {
                    this._text = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public string Shortcut
        {
            get => this._shortcut;
            set
            {
                if (this._shortcut == value)
                {
                    return;
                }

                this._shortcut = value;
                this.NotifyPropertyChanged();
            }
        }

        public string SharedSizeGroupName
        {
            get => this._sharedSizeGroupName;
            set
            {
                if (this._sharedSizeGroupName == value)
                {
                    return;
                }

                this._sharedSizeGroupName = value;
                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Null or empty values are ignored. The resource default glyph therefore stays until a
        /// non-empty glyph is assigned, and the glyph can never be cleared.
        /// </summary>
        public string IconSymbol
        {
            get => this._iconSymbol;
            set
            {
                if (this._iconSymbol != value && !string.IsNullOrEmpty(value))
                {
                    this._iconSymbol = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// A stored family that fails AppFontsFamilyUtil.IsValidFontFamilyPath is not returned.
        /// Instead the getter builds a new default FontFamily, so each such read yields a fresh
        /// instance.
        /// </summary>
        public FontFamily IconFont
        {
            get
            {
                if (AppFontsFamilyUtil.IsValidFontFamilyPath(this._iconFont))
                {
                    return this._iconFont;
                }

                return new FontFamily();
            }

            set
            {
                // Null, equal, and empty-Source families are ignored, so assigning never blanks
                // the font or sends a redundant notification.
                if (value != null && !this._iconFont.Equals(value) && !string.IsNullOrEmpty(value.Source))
                {
                    this._iconFont = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The accent font and the three color fonts below repeat IconFont's read validation and
        /// write guard, each for its own field.
        /// </summary>
        public FontFamily IconAccentFont
        {
            get
            {
                if (AppFontsFamilyUtil.IsValidFontFamilyPath(this._iconAccentFont))
                {
                    return this._iconAccentFont;
                }

                return new FontFamily();
            }

            set
            {
                if (value != null && !this._iconAccentFont.Equals(value) && !string.IsNullOrEmpty(value.Source))
                {
                    this._iconAccentFont = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public FontFamily IconColor1Font
        {
            get
            {
                if (AppFontsFamilyUtil.IsValidFontFamilyPath(this._iconColor1Font))
                {
                    return this._iconColor1Font;
                }

                return new FontFamily();
            }

            set
            {
                if (value != null && !this._iconColor1Font.Equals(value) && !string.IsNullOrEmpty(value.Source))
                {
                    this._iconColor1Font = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public FontFamily IconColor2Font
        {
            get
            {
                if (AppFontsFamilyUtil.IsValidFontFamilyPath(this._iconColor2Font))
                {
                    return this._iconColor2Font;
                }

                return new FontFamily();
            }

            set
            {
                if (value != null && !this._iconColor2Font.Equals(value) && !string.IsNullOrEmpty(value.Source))
                {
                    this._iconColor2Font = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public FontFamily IconColor3Font
        {
            get
            {
                if (AppFontsFamilyUtil.IsValidFontFamilyPath(this._iconColor3Font))
                {
                    return this._iconColor3Font;
                }

                return new FontFamily();
            }

            set
            {
                if (value != null && !this._iconColor3Font.Equals(value) && !string.IsNullOrEmpty(value.Source))
                {
                    this._iconColor3Font = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public bool IsAutoIcon
        {
            get => this._isAutoIcon;
            set
            {
                if (this._isAutoIcon == value)
                {
                    return;
                }

                this._isAutoIcon = value;
                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// MultiColumn is derived from the count. Setting 3 makes it true, and setting 1 or 0 makes
        /// it false. The ColumnsCount notification is raised before MultiColumn's.
        /// </summary>
        public int ColumnsCount
        {
            get => this._columnsCount;
            set
            {
                if (this._columnsCount == value)
                {
                    return;
                }

                this._columnsCount = value;
                this.NotifyPropertyChanged();
                this.MultiColumn = value > 1;
            }
        }

        /// <summary>
        /// Positive values can only grow the count. With 5 stored, setting 3 is ignored while
        /// setting 8 is kept. Zero or any negative value always replaces it, so passing 0 is the
        /// way to reset.
        /// </summary>
        public int RowsCount
        {
            get => this._rowsCount;
            set
            {
                if (this._rowsCount == value)
                {
                    return;
                }
                else if (value > 0 && value <= this._rowsCount)
                {
                    return;
                }

                this._rowsCount = value;
                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Removes the first item, in depth-first order, whose Command equals the given one, and
        /// returns true once it has removed one. Nested calls return false when nothing matched,
        /// and the loop then moves on to the next sibling.
        /// </summary>
        internal bool RemoveItem(GuiElements.Commands.CommandParams command)
        {
            bool result = false;
            foreach (MenuItem item in MenuItems)
            {
                if(command == item.Command)
                {
                    MenuItems.Remove(item);
                    result = true;
                }
                else
                {
                    result = item.RemoveItem(command);
                }
                if(result)
                {
                    // The loop stops right after a removal, so enumeration never continues over
                    // the MenuItems collection that was just modified.
                    break;
                }
            }
            return result;
        }

        public string ItemUid
        {
            get => this._itemUid;
            set
            {
                if (this._itemUid != value)
                {
                    this._itemUid = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public bool MultiColumn
        {
            get => this._multiColumn;
            set
            {
                if (this._multiColumn != value)
                {
                    this._multiColumn = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public bool IsNonMainMenuItem
        {
            get => this._isNonMainMenuItem;
            set
            {
                if (this._isNonMainMenuItem != value)
                {
                    this._isNonMainMenuItem = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public bool IsDisplaced
        {
            get => this._isDisplaced;
            set
            {
                if (this._isDisplaced == value)
                {
                    return;
                }

                this._isDisplaced = value;
                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Works as a one-shot signal. Setting true raises a notification while the flag reads
        /// true, then clears the flag, so handlers see true during the notification and false
        /// afterward. Setting false does nothing.
        /// </summary>
        public bool IsClicked
        {
            get => this._isClicked;
            set
            {
                if (value == false)
                {
                    return;
                }

                this._isClicked = true;
                this.NotifyPropertyChanged();
                this._isClicked = false;
            }
        }

        public MenuItemStyleEnum CheckStyle
        {
            get => this.checkStyle;

            set
            {
                if (this.checkStyle != value)
                {
                    this.checkStyle = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public bool IsMonochrome
        {
            get => this._isMonochrome;

            set
            {
                if (value != this._isMonochrome)
                {
                    this._isMonochrome = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public bool ForceMonochrome
        {
            get => this._forceMonochrome;

            set
            {
                if (value != this._forceMonochrome)
                {
                    this._forceMonochrome = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public bool RecognizesAccessKey
        {
            get => this._recognizesAccessKey;

            set
            {
                if (value != this._recognizesAccessKey)
                {
                    this._recognizesAccessKey = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Compares id with Command.WParam, checking this item first and then each child subtree in
        /// order. The first hit is returned, or null when nothing in the tree matches.
        /// </summary>
        public MenuItem FindItem(int id)
        {
            if (this.Command.WParam == id)
            {
                return this;
            }

            foreach (var item in this.MenuItems)
            {
                var child = item.FindItem(id);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Follows the same order as the id overload but compares whole commands with ==. The first
        /// match in child order wins, and the result is null if no match is found.
        /// </summary>
        public MenuItem FindItem(GuiElements.Commands.CommandParams command)
        {
            if (Command == command)
            {
                return this;
            }

            MenuItem found = null;

            foreach (var item in this.MenuItems)
            {
                found = item.FindItem(command);
                if (found != null)
                {
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// The same reference, or both null, gives true, and exactly one null gives false. If
        /// either command has a positive WParam, the commands decide. Otherwise the texts are
        /// compared ordinally, so two items that both have WParam 0 and text "Open" are equal
        /// whatever else differs.
        /// </summary>
        public static bool operator ==(MenuItem lha, MenuItem rha)
        {
            if (ReferenceEquals(lha, rha))
            {
                return true;
            }

            if (lha is null || rha is null)
            {
                return false;
            }

            if (lha.Command.WParam > 0 || rha.Command.WParam > 0)
            {
                return lha.Command == rha.Command;
            }

            return string.CompareOrdinal(lha._text, rha._text) == 0;
        }

        public static bool operator !=(MenuItem a, MenuItem b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Delegates to the == operator above, so Equals and == give the same answer for any two
        /// MenuItem instances.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            MenuItem other = obj as MenuItem;

            return other != null && this == other;
        }

        public override int GetHashCode()
        {
            // The hash depends only on Command, so items holding equal commands land in the same
            // bucket.
            return Command.GetHashCode();
        }

        /// <summary>
        /// Returns the direct parent of the first descendant whose command matches, together with
        /// that descendant's index among the parent's children. This item itself is never matched,
        /// only its descendants. For example, a match at this item's third child returns (this, 2).
        /// </summary>
        internal Tuple<MenuItem, int>? FindParentItem(GuiElements.Commands.CommandParams command)
        {
            int pos = -1;
            Tuple<MenuItem, int>? found = null;
            foreach (var item in MenuItems)
            {
                // pos starts at -1 and is incremented before the check, so the first child gets
                // index 0. Each recursive call keeps its own count.
                ++pos;

                if (item.Command == command)
                {
                    found = new Tuple<MenuItem, int>(this, pos);
                    break;
                }

                found = item.FindParentItem(command);
                if (found != null)
                {
                    break;
                }
            }

            return found;
        }

        internal static MenuItem? Clone(MenuItem? from)
        {
            // MemberwiseClone copies every field shallowly, so the copy shares its MenuItems
            // collection, fonts and brush with the source. No constructor runs, so no handlers are
            // attached to the copy.
            return from.MemberwiseClone() as MenuItem;
        }
    }
}
