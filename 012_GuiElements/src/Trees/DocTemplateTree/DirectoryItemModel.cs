/*
 * Directory node of the template tree whose Id is its Path. Its expansion state is mirrored into
 * the shared TreeModel.ExpandedNodesList, so a rebuilt node with the same path reopens. Add links
 * child directories back through Parent and flags template children, and that flag climbs through
 * the ancestor directories.
 */
using System.Collections.Generic;
using GuiElements.ApplicationModels;

namespace GuiElements.Trees.DocTemplateTree
{
	public class DirectoryItemModel : BaseItemModel 
	{
		public DirectoryItemModel(string header, string path) 
		{
			Header = header;
			Path = path;
            ItemType = ItemType.Directory;
			// Path must be set first, because the overridden setter adds or removes Path in the
			// shared list.
			IsExpanded = TreeModel.ExpandedNodesList.Contains(path);
		}

		public override string Id
		{
			get { return Path; }
		}

		public BaseItemModel Parent { get; set; }
		public string Path { get; set; }
	    
		public override bool IsExpanded 
		{
			get { return base.IsExpanded; }
			set 
			{
				base.IsExpanded = value;
				if (value)
				{
					if (!TreeModel.ExpandedNodesList.Contains(Path))
					{
						TreeModel.ExpandedNodesList.Add(Path);
					}
				}
				else
				{
					TreeModel.ExpandedNodesList.Remove(Path);
				}
			}
		}

		private bool _containsTemplateInHierarchy;
		public bool ContainsTemplateInHierarchy 
		{
			get { return _containsTemplateInHierarchy; }
			set
			{
				if (_containsTemplateInHierarchy != value)
				{
					_containsTemplateInHierarchy = value;
					// Only a change propagates, so the climb stops at a non-directory parent or at
					// an ancestor already flagged.
					if (Parent != null && Parent.ItemType == ItemType.Directory)
					{
						((DirectoryItemModel)Parent).ContainsTemplateInHierarchy = true;
					}
				}
			}
		}

		public override void Add(BaseItemModel item)
		{
			base.Add(item);
            if (item.ItemType == ItemType.Directory)
            {
                ((DirectoryItemModel)item).Parent = this;
            }
			if (item.ItemType == ItemType.Template)
			{
				ContainsTemplateInHierarchy = true;
			}
		}

		public override bool Filtration(string searchQuery, List<string> templateTypes)
		{
			if (Items.Count > 0)
			{
				// Each child decides its own visibility, so the filter recurses through the
				// subtree; with an empty query expansion is left alone.
				CollectionView.Filter = n => (n as BaseItemModel).Filtration(searchQuery, templateTypes);
				if (!string.IsNullOrEmpty(searchQuery))
				{
					IsExpanded = CollectionView.Count > 0;
				}
			}
			// A directory with no children always reports false, since its view is empty.
			return CollectionView.Count != 0;
		}

		public void UnfavoriteAllNodes()
		{
			foreach (var item in Items)
			{
				var template = item as TemplateItemModel;
				if (template != null)
				{
					if (template.IsFavorite)
					{
						template.IsFavorite = false;
					}
				}
				else
				{
					var directory = item as DirectoryItemModel;
					if (directory != null)
					{
						directory.UnfavoriteAllNodes();
					}
				}
			}
		}
	}
}
