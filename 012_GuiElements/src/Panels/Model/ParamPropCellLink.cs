/*
 * Holds a settable text for a cell whose type is always Link; cloning yields a new cell with the
 * same text.
 */
namespace GuiElements.Panels.Model
{
    public sealed class ParamPropCellLink: ParamPropCellBase
    {
        string _text;
        public ParamPropCellLink(string text) { 
            _text = text;
        }

        public override object Clone()
        {
            // Strings are immutable, so later Text changes on either copy stay independent.
            return new ParamPropCellLink(_text);
        }

        public override ParamPropCellTypeEnum ParamPropCellType
        {
            get
            {
                return ParamPropCellTypeEnum.Link;
            }
        }

        public string Text { get => _text; set => _text = value; }
    }
}
