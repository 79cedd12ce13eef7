/*
 * Holds a text cell's displayed text, its unformatted text, an input length limit that starts at
 * 1024, and a list of extra menu items. Both strings are compared ordinally, so only an exact
 * character change raises a notification.
 */
using System.Collections.ObjectModel;
using GuiElements.Common;
using GuiElements.Common.Models;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    public class PropertyCellTextModel : PropertyCellBaseModel
    {
        #region Fields

        private string _text;
        private string _unformattedText;
        private int _maxLength;

        private readonly ObservableCollection<MenuItem> _customMenuItems;
        #endregion

        #region Properties
        
        public string Text
        {
            get => _text;
            set
            {
                // CompareOrdinal treats two nulls as equal and null as different from any string,
                // so assigning null over null raises nothing.
                if (string.CompareOrdinal(_text, value) != 0)
                {
                    _text = value;
                    NotifyPropertyChanged(nameof(Text));
                }
            }
        }

        public string UnformattedText
        {
            get => _unformattedText;
            set
            {
                if (string.CompareOrdinal(_unformattedText, value) != 0)
                {
                    _unformattedText = value;
                    NotifyPropertyChanged(nameof(UnformattedText));
                }
            }
        }

        public int MaxLength
        {
            get => _maxLength;
            set 
            {
                if (_maxLength != value)
                {
                    _maxLength = value;
                    NotifyPropertyChanged(nameof(MaxLength));
                }
            }
        }

        /// <summary>
        /// The collection is created once in the constructor and is never replaced, so callers
        /// change its contents rather than assign a new list.
        /// </summary>
        public ObservableCollection<MenuItem> CustomMenuItems => _customMenuItems;
        #endregion

        #region Constructors
        
        public PropertyCellTextModel(PropertiesTreeNodeModel node)
            : base(node)
        {
            _maxLength = 1024;
            // ObservableItemsCollection is the concrete collection behind the
            // ObservableCollection-typed field.
            _customMenuItems = new ObservableItemsCollection<MenuItem>();
        }
        #endregion
    }
}
