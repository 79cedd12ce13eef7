/*
 * A group model that adds no state or behavior to its GroupModel base.
 */
namespace GuiElements.Panels.Model
{
    public class ParamSubGroupEndModel : GroupModel
    {
        public ParamSubGroupEndModel() : base()
        {
            ;
        }
    }
}
