/*
 * Holds the state of a color parameter control: the chosen color, a default color, whether the
 * default is in use, and whether the default swatch is shown. Each of these setters raises a
 * property-change notification only when the value really changes. IsDifferentValues is the
 * exception and notifies on every set. SetColorToDefault only turns on the default flag, with
 * events disabled around the change.
 */
using System.Windows.Media;


namespace GuiElements.Panels.Model
{
    public class ParamColorBoxModel : ParameterControlModel
    {
        private Color _value;
        private bool _isColorDefault;
        private Color _defaultColor;
        private bool _defaultColorVisible;
        private bool _isDifferentValues;

        public ParamColorBoxModel() : base()
        {
            // Both colors start transparent, and both flags start off.
            _value = Colors.Transparent;
            _defaultColor = Colors.Transparent;
            _isColorDefault = false;
            _defaultColorVisible = false;
        }

        public void SetColorToDefault()
        {
            // The change is bracketed by DisableEvent and EnableEvent from the base model. Only
            // the IsColorDefault flag changes; Value keeps whatever color it held.
            DisableEvent();
            IsColorDefault = true;
            EnableEvent();
        }
        
        public Color Value
        {
            get { return _value; }
            set
            {
                if (value != _value)
                {
                    _value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        public bool IsColorDefault
        {
            get { return _isColorDefault; }
            set
            {
                if (value != _isColorDefault)
                {
                    _isColorDefault = value;
                    NotifyPropertyChanged("IsColorDefault");
                }
            }
        }

        public Color DefaultColor
        {
            get { return _defaultColor; }
            set
            {
                if (value != _defaultColor)
                {
                    _defaultColor = value;
                    NotifyPropertyChanged("DefaultColor");
                }
            }
        }

        public bool DefaultColorVisible
        {
            get { return _defaultColorVisible; }
            set
            {
                if (value != _defaultColorVisible)
                {
                    _defaultColorVisible = value;
                    NotifyPropertyChanged("DefaultColorVisible");
                }
            }
        }
        
        public bool IsDifferentValues
        {
            get { return _isDifferentValues; }
            set
            {
                // This setter has no equality check, so assigning the same value still raises
                // IsDifferentValues.
                _isDifferentValues = value;
                NotifyPropertyChanged("IsDifferentValues");
            }
        }
    }
}
