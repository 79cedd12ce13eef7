/*
 * Base view model for nodes of the document-template tree. Each node holds display state and an
 * observable list of child nodes, which is shown through a filterable ListCollectionView.
 * Subclasses supply Id and Filtration. Add wires a child into the hierarchy by re-basing the
 * indentation of its whole subtree on this node, and FindItemForSelect walks the subtree by Id,
 * expanding the path to the match. Setters notify only on a real change, except CollectionView,
 * which always notifies.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.Utils;

namespace GuiElements.Trees.DocTemplateTree
{
	public abstract class BaseItemModel : BaseModel
	{
		/// <summary>
		/// Shared by every node of every subclass; each read returns the current value and then
		/// increments it, so the first read yields 0 and the next 1.
		/// </summary>
		private static int _uidCounter;
		public static int UidCounter => _uidCounter++;

		public ItemType ItemType { get; set; }

		public string Header
		{
			get { return _header; }
			set
			{
				if (_header != value)
				{
					_header = value;
					NotifyPropertyChanged("Header");
				}
			}
		}
		public string Icon
		{
			get { return _icon; }
			set
			{
				if (value != _icon)
				{
					_icon = value;
					NotifyPropertyChanged("Icon");
				}
			}
		}
		public FontFamily IconFont
		{
			// Falls back to a new default FontFamily whenever the stored font's path fails
			// AppFontsFamilyUtil.IsValidFontFamilyPath.
			get { return AppFontsFamilyUtil.IsValidFontFamilyPath(_iconFont) ? _iconFont : new FontFamily(); }
			set
			{
				// Null fonts, fonts equal to the current one and fonts with an empty Source are
				// ignored.
				if (value != null && !_iconFont.Equals(value) && !string.IsNullOrEmpty(value.Source))
				{
					_iconFont = value;
					NotifyPropertyChanged("IconFont");
				}
			}
		}

		public abstract string Id { get; }

		public virtual bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				if (_isExpanded != value)
				{
					_isExpanded = value;
					NotifyPropertyChanged("IsExpanded");
				}
			}
		}

		public virtual Thickness Indentation
		{
			get { return _indentation; }
			set
			{
				if (value != _indentation)
				{
					_indentation = value;
					NotifyPropertyChanged("Indentation");
				}
			}
		}

		public bool IsFavorite
		{
			get { return _isFavorite; }
			set
			{
				if (value != _isFavorite)
				{
					_isFavorite = value;
					// The favorites registry is updated before the change is announced; the cast
					// yields null for nodes that are not TemplateItemModel.
					TreeModel.Instance.UpdateFavoriteNode(this as TemplateItemModel);
					NotifyPropertyChanged("IsFavorite");
				}
			}
		}

		public string SearchSelection
		{
			get { return _searchSelection; }
			set
			{
				if (value != _searchSelection)
				{
					_searchSelection = value;
					NotifyPropertyChanged("SearchSelection");
				}
			}
		}

		public bool IsInaccessible
		{
			get { return _isInaccessible; }
			set
			{
				if (_isInaccessible != value)
				{
					_isInaccessible = value;
					NotifyPropertyChanged("IsInaccessible");
				}
			}
		}

		public bool AllowDelete
		{
			get { return _allowDelete; }
			set
			{
				if (_allowDelete != value)
				{
					_allowDelete = value;
					NotifyPropertyChanged("AllowDelete");
				}
			}
		}

		public ObservableCollection<BaseItemModel> Items
		{
			get { return _items; }
		}

		public ListCollectionView CollectionView
		{
			get { return _collectionView; }
			set
			{
				_collectionView = value;
				NotifyPropertyChanged("CollectionView");
			}
		}
		
		public string Uid
		{
			get { return _uid; }
			set
			{
				if (_uid != value)
				{
					_uid = value;
					NotifyPropertyChanged("Uid");
				}
			}
		}
		private string _searchSelection;
		private bool _isFavorite;
		private bool _isInaccessible;
		private bool _allowDelete;
		private ListCollectionView _collectionView;
		private string _header = string.Empty;
		private string _icon = string.Empty;
		/// <summary>
		/// Field initializers read application resources, so a node can only be built while
		/// Application.Current holds IndentationIncrement as a double; the unboxing cast throws
		/// otherwise.
		/// </summary>
		private readonly double _indentationIncrement = (double)Application.Current.Resources["IndentationIncrement"];
		private string _uid = string.Empty;
		private FontFamily _iconFont = Application.Current.Resources["GlyphDefaultFont"] as FontFamily;
		private ObservableCollection<BaseItemModel> _items = new ObservableCollection<BaseItemModel>();
		private Thickness _indentation = new Thickness(0);
		private bool _isExpanded;

		public BaseItemModel()
		{
			// Subclasses set this view's Filter in Filtration to hide children without removing
			// them from Items.
			CollectionView = CollectionViewSource.GetDefaultView(Items) as ListCollectionView;
		}

		public abstract bool Filtration(string searchQuery, System.Collections.Generic.List<string> templateTypes);

		/// <summary>
		/// Null is ignored, and in test mode the child gets a Uid such as |Item0|. The child's
		/// indentation is reset to this node's and then offset recursively: with this node at Left
		/// 20 and an increment of 10, the child ends at 30 and its existing children at 40.
		/// </summary>
		public virtual void Add(BaseItemModel item)
		{
			if (item == null)
			{
				return;
			}
			if (GuiSettings.ProductInfo.IsTestMode)
			{
				item.Uid = string.Format("|Item{0}|", UidCounter);
			}
			_items.Add(item);
			item.Indentation = _indentation;
			item.OffsetIndentation(_indentationIncrement);
		}

		public void Remove(BaseItemModel item)
		{
			_items.Remove(item);
		}

		public void Clear()
		{
			_items.Clear();
		}

		public virtual void FillContextMenu(System.Collections.Generic.List<GuiElements.Common.Models.MenuItem> menu)
		{
		}

		/// <summary>
		/// Each descendant is pinned one offset deeper than its parent, so the subtree keeps a
		/// uniform step whatever indentation it had before.
		/// </summary>
		private void OffsetIndentation(double offset)
		{
			Indentation = new Thickness(_indentation.Left + offset, 0, 0, 0);
			foreach (BaseItemModel item in _items)
			{
				item.Indentation = Indentation;
				item.OffsetIndentation(offset);
			}
		}

		/// <summary>
		/// Direct children are matched first by ordinal Id, then each child's subtree in order. For
		/// root, A, B, C, a search from root for C expands root, A and B, but not C itself. Returns
		/// null when nothing matches.
		/// </summary>
		public BaseItemModel FindItemForSelect(string templateId)
		{
			var found =
				Items.Where(n => string.CompareOrdinal(n.Id, templateId) == 0).
					FirstOrDefault();

			if (found == null && Items.Count > 0)
			{
				foreach (var item in Items)
				{
					found = item.FindItemForSelect(templateId);
					if (found != null)
					{
						IsExpanded = true;
						item.IsExpanded = true;
						break;
					}
				}
			}
			return found;
		}
	}
}
