using System.Windows.Controls;

namespace GuiElements.Panels
{
    /// <summary>
    /// Base of the hosts that show the parameter groups of a panel.
    /// </summary>
    public class GroupHostBase : ItemsControl
    {
    }

    /// <summary>
    /// Host of the parameter groups of a panel.
    /// </summary>
    public class GroupHost : GroupHostBase
    {
    }
}
