namespace GuiElements.Panels.Model
{
    public class PropertyLayerModel : PropertyControlModel
    {
    }
}
