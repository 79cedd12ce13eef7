/*
 * Holds a title cell's text and a length limit that starts at 1024. The text is compared
 * ordinally, so only an exact character change notifies, and the limit notifies whenever a
 * different value is set.
 */
namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    public class PropertyCellTitleModel : PropertyCellBaseModel
    {
        #region Fields

        private string _text;
        private int _maxLength;
        #endregion

        #region Properties
        
        public string Text
        {
            get => _text;
            set
            {
                // Null and null count as equal here, so repeated null assignments raise no
                // notification.
                if (string.CompareOrdinal(_text, value) != 0)
                {
                    _text = value;
                    NotifyPropertyChanged(nameof(Text));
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
        #endregion

        #region Constructors
        
        public PropertyCellTitleModel(PropertiesTreeNodeModel node)
            : base(node)
        {
            _maxLength = 1024;
        }
        #endregion
    }
}
