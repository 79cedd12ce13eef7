// Stand-in for the native Interprocess library's XML message (Interprocess::XmlMessage), which cannot be had.
// A Message is a small unmanaged handle to a managed XML element, so the wrapper's Message* code works unchanged.
using System;

namespace Interprocess.XmlMessage
{
	/// <summary>
	/// Native message type id; the wrapper registers the names for the ids (Module1.RegisterMessageType).
	/// </summary>
	public enum Type
	{
	}

	/// <summary>
	/// One XML message: the root element name is the message type, the children are its fields.
	/// </summary>
	public struct Message
	{
		internal IntPtr m_body;
	}
}
