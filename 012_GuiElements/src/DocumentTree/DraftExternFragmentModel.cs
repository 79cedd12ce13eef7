namespace GuiElements.DocumentTree
{
    /// <summary>
    /// This class provides a view model for the extern fragment in the "explorer tree",
    /// or also known as the "document tree" or "list".
    /// </summary>
    public class DraftExternFragmentModel : DraftImportedViewModel 
    {
        #region Fields (1) 

        /// <summary>
        /// Created in AddModels during the base constructor, so it is set before this constructor
        /// body runs.
        /// </summary>
        private LayerAttributeModel _layerAttr;

        #endregion Fields 

        #region Constructors (1) 

        public DraftExternFragmentModel() : base() 
        {
        }

        #endregion Constructors 

        #region Methods (2)   

        // Public Methods (1) 


        public override GuiElements.Common.Types.TreeItemType Type()
        {
            return Common.Types.TreeItemType.externFrgItem;
        }

        /// <summary>
        /// No Activity, an additional LayerAttr
        /// </summary>
        /// <param name="addEmpty"></param>
        protected override void AddModels(bool addEmpty)
        {
            // Passes false so the image view adds only the scale cell and no empty cell, leaving
            // room for the layer cell.
            base.AddModels(false);
            _layerAttr = new LayerAttributeModel();
            // Columns: import, scale, layer, colour, empty.
            attributes.Add(_layerAttr);
        }

        #endregion Methods
        #region Property (1)

        public LayerAttributeModel LayerAttr
        {
            get { return _layerAttr; }
        }

        #endregion Property
    }
}
