namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Group node with five empty cells, so its row has the same column count as the other items.
    /// </summary>
    public class DraftHolderItemModel : DraftBaseItemModel
    {

        #region Constructors (1) 

        /// <summary>
        /// Add models for all columns and groupItem icon.
        /// </summary>
        public DraftHolderItemModel()
        {
            attributes.Add(new EmptyAttributeModel());  // this is the column with the icon (in XAML)
            attributes.Add(new EmptyAttributeModel()); // The demarcation
            attributes.Add(new EmptyAttributeModel());
            attributes.Add(new EmptyAttributeModel());
            attributes.Add(new EmptyAttributeModel());
        }

        #endregion Constructors 

        #region Properties (2) 

        /// <summary>
        /// A holder is never the root; DraftRootItemModel overrides this.
        /// </summary>
        public override bool IsRoot
        {
            get { return false; }
        }


        #endregion Properties 

        #region Methods (1) 


        public override GuiElements.Common.Types.TreeItemType Type()
        {
            return Common.Types.TreeItemType.groupItem;
        }
        #endregion Methods 
    }
}
