using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiUtils;
using System.Windows;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Кнопка контекстного меню выбора формата бланка
	/// </summary>
	internal class PageSizeAttributeButton : DraftAttributeSelector
	{
		/// <summary>
		/// Выполняет обработку команды WParamEnum при выборе элеммента контекстного меню
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void CommandExecuted(object sender, RoutedEventArgs e)
		{
			// The command is handled fully here, and the base handler is not called, so selection
			// and the event follow page-size rules only.
			e.Handled = true;
			popup.IsOpen = false;

			var treeItem = this.GetParent<DraftTreeItem>();
			if (treeItem != null)
			{
				var menuItem = (e.OriginalSource as FrameworkElement).DataContext as IStateAware;

				// Only values up to RullerLong become the shown selection. Greater values still
				// raise the event below, but leave the button state unchanged.
				if (menuItem.Command.WParam <= (uint)PageSizeAttributeEnum.RullerLong && SelectedValue != menuItem.Command.WParam)
				{
					SelectedValue = menuItem.Command.WParam;
				}

				var attrModel = model as IDraftAttribute;

				// The menu item's own WParam is sent, not the model Value, so values that were not
				// selected still reach the handler.
				RaiseEvent(new DraftAttributeEventArgs(AttributeChangedEvent, treeItem.DataContext as BaseTreeItem, attrModel.Attribute, menuItem.Command.WParam));
			}
		}
	}
}
