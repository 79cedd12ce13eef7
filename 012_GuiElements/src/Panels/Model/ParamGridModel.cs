namespace GuiElements.Panels.Model
{
    public class ParamGridModel : BaseGridModel
    {
    }
}
