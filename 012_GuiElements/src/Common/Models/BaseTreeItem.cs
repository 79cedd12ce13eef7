/*
 * Models one node of a bindable tree. The node holds its children in an observable collection and
 * tracks expansion, selection, header visibility and left indentation. Selection goes through the
 * shared BaseTreeModel, which records the current and previous selected node, so selecting one
 * node through SetIsSelected deselects the one before it. Add and Insert give a child its parent
 * link, its indentation and the BasisModel, which passes down through the child's subtree.
 * ItemsSource hides the children of a collapsed node, and the lower/higher node walks follow the
 * tree in displayed order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GuiElements.ApplicationModels;
using GuiElements.Common.Types;

namespace GuiElements.Common.Models
{
	public class BaseTreeItem : BaseModel
	{
		private Thickness _indentation;
		private bool _isHeaderVisible;
		protected readonly ObservableCollection<BaseTreeItem> items;
		protected readonly double indentationIncrement;
		protected BaseTreeItem parentNode;
		private bool _isSelected;
		private BaseTreeModel _basisModel;
		private string _header;
		private SearchTreeToken _searchToken;
		private bool _isExpanded;
		private bool _isItemsHolder;
		private string _icon;
		private FontFamily _iconFont;
		private IntPtr _nodeData;

		public bool SuppressNodeSelectedEvent;

		/// <summary>
		/// Optional callback that GetAccentedNodesCount calls with NodeData; when it is unset, the
		/// count is 1.
		/// </summary>
		public TreeAccentedNodesCountHandler GetTreeAccentedNodesCount;

		public string HeaderBeforeEdit;
		/// <summary>
		/// While true, the Header setter ignores every new value.
		/// </summary>
		internal bool IsEditMode;

		private bool _notifyBadSelection;
		
		private string _superUid;

		public BaseTreeItem()
		{
			_indentation = new Thickness(0.0);
			_isHeaderVisible = true;
			parentNode = null;
			items = new ObservableCollection<BaseTreeItem>();

			// These lookups need a running WPF Application whose resources define these keys.
			_iconFont = Application.Current.Resources["GlyphDefaultFont"] as FontFamily;
			_icon = Application.Current.Resources["DefaultIcon"] as string;
			_nodeData = new IntPtr(0);

			// The unboxing cast throws if IndentationIncrement is absent or is not a double.
			indentationIncrement = (double)Application.Current.Resources["IndentationIncrement"];
			// Header is still null here, so the token starts with no text until Header is first
			// set.
			_searchToken = new SearchTreeToken
			{
				Text = Header,
				IconSymbol = Icon,
				IntrinsicModel = this
			};
			_notifyBadSelection = false;

			IconBrush = IconBrushEnum.Undefined;
			_superUid = string.Empty;
		}

		public IntPtr NodeData
		{
			get => _nodeData;
			set => _nodeData = value;
		}

		public override string ToString()
		{
			return Header;
		}

		public string Header
		{
			get => _header;
			set
			{
				// Edits are dropped during edit mode, and the search token's Header is kept in
				// step with the node's header.
				if (_header != value && !IsEditMode)
				{
					_header = value;
					if (_searchToken != null)
					{
						_searchToken.Header = _header;
					}
					NotifyPropertyChanged("Header");
				}
			}
		}

		public string Icon
		{
			get => _icon;
			set
			{
				if (value != _icon)
				{
					_icon = value;
					if (_searchToken != null)
					{
						_searchToken.IconSymbol = _icon;
					}
					NotifyPropertyChanged("Icon");
				}
			}
		}

		public FontFamily IconFont
		{
			get => _iconFont;
			set
			{
				if (value != _iconFont)
				{
					_iconFont = value;
					NotifyPropertyChanged("IconFont");
				}
			}
		}

		public IconBrushEnum IconBrush { get; set; }

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				// The public setter passes true, so while IsSelected is being notified, listeners
				// see SuppressNodeSelectedEvent set.
				SetIsSelected(value, true);
			}
		}

		/// <summary>
		/// Returns without doing anything if there is no BasisModel, or if asked to select a node
		/// whose header is hidden. Selecting happens only when the model AllowsSelection, but
		/// deselecting always passes that check. Deselecting the current node moves it into
		/// PreviouslySelectedNode. Selecting first deselects the model's current node, using the
		/// same suppression flag.
		/// </summary>
		internal void SetIsSelected(bool value, bool suppressNodeSelectedEvent = false)
		{
			if (_basisModel == null || !IsHeaderVisible && value)
			{
				return;
			}
			if (_basisModel.AllowsSelection || !value)
			{
				if (_basisModel.CurrentlySelectedNode == this && !value)
				{
					_basisModel.PreviouslySelectedNode = _basisModel.CurrentlySelectedNode;
					_basisModel.CurrentlySelectedNode = null;
					
					_isSelected = value;
					// The flag is raised only for the length of the notification and then cleared.
					SuppressNodeSelectedEvent = suppressNodeSelectedEvent;
					NotifyPropertyChanged("IsSelected");
					SuppressNodeSelectedEvent = false;
				}
				else if (_isSelected != value)
				{
					_basisModel.CurrentlySelectedNode?.SetIsSelected(false, suppressNodeSelectedEvent);
					
					_basisModel.CurrentlySelectedNode = this;
					_isSelected = value;
					SuppressNodeSelectedEvent = suppressNodeSelectedEvent;
					NotifyPropertyChanged("IsSelected");
					SuppressNodeSelectedEvent = false;
				}
			}
		}

		/// <summary>
		/// Walks down through expanded nodes. At each collapsed node that has children, it
		/// re-raises ItemsSource so the view reads the now-empty sequence again.
		/// </summary>
		internal void DetachCollapsedItems()
		{
			if (IsExpanded)
			{
				foreach (BaseTreeItem item in Items)
				{
					item.DetachCollapsedItems();
				}
			}
			else if (Items.Count > 0)
			{
				NotifyPropertyChanged("ItemsSource");
			}
		}

		/// <summary>
		/// True when the last node shown in this subtree is selected. For example, an expanded node
		/// whose last child is a selected leaf gives true, while a collapsed node that has children
		/// gives false even if the node itself is selected.
		/// </summary>
		public bool IsLastChildSelectionVisible
		{
			get
			{
				if (items.Count > 0)
				{
					return _isExpanded && items[items.Count - 1].IsLastChildSelectionVisible;
				}
				return _isSelected;
			}
		}

		public bool IsExpanded
		{
			get
			{
				return _isExpanded;
			}
			set
			{
				if (_isExpanded != value)
				{
					_isExpanded = value;
					NotifyPropertyChanged("IsExpanded");
					// ItemsSource depends on IsExpanded, so bindings to it must be told when a
					// node with children opens.
					if (_isExpanded && Items.Count > 0)
					{
						NotifyPropertyChanged("ItemsSource");
					}
				}
			}
		}

		public bool IsHeaderVisible
		{
			get => _isHeaderVisible;
			set
			{
				if (_isHeaderVisible != value)
				{
					_isHeaderVisible = value;
					// Hiding the header deselects the node, shifts all descendants one increment
					// left (the node's own indent stays the same) and forces the node open so its
					// children stay shown.
					if (!_isHeaderVisible)
					{
						IsSelected = false;
						OffsetIndentation(0.0 - indentationIncrement, offsetSelf: false, resetChildIndent: false);
						IsExpanded = true;
					}
					else
					{
						OffsetIndentation(indentationIncrement, offsetSelf: false, resetChildIndent: false);
					}
					NotifyPropertyChanged("IsHeaderVisible");
				}
			}
		}

		public virtual Thickness Indentation
		{
			get => _indentation;
			set
			{
				if (value != _indentation)
				{
					_indentation = value;
					NotifyPropertyChanged("Indentation");
				}
			}
		}

		public BaseTreeItem ParentNode => parentNode;

		public ObservableCollection<BaseTreeItem> Items => items;

		public IEnumerable<BaseTreeItem> ItemsSource
		{
			get
			{
				// With no children it returns the empty items collection itself. With, say, three
				// children and the node collapsed, it returns an empty sequence.
				if (items.Count == 0 || (items.Count > 0 && IsExpanded))
				{
					return items;
				}
				return Enumerable.Empty<BaseTreeItem>();
			}
		}

		public BaseTreeModel BasisModel
		{
			get => _basisModel;
			set => _basisModel = value;
		}

		public string SuperUid
		{
			get => _superUid;
			set => _superUid = value;
		}

		/// <summary>
		/// A null model is ignored rather than cleared. In this base class the method only passes
		/// the model down through the subtree.
		/// </summary>
		public virtual void SetBasisModelAndAddSearchToken(BaseTreeModel basisModel)
		{
			if (basisModel != null)
			{
				_basisModel = basisModel;
				foreach (BaseTreeItem item in Items)
				{
					item.SetBasisModelAndAddSearchToken(basisModel);
				}
			}
		}

		public bool IsItemsHolder
		{
			get => _isItemsHolder;
			set
			{
				if (value != _isItemsHolder)
				{
					_isItemsHolder = value;
					NotifyPropertyChanged("IsItemsHolder");
				}
			}
		}
		public bool NotifyBadSelection
		{
			get => _notifyBadSelection;
			set
			{
				if (value != _notifyBadSelection)
				{
					_notifyBadSelection = value;
					NotifyPropertyChanged("NotifyBadSelection");
				}
			}
		}

		/// <summary>
		/// The child's indentation is first reset to this node's, then the child and its
		/// descendants shift by one increment if this header is visible. For example, with a parent
		/// Left of 20 and an increment of 16, the child gets 36 and a grandchild gets 52.
		/// </summary>
		public virtual void Add(BaseTreeItem item)
		{
			item.parentNode = this;
			item.Indentation = _indentation;
			if (_isHeaderVisible)
			{
				item.OffsetIndentation(indentationIncrement);
			}
			item.SetBasisModelAndAddSearchToken(_basisModel);
			items.Add(item);
			IsItemsHolder = true;
		}

		public virtual void Insert(int index, BaseTreeItem item)
		{
			item.parentNode = this;
			item.Indentation = _indentation;
			if (IsHeaderVisible)
			{
				item.OffsetIndentation(indentationIncrement);
			}
			item.SetBasisModelAndAddSearchToken(_basisModel);
			items.Insert(index, item);
			IsItemsHolder = true;
		}

		/// <summary>
		/// Selection is turned off on the model while the collection changes, so any
		/// SetIsSelected(true) made during removal is ignored. The item is deselected before it is
		/// removed. An item that is not present leaves the list as it was, but IsItemsHolder is
		/// still recomputed.
		/// </summary>
		public virtual void Remove(BaseTreeItem item)
		{
			if (_basisModel != null)
			{
				_basisModel.AllowsSelection = false;
			}
			if (items.Contains(item))
			{
				item.IsSelected = false;
				items.Remove(item);
			}
			IsItemsHolder = items.Count > 0;
			if (_basisModel != null)
			{
				_basisModel.AllowsSelection = true;
			}
		}

		public void DeleteItems()
		{
			if (Items.Count > 0)
			{
				// Goes from back to front so each removal does not shift the indexes still to be
				// visited.
				for (int num = items.Count - 1; num >= 0; num--)
				{
					Remove(items[num]);
				}
			}
			IsItemsHolder = false;
		}

		public BaseTreeItem GetLowerVisibleNode()
		{
			BaseTreeItem lowerNode = GetLowerNode();
			if (lowerNode != null && lowerNode.IsHeaderVisible)
			{
				return lowerNode;
			}
			return null;
		}

		public BaseTreeItem GetHigherVisibleNode()
		{
			BaseTreeItem higherNode = GetHigherNode();
			if (higherNode != null && higherNode.IsHeaderVisible)
			{
				return higherNode;
			}
			return null;
		}

		/// <summary>
		/// Next node in display order: the first child if this node is expanded; otherwise the next
		/// sibling. After the last sibling it climbs to the parent, and the recursive flag stops it
		/// from going back down into that parent. Root nodes use BasisModel.Items as their sibling
		/// list.
		/// </summary>
		private BaseTreeItem GetLowerNode(bool isRecursiveCall = false)
		{
			if (!isRecursiveCall && items.Count > 0 && IsExpanded)
			{
				return items[0];
			}
			if (ParentNode != null)
			{
				int num = ParentNode.items.IndexOf(this);
				if (num < ParentNode.items.Count - 1)
				{
					return ParentNode.items[num + 1];
				}
				return ParentNode.GetLowerNode(isRecursiveCall: true);
			}
			if (BasisModel != null)
			{
				int index = BasisModel.Items.IndexOf(this);
				if (index < BasisModel.Items.Count - 1)
				{
					return BasisModel.Items[index + 1];
				}
			}
			return null;
		}

		/// <summary>
		/// Previous node in display order. For the first sibling it returns the parent, which is
		/// null at root level. Otherwise it returns the previous sibling if that sibling is a leaf
		/// or collapsed, or else that sibling's deepest last descendant reached through expanded
		/// nodes.
		/// </summary>
		private BaseTreeItem GetHigherNode()
		{
			ObservableCollection<BaseTreeItem> observableCollection = null;
			if (ParentNode == null)
			{
				observableCollection = BasisModel.Items;
			}
			else
			{
				observableCollection = ParentNode.items;
			}
			int num = observableCollection.IndexOf(this);
			if (num <= 0)
			{
				return ParentNode;
			}
			if (observableCollection[num - 1].items.Count <= 0)
			{
				return observableCollection[num - 1];
			}
			if (!observableCollection[num - 1].IsExpanded)
			{
				return observableCollection[num - 1];
			}
			BaseTreeItem baseTreeItem = observableCollection[num - 1].items[observableCollection[num - 1].items.Count - 1];
			while (baseTreeItem.IsExpanded && baseTreeItem.items.Count > 0)
			{
				baseTreeItem = baseTreeItem.items[baseTreeItem.items.Count - 1];
			}
			return baseTreeItem;
		}

		/// <summary>
		/// Follows last children through expanded nodes; a collapsed node or a leaf returns itself.
		/// </summary>
		public BaseTreeItem GetLastChild()
		{
			if (items.Count > 0 && _isExpanded)
			{
				return items[items.Count - 1].GetLastChild();
			}
			return this;
		}

		public int ChildCount()
		{
			return Items.Count;
		}

		/// <summary>
		/// Counts all descendants but not the node itself; two children with three leaves each give
		/// 2 + 6 = 8.
		/// </summary>
		public int TotalChildCount()
		{
			int num = Items.Count;
			foreach (BaseTreeItem item in Items)
			{
				num += item.TotalChildCount();
			}
			return num;
		}

		public BaseTreeItem GetChild(int ind)
		{
			// Returns null when ind is at or past the end.
			if (Items.Count > ind)
			{
				return items[ind];
			}
			return null;
		}

		public int ChildIndex(BaseTreeItem child)
		{
			return Items.IndexOf(child);
		}

		/// <summary>
		/// Subclasses must override this, because the base version always throws.
		/// </summary>
		public virtual TreeItemType Type()
		{
			throw new NotImplementedException("Реализуй меня!");
		}

		public SearchTreeToken SearchToken
		{
			get => _searchToken;
			set => _searchToken = value;
		}

		public void ExpandAll(bool value)
		{
			IsExpanded = value;
			foreach (BaseTreeItem item in Items)
			{
				item.ExpandAll(value);
			}
		}

		/// <summary>
		/// A root returns its own IsExpanded. Any other node checks each ancestor up to and
		/// including the root, but not itself.
		/// </summary>
		public bool IsParentsExpanded()
		{
			if (ParentNode == null)
			{
				return IsExpanded;
			}
			return ParentNode.IsExpanded && ParentNode.IsParentsExpanded();
		}

		/// <summary>
		/// The base always reads false; the setter only raises the change notification.
		/// </summary>
		public virtual bool IsHeaderEditModeStarted
		{
			get => false;
			set { NotifyPropertyChanged("IsHeaderEditModeStarted"); }
		}

		public BaseTreeItem BringIntoViewNode
		{
			get
			{
				if (_basisModel != null)
				{
					return _basisModel.BringIntoViewNode;
				}
				return null;
			}
			set
			{
				if (_basisModel != null)
				{
					_basisModel.BringIntoViewNode = value;
				}
			}
		}

		public uint GetAccentedNodesCount()
		{
			if (GetTreeAccentedNodesCount != null)
			{
				return GetTreeAccentedNodesCount(NodeData);
			}
			return 1u;
		}

		/// <summary>
		/// With offsetSelf false, this node's own indent is left alone. With resetChildIndent
		/// false, each descendant shifts from its current indent instead of first copying its
		/// parent's.
		/// </summary>
		private void OffsetIndentation(double offset, bool offsetSelf = true, bool resetChildIndent = true)
		{
			if (offsetSelf)
			{
				Indentation = new Thickness(_indentation.Left + offset, 0.0, 0.0, 0.0);
			}
			foreach (BaseTreeItem item in items)
			{
				if (resetChildIndent)
				{
					item.Indentation = Indentation;
				}
				item.OffsetIndentation(offset, offsetSelf: true, resetChildIndent);
			}
		}
	}
}
