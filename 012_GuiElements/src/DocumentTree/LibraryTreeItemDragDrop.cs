using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.Utils;

namespace GuiElements.DocumentTree
{
	internal partial class LibraryTreeItem : TreeViewItem
	{
		/// <summary>
		/// Sensitivity of Drag&amp;Drop
		/// </summary>
		private double dragTriggerTreshold;
		private Nullable<Point> _dragTrigger;
		private bool _isLmbDownOnThisNode = false;

		/// <summary>
		/// Monitors left mouse down on the node
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ItemHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;

			_isLmbDownOnThisNode = true;
			// A click on an already accented or selected node leaves the selection alone so a
			// multi-node drag keeps its set.
			if ((_model.IsAccented == false) && (_model.IsSelected == false))
			{
				_model.SetIsSelected(true);
			}

			// Items holders toggle expansion on every press of the header.
			if (_model.IsItemsHolder == true)
			{
				_model.IsExpanded = !_model.IsExpanded;
			}
		}

		/// <summary>
		/// Monitors left mouse up on the node
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ItemHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Releasing the button cancels any pending drag start.
			_dragTrigger = null;
			_isLmbDownOnThisNode = false;
		}

		/// <summary>
		/// Node tooltip is bound to _headerText size. The tooltip is shown only if the header text extends beyond the tree width
		/// (the node header is cut by the tree size) and the mouse is over the node; otherwise it is suppressed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Node_ToolTipOpening(object sender, ToolTipEventArgs e)
		{
			Point headerPointInTree;
			// The right edge of the header text is mapped into tree coordinates; if the transform
			// fails the tooltip is allowed to open.
			if (_headerText.TransformToAncestor(_tree).TryTransform(new Point(_headerText.ActualWidth, 0), out headerPointInTree) == true)
			{
				// Text that fits within the tree width, e.g. ending at x=180 in a 200-wide tree,
				// suppresses the tooltip.
				if (headerPointInTree.X <= _tree.ActualWidth ||
					FrameworkElementEx.IsMouseOverThis((FrameworkElement)sender) == false)
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Show / hide tree node's child items
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ExpanderButton_Click(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			// Only leaf nodes become selected from the expander click; nodes with children just
			// expand or collapse.
			if ((_model.IsSelected == false) && (this.Items.Count <= 0))
			{
				_model.SetIsSelected(true);
			}
		}

		/// <summary>
		/// Node Right Click handling
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RegularTreeItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (_model.IsAccented == false)
			{
				_model.SetIsSelected(true);
			}
		}

		/// <summary>
		/// Node Right Click handling
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RegulartreeItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
		}

		/// <summary>
		/// Monitors IsDragPermitted flag of the underlying model
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// IsDragPermitted acts as a one-shot answer: true undocks, and in every case it is
			// reset to null for the next request.
			if (String.CompareOrdinal(e.PropertyName, "IsDragPermitted") == 0)
			{
				_isLmbDownOnThisNode = false;
				if (_model.IsDragPermitted == true)
				{
					Undock();
				}

				_model.IsDragPermitted = null;
			}
		}

		/// <summary>
		/// Monitors mouse move over the node
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ItemHeader_MouseMove(object sender, MouseEventArgs e)
		{
			if (_isLmbDownOnThisNode == true &&
				e.LeftButton == MouseButtonState.Pressed)
			{
				Point mousePoint = e.GetPosition(this);
				if (_dragTrigger.HasValue == false)
				{
					// The first move only records the start point in screen coordinates.
					_dragTrigger = PointToScreen(mousePoint);
				}
				else
				{
					Point sp = PointToScreen(mousePoint);
					// The drag starts once either axis moves past the threshold, e.g. threshold 4
					// and movement of 5 pixels in X.
					if (Math.Abs(_dragTrigger.Value.X - sp.X) > dragTriggerTreshold ||
						Math.Abs(_dragTrigger.Value.Y - sp.Y) > dragTriggerTreshold)
					{
						_dragTrigger = null;
						// The flag is cleared before raising the event so the handler's answer
						// arrives as a fresh change.
						_model.IsDragPermitted = null;
						RaiseEvent(new TreeDragEventArgs(NodeDragStartedEvent,
																								_model as BaseTreeItem,
																								_model as BaseTreeItem,
																								null,
																								((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
																							));
					}
				}
			}
		}
	}
}
