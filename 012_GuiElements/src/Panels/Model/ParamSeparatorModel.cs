namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Модель для панели элемента ввода параметра с разделителем
    /// </summary>
    public class ParamSeparatorModel : ParameterControlModel
    {
    }
}
