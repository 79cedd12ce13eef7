/*
 * Adds multi-selection to a WPF tree by tracking an IsAccented flag on each
 * MultiselectTreeViewItem, separately from the single TreeView selection. Keyboard Up/Down and
 * mouse-up clicks choose between single, Ctrl-toggle and Shift-range selection, with ranges taken
 * between SelectionAnchorIndex and the target item's Index over the visible containers in display
 * order. Index is only read by this class, so it must be assigned from outside. Each completed
 * selection calls OnMultiSelectChanged.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.Trees
{
	public class MultiselectTreeViewItem : TreeViewItem
	{
		public int Index
		{
			set
            {
				SetValue(IndexProperty, value);
            }
			get
            {
				return (int)GetValue(IndexProperty);
            }
		}

		public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(MultiselectTreeViewItem));
		public static readonly DependencyProperty IsAccentedProperty = DependencyProperty.Register("IsAccented", typeof(bool), typeof(MultiselectTreeViewItem));

		public bool IsAccented
		{
			set
			{
				SetValue(IsAccentedProperty, value);
			}
			get
			{
				return (bool)GetValue(IsAccentedProperty);
			}
		}

		protected override void OnCollapsed(System.Windows.RoutedEventArgs e)
		{
			base.OnCollapsed(e);
		}
	}

    public class MultiselectTreeView : TreeView
    {
        public MultiselectTreeView()
            : base()
        {
        }

		public int SelectionAnchorIndex
        {
			get;
			set;
        }

		public int SelectedItemIndex
        {
			get;
			set;
        }

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Multiply)
			{
				// Rudimentary method of bypassing the need to manhandle the tree's auto-
				// expansion behavior when using an asterisk or the keypad asterisk.
				return;
			}
			base.OnKeyDown(e);

			if (e.OriginalSource is MultiselectTreeViewItem item)
			{
				MultiselectTreeViewItem nextItem = null;

				// base.OnKeyDown has already run; Up and Down are then marked handled, and the
				// move is done here over visible containers. With a modifier state other than none
				// or exactly Shift, such as Ctrl or Ctrl+Shift, the key is still handled but focus
				// does not move.
				switch (e.Key)
				{
					case Key.Up:
						nextItem = GetOffsetItem(item, -1);
						e.Handled = true;
						break;
					case Key.Down:
						nextItem = GetOffsetItem(item, 1);
						e.Handled = true;
						break;
				}

				if (nextItem != null)
				{
					switch (Keyboard.Modifiers)
					{
						case ModifierKeys.None:
							Keyboard.Focus(nextItem);
							SingleSelectItem(nextItem);
							break;
						case ModifierKeys.Shift:
							Keyboard.Focus(nextItem);
							ShiftSelectItems(nextItem);
							break;
					}
				}
			}
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);

			// Ctrl toggles and Shift extends regardless of which of the two buttons was released;
			// without either, a left click single-selects.
			if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right)
			{
				if (GuiUtils.VisualTreeHelper.GetParent<MultiselectTreeViewItem>(e.OriginalSource as System.Windows.DependencyObject) is MultiselectTreeViewItem treeViewItem)
				{
					switch (Keyboard.Modifiers)
					{
						case ModifierKeys.Control:
							CtrlSelectItems(treeViewItem);
							return;
						case ModifierKeys.Shift:
							ShiftSelectItems(treeViewItem);
							return;
					}

					if (e.ChangedButton == MouseButton.Left)
					{
						SingleSelectItem(treeViewItem);
					}
					else if (e.ChangedButton == MouseButton.Right)
					{
						// Don't deselect other items on "right-click" if this is already selected.
						if (treeViewItem.IsAccented == false)
						{
							SingleSelectItem(treeViewItem);
						}
					}
				}
			}
		}

		/// <summary>
		/// Empty hook called after each completed selection change; derived trees can override it
		/// to react to the accented set.
		/// </summary>
		protected virtual void OnMultiSelectChanged()
        {

        }

		private void SingleSelectItem(MultiselectTreeViewItem treeViewItem)
        {
			DeselectAll();
			treeViewItem.IsAccented = true;
			treeViewItem.IsSelected = true;
			// The item becomes both the current item and the anchor for later Shift ranges.
			SelectedItemIndex = SelectionAnchorIndex = treeViewItem.Index;

			OnMultiSelectChanged();
		}

		private void CtrlSelectItems(MultiselectTreeViewItem treeViewItem)
        {
			// Toggles only this item's accent; the item still becomes the TreeView's selected item
			// and the new anchor, even when the toggle turns it off.
			treeViewItem.IsAccented = !treeViewItem.IsAccented;
			treeViewItem.IsSelected = true;
			SelectedItemIndex = SelectionAnchorIndex = treeViewItem.Index;

			OnMultiSelectChanged();
		}

		private void ShiftSelectItems(MultiselectTreeViewItem treeViewItem)
		{
			IList<MultiselectTreeViewItem> items = GetItems(this, true);
			int newItemIndex = treeViewItem.Index;
			int anchorIndex = SelectionAnchorIndex;

			// -1 is treated as an unset Index.
			if (newItemIndex == -1)
			{
				// Item index is not set. Nothing to do.
				return;
			}

			treeViewItem.IsSelected = true;
			SelectedItemIndex = newItemIndex;

			// Shift on the anchor itself collapses the selection to that one item. A range does
			// not move the anchor, so successive Shift selections all extend from the same anchor.
			if (newItemIndex == anchorIndex)
			{
				SingleSelectItem(treeViewItem);
			}
			else
			{
				bool firstFound = false;
				DeselectAll();
				// Walks visible items in display order: the first endpoint found turns accenting
				// on, and the second is accented and ends the walk, so direction does not matter.
				// Example: anchor 5, new 2, visible Index order 0..6; hitting 2 starts, 3 and 4
				// are accented, and hitting 5 accents it and breaks, giving 2..5. If the anchor's
				// item is not visible, accenting runs from the new item to the end of the list.
				foreach (MultiselectTreeViewItem pair in items)
				{
					// Select the range of tree view items between anchor index and the new item index.
					if (pair.Index == newItemIndex || pair.Index == anchorIndex)
					{
						firstFound = !firstFound;
						pair.IsAccented = true;
						if (firstFound)
						{
							continue;
						}
						break;
					}
					else if (firstFound)
					{
						pair.IsAccented = true;
					}
				}
			}

			OnMultiSelectChanged();
		}

		private IList<MultiselectTreeViewItem> DeselectAll()
		{
			// Clears accents on every generated container, including ones inside collapsed
			// parents, not only the visible ones.
			IList<MultiselectTreeViewItem> items = GetItems(this);
			foreach (MultiselectTreeViewItem item in items)
			{
				item.IsAccented = false;
			}
			return items;
		}

		private MultiselectTreeViewItem GetOffsetItem(MultiselectTreeViewItem item, int offset)
		{
			if (item != null)
			{
				IList<MultiselectTreeViewItem> items = GetItems(this, true);
				// The position in the flattened visible list is used, not Index. Example: the
				// first item with offset -1 gives -1, so null is returned and focus stays.
				int index = items.IndexOf(item);
				if (index >= 0)
				{
					int offsetIndex = index + offset;
					if (offsetIndex >= 0 && offsetIndex < items.Count)
					{
						return items[offsetIndex];
					}
				}
			}
			return null;
		}

		private IList<MultiselectTreeViewItem> GetItems(System.Windows.Controls.ItemsControl itemsControl, bool onlyVisible = false)
		{
			// Pre-order and depth-first: each container is followed by its descendants. Items
			// without a generated container are skipped, and with onlyVisible an invisible
			// container is skipped along with its whole subtree.
			List<MultiselectTreeViewItem> allItems = new List<MultiselectTreeViewItem>();
			if (itemsControl != null)
			{
				for (int i = 0; i < itemsControl.Items.Count; i++)
				{
					if (itemsControl.ItemContainerGenerator.ContainerFromIndex(i) is MultiselectTreeViewItem treeViewItem)
					{
						if (!onlyVisible || treeViewItem.IsVisible)
						{
							allItems.Add(treeViewItem);
							allItems.AddRange(GetItems(treeViewItem, onlyVisible));
						}
					}
				}
			}
			return allItems;
		}
    }
}
