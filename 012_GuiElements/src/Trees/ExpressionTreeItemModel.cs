/*
 * Holds one node of a searchable expression tree and filters the branch in place.
 * UpdateCollectionView must run first so each node has the default view of its Items.
 * FilterSearchQuery then puts a filter on each view that calls itself on each child, so one call
 * on the root searches the whole tree, keeps matches and their ancestors, and expands branches
 * with hits.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GuiElements.Common.Models;
using GuiElements.DocumentTree;
using GuiElements.Localization.Provider;

namespace GuiElements.Trees
{
  public class ExpressionTreeItemModel : ExplorerTreeItemModel
  {
    public ExpressionTreeItemModel()
    {
      _value = string.Empty;
      _description = string.Empty;
      _searchSelection = string.Empty;
      _isBold = false;
      _isItalic = false;
      _isInsertable = true;
      _collectionView = null;
      Icon = string.Empty;
    }

    public override FrameworkElement ProvideRoamingControl()
    {
      return null;
    }

    /// <summary>
    /// Matching uses the current dictionary culture and ignores case and non-spacing marks, so the
    /// query "cafe" matches a header "Café". An empty query matches every node.
    /// </summary>
    public bool FilterSearchQuery(string searchQuery)
    {
      SearchSelection = searchQuery;

      bool hasSubItemsInSearch = false;
      bool isConditionTrue = DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf(Header, searchQuery, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0 ||
                             DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf(Description, searchQuery, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;

      // если есть подэлементы, проверяем условие фильтра
      if (Items.Count > 0)
      {
        // можно сокращать ветку только если у раздела есть подразделы
        // разделы не могут быть пустыми
        CollectionView.Filter = (n => (n as ExpressionTreeItemModel).FilterSearchQuery(searchQuery));
        // Setting Filter refreshes the view, which runs the predicate, and so the recursive
        // search, on each child; Count is how many of them passed.
        hasSubItemsInSearch = CollectionView.Count > 0;
        // A matching node whose children all fail keeps its whole subtree: an empty query passes
        // every descendant and resets their SearchSelection.
        if (!hasSubItemsInSearch && isConditionTrue)
        {
          hasSubItemsInSearch = true;
          CollectionView.Filter = (n => (n as ExpressionTreeItemModel).FilterSearchQuery(string.Empty));
        }

        // Only a non-empty query expands the branch, so clearing the search leaves expansion as it
        // is.
        if (hasSubItemsInSearch && !string.IsNullOrEmpty(searchQuery))
        {
          IsExpanded = true;
        }
      }

      return isConditionTrue || hasSubItemsInSearch;
    }

    /// <summary>
    /// Children are done first so every descendant has a view before this one does; GetDefaultView
    /// returns the shared default view, so the filter also reaches other bindings to Items.
    /// </summary>
    public void UpdateCollectionView()
    {
      foreach (BaseTreeItem item in Items)
      {
        ((ExpressionTreeItemModel)(object)item).UpdateCollectionView();
      }

      CollectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(Items) as CollectionView;
    }

    /// <summary>
    /// Enumeration and Contains see only items that pass the current filter, so a node hidden by
    /// the last search, or any node before UpdateCollectionView, counts as absent.
    /// </summary>
    public bool IsCollectionViewContains(ExpressionTreeItemModel node)
    {
      bool isContains = false;

      if (_collectionView != null)
      {
        isContains = _collectionView.Contains(node);
        if (!isContains)
        {
          foreach (var n in _collectionView)
          {
            var expressionNode = (ExpressionTreeItemModel)n;
            isContains = expressionNode.IsCollectionViewContains(node);
            if (isContains)
              break;
          }
        }
      }

      return isContains;
    }

    public string Description
    {
      get => _description;
      set
      {
        if (value != _description)
        {
          _description = value;
          NotifyPropertyChanged("Description");
        }
      }
    }

    public string Value
    {
      get => _value;
      set
      {
        if (value != _value)
        {
          _value = value;
          NotifyPropertyChanged("Value");
        }
      }
    }

    public string SearchSelection
    {
      get => _searchSelection;
      set
      {
        if (value != _searchSelection)
        {
          _searchSelection = value;
          NotifyPropertyChanged("SearchSelection");
        }
      }
    }

    public bool IsBold
    {
      get => _isBold;
      set
      {
        if (value != _isBold)
        {
          _isBold = value;
          NotifyPropertyChanged("IsBold");
        }
      }
    }

    public bool IsItalic
    {
      get => _isItalic;
      set
      {
        if (value != _isItalic)
        {
          _isItalic = value;
          NotifyPropertyChanged("IsItalic");
        }
      }
    }

    public bool IsInsertable
    {
      get => _isInsertable;
      set
      {
        if (value != _isInsertable)
        {
          _isInsertable = value;
          NotifyPropertyChanged("IsInsertable");
        }
      }
    }

    public ExpressionTreeItemModel Parent
    {
      get => _parent;
      set
      {
        if ((object)value != (object)_parent)
        {
          _parent = value;
          NotifyPropertyChanged("Parent");
        }
      }
    }

    /// <summary>
    /// Unlike the other properties, this notifies on every assignment.
    /// </summary>
    public CollectionView CollectionView
    {
      get => _collectionView;
      set
      {
        _collectionView = value;
        NotifyPropertyChanged("CollectionView");
      }
    }

    private string _value;
    private string _description;
    private string _searchSelection;
    private bool _isBold;
    private bool _isItalic;
    private bool _isInsertable;
    private ExpressionTreeItemModel _parent;
    private CollectionView _collectionView;
  }
}
