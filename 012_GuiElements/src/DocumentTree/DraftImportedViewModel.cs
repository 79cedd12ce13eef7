namespace GuiElements.DocumentTree
{
    /// <summary>
    /// This class provides a view model for the ImportedView in the "explorer tree",
    /// or also known as the "document tree" or "list".
    /// </summary>
    public class DraftImportedViewModel : DraftImportedImageModel
    {
        #region Fields (1) 
        private ScaleAttributeModel _scaleAttr;
        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// No Activity, each block is one longer
        /// </summary>
        public DraftImportedViewModel()
            : base()
        {

        }

        #endregion Constructors 

        #region Methods (2)   

        // Public Methods (1) 
        #region Overrides

        public override GuiElements.Common.Types.TreeItemType Type()
        {
            return GuiElements.Common.Types.TreeItemType.importedViewItem;
        }

        /// <summary>
        /// Replaces the two empty cells of the base with a scale cell and, if asked, one empty
        /// cell.
        /// </summary>
        protected override void AddModels(bool addEmpty)
        {
            // add one longer due to the Scale attribute
            _scaleAttr = new ScaleAttributeModel();
            // Runs from the base constructor, before this class's constructor body.
            attributes.Add(_scaleAttr);

            // possibly add the empty position
            if (addEmpty)
            {
                // Columns with addEmpty true: import, scale, empty, colour, empty.
                attributes.Add(new EmptyAttributeModel());
            }
        }

        #endregion 
        #endregion Methods
        #region Property (1)

        public ScaleAttributeModel ScaleAttr
        {
            get { return _scaleAttr; }
        }

        #endregion Property
    }
}
