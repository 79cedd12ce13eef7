/*
 * Models the expression tree panel and keeps a collection view over its top-level items.
 * UpdateCollectionView builds that view and each item's own view, after which
 * IsCollectionViewContains can search them depth-first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.Trees;



namespace GuiElements.ApplicationModels
{	
	[Serializable]
	public class ExpressionTreeModel : BaseTreeModel
	{
		public ExpressionTreeModel() : base(TreeKindEnum.ExpressionTree)
		{
			layoutObjectID = "LOBJ_EXPRESSION_TREE";

			defaultLayoutParameters = new LayoutParameters();

			defaultLayoutParameters.LayoutDockModern		= LayoutDockEnum.LeftHub;
			defaultLayoutParameters.HubIndexModern			= 0;	// HUB1
			defaultLayoutParameters.StrandIndexModern		= 0;	// Main
			defaultLayoutParameters.TabIndexModern			= LayoutParameters.UndefinedTabIndex;

			customLayoutParameters							= defaultLayoutParameters;

			_treeCollectionView = null;
		}


		public override FrameworkElement ProvideRoamingControl()
		{
			return null;
		}

		/// <summary>
		/// Every entry in Items must be an ExpressionTreeItemModel, or the loop throws on the cast.
		/// The view stays null if the default view is not a CollectionView.
		/// </summary>
		public void UpdateCollectionView()
		{		
			TreeCollectionView = CollectionViewSource.GetDefaultView(Items) as CollectionView;
			foreach (ExpressionTreeItemModel item in Items)
				item.UpdateCollectionView();
		}


		/// <summary>
		/// Returns false until UpdateCollectionView has set a view. Otherwise it checks the top
		/// level first, then asks each item to search beneath itself, and stops at the first hit.
		/// </summary>
		public bool IsCollectionViewContains(ExpressionTreeItemModel node)
		{
			bool isOk = false;
			if (_treeCollectionView != null)
			{
				isOk = _treeCollectionView.Contains(node);
				if (!isOk)
				{
					foreach (ExpressionTreeItemModel item in _treeCollectionView)
					{
						isOk = item.IsCollectionViewContains(node);
						if (isOk)
							break;
					}
				}
			}

			return isOk;
		}

		public override bool IsFinLegit
		{
			get
			{
				return false;
			}

			set
			{
			}
		}

		/// <summary>
		/// Notifies only when a different view is assigned.
		/// </summary>
		public CollectionView TreeCollectionView
		{
			get { return _treeCollectionView; }
			set
			{
				if (_treeCollectionView != value)
				{
					_treeCollectionView = value;
					NotifyPropertyChanged(nameof(TreeCollectionView));
				}
			}
		}

		private CollectionView _treeCollectionView;
	}
}
