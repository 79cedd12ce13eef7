using GuiElements.Common;
using System;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// This class provides a view model for the macro in the "explorer tree",
    /// or also known as the "document tree" or "list".
    /// </summary>
    public class DraftMacroModel : DraftBaseItemModel
    {
        #region Fields (1)

        private ColorAttributeModel _colorAttr;
        #endregion Fields

        #region Constructors (1) 

        public DraftMacroModel()
            : base()
        {
            // Hides no base method, since DraftBaseItemModel declares no AddModels; called here,
            // this class's own version runs.
            AddModels(true);

            _colorAttr = new ColorAttributeModel();

            isCurrentChangedHandler = _colorAttr.IsCurrentChanged;
            numberChangedHandler = _colorAttr.NumberChanged;

            // Columns: empty, empty, empty, colour, empty.
            attributes.Add(_colorAttr);
            attributes.Add(new EmptyAttributeModel());
           
        }

        #endregion Constructors 

        #region Methods (2) 
        // Protected Methods (1) 
        #region Override

        public override GuiElements.Common.Types.TreeItemType Type()
        {
            return Common.Types.TreeItemType.macroItem;
        }

        /// <summary>
        /// Ignores addEmpty and adds three empty cells.
        /// </summary>
        protected virtual void AddModels(bool addEmpty)
        {
            attributes.Add(new EmptyAttributeModel());  // Print
            attributes.Add(new EmptyAttributeModel()); // view/layer type
            attributes.Add(new EmptyAttributeModel()); // trailing empty position
        }

        #endregion
        #endregion Methods 

        #region Override Properties 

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
