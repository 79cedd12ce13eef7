/*
 * TreeView that picks container types per model, takes over some navigation keys and coordinates
 * scrolling with its items through LockBringIntoView. Receiving keyboard focus sets the lock, and
 * a VerticalTreeItem swallows the next bring-into-view request, so focusing an item does not
 * scroll. BringIntoView(model) clears the lock before scrolling, so explicit requests go through.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.ApplicationModels;

namespace GuiElements.Trees
{
	public class VerticalTree : TreeView
	{
		/// <summary>
		/// Видимость скроллбара
		/// </summary>
		public static readonly DependencyProperty IsVerticalScrollBarVisibleProperty = DependencyProperty.Register("IsVerticalScrollBarVisible", typeof(bool), typeof(VerticalTree), new PropertyMetadata(false));
		public bool IsVerticalScrollBarVisible
		{
			get { return (bool)GetValue(IsVerticalScrollBarVisibleProperty); }
			set { SetValue(IsVerticalScrollBarVisibleProperty, value); }
		}

		static VerticalTree()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(VerticalTree),	new FrameworkPropertyMetadata(typeof(VerticalTree)));
		}

		public VerticalTree()
		{
		}

		protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnPreviewGotKeyboardFocus(e);

			LockBringIntoView = true;
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);

			switch(e.Key)
			{
				// Home selects the top visible node; the key stays unhandled when DataContext is
				// not a BaseTreeModel.
				case Key.Home:
					{
						var viewModel = DataContext as BaseTreeModel;
						if (viewModel != null)
						{
							e.Handled = true;

							var node = viewModel.GetTopVisibleNode();
							if (node != null)
							{
								node.SetIsSelected(true, true);
							}
						}

						break;
					}

				// PageUp and PageDown are marked handled with no action, which stops the default
				// TreeView paging.
				case Key.PageUp:
					{
						e.Handled = true;
						break;
					}

				case Key.PageDown:
					{
						e.Handled = true;
						break;
					}
			}
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			// Top-level containers are LicenceTreeItem when the VerticalTreeModel template type is
			// Licence, otherwise VerticalTreeItem.
			var viewModel = DataContext as VerticalTreeModel;
			if (viewModel != null && viewModel.TemplateType == VerticalTreeModel.TemplateTypeEnum.Licence) {
				return new LicenceTreeItem();
			}
			else
			{
				return new VerticalTreeItem();
			}
		}

		/// <summary>
		/// Отобразить выбранный элемент модели в видимой области
		/// </summary>
		/// <param name="nodeModel"></param>
		/// <returns></returns>
		public bool BringIntoView(VerticalTreeItemModel nodeModel)
		{
			if (nodeModel == null)
				return false;

			// Only generated containers can be found. The search descends depth-first through
			// children whose containers exist, and returns false when the node has none, for
			// example under a branch whose containers were never generated.
			var container = ItemContainerGenerator.ContainerFromItem(nodeModel) as VerticalTreeItem;

			if (container == null)
			{
				foreach (VerticalTreeItemModel branchModel in Items)
				{
					var item = ItemContainerGenerator.ContainerFromItem(branchModel) as VerticalTreeItem;
					if (item == null) continue;

					container = GetContainerFromItem(item, nodeModel);
					if (container != null)
						break;
				}
			}

			if (container != null)
			{
				LockBringIntoView = false;
				container?.BringIntoView();
			}

			return (container != null);
		}

		/// <summary>
		/// Получить контейнер элемента дерева для модели элемента дерева
		/// </summary>
		/// <param name="root">Корень, для которого ведется поиск</param>
		/// <param name="nodeModel">Модель, для которой необходимо найти контейнер</param>
		/// <returns></returns>
		private VerticalTreeItem GetContainerFromItem(VerticalTreeItem root, VerticalTreeItemModel nodeModel)
		{
			// Same lookup one level down, recursing through child containers that exist.
			var container = root.ItemContainerGenerator.ContainerFromItem(nodeModel) as VerticalTreeItem;

			if (container == null)
			{
				foreach (VerticalTreeItemModel branchModel in root.Items)
				{
					var item = root.ItemContainerGenerator.ContainerFromItem(branchModel) as VerticalTreeItem;
					if (item == null) continue;

					container = GetContainerFromItem(item, nodeModel);
					if (container != null)
						break;
				}
			}

			return container;
		}

		public bool LockBringIntoView { get; set; }
	}
}
