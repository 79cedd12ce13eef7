using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// A parameter group: a header that folds its parameters away. IsExpanded is bound to the
    /// group model, so the state is kept when the panel is rebuilt.
    /// </summary>
    public class GroupExpanding : Expander
    {
        static GroupExpanding()
        {
            FocusableProperty.OverrideMetadata(typeof(GroupExpanding), new FrameworkPropertyMetadata(false));
        }
    }
}
