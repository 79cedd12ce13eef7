/*
 * A search token that can hold child tokens, so search results can form a tree. Its search text is
 * an optional extra header followed by the token text. Its header, icon and model are copied from
 * a tree item by UpdateFromTreeItem, and NodeData reads that model back as a handle.
 */
using System;
using System.Collections.Generic;
using GuiElements.Common.Models;

namespace GuiElements.Common
{
	public class SearchTreeToken : SearchToken
	{
		private List<SearchTreeToken> _childTokens;

		private string _extraHeader;

		public SearchTreeToken()
		{
			_childTokens = new List<SearchTreeToken>();
			this.checkStyle = MenuItemStyleEnum.IconDecorated;
		}

		public void AddChildToken(SearchTreeToken childToken) { _childTokens.Add(childToken); }

		public List<SearchTreeToken> ChildTokens { get { return _childTokens; } }

		public override string Selection { get { return _selection; } set { _selection = value; } }

		public override void PerformAction() { }

		public string ExtraHeader
		{
			get { return _extraHeader; }
			set
			{
				if (_extraHeader != value)
				{
					_extraHeader = value;
				}
			}
		}
		public override string SearchString
		{
			// A non-empty ExtraHeader is put before Text, so "A/" and "b" give "A/b". With a null
			// or empty ExtraHeader, the result is Text alone.
			get { return string.IsNullOrEmpty(ExtraHeader) ? Text : ExtraHeader + Text; }
			// Assigned values are ignored, so the search text can only change through ExtraHeader
			// or Text.
			set { ;}
		}

		public void UpdateFromTreeItem(object baseTreeItem)
		{
			// The argument must be a BaseTreeItem. Any other object, or null, leaves treeItem
			// null, and the next line then throws a NullReferenceException.
			BaseTreeItem treeItem = baseTreeItem as BaseTreeItem;
			Header       = treeItem.Header;
			IconSymbol   = treeItem.Icon;
			IntrinsicModel = treeItem.NodeData;
		}

		public IntPtr NodeData 
		{ 
			// Returns IntPtr.Zero when IntrinsicModel is null or is not a boxed IntPtr.
			get { return (IntrinsicModel is IntPtr) ? (IntPtr)IntrinsicModel : IntPtr.Zero; } 
		}
	}
}
