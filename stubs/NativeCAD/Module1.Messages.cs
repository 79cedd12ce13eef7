// Stand-in for the Win32 calls through which the bridge reaches the CAD program's main frame window:
// SendMessage runs the host's window procedure at once, PostMessage queues for the host's message loop.
using NativeCAD;

internal partial class Module1
{
	internal static long SendMessage(uint msg, ulong wParam, long lParam, int flags) => NativeHost.Send(msg, wParam, lParam);
	internal static void PostMessage(uint msg, ulong wParam, long lParam, int flags) => NativeHost.Post(msg, wParam, lParam);
}
