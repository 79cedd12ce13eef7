/*
 * Button that shows a tree item's attribute and reports changes as a bubbling AttributeChanged
 * routed event. The event carries the enclosing tree item's data, the attribute kind and the new
 * value. A short click either cycles the value through the model's RotateEnumValue or, when the
 * model returns false, opens the popup menu. Choosing an item in that menu reaches
 * CommandExecuted.
 */
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiUtils;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Кнопка для отображения и изменения режима атрибута
	/// </summary>
	internal class DraftAttributeSelector : ModeSelectorButton
	{
		public static readonly RoutedEvent AttributeChangedEvent = EventManager.RegisterRoutedEvent("AttributeChanged",
			RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DraftAttributeSelector));

		public event RoutedEventHandler AttributeChanged
		{
			add { AddHandler(AttributeChangedEvent, value); }
			remove { RemoveHandler(AttributeChangedEvent, value); }
		}

		#region Overrides of ModeSelectorButton

		/// <summary>
		/// Nothing happens when the button is not inside a DraftTreeItem. The inherited model field
		/// is refreshed from DataContext on every click, so it follows the current data context.
		/// </summary>
		protected override void OnShortClick()
		{
			var treeItem = this.GetParent<DraftTreeItem>();
			if (treeItem != null)
			{
				model = DataContext as ModeSelectorModel;

				if (model.RotateEnumValue())
				{
					var attrModel = DataContext as IDraftAttribute;
					if (attrModel != null)
					{
						RaiseEvent(new DraftAttributeEventArgs(AttributeChangedEvent, treeItem.DataContext as BaseTreeItem, attrModel.Attribute, attrModel.Value));
					}
				}
				else
				{
					OpenPopup();
				}
			}
		}

		/// <summary>
		/// Выполняет обработку команды WParamEnum при выборе нового варианта значения атрибута в контекстном меню
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void CommandExecuted(object sender, RoutedEventArgs e)
		{
			// The base handling of the chosen item runs first, and Value is read for the event
			// only after it.
			base.CommandExecuted(sender, e);

			var treeItem = this.GetParent<DraftTreeItem>();
			if (treeItem != null)
			{
				var attrModel = DataContext as IDraftAttribute;
				if (attrModel != null)
				{
					RaiseEvent(new DraftAttributeEventArgs(AttributeChangedEvent, treeItem.DataContext as BaseTreeItem, attrModel.Attribute, attrModel.Value));
				}
			}
		}

		#endregion Overrides of ModeSelectorButton
	}
}
