using GuiElements.ApplicationCommands;
using GuiElements.Common.Models;
using System.Windows.Controls;
using GuiUtils;
using System.Windows.Data;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Selector whose value change is reported through a command for the enclosing property tree
	/// node.
	/// </summary>
	class PropVisibilityModeSelector : VisibilityModeSelector
	{
		/// <summary>
		/// Вызывает команду для вызова соответствующего события
		/// о необходимости обновить избранное после изменения значения
		/// </summary>
		protected override void NotifyValueChanged()
		{
			var item = VisualTreeHelper.GetParent<TreeViewItem>(this, null);
			if (item != null)
			{
				// A recycled or detached container holds the disconnected sentinel as its
				// DataContext, which is not a BaseTreeItem; skipping it avoids a bad cast and a
				// spurious command.
				if (BindingOperations.DisconnectedSource != item.DataContext)
					GuiCommands.PropTreeNodeVisibilityChanged.Execute(new TreeStateEventArgs(null, (BaseTreeItem)item.DataContext, model.EnumValue));
			}
		}
	}
}
