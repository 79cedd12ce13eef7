/*
 * Model for a font drop-down list. It holds the chosen font name as a string that is never null,
 * plus the message type to send when that name changes.
 */
namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Класс реализеут выпадающий список из списка шрифтов.
    /// </summary>
    public class ParamFontComboBoxModel : ParameterControlModel
    {
        private string _value = string.Empty;
        private SpinMessageType _spinMessageType = SpinMessageType.NewValue;
        
        public ParamFontComboBoxModel()
        {
            
        }

        public string Value
        {
            get { return _value; }
            set
            {
                // Null is stored as an empty string. Setting null while the value is already empty
                // therefore raises nothing.
                value = value ?? string.Empty;
                if (value != _value)
                {
                    _value = value;
                    // The notification is bracketed by DisableEvent and EnableEvent, as the other
                    // value setters in these models do.
                    DisableEvent();
                    NotifyPropertyChanged("Value");
                    EnableEvent();
                }
            }
        }

        /// <summary>
        /// Сообщение, генерируемое при изменении значения. По умолчанию NewValue.
        /// </summary>
        public SpinMessageType SpinMessageType
        {
            get { return _spinMessageType; }
            // This is a plain field with no notification, so bindings are not told when it
            // changes.
            set { _spinMessageType = value; }
        }
    }
}
