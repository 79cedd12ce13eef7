/*
 * Holds one collapsible group of panel items, possibly nested inside another group, and keeps the
 * group's own visibility in step with its children. Add subscribes to each non-separator item's
 * PropertyChanged, so a child's Visibility change re-runs the separator pass and the group
 * visibility check. Clear tears the tree down from the bottom: it unhooks handlers, clears nested
 * groups recursively and flags destroyable items. The copy-state methods work with
 * PropertyControlModel: a child's state change calls back into its ParentGroup, which recounts its
 * children into a three-valued group state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using GuiElements.ApplicationModels;
using GuiElements.Commands;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// The group starts Collapsed and becomes Visible only once a visible child is added or a child
    /// turns visible.
    /// </summary>
    public class GroupModel : GroupsPanelItemModel
    {
        private readonly ObservableCollection<GroupsPanelItemModel> _items;
        private bool _isSubGroup;
        private bool _isLastGroup;
        private bool _isExpanding;
        private bool _isExpanded;
        private CommandParams _commandParams;
        private bool? _copyingPropertyState;
        private bool _isDlgButtonAvailable;
        private GroupModel _parentGroup;

        /// <summary>
        /// The dialog button flag starts true here, but IsDlgButtonAvailable still needs a Command
        /// whose WParam is non-zero.
        /// </summary>
        public GroupModel(uint groupId, bool isExpanding)
        {
            Id = groupId;
            Visibility = Visibility.Collapsed;
            _items = new ObservableCollection<GroupsPanelItemModel>();
            _isExpanding = isExpanding;
            _isExpanded = true;
            _isDlgButtonAvailable = true;
        }

        /// <summary>
        /// This constructor leaves _isDlgButtonAvailable false, so IsDlgButtonAvailable reports
        /// false until the setter enables it.
        /// </summary>
        public GroupModel()
        {
            _items = new ObservableCollection<GroupsPanelItemModel>();
            _isExpanding = true;
            _isExpanded = true;
            Visibility = Visibility.Collapsed;
        }

        public sealed override uint Id
        {
            get => base.Id;
            set => base.Id = value;
        }

        /// <summary>
        /// Three-valued summary of the children: true or false when they agree, null when they are
        /// mixed; UpdateGroupCopyPropertyState recomputes it.
        /// </summary>
        public bool? CopyingPropertyState
        {
            get => _copyingPropertyState;
            set
            {
                if (_copyingPropertyState != value)
                {
                    _copyingPropertyState = value;
                    NotifyPropertyChanged(nameof(CopyingPropertyState));
                }
            }
        }

        public GroupItemsTypeEnum GroupItemsType { get; set; }

        public ObservableCollection<GroupsPanelItemModel> Items => _items;

        public bool IsSubGroup
        {
            get => _isSubGroup;
            set => _isSubGroup = value;
        }

        public bool IsLastGroup
        {
            get => _isLastGroup;
            set
            {
                if (_isLastGroup != value)
                {
                    _isLastGroup = value;
                    NotifyPropertyChanged(nameof(IsLastGroup));
                }
            }
        }

        public bool IsExpanding
        {
            get => _isExpanding;
            set => _isExpanding = value;
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    NotifyPropertyChanged(nameof(IsExpanded));
                }
            }
        }

        public GroupModel ParentGroup
        {
            get => _parentGroup;
            set => _parentGroup = value;
        }

        public CommandParams Command
        {
            get => _commandParams;
            set => _commandParams = value;
        }

        public bool IsDlgButtonAvailable
        {
            // Assigning Command raises no notification, so a binding to this property refreshes
            // only when the flag itself changes.
            get => _isDlgButtonAvailable && _commandParams != null && _commandParams.WParam != 0;
            set
            {
                if (_isDlgButtonAvailable != value)
                {
                    _isDlgButtonAvailable = value;
                    NotifyPropertyChanged(nameof(IsDlgButtonAvailable));
                }
            }
        }

        public sealed override Visibility Visibility
        {
            get => base.Visibility;
            set => base.Visibility = value;
        }

        /// <summary>
        /// Separators are not subscribed, so the visibility changes SpotRedundantSeparators makes
        /// to them are not routed back into DetermineGroupVisibility.
        /// </summary>
        public void Add(GroupsPanelItemModel item)
        {
            if (!(item is ParamInvisibleSeparatorModel))
            {
                item.PropertyChanged += Item_PropertyChanged;
            }

            _items.Add(item);

            DetermineGroupVisibility(item);
        }

        /// <summary>
        /// Unsubscribes only items that are present; the group's own visibility and separators are
        /// not recomputed after removal.
        /// </summary>
        public void Remove(GroupsPanelItemModel item)
        {
            if (_items.Contains(item))
            {
                item.PropertyChanged -= Item_PropertyChanged;
                _items.Remove(item);
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt never shifts an index the loop has still to visit; the
        /// group's own Visibility is left as it was.
        /// </summary>
        public void Clear()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                _items[i].PropertyChanged -= Item_PropertyChanged;

                GroupModel groupModel = _items[i] as GroupModel;
                if (groupModel != null)
                {
                    // Nested groups are emptied first, so handlers deeper in the tree are detached
                    // as well.
                    groupModel.Clear();
                }
                else
                {
                    ParamSlideBoxModel paramSlideBoxModel = _items[i] as ParamSlideBoxModel;
                    if (paramSlideBoxModel != null)
                    {
                        paramSlideBoxModel.Destroyed = true;
                    }

                    ParamUserWindowModel paramUserWindowModel = _items[i] as ParamUserWindowModel;
                    if (paramUserWindowModel != null)
                    {
                        paramUserWindowModel.Destroyed = true;
                    }
                }

                _items.RemoveAt(i);
            }
        }

        /// <summary>
        /// Nested groups receive the options through their own override, so the options reach every
        /// level of the tree.
        /// </summary>
        public override void ApplySysOptions(UISysOptions options)
        {
            foreach (GroupsPanelItemModel item in Items)
            {
                item.ApplySysOptions(options);
            }
        }

        /// <summary>
        /// Pre-order walk: this group first, then each nested group's subtree in item order; it is
        /// lazy and reflects the items at enumeration time.
        /// </summary>
        internal IEnumerable<GroupModel> Groups => new[] { this }.Concat(_items.OfType<GroupModel>().SelectMany(n => n.Groups));

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Visibility changes matter here; every other property change of a child is
            // ignored.
            if (string.CompareOrdinal(e.PropertyName, nameof(Visibility)) == 0)
            {
                GroupsPanelItemModel item = sender as GroupsPanelItemModel;
                DetermineGroupVisibility(item);
            }
        }

        /// <summary>
        /// Separators are refreshed first, so the All check below sees their updated visibility. A
        /// visible item always shows the group, while a hidden item collapses it only if every
        /// child, separators included, is now Collapsed.
        /// </summary>
        private void DetermineGroupVisibility(GroupsPanelItemModel item)
        {
            if (item != null)
            {
                SpotRedundantSeparators();

                if (item.Visibility == Visibility.Visible)
                {
                    Visibility = Visibility.Visible;
                }
                else if (_items.All(n => n.Visibility == Visibility.Collapsed))
                {
                    Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// A separator is shown only when a visible non-separator item appears since the previous
        /// separator or the start, and the last separator is collapsed when nothing visible follows
        /// it. Example: [A visible, S1, S2, B visible, S3] gives S1 Visible, S2 Collapsed (nothing
        /// visible since S1) and S3 Collapsed (trailing).
        /// </summary>
        private void SpotRedundantSeparators()
        {
            Visibility visibility = Visibility.Collapsed;
            GroupsPanelItemModel separator = null;

            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i] is ParamInvisibleSeparatorModel)
                {
                    _items[i].Visibility = visibility;
                    visibility = Visibility.Collapsed;
                    separator = _items[i];
                }
                else if (_items[i].Visibility == Visibility.Visible)
                {
                    visibility = Visibility.Visible;
                    separator = null;
                }
            }

            if (separator != null)
            {
                separator.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only PropertyControlModel children are counted, but true_count is compared with the
        /// count of all items. Example: three items with two true and one false give null, and all
        /// false give false. An empty group gives true, because 0 equals 0.
        /// </summary>
        public void UpdateGroupCopyPropertyState()
        {
            uint true_count = 0;
            uint null_count = 0;

            foreach (GroupsPanelItemModel item in _items)
            {
                if (item is PropertyControlModel property)
                {
                    if (property.CopyingPropertyState == true) { true_count++; }
                    if (property.CopyingPropertyState is null) { null_count++; }
                }
            }

            if (true_count == _items.Count)
            {
                CopyingPropertyState = true;
            }
            else if ((true_count == 0) && (null_count == 0))
            {
                CopyingPropertyState = false;
            }
            else
            {
                CopyingPropertyState = null;
            }
        }

        /// <summary>
        /// Only PropertyControlModel children receive the state; nested groups are skipped. Each
        /// changed child calls back into its ParentGroup, which recomputes this group's state.
        /// </summary>
        public void UpdateItemsCopyPropertyState(bool? state)
        {
            foreach (GroupsPanelItemModel item in _items)
            {
                (item as PropertyControlModel)?.UpdateItemsCopyPropertyState(state);
            }
        }
    }
}
