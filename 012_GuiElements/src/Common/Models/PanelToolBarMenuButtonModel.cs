using System.Collections.Generic;
using System.Collections.ObjectModel;
using GuiElements.Commands;
using GuiElements.Localization.Provider;
using GuiResources;

namespace GuiElements.Common.Models
{
	/// <summary>
	/// Button of a panel tool bar that opens a menu of commands; the menu items are built from the
	/// command descriptions of the resource data.
	/// </summary>
	public class PanelToolBarMenuButtonModel : StateAwareModel
	{
		public string IconSymbol { get; set; }

		public string Uid { get; set; }

		public ObservableCollection<MenuItem> Items { get; } = new ObservableCollection<MenuItem>();

		public void Add(MenuItem item)
		{
			Items.Add(item);
		}

		public void Add(CommandDescription command)
		{
			string header = command.Header.LocText(command.AppId);
			Items.Add(new MenuItem
			{
				Header = header,
				IconSymbol = command.IconSymbol,
				ResourceId = command.Id,
				ToolTipDefinition = new ToolTipDefinition(header, string.Empty, command.Id),
				Command = new WmCommandParams(command.RealCommandId)
			});
		}

		public override IEnumerable<IStateAware> GetChildStateAwareModels()
		{
			return Items;
		}
	}
}
