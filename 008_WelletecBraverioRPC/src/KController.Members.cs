using System;
using System.IO;

namespace Welletec.BraverioRPC
{
	/// <summary>
	/// Link to the K-Server (the CAD application's invisible RPC server), which runs as a child process.
	/// </summary>
	public unsafe partial class KController
	{
		/// <summary>
		/// The K-Server program, looked for in the application folder.
		/// </summary>
		private const string KServerName = "ksInvisible";

		/// <summary>
		/// How long TryReceiveMessage waits for a message.
		/// </summary>
		private const int ReceiveWaitMs = 50;

		private uint m_waitExitSec;

		~KController()
		{
			Dispose(false);
		}

		/// <summary>
		/// Starts the K-Server and waits up to waitStartSec for it to connect. On failure LastErrorMessageText
		/// holds "ksInvisible.exe is not found" or "ksInvisible.exe start failure".
		/// </summary>
		public bool CreateKServer(string kcTraceLogPathname, string ksTraceLogPathname, bool traceBuffering,
								  uint waitStartSec, uint waitExitSec, bool enableUITester)
		{
			ShutdownKServer();
			m_lastErrorMessage = null;
			m_waitExitSec = waitExitSec;

			var serverPathname = Path.Combine(AppContext.BaseDirectory, KServerName + ".exe");
			if (!File.Exists(serverPathname))
			{
				m_lastErrorMessage = KServerName + ".exe is not found";
				return false;
			}
			var arguments = "";
			if (!string.IsNullOrEmpty(ksTraceLogPathname))
				arguments += string.Format(" \"-trace={0}\"", ksTraceLogPathname);
			if (traceBuffering)
				arguments += " -traceBuffering";
			if (enableUITester)
				arguments += " -uiTester";

			m_rpcController = Module1.CreateRpcController(kcTraceLogPathname, traceBuffering);
			if (!Module1.StartRpcServer(m_rpcController, serverPathname, arguments.TrimStart(), waitStartSec))
			{
				Module1.DeleteRpcController(m_rpcController);
				m_rpcController = null;
				m_lastErrorMessage = KServerName + ".exe start failure";
				return false;
			}
			return true;
		}

		public void SendMessage(XMessage message)
		{
			Module1.SendRpcMessage(m_rpcController, message.m_xmlMess);
			GC.KeepAlive(message);
		}

		/// <summary>
		/// Waits briefly for the next message from the K-Server; throws when the server has terminated.
		/// </summary>
		public bool TryReceiveMessage(XMessage message)
		{
			var result = Module1.ReceiveRpcMessage(m_rpcController, message.m_xmlMess, ReceiveWaitMs);
			GC.KeepAlive(message);
			return result;
		}

		public void SendCancellationMessage()
		{
			Module1.SendRpcCancel(m_rpcController);
		}

		/// <summary>
		/// Asks the K-Server to exit (killing it after the exit timeout); does nothing when there is none.
		/// </summary>
		public void ShutdownKServer()
		{
			var controller = m_rpcController;
			if (controller == null)
				return;
			m_rpcController = null;
			Module1.StopRpcServer(controller, m_waitExitSec);
			Module1.DeleteRpcController(controller);
		}

		/// <summary>
		/// Kills the K-Server.
		/// </summary>
		public void TerminateKServer()
		{
			var controller = m_rpcController;
			if (controller == null)
				return;
			m_rpcController = null;
			Module1.KillRpcServer(controller);
			Module1.DeleteRpcController(controller);
		}
	}
}
