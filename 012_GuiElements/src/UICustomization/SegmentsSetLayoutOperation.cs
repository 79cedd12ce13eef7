/*
 * Collects one ToolBarLayoutOperation per segment of the active toolbar set into a combined
 * operation, so the layout of the whole set can be captured as a unit. AddUndo builds the
 * children, and AddRedo only forwards to the children already built, so AddUndo must run first.
 */
using System.Linq;
using GuiElements.LayoutManager;

namespace GuiElements.UICustomization
{
    internal class SegmentsSetLayoutOperation : CombinedOperation
    {
        public SegmentsSetLayoutOperation(LayoutManager.LayoutManager layoutManager)
            : base(layoutManager)
        {
            if( layoutManager != null )
            {
                LayoutManager = layoutManager;
                ActiveToolBarSetId = layoutManager.CurrentDataContext.LastActiveToolBarSetId;
            }
        }

        public void AddUndo()
        {
            UpdateLayoutData();

            var activeSet = LayoutManager.CurrentDataContext.ToolBarTrayModel.ActiveSet;
            foreach (var segment in activeSet.Items)
            {
                // Each child is keyed by the segment's unique ID within the active set.
                var toolBarLayoutOperation = new ToolBarLayoutOperation(LayoutManager, activeSet.GetSegmentUniqueID(segment), true);
                Add(toolBarLayoutOperation);
            }
        }

        public void AddRedo()
        {
            UpdateLayoutData();
            var activeSet = LayoutManager.CurrentDataContext.ToolBarTrayModel.ActiveSet;
            foreach (var layoutOperation in OperationsList.OfType<ToolBarLayoutOperation>())
            {
                layoutOperation.AddRedo();
            }
        }
    }
}
