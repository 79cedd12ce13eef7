namespace GuiElements.DocumentTree
{
    /// <summary>
    /// This class provides a view model for the (local) fragment in the "explorer tree",
    /// or also known as the "document tree" or "list".
    /// </summary>
    public class DraftLocalFragmentModel : DraftBaseItemModel 
    {
        #region Fields (4)

        /// <summary>
        /// The field order matches the column order built in the constructor.
        /// </summary>
        private ScaleAttributeModel _scaleAttr;
        private LayerAttributeModel _layerAttr;
        private ColorAttributeModel _colorAttr;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// No Activity
        /// </summary>
        public DraftLocalFragmentModel()  : base() 
        {
            _scaleAttr = new ScaleAttributeModel();
            _layerAttr = new LayerAttributeModel();
            _colorAttr = new ColorAttributeModel();

            // The colour cell is told when the item becomes current or renumbered.
            isCurrentChangedHandler = _colorAttr.IsCurrentChanged;
            numberChangedHandler = _colorAttr.NumberChanged;

            // Columns: empty, scale, layer, colour, empty; the first empty cell stands where other
            // items show activity.
            attributes.Add(new EmptyAttributeModel());
            attributes.Add(_scaleAttr);
            attributes.Add(_layerAttr);
            attributes.Add(_colorAttr);
            attributes.Add(new EmptyAttributeModel());
        }

        #endregion Constructors

        #region Properties (4)

        public ScaleAttributeModel ScaleAttribute
        {
            get { return _scaleAttr; }
        }
    
        public LayerAttributeModel LayerAttribute
        {
            get { return _layerAttr; }
        }

        /// <summary>
        /// Color attribute of current model.
        /// </summary>
        public ColorAttributeModel ColorAttribute
        {
            get { return _colorAttr; }
        }

        #endregion Properties

        #region Methods (1)

        // Public Methods (1) 

        public override GuiElements.Common.Types.TreeItemType Type()
        {
            return Common.Types.TreeItemType.localFrgItem;
        }
        #endregion Methods
    }
}
