using System.Windows.Media;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Ячейка параметра для цвета
    /// </summary>
    public sealed class ParamPropCellColor : ParamPropCellBase
    {
        private Color _value;

        public ParamPropCellColor()
            : base()
        {
        }

        public ParamPropCellColor(Color value)
            : this()
        {
            _value = value;
        }

        public override object Clone()
        {
            return new ParamPropCellColor(_value);
        }

        public override ParamPropCellTypeEnum ParamPropCellType
        {
            get { return ParamPropCellTypeEnum.Color; }
        }

        public Color Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    NotifyPropertyChanged(nameof(Value));
                }
            }
        }
    }
}
