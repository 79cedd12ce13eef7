/*
 * Header that carries a link caption, LinkText. It starts empty and is a plain auto-property, so
 * changing it raises no notification.
 */
using GuiElements.ApplicationModels;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    public class PropertyHeaderLinkModel : PropertyHeaderModel
    {
        #region Properties

        public string LinkText { get; set; }
        #endregion

        #region Constructors

        public PropertyHeaderLinkModel(PropertiesTreeModel treeModel)
            : base(treeModel)
        {
            LinkText = string.Empty;
        }
        #endregion
    }
}
