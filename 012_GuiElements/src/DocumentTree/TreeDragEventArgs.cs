using System.Collections.Generic;
using System.Windows;

using GuiElements.Common.Models;
using GuiElements.Common.Types;

namespace GuiElements.DocumentTree
{
	public class TreeDragEventArgs : TreeEventArgs
	{
		/// <summary>
		/// Возвращает перетаскиваемый узел
		/// </summary>
		private readonly BaseTreeItem _draggedNode;

		public TreeDragEventArgs(RoutedEvent routedEvent, BaseTreeItem node, BaseTreeItem draggedNode, List<BaseTreeItem> accentedNodes) : base(routedEvent, node)
		{
			_draggedNode = draggedNode;

			// A null list is replaced with an empty one, so handlers can enumerate AccentedNodes
			// without a null check.
			if (accentedNodes != null)
				AccentedNodes = accentedNodes;
			else
				AccentedNodes = new List<BaseTreeItem>();
		}

		// параметр нажатия клавиши Ctrl при перетаскивании
		private readonly bool _isCtrlPressed;

		/// <summary>
		/// Chains to the other constructor so node and highlighted-node setup stays in one place;
		/// without the flag, Ctrl reads as not pressed.
		/// </summary>
		public TreeDragEventArgs(RoutedEvent routedEvent, BaseTreeItem node, BaseTreeItem draggedNode, List<BaseTreeItem> accentedNodes, bool isCtrlPressed) : this(routedEvent,node, draggedNode, accentedNodes)
		{
			_isCtrlPressed = isCtrlPressed;
		}

		/// <summary>
		/// Возвращает перетаскиваемый узел
		/// </summary>
		public BaseTreeItem DraggedNodeModel => _draggedNode;

		/// <summary>
		/// Возвращает параметр нажатия Ctrl при перетаскивании
		/// </summary>
		public bool IsCtrlPressed => _isCtrlPressed;
		/// <summary>
		/// Узлы, которые выделили
		/// </summary>
		public List<BaseTreeItem> AccentedNodes { get; set; }
	}
}
