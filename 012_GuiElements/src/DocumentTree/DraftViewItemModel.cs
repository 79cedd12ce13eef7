/*
 * View model for a sheet row in the draft tree. It fills the five columns with page size,
 * multiple, orientation and page number cells plus a trailing empty cell, exposes each cell
 * through a read-only property and reports its type as sheetItem.
 */
namespace GuiElements.DocumentTree
{
    /// <summary>
    /// This class provides a view model for the view item in the "explorer tree",
    /// or also known as the "document tree" or "list".
    /// </summary>
    public class DraftViewItemModel : DraftBaseItemModel 
    {
        #region Fields (4)
        readonly private PageSizeAttributeModel _pageSizeAttribute; 
        readonly private MultipleAttributeModel _multipleAttribute; 
        readonly private OrientationAttributeModel _orientationAttribute; 
        readonly private PageNumberAttributeModel _pageNumber;
        #endregion Fields 

        #region Constructors (1)

        public DraftViewItemModel()
        {
           _pageSizeAttribute = new PageSizeAttributeModel();
           _multipleAttribute = new MultipleAttributeModel();
           _orientationAttribute = new OrientationAttributeModel();
           _pageNumber = new PageNumberAttributeModel();

            // Unlike the other item models, no isCurrentChangedHandler or numberChangedHandler is
            // assigned, so IsCurrent and Number changes only raise property notifications.
            // Attributes4Overlay yields page size and multiple, the first two entries.
            attributes.Add(_pageSizeAttribute);
            attributes.Add(_multipleAttribute);
            attributes.Add(_orientationAttribute);
            attributes.Add(_pageNumber);
            attributes.Add(new EmptyAttributeModel());
        }

        #endregion Constructors

        #region Properties (5)

        public PageSizeAttributeModel PageSizeAttribute
        {
            get { return _pageSizeAttribute; }
        }

        public MultipleAttributeModel MultipleAttribute
        {
            get { return _multipleAttribute; }
        }

        public OrientationAttributeModel OrientationAttribute
        {
            get { return _orientationAttribute; }
        }

        public PageNumberAttributeModel PageNumber
        {
            get { return _pageNumber; }
        }

        #endregion Properties

        #region Methods (1)

        public override GuiElements.Common.Types.TreeItemType Type()
        {
            return Common.Types.TreeItemType.sheetItem;
        }
        #endregion Methods
    }
}
