/*
 * A parameter model that adds no state or behavior to its base.
 */
namespace GuiElements.Panels.Model
{
    public class ParamInvisibleSeparatorModel : ParameterControlModel
    {
        public ParamInvisibleSeparatorModel() : base() { }
    }
}
