using System.Windows.Controls;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Strip of attribute selectors (PART_Attributes) in the header of a draft tree item. The item's
    /// template fills its content with the selectors bound to the node's attribute models; the item
    /// finds it to stop its mouse presses and to refresh the selector brushes.
    /// </summary>
    public class DraftAttributesBar : UserControl
    {
    }
}
