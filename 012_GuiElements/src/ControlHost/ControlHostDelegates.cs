/*
 * Callback types for hosting native controls: creation from a parent window handle, destruction,
 * enable and size changes, and accelerator translation of a Win32 MSG.
 */
using System;
using System.Windows.Input;
using System.Windows.Interop;

namespace GuiElements.ControlHost
{
	public delegate IntPtr CreateControlDelegate(IntPtr hwnd);
	public delegate void DestroyControlDelegate<T>(T param);
	public delegate void EnabledChangedDelegate(Boolean isEnabled);
	public delegate void RenderSizeChanged();
	public delegate bool TranslateAcceleratorDelegate(ref MSG msg, ModifierKeys modifiers);
}
