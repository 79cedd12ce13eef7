using System.Windows.Controls;
using GuiElements.Docking;
using GuiElements.MessageFeed;
using GuiElements.ToolBarTray;

namespace GuiMainWindow
{
	/// <summary>
	/// The view of the UI customizing mode. ContextPresenter hands its ribbon and hubs to the layout
	/// manager when that mode becomes current, and binds the message feed to this window's feed model.
	/// </summary>
	internal partial class UICustomizingPresenter : UserControl
	{
		public UICustomizingPresenter()
		{
			InitializeComponent();
		}

		internal ShrinkableTray Ribbon => _ribbonTray;

		internal DockingHub LeftHub => _leftHub;

		internal DockingHub RightHub => _rightHub;

		internal MessageFeedControl MessageFeed => _messageFeed;
	}
}
