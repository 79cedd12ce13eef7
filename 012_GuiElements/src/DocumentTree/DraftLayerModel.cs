/*
 * View model for a layer row in the draft tree. It creates visibility, activity, print and layer
 * color attribute models and exposes each through a property. It lists them with a trailing empty
 * cell as the row's columns and reports its type as layerItem.
 */
using System;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// This class provides a view model for the layers in the "explorer tree",
    /// or also known as the "document tree" or "list".
    /// </summary>
    public class DraftLayerModel : DraftBaseItemModel
    {
        #region Fields (4) 

        private VisibilityAttributeModel _visibilityAttr;
        private ActivityAttributeModel _activityAttribute;
        private PrintAttributeModel _printAttribute;
        private ColorLayerAttrModel _colorAttr;

        #endregion Fields 

        #region Constructors (1) 

        public DraftLayerModel()
        {
            _visibilityAttr = new VisibilityAttributeModel();
            _activityAttribute = new ActivityAttributeModel();
            _printAttribute = new PrintAttributeModel();
            _colorAttr = new ColorLayerAttrModel();

            // The wiring has to happen in the constructor because the base class only calls these
            // delegates from the IsCurrent and Number setters. Without them the color cell would
            // not follow the current state or the number.
            isCurrentChangedHandler = _colorAttr.IsCurrentChanged;
            numberChangedHandler = _colorAttr.NumberChanged;

            // Columns: visibility, activity, print, colour, empty; five cells like the other
            // items.
            attributes.Add(_visibilityAttr);
            // The overlay view shows only the first two entries, visibility and activity, so their
            // positions matter.
            attributes.Add(_activityAttribute);
            attributes.Add(_printAttribute);
            attributes.Add(_colorAttr);
            attributes.Add(new EmptyAttributeModel());
        }

        #endregion Constructors 

        #region Properties (4) 

        public VisibilityAttributeModel VisibilityAttribute
        {
            get { return _visibilityAttr; }
        }

        public ActivityAttributeModel ActivityAttribute
        {
            get { return _activityAttribute; }
        }

        public PrintAttributeModel PrintAttribute
        {
            get { return _printAttribute; }
        }


       public ColorLayerAttrModel ColorAttribute
        {
            get { return _colorAttr; }
        }

        #endregion Properties 

        #region Methods (1) 


        public override GuiElements.Common.Types.TreeItemType Type()
        {
            return Common.Types.TreeItemType.layerItem;
        }
        #endregion Methods 
    }
}
