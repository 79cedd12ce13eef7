/*
 * Wraps a native Message pointer. Cast retypes it through Module1.CastMessage, and
 * CheckMessageForMatchItsType returns Module1.CheckMessageType's answer. Destroy and both Dispose
 * paths call Release.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Interprocess.XmlMessage;

namespace Welletec.BraverioRPC
{
	public unsafe partial class XMessage : IDisposable
	{
		internal unsafe Message* m_xmlMess;

		public unsafe void Cast(MessageType messageType)
		{
			// The enum's numeric value is passed unchanged, so MessageType order decides which
			// native type is used.
			Module1.CastMessage(m_xmlMess, (Interprocess.XmlMessage.Type)messageType);
			GC.KeepAlive((object)this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CheckMessageForMatchItsType()
		{
			bool result = Module1.CheckMessageType(m_xmlMess);
			GC.KeepAlive((object)this);
			return result;
		}

		private void Destroy()
		{
			Release();
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Release();
				return;
			}
			Release();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize((object)this);
			GC.KeepAlive((object)this);
		}
	}
}
