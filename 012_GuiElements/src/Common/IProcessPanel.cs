/*
 * Declares an object that exposes a settable panel toolbar model.
 */
using GuiElements.Panels.Model;

namespace GuiElements.Common
{
	public interface IProcessPanel
	{
		PanelToolBarModel PanelToolBarModel { get; set; }
	}
}
