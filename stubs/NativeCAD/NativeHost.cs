// Stand-in for the native CAD program that hosts the bridge: its main frame's message loop (SendMessage
// runs the window procedure at once, PostMessage queues until Pump), its string table (MsgGet), frame
// windows, host singletons (the application UI, options, loggers, style banks) as opaque native blocks,
// and a sink that records licence messages and grants nothing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NativeCAD
{
	internal static unsafe class NativeHost
	{
		public struct Message
		{
			public uint Msg;
			public ulong WParam;
			public long LParam;
		}

		static readonly Dictionary<string, IntPtr> _singletons = new Dictionary<string, IntPtr>();
		static readonly Dictionary<int, IntPtr> _windows = new Dictionary<int, IntPtr>();
		static readonly Queue<Message> _posted = new Queue<Message>();

		/// <summary>The main frame's window procedure; messages sent before one is set are only recorded.</summary>
		public static Func<Message, long> WindowProc;
		public static readonly List<Message> Handled = new List<Message>();
		public static readonly Dictionary<uint, string> Strings = new Dictionary<uint, string>();
		public static readonly Dictionary<int, string> StyleNames = new Dictionary<int, string>();
		/// <summary>The host actions that the bridge asked for, by name, in order.</summary>
		public static readonly List<string> Calls = new List<string>();
		public static readonly List<IntPtr> LicenseMessages = new List<IntPtr>();
		public static readonly HashSet<IntPtr> AttachedFrames = new HashSet<IntPtr>();
		public static int ActiveLayoutManager;
		public static bool UiFlag;

		public static void* Singleton(string name)
		{
			lock (_singletons)
			{
				if (!_singletons.TryGetValue(name, out IntPtr p))
				{
					p = (IntPtr)NativeMemory.AllocZeroed(64);
					_singletons[name] = p;
				}
				return (void*)p;
			}
		}

		public static void* Window(int frameId)
		{
			lock (_windows)
			{
				if (!_windows.TryGetValue(frameId, out IntPtr p))
				{
					p = (IntPtr)NativeMemory.AllocZeroed(64);
					*(int*)p = frameId;
					_windows[frameId] = p;
				}
				return (void*)p;
			}
		}

		public static bool IsFrameAttached(IntPtr frame) => frame != IntPtr.Zero && AttachedFrames.Contains(frame);

		public static string MsgGet(uint id) => Strings.TryGetValue(id, out string s) ? s : string.Empty;

		public static string StyleName(int styleId) => StyleNames.TryGetValue(styleId, out string s) ? s : styleId.ToString();

		public static long Send(uint msg, ulong wParam, long lParam)
		{
			var m = new Message { Msg = msg, WParam = wParam, LParam = lParam };
			Handled.Add(m);
			return WindowProc != null ? WindowProc(m) : 0;
		}

		public static void Post(uint msg, ulong wParam, long lParam)
		{
			lock (_posted)
				_posted.Enqueue(new Message { Msg = msg, WParam = wParam, LParam = lParam });
		}

		/// <summary>Runs the host's message loop once: every posted message reaches the window procedure in order.</summary>
		public static int Pump()
		{
			int count = 0;
			while (true)
			{
				Message m;
				lock (_posted)
				{
					if (_posted.Count == 0)
						return count;
					m = _posted.Dequeue();
				}
				Send(m.Msg, m.WParam, m.LParam);
				count++;
			}
		}
	}
}
