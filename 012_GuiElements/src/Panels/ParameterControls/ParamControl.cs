using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// One row of the parameter panel: the parameter's header (aligned with the other headers of
    /// the host) and, as content, the view of the parameter model. Its look comes from the
    /// implicit style in GroupHostTemplates.xaml.
    /// </summary>
    public class ParamControl : ContentControl
    {
        static ParamControl()
        {
            FocusableProperty.OverrideMetadata(typeof(ParamControl), new FrameworkPropertyMetadata(false));
        }
    }
}
