using System;
using System.Windows;

using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;


namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Model of library tree node.
	/// </summary>
	public class LibraryNodeModel : ExplorerTreeItemModel
	{
		private string _description;

		private bool _isFolder;

		/// <summary>
		/// .Constructor.
		/// </summary>
		public LibraryNodeModel()
		{
			// The search token copies Header and Icon at construction; later changes to them are
			// not reflected in the token.
			Icon = Char.ConvertFromUtf32(0xEE2E);
			SearchToken = new SearchLibTreeToken()
			{
				Text = Header,
				IconSymbol = Icon,
				IntrinsicModel = this,
			};
		}

		public bool IsFolder
		{
			get { return _isFolder; }
			set
			{
				if (_isFolder != value)
				{
					_isFolder = value;
					NotifyPropertyChanged("IsFolder");
				}
			}
		}

		public bool IsChosen
		{
			// Always false for library nodes.
			get { return false; }
		}

		public string Description
		{
			get { return _description; }
			set
			{
				if (_description != value)
				{
					_description = value;
					NotifyPropertyChanged("Description");
				}
			}
		}

		/// <summary>
		/// The type of the node.
		/// </summary>
		/// <returns></returns>
		public override TreeItemType Type()
		{
			return TreeItemType.libraryNode;
		}

		/// <summary>
		///     Level 2 virtualization -- just return null if it's not expected node. Base class can override it if necessary
		/// </summary>
		/// <returns></returns>
		public override FrameworkElement ProvideRoamingControl()
		{
			// No roaming control is provided for library nodes; the drag uses a DraggedNode
			// instead.
			return null;
		}
	}
}
