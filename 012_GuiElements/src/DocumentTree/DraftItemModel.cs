/*
 * View model for a view item row in the draft tree; it fills the five attribute columns in the
 * order visibility, activity, empty, color, empty and reports its type as viewItem.
 */
namespace GuiElements.DocumentTree
{
    /// <summary>
    /// This class provides a view model for the items of the "explorer tree",
    /// or also known as the "document tree" or "list".
    /// </summary>
    public class DraftItemModel : DraftBaseItemModel
    {
        #region Fields (3)
        readonly private VisibilityAttributeModel _visibilityAttr;
        readonly private ActivityAttributeModel _activityAttribute;
        readonly  private ColorAttributeModel _colorAttr;
        #endregion Fields

        #region Constructors (1) 

        public DraftItemModel()
        {
            _visibilityAttr = new VisibilityAttributeModel();
            _activityAttribute = new ActivityAttributeModel();
            _colorAttr = new ColorAttributeModel();

            // Routes the base class's IsCurrent and Number setters to the color cell. IsCurrent's
            // callback fires on every set, and Number's fires even when the number is unchanged.
            isCurrentChangedHandler = _colorAttr.IsCurrentChanged;
            numberChangedHandler = _colorAttr.NumberChanged;

            // The order defines the columns. Attributes4Overlay takes the first two entries, so
            // visibility and activity must stay at the front.
            attributes.Add(_visibilityAttr);
            attributes.Add(_activityAttribute);
            attributes.Add(new EmptyAttributeModel());
            attributes.Add(_colorAttr);
            attributes.Add(new EmptyAttributeModel());
        }

        #endregion Constructors 


        #region Properties (3) 

        public VisibilityAttributeModel VisibilityAttribute
        {
            get { return _visibilityAttr; }
        }

        public ActivityAttributeModel ActivityAttribute
        {
            get { return _activityAttribute; }
        }


        public ColorAttributeModel ColorAttribute
        {
            get { return _colorAttr; }
        }

        #endregion Properties 

        #region Methods (1) 


        public override GuiElements.Common.Types.TreeItemType Type()
        {
            return Common.Types.TreeItemType.viewItem;
        }
        #endregion Methods 
    }
}
