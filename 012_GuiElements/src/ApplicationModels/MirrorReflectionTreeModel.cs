/*
 * Sets up the mirror reflection tree panel on top of BaseTreeModel: its layout id, a default place
 * in the first left hub's main strand with no fixed tab, single selection at start, and an empty
 * list of accented mirror reflection items.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Trees;


namespace GuiElements.ApplicationModels
{	
	[Serializable]
	public class MirrorReflectionTreeModel : BaseTreeModel
	{
		public MirrorReflectionTreeModel() : base(TreeKindEnum.MirrorReflectionTree)
		{
			layoutObjectID = "LOBJ_MIRROR_REFLECTION_TREE";

			defaultLayoutParameters = new LayoutParameters();

			defaultLayoutParameters.LayoutDockModern		= LayoutDockEnum.LeftHub;
			defaultLayoutParameters.HubIndexModern			= 0;	// HUB1
			defaultLayoutParameters.StrandIndexModern		= 0;	// Main
			defaultLayoutParameters.TabIndexModern			= LayoutParameters.UndefinedTabIndex;

			customLayoutParameters							= defaultLayoutParameters;

			_selectionMode									= SelectionMode.Single;

			_accentedNodes									= new List<MirrorReflectionTreeItemModel>();
		}


		public override FrameworkElement ProvideRoamingControl()
		{
			return null;
		}


		/// <summary>
		/// Always false; assigned values are discarded.
		/// </summary>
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
		/// Notifies only when a different mode is assigned.
		/// </summary>
		public SelectionMode SelectionMode
		{
			get { return _selectionMode; }
			set
			{
				if (_selectionMode != value)
				{
					_selectionMode = value;
					NotifyPropertyChanged(nameof(SelectionMode));
				}
			}
		}

		/// <summary>
		/// A read-only reference to the one list made in the constructor; callers can still change
		/// its contents.
		/// </summary>
		public List<MirrorReflectionTreeItemModel>	AccentedNodes
		{
			get { return _accentedNodes; }
		}

		private SelectionMode						_selectionMode;

		private List<MirrorReflectionTreeItemModel> _accentedNodes;

	}
}
