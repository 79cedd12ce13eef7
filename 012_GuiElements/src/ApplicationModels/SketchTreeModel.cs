/*
 * Sketch tree model whose protected constructor sets the layout defaults, search hint and icon.
 * The public constructor runs it first, then adds the sketch tree's layout object ID, the view and
 * layer combo models, and enables search.
 */
using GuiElements.DocumentTree;
using GuiElements.UIControls;
using System.Windows;
using System.Xml.Serialization;

namespace GuiElements.ApplicationModels
{
    public class SketchTreeModel : DraftTreeModel
    {
        protected SketchTreeModel(TreeKindEnum kind) : base(kind)
        {
            SearchHint = string.Empty;
            defaultLayoutParameters = new Common.LayoutParameters();
            defaultLayoutParameters.LayoutDockModern = Common.LayoutDockEnum.LeftHub;
            defaultLayoutParameters.HubIndexModern = 0;
            defaultLayoutParameters.StrandIndexModern = 0;
            // The tab index comes from the ledger entry for the sketch tree's layout object ID.
            defaultLayoutParameters.TabIndexModern = LayoutObjectsIdLedger.GetTabIndexForObj("LOBJ_SKETCH_TREE");
            customLayoutParameters = defaultLayoutParameters;
            Icon = char.ConvertFromUtf32(0xe859);
        }

        public SketchTreeModel() : this(TreeKindEnum.SketchTree)
        {
            layoutObjectID = "LOBJ_SKETCH_TREE";
            ViewsList = new DraftAttrComboModel();
            LayersList = new DraftAttrComboModel();
            EnableSearch = true;
        }

    }


}
