/*
 * Configures the library tree model as unavailable, with a fixed icon, layout object id and no
 * tree separator. Its default layout docks it in the left hub at hub and strand index 0.
 */
namespace GuiElements.ApplicationModels
{
    using GuiElements.Common;
    using System.Windows;

    public class LibraryTreeBaseModel : BaseTreeModel
    {
        public LibraryTreeBaseModel() : base(TreeKindEnum.LibraryTree)
        {
            this.Icon = char.ConvertFromUtf32(60403);
            this.layoutObjectID = "LOBJ_LIBRARY_TREE";
            base.IsTreeSeparatorVisible = false;
            base.IsAvailable = false;

            // The tab index is looked up by layoutObjectID, so the id must be assigned before this
            // block.
            this.defaultLayoutParameters = new LayoutParameters()
            {
                LayoutDockModern = LayoutDockEnum.LeftHub,
                HubIndexModern = 0,
                StrandIndexModern = 0,
                TabIndexModern = LayoutObjectsIdLedger.GetTabIndexForObj(this.layoutObjectID)
            };

			// Custom layout starts out equal to the defaults.
			this.customLayoutParameters = this.defaultLayoutParameters;
		}

        public override bool IsFinLegit
        {
            // Always false; the setter ignores assigned values.
            get { return (false); }
            set { }
        }

        public override FrameworkElement ProvideRoamingControl()
        {
            // No roaming control is provided for this tree.
            return (null);
        }
    }
}
