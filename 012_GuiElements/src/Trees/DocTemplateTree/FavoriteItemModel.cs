/*
 * Favorites folder, created expanded, that holds the same template node instances as the tree,
 * kept unique by Id. AddFavorite and Insert bypass Add, so indentation and test Uids are left
 * untouched; Move reorders entries.
 */
using System.Linq;

namespace GuiElements.Trees.DocTemplateTree
{
	public class FavoriteItemModel : BaseItemModel
	{

		public FavoriteItemModel()
		{
			IsExpanded = true;
            ItemType = ItemType.Favorites;
		}

		public override string Id
		{
			get { return "FavoriteItemModel"; }
		}

		public void AddFavorite(TemplateItemModel item)
		{
			if (item == null)
			{
				return;
			}
			if (!Contains(item.Id))
			{
				Items.Add(item);
			}
		}

		public void RemoveFavorite(TemplateItemModel item)
		{
			if (item == null)
			{
				return;
			}
			if (Contains(item.Id))
			{
				Items.Remove(item);
			}
		}

		public bool Contains(string configId)
		{
			return Items.OfType<TemplateItemModel>().FirstOrDefault(n => n.Id == configId) != null;
		}

		public override bool Filtration(string searchQuery, System.Collections.Generic.List<string> templateTypes)
		{
			if (Items.Count > 0)
			{
				CollectionView.Filter = n => (n as BaseItemModel).Filtration(searchQuery, templateTypes);
				// Unlike directories, expansion follows the filter result even for an empty query.
				IsExpanded = CollectionView.Count > 0;
			}
			return CollectionView.Count != 0;
		}

		public void Move(int oldIndex, int newIndex)
		{
			Items.Move(oldIndex, newIndex);
		}

		public void Insert(int index, object obj)
		{
			var item = obj as TemplateItemModel;
			// An index equal to Count is accepted and appends.
			if (item == null || index < 0 || index > Items.Count)
			{
				return;
			}
			Items.Insert(index, item);
		}
	}
}
