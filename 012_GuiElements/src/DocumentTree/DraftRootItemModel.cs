using System;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// This class provides a view model for the root item in the "explorer tree",
    /// or also known as the "document tree" or "list".
    /// </summary>
    public class DraftRootItemModel : DraftHolderItemModel
    {
        #region Fields (1)

        bool isDemarcated;

        #endregion

        #region Constructors (1)

        public DraftRootItemModel()
        {
        }

        #endregion Constructors

        #region Properties (2)

        public override bool IsRoot
        {
            get
            {
                // indicates if the item is the root item.
                return true;
            }
        }

        #endregion Properties

        #region Methods (2)

        /// <summary>
        /// The first DraftItemModel added under the root becomes the demarcation; later ones are
        /// not marked.
        /// </summary>
        public override void Add(Common.Models.BaseTreeItem item)
        {
            base.Add(item);

            // isDemarcated stays true once set, even if that item is later removed.
            if (!isDemarcated)
            {
                DraftItemModel itm = item as DraftItemModel;

                if (itm != null)
                {
                    isDemarcated = true;
                    itm.IsDemarcation = true;
                }
            }
        }
        public override GuiElements.Common.Types.TreeItemType Type()
        {
            return Common.Types.TreeItemType.rootDrawItem;
        }

        #endregion Methods
    }
}
