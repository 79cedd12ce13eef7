/*
 * Search-result token whose action expands the item's ancestors and then selects the item in the
 * tree.
 */
using GuiElements.Common.Models;

namespace GuiElements.Common
{
    /// <summary>
    /// Модель поискового элемента отображения дерева объектов который будет выделяться.
    /// </summary>
    public class SelectableSearchTreeToken : SearchTreeToken
    {
        #region Constructor & finalizer
        public SelectableSearchTreeToken()
            : base()
        {
        }
        #endregion

        public override void PerformAction()
        {
            var item = IntrinsicModel as BaseTreeItem;

            //развернем там где можно
            var parent = item.ParentNode;
            // Same expansion as in SearchLibTreeToken: it is skipped entirely when the direct
            // parent is already expanded.
            if (parent != null && !parent.IsExpanded)
            {
                while (parent != null)
                {
                    parent.IsExpanded = true;
                    parent = parent.ParentNode;
                }
            }

            // Only items with a BasisModel get selected; other items are revealed but left
            // unselected.
            if (item.BasisModel != null)
            {
                item.IsSelected = true;
            }
            
        }
    }
}
