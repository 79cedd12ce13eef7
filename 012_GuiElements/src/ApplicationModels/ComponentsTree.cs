/*
 * Configures the components tree panel. The constructor sets its layout id and a default place in
 * the first left hub's main strand with no fixed tab. The overrides pin the layout id, report
 * panel id 5 and provide no roaming control.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using System.Windows;

// Представляет панель, отображающую состав компонента.
namespace GuiElements.ApplicationModels
{
    public sealed class ComponentsTree : BaseTreeModel
    {

        public ComponentsTree()
            : base(TreeKindEnum.ComponentsTree)
        {
            layoutObjectID = "LOBJ_COMPONENTS_TREE";

            defaultLayoutParameters = new LayoutParameters();

            defaultLayoutParameters.LayoutDockModern = LayoutDockEnum.LeftHub;
            defaultLayoutParameters.HubIndexModern = 0;   // HUB1
            defaultLayoutParameters.StrandIndexModern = 0;   // Main
            defaultLayoutParameters.TabIndexModern = LayoutParameters.UndefinedTabIndex;

            customLayoutParameters = defaultLayoutParameters;
        }

        /// <summary>
        /// Always false; assignments are discarded.
        /// </summary>
        public override bool IsFinLegit
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns the constant whatever is assigned; it matches the id set in the constructor.
        /// </summary>
        public override string LayoutObjectID
        {
            get
            {
                return "LOBJ_COMPONENTS_TREE";
            }
            set
            {
            }
        }

        public override FrameworkElement ProvideRoamingControl()
        {
            return null;
        }

        public override uint PanelID
        {
            get => 5; set
            {
            }
        }

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override void RemoveToolBarCommands()
        {
            base.RemoveToolBarCommands();
        }
    }
}
