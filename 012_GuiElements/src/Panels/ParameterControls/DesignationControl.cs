/*
 * Designation control callbacks, the designation fields a caret can be placed in, and a host that
 * adjusts a native window within an ancestor element.
 */
using System;
using System.Windows;

namespace GuiElements.Panels.ParameterControls
{
	public delegate void BtnClickedDelegate();
	public delegate void TextClickedDelegate(int position);
	public delegate void SetCaretPosDelegate(DesignationField field, int position);

	public enum DesignationField
	{
		Overall,
		BaseText,
		FirstSeparator,
		EmbodimentNumber,
		MidSeparator,
		AdditionalNumber,
		LastSeparator,
		DocumentKey
	}

	public interface ParWndHost
	{
		IntPtr WndHandle { get; }
		System.Windows.Media.Visual Host { get; }
		void AdjustWnd(FrameworkElement ancestor, Rect rect);
	}
}
