/*
 * Property model shown as a hyperlink; it displays a string value, and its link command is rebuilt
 * from the item Id.
 */
using GuiElements.Commands;

namespace GuiElements.Panels.Model
{
    public class PropertyHyperLinkModel : PropertyControlModel
    {
        private string _value;

        public PropertyHyperLinkModel()
        : base()
        {
            _value = string.Empty;
            IsHyperlink = true;
        }

        public override uint Id
        {
            get => base.Id;
            set
            {
                base.Id = value;
                // Every Id write, even of the same value, replaces HyperLinkCommand with a new
                // command carrying the Id, and that also notifies.
                HyperLinkCommand = new PropertyCommandParams(Id);
            }
        }

        ///
        /// Получить или задать значение
        ///
        public string Value
        {
            get => _value;
            set
            {
                if (value != _value)
                {
                    _value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        public override void SetValue(object value)
        {
            // null is ignored and keeps the current value; any other value must be a string, or
            // the cast throws InvalidCastException.
            if (value != null)
            {
                Value = (string)value;
            }
        }

        public override void ClearValue()
        {
            Value = string.Empty;
        }

    }
}
