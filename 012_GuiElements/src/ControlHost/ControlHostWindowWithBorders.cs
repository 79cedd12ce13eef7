/*
 * Declares a delegate type that takes one unsigned integer and returns nothing.
 */
using GuiElements.Common;
using GuiElements.ControlHost;
using System.Windows.Interop;

namespace GuiElements.ControlHost
{
	public delegate void DestroyControlDelegate(uint parId);
}
