/*
 * Selects one component of a hue, saturation, brightness colour; Hue is the default.
 */
namespace GuiElements.Utils.ColorUtils
{
    public enum HSBComponent
    {
        Hue,
        Saturation,
        Brightness
    }
}
