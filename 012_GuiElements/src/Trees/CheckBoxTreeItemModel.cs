/*
 * Models a tri-state checkbox node in an explorer tree, where null means the children disagree.
 * Setting CheckState pushes the value down to every descendant and then up through
 * UpdateStateFromChildren, which recomputes each ancestor. Both passes call
 * SetCheckStateAndNotify, so neither pass re-enters the setter. Parents and children are cast to
 * this type.
 */
using GuiElements.Common;
using GuiElements.DocumentTree;
using GuiElements.Common.Models;
using GuiElements.Common.Types;

namespace GuiElements.Trees
{
    public class CheckBoxTreeItemModel : ExplorerTreeItemModel
    {
        /// <summary>
        /// True is checked, false unchecked, null mixed.
        /// </summary>
        private bool? _checkState;

        /// <summary>
        /// The initial state is stored without being pushed to children or parent. The search token
        /// takes the header value current at construction.
        /// </summary>
        public CheckBoxTreeItemModel(string headerVal, bool? checkStateVal)
        {
            Header = headerVal;
            _checkState = checkStateVal;

            SearchToken = new SelectableSearchTreeToken()
            {
                Text = Header,
                IconSymbol = Icon,
                IntrinsicModel = this,
            };
        }

        public void SetCheckStateAndNotify(bool? value)
        {
            this._checkState = value;
            NotifyPropertyChanged("CheckState");
        }

        /// <summary>
        /// The added child's state becomes the reference: this node takes it if every child
        /// matches, otherwise null.
        /// </summary>
        public virtual void Add(CheckBoxTreeItemModel item)
        {
            base.Add(item);
            UpdateStateFromChildren(item.CheckState);
        }

        public virtual void Insert(int index, CheckBoxTreeItemModel item)
        {
            base.Insert(index, item);
            UpdateStateFromChildren(item.CheckState);
        }

        /// <summary>
        /// Stops at the first child that differs. For children true, true, false and newState true,
        /// the node becomes null. With no children, it takes newState. The parent receives
        /// newState, not this node's resulting value.
        /// </summary>
        public void UpdateStateFromChildren(bool? newState)
        {
            bool mixed = false;
            foreach (CheckBoxTreeItemModel item in Items)
            {
                if (item.CheckState != newState)
                {
                    mixed = true;
                    break;
                }
            }
            SetCheckStateAndNotify((!mixed) ? newState : (bool?)null);
            if (ParentNode != null)
                ((CheckBoxTreeItemModel)ParentNode).UpdateStateFromChildren(newState);
        }
        /// <summary>
        /// Sets each descendant depth-first without the setter, so no upward pass runs per child.
        /// </summary>
        public void SetChildrenState(bool? newState)
        {
            foreach (CheckBoxTreeItemModel item in items)
            {
                item.SetCheckStateAndNotify(newState);
                item.SetChildrenState(newState);
            }
        }

        public override System.Windows.FrameworkElement ProvideRoamingControl()
        {
            return null;
        }

        public bool IsChecked() => _checkState == true;

        /// <summary>
        /// Only a real change acts: descendants first, then ancestors, then the notification.
        /// </summary>
        public bool? CheckState
        {
            get => _checkState;
            set
            {
                if (_checkState != value)
                {
                    _checkState = value;
                    SetChildrenState(value);
                    if (ParentNode != null)
                        ((CheckBoxTreeItemModel)ParentNode).UpdateStateFromChildren(value);
                    NotifyPropertyChanged("CheckState");
                }
            }
        }

        public override TreeItemType Type() => TreeItemType.checkBoxItem;
    }
}
