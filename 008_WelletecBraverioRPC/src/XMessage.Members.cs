using System;
using System.IO;

namespace Welletec.BraverioRPC
{
	/// <summary>
	/// One XML message: the root element name is the message type (a <see cref="MessageType"/> name), the
	/// children are its fields, named by kind: str_, uint_, bool_ and list_ (with item children).
	/// </summary>
	public unsafe partial class XMessage
	{
		private static bool s_typesLoaded;

		private static readonly object s_typesLock = new object();

		public XMessage()
		{
			m_xmlMess = Module1.NewMessage();
		}

		public XMessage(MessageType messageType)
			: this()
		{
			Cast(messageType);
		}

		~XMessage()
		{
			Dispose(false);
		}

		/// <summary>
		/// Registers the message types with the message library; later calls do nothing.
		/// </summary>
		public static void LoadTypes()
		{
			lock (s_typesLock)
			{
				if (s_typesLoaded)
					return;
				foreach (MessageType type in Enum.GetValues(typeof(MessageType)))
					Module1.RegisterMessageType((Interprocess.XmlMessage.Type)type, type.ToString());
				s_typesLoaded = true;
			}
		}

		/// <summary>
		/// The message as one unformatted line of XML.
		/// </summary>
		public string XmlString
		{
			get
			{
				var result = Module1.MessageToString(m_xmlMess);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// The message type name (the root element name).
		/// </summary>
		public string Title
		{
			get
			{
				var result = Module1.GetMessageTitle(m_xmlMess);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Gets a field value (null when absent), or adds or replaces a field.
		/// </summary>
		public string this[string field]
		{
			get
			{
				var result = Module1.GetMessageField(m_xmlMess, field);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Module1.SetMessageField(m_xmlMess, field, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Replaces the message with the given XML text.
		/// </summary>
		public void Deserialize(string xmlString)
		{
			Module1.ParseMessage(m_xmlMess, xmlString);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Replaces the message with the XML file's content; false when the file cannot be read or parsed.
		/// </summary>
		public bool LoadFromFile(string pathname)
		{
			try
			{
				Deserialize(File.ReadAllText(pathname));
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void Release()
		{
			var message = m_xmlMess;
			m_xmlMess = null;
			Module1.DeleteMessage(message);
		}
	}
}
