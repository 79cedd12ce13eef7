/*
 * Holds a native RpcController pointer and answers ServerExists by passing that pointer to
 * Module1.RpcServerExists. The constructor calls XMessage.LoadTypes first. Every teardown path
 * (Destroy, Release, and Dispose with either flag) ends in ShutdownKServer.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Interprocess;
using System.Runtime.CompilerServices;

namespace Welletec.BraverioRPC
{
	public unsafe partial class KController : IDisposable
	{
		private unsafe RpcController* m_rpcController;

		private string m_lastErrorMessage;

		public unsafe KController()
		{
			// The pointer starts null, and ServerExists passes whatever value it holds at that
			// moment.
			m_rpcController = (RpcController*)null;
			m_lastErrorMessage = null;
			XMessage.LoadTypes();
			GC.KeepAlive((object)this);
		}

		private void Destroy()
		{
			ShutdownKServer();
		}

		private void Release()
		{
			ShutdownKServer();
		}

		public string LastErrorMessageText => m_lastErrorMessage;

		public unsafe bool ServerExists
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result;
				result = Module1.RpcServerExists(m_rpcController);
				// Keeps this instance reachable until the native call has returned and the result
				// is stored.
				GC.KeepAlive((object)this);
				return result;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ShutdownKServer();
				return;
			}
			ShutdownKServer();
		}

		public void Dispose()
		{
			Dispose(true);
			// Dispose has already shut the server down, so the finalizer does not need to run.
			GC.SuppressFinalize((object)this);
			GC.KeepAlive((object)this);
		}
	}
}
