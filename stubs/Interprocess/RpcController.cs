// Stand-in for the native Interprocess library's RPC controller (Interprocess::RpcController), which cannot be had.
// The controller starts the RPC server as a child process and exchanges one XML message per line over its
// standard input and output; "rpc_cancel" and "rpc_shutdown" are the transport's control messages.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Interprocess
{
	/// <summary>
	/// Unmanaged handle to the controller of one RPC server process.
	/// </summary>
	public struct RpcController
	{
		internal IntPtr m_channel;
	}

	internal sealed class RpcChannel
	{
		public const string CancelMessage = "<rpc_cancel />";
		public const string ShutdownMessage = "<rpc_shutdown />";

		private readonly StreamWriter m_trace;
		private Process m_process;
		private readonly BlockingCollection<string> m_inbox = new BlockingCollection<string>();
		private readonly object m_sync = new object();
		private bool m_traceClosed;

		public RpcChannel(string traceLogPathname, bool traceBuffering)
		{
			if (!string.IsNullOrEmpty(traceLogPathname))
				m_trace = new StreamWriter(traceLogPathname, true, new UTF8Encoding(false)) { AutoFlush = !traceBuffering };
		}

		public bool Start(string fileName, string arguments, uint waitStartSec)
		{
			var info = new ProcessStartInfo(fileName, arguments)
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				StandardInputEncoding = new UTF8Encoding(false),
				StandardOutputEncoding = new UTF8Encoding(false),
				CreateNoWindow = true
			};
			// On Windows the server has no console, so the client's Ctrl+C does not reach it; elsewhere it starts in
			// a session of its own (setsid), out of the terminal's process group, for the same effect.
			if (!OperatingSystem.IsWindows())
			{
				info.FileName = "setsid";
				info.Arguments = "\"" + fileName + "\" " + arguments;
			}
			Trace("start " + fileName + " " + arguments);
			try
			{
				m_process = Process.Start(info);
			}
			catch (Exception e)
			{
				Trace("start failed: " + e.Message);
				return false;
			}
			var output = m_process.StandardOutput;
			var reader = new Thread(() => ReadLines(output)) { IsBackground = true, Name = "RpcChannel reader" };
			reader.Start();

			// The server is connected once its first message (the version message) has come.
			var deadline = DateTime.Now.AddSeconds(waitStartSec);
			while (m_inbox.Count == 0 && !m_inbox.IsAddingCompleted && DateTime.Now < deadline)
				Thread.Sleep(10);
			if (m_inbox.Count > 0)
				return true;
			Trace("no connection to the server");
			Kill();
			return false;
		}

		private void ReadLines(StreamReader output)
		{
			try
			{
				string line;
				while ((line = output.ReadLine()) != null)
				{
					if (line.Length == 0)
						continue;
					Trace("< " + line);
					m_inbox.Add(line);
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
			}
			Trace("server output closed");
			m_inbox.CompleteAdding();
		}

		public bool Exists
		{
			get { return m_process != null && !m_process.HasExited; }
		}

		public void Send(string xml)
		{
			if (!Exists)
				throw new IOException("The RPC server is not running");
			var line = xml.Replace("\r", "&#xD;").Replace("\n", "&#xA;");
			Trace("> " + line);
			lock (m_sync)
			{
				m_process.StandardInput.WriteLine(line);
				m_process.StandardInput.Flush();
			}
		}

		/// <summary>
		/// Waits up to waitMs for a message; throws when the server has gone and nothing is left to read.
		/// </summary>
		public string Receive(int waitMs)
		{
			string line;
			if (m_inbox.TryTake(out line, waitMs))
				return line;
			if (m_inbox.IsCompleted)
			{
				m_process.WaitForExit();
				throw new IOException(string.Format("The RPC server has terminated (exit code {0})", m_process.ExitCode));
			}
			return null;
		}

		public void Stop(uint waitExitSec)
		{
			if (m_process == null)
				return;
			try
			{
				if (Exists)
				{
					Send(ShutdownMessage);
					m_process.StandardInput.Close();
				}
			}
			catch (IOException)
			{
			}
			if (!m_process.WaitForExit((int)Math.Min(waitExitSec * 1000L, int.MaxValue)))
				Kill();
		}

		public void Kill()
		{
			if (m_process == null)
				return;
			try
			{
				if (!m_process.HasExited)
				{
					Trace("kill");
					m_process.Kill(true);
					m_process.WaitForExit();
				}
			}
			catch (InvalidOperationException)
			{
			}
		}

		public void Close()
		{
			Kill();
			if (m_process != null)
				m_process.Dispose();
			m_process = null;
			if (m_trace != null)
				lock (m_trace)
				{
					m_traceClosed = true;
					m_trace.Dispose();
				}
		}

		private void Trace(string text)
		{
			if (m_trace == null)
				return;
			lock (m_trace)
				if (!m_traceClosed)
					m_trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + text);
		}
	}
}
