using GuiElements.Trees;
using GuiElements.VarTree;

namespace dialogs
{
    partial class ExpressionDialogEventsHandler
    {
        public unsafe void Connect(ExpressionDlgWPF* owner)
        {
            // A null owner is ignored and the previous owner_ stays.
            if (owner != null)
            {
                owner_ = owner;
                owner_->Frame.ExpressionTreeSelectionChanged += ExpressionTreeSelectionChanged;
                owner_->Frame.ExpressionTreeNodeDoubleClick += ExpressionTreeNodeDoubleClick;
                owner_->Frame.VarTreeNodeSelectionChanged += VarTreeNodeSelectionChanged;
            }
        }

        public unsafe void Disconnect()
        {
            if (owner_ != null)
            {
                owner_->Frame.ExpressionTreeSelectionChanged -= ExpressionTreeSelectionChanged;
                owner_->Frame.ExpressionTreeNodeDoubleClick -= ExpressionTreeNodeDoubleClick;
                owner_->Frame.VarTreeNodeSelectionChanged -= VarTreeNodeSelectionChanged;
            }
        }

        /// <summary>
        /// A plain selection only selects; a double click inserts the item into the expression and,
        /// when its section may feed the recent list, records it there.
        /// </summary>
        void ExpressionTreeSelection(ExpressionTreeItemModel item, bool selectionOnly)
        {
            if (item == null || selectionOnly)
                return;
            InsertToExpression(item.Header, true, true);
            ExpressionTreeItemModel root = item;
            while (root.Parent != null)
                root = root.Parent;
            if (CanPutToRecent(RootIndex(root)))
                AddToRecent(item.Header);
        }

        unsafe void InsertToExpression(string text, bool replaceSelection, bool setFocus)
        {
            if (owner_ != null)
                owner_->InsertToExpression(text, replaceSelection, setFocus);
        }

        /// <summary>
        /// The section names the recent list that receives the item.
        /// </summary>
        void AddItemToRecentList(VarTreeItemModel item, EChFunDlgSection section)
        {
            AddToRecent(item.Header);
        }

        unsafe void AddToRecent(string text)
        {
            if (owner_ != null)
                owner_->AddToRecent(text);
        }
    }
}
