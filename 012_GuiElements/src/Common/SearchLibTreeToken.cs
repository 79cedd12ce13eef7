/*
 * Search-result token for library tree items; its action reveals the item by expanding its
 * ancestor nodes, without selecting it.
 */
using GuiElements.Common.Models;

namespace GuiElements.Common
{
    /// <summary>
    /// Модель библиотечного элемента отображения дерева объектов.
    /// </summary>
    public class SearchLibTreeToken : SearchTreeToken
    {
        #region Constructor & finalizer
        public SearchLibTreeToken()
            : base()
        {
        }
        #endregion

        public override void PerformAction()
        {         
            // IntrinsicModel must be a BaseTreeItem. The walk up to the root runs only if the
            // direct parent is collapsed: if the parent is expanded but the grandparent is not,
            // nothing changes.
            var parent = (IntrinsicModel as BaseTreeItem).ParentNode;

            if (parent != null && !parent.IsExpanded)
            {
                while (parent != null)
                {
                    parent.IsExpanded = true;
                    parent = parent.ParentNode;
                }
            }
        }
    }
}
