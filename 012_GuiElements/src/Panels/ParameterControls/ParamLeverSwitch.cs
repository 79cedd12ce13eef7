using System.Windows.Controls.Primitives;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Two-state lever of a switcher parameter; IsChecked is bound to the parameter's value.
    /// </summary>
    public class ParamLeverSwitch : ToggleButton
    {
    }
}
