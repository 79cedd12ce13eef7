namespace GuiElements.DocumentTree
{
    /// <summary>
    /// This class provides a view model for the ImportedImage in the "explorer tree",
    /// or also known as the "document tree" or "list".
    /// </summary>
    public class DraftImportedImageModel : DraftBaseItemModel
    {
        #region Fields (2)

        private ImportAttributeModel _importAttribute;
        private ColorAttributeModel _colorAttr;
        #endregion Fields

        #region Constructors (1) 

        /// <summary>
        /// No Activity, but no trailing empty span position.
        /// </summary>
        public DraftImportedImageModel() : base()
        {
            // The import cell comes first, before the cells that AddModels adds.
            _importAttribute = new ImportAttributeModel();
            attributes.Add(_importAttribute);

            // A virtual call from the constructor: subclass overrides run before their own
            // constructor bodies, so they can only use fields they assign themselves.
            AddModels(true);

            _colorAttr = new ColorAttributeModel();

            // The colour cell is told when the item becomes current or renumbered.
            isCurrentChangedHandler = _colorAttr.IsCurrentChanged;
            numberChangedHandler = _colorAttr.NumberChanged;

            // Columns with this class's AddModels: import, empty, empty, colour, empty.
            attributes.Add(_colorAttr);
            attributes.Add(new EmptyAttributeModel());
            
        }

        #endregion Constructors 

        #region Methods (2) 
        // Protected Methods (1) 
        #region Overrides

        public override GuiElements.Common.Types.TreeItemType Type()
        {
            return Common.Types.TreeItemType.importedImageItem;
        }

        /// <summary>
        /// Ignores addEmpty and always adds two empty cells.
        /// </summary>
        protected virtual void AddModels(bool addEmpty)
        {
            // view type and trailing empty position
            attributes.Add(new EmptyAttributeModel());
            attributes.Add(new EmptyAttributeModel()); 
        }


        #endregion
        #endregion Methods 

        #region Override Properties 

        public ImportAttributeModel ImportAttribute
        {
            get { return _importAttribute; }
        }

        /// <summary>
        /// Color attribute of current model.
        /// </summary>
        public ColorAttributeModel ColorAttribute
        {
            get { return _colorAttr; }
        }

        #endregion Override Properties 
    }
}
