/*
 * Keeps the expression dialog's tree roots by section and routes tree events. Selection changes
 * and double-clicks both go to ExpressionTreeSelection and differ only in the flag passed. A
 * variable-tree selection can insert the item's header into the expression, and a non-holder item
 * is also recorded in the recent-functions list. RootIndex finds a root's section by reference,
 * and the predicates sort sections into recent, allowed in recent, and variable-holding.
 */
using System.Collections.Generic;
using GuiElements.Common.Models;
using GuiElements.Trees;
using GuiElements.VarTree;

namespace dialogs
{
    partial class ExpressionDialogEventsHandler
    {
        unsafe ExpressionDlgWPF* owner_;

        /// <summary>
        /// Keyed by the section's integer value. AddRoot throws when the same section is added
        /// twice, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        readonly Dictionary<int, ExpressionTreeItemModel> m_Roots = new Dictionary<int, ExpressionTreeItemModel>();

        public ExpressionDialogEventsHandler() { }

        public void AddRoot(ExpressionTreeItemModel root, EChFunDlgSection index)
        {
            m_Roots.Add((int)index, root);
        }

        void ExpressionTreeSelectionChanged(ExpressionTreeItemModel item) { ExpressionTreeSelection(item, true); }
        void ExpressionTreeNodeDoubleClick(ExpressionTreeItemModel selectedItem) { ExpressionTreeSelection(selectedItem, false); }

        void VarTreeNodeSelectionChanged(VarTreeItemModel item, bool needEvent)
        {
            if (item != null)
            {
                if (needEvent)
                {
                    InsertToExpression(item.Header, true, true);
                }

                if (!item.IsItemsHolder)
                {
                    AddItemToRecentList(item, EChFunDlgSection.ifdsRecentlyFun);
                }
            }
        }

        EChFunDlgSection RootIndex(ExpressionTreeItemModel root)
        {
            foreach (KeyValuePair<int, ExpressionTreeItemModel> item in m_Roots)
            {
                // Matches by reference, so an equal but distinct model object is not found and
                // gives ifdsNone.
                if (ReferenceEquals(item.Value, root))
                {
                    return (EChFunDlgSection)item.Key;
                }
            }

            return EChFunDlgSection.ifdsNone;
        }

        bool IsSectionRecent(EChFunDlgSection index)
        {
            return index == EChFunDlgSection.ifdsRecentlyFun
                || index == EChFunDlgSection.ifdsRecentlyVar;
        }

        bool CanPutToRecent(EChFunDlgSection index)
        {
            // Both recent sections and the constant section are excluded; for example,
            // ifdsRecentlyVar gives false.
            return !IsSectionRecent(index) && index != EChFunDlgSection.ifdsConst;
        }

        bool IsSectionContainVariables(EChFunDlgSection index)
        {
            return index == EChFunDlgSection.ifdsRecentlyVar
                || index == EChFunDlgSection.ifdsVar
                || index == EChFunDlgSection.ifdsGeometricalVariables
                || index == EChFunDlgSection.ifdsParameters
                || index == EChFunDlgSection.ifdsMacroCharacteristics;
        }
    }
}
