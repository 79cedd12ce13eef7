/*
 * Models a text cell in a parameter grid with an optional mask, tooltip and bold flag. Writes to
 * Text are capped by MaxLength. Changing the bold flag raises a property-change notification.
 */
namespace GuiElements.Panels.Model
{
    public class ParamGridColumnText : ParamGridColumn
    {
        private string _text;
        private bool _isBold;
        private readonly int _MAX_LENGTH=1024;
        public ParamGridColumnText(string text)
        {
            _text = text;
        }

        public ParamGridColumnText(string text,string regExMask) : this(text)
        {
            RegExMask = regExMask;
        }

        public override object Clone()
        {
            // The copy keeps the text and the mask, while bold and tooltip go back to their
            // defaults.
            return new ParamGridColumnText(_text,RegExMask);
        }

        public override ParamGridColumnEnum ColumnType
        {
            get
            {
                return ParamGridColumnEnum.Text;
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                // Strings longer than 1024 characters are ignored without error, and a null value
                // would throw here. The constructors skip this length check.
                if (value.Length <= MaxLength)
                {
                    _text = value;
                }
            }
        }

        public string OptionalToolTip
        {
            get;
            set;
        }

        public bool IsBold
        {
            get
            {
                return _isBold;
            }
            set
            {
                // The notification fires only on an actual change, so assigning the same value
                // again is silent.
                if (_isBold != value)
                {
                    _isBold = value;
                    NotifyPropertyChanged("IsBold");
                }
            }
        }

        public int MaxLength
        {
            get
            {
                return _MAX_LENGTH;
            }

            // Assignments are discarded, so the limit stays at 1024.
            set
            {

            }
        }
    }
}
