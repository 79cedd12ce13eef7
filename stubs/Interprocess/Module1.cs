// Stand-in for the global functions of the native Interprocess library and of the C++/CLI wrapper module
// (<Module>), which cannot be had. They work on the Message and RpcController handles of this folder.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Interprocess;
using Interprocess.XmlMessage;

public static unsafe class Module1
{
	private sealed class MessageBody
	{
		public XElement Root;
	}

	private static readonly Dictionary<int, string> s_typeNames = new Dictionary<int, string>();
	private static readonly Dictionary<string, int> s_typeIds = new Dictionary<string, int>();

	/// <summary>
	/// Registers the name of a message type id; registering the same pair again does nothing.
	/// </summary>
	public static void RegisterMessageType(Interprocess.XmlMessage.Type type, string name)
	{
		lock (s_typeNames)
		{
			s_typeNames[(int)type] = name;
			s_typeIds[name] = (int)type;
		}
	}

	public static Message* NewMessage()
	{
		var message = (Message*)NativeMemory.Alloc((nuint)sizeof(Message));
		message->m_body = GCHandle.ToIntPtr(GCHandle.Alloc(new MessageBody()));
		return message;
	}

	public static void DeleteMessage(Message* message)
	{
		if (message == null)
			return;
		GCHandle.FromIntPtr(message->m_body).Free();
		NativeMemory.Free(message);
	}

	private static MessageBody Body(Message* message)
	{
		if (message == null)
			throw new ObjectDisposedException("Message");
		return (MessageBody)GCHandle.FromIntPtr(message->m_body).Target;
	}

	/// <summary>
	/// Makes the message an empty message of the given type.
	/// </summary>
	public static void CastMessage(Message* message, Interprocess.XmlMessage.Type type)
	{
		string name;
		lock (s_typeNames)
			if (!s_typeNames.TryGetValue((int)type, out name))
				throw new ArgumentOutOfRangeException(nameof(type), type, "Unknown message type");
		Body(message).Root = new XElement(name);
	}

	/// <summary>
	/// True when the root names a registered type and every field has a known kind whose value fits it:
	/// str_ (text), uint_ (unsigned number), bool_ (true/false), list_ (item children).
	/// </summary>
	public static bool CheckMessageType(Message* message)
	{
		var root = Body(message).Root;
		if (root == null)
			return false;
		lock (s_typeNames)
			if (!s_typeIds.ContainsKey(root.Name.LocalName))
				return false;
		foreach (var field in root.Elements())
		{
			var name = field.Name.LocalName;
			if (name.StartsWith("str_"))
				continue;
			if (name.StartsWith("uint_") && uint.TryParse(field.Value, out _))
				continue;
			if (name.StartsWith("bool_") && (field.Value == "true" || field.Value == "false"))
				continue;
			if (name.StartsWith("list_") && (field.HasElements || field.Value.Length == 0) && AllItems(field))
				continue;
			return false;
		}
		return true;
	}

	private static bool AllItems(XElement list)
	{
		foreach (var item in list.Elements())
			if (item.Name.LocalName != "item" || item.HasElements)
				return false;
		return true;
	}

	/// <summary>
	/// Replaces the message with the given XML text; throws when the text is not well-formed XML.
	/// </summary>
	public static void ParseMessage(Message* message, string xml)
	{
		Body(message).Root = XElement.Parse(xml);
	}

	/// <summary>
	/// The message as one unformatted line of XML (empty for a message with no type yet).
	/// </summary>
	public static string MessageToString(Message* message)
	{
		var root = Body(message).Root;
		return root == null ? "" : root.ToString(SaveOptions.DisableFormatting);
	}

	public static string GetMessageTitle(Message* message)
	{
		var root = Body(message).Root;
		return root == null ? "" : root.Name.LocalName;
	}

	public static string GetMessageField(Message* message, string field)
	{
		var root = Body(message).Root;
		var element = root == null ? null : root.Element(field);
		return element == null ? null : element.Value;
	}

	/// <summary>
	/// Adds the field or replaces its value.
	/// </summary>
	public static void SetMessageField(Message* message, string field, string value)
	{
		var body = Body(message);
		if (body.Root == null)
			throw new InvalidOperationException("The message has no type");
		body.Root.SetElementValue(field, value ?? "");
	}

	public static RpcController* CreateRpcController(string traceLogPathname, bool traceBuffering)
	{
		var controller = (RpcController*)NativeMemory.Alloc((nuint)sizeof(RpcController));
		controller->m_channel = GCHandle.ToIntPtr(GCHandle.Alloc(new RpcChannel(traceLogPathname, traceBuffering)));
		return controller;
	}

	private static RpcChannel Channel(RpcController* controller)
	{
		if (controller == null)
			throw new InvalidOperationException("There is no RPC server");
		return (RpcChannel)GCHandle.FromIntPtr(controller->m_channel).Target;
	}

	public static void DeleteRpcController(RpcController* controller)
	{
		if (controller == null)
			return;
		var handle = GCHandle.FromIntPtr(controller->m_channel);
		((RpcChannel)handle.Target).Close();
		handle.Free();
		NativeMemory.Free(controller);
	}

	/// <summary>
	/// Starts the server process and waits up to waitStartSec for its first message.
	/// </summary>
	public static bool StartRpcServer(RpcController* controller, string fileName, string arguments, uint waitStartSec)
	{
		return Channel(controller).Start(fileName, arguments, waitStartSec);
	}

	/// <summary>
	/// Accepts a null controller (no server).
	/// </summary>
	public static bool RpcServerExists(RpcController* controller)
	{
		return controller != null && Channel(controller).Exists;
	}

	public static void SendRpcMessage(RpcController* controller, Message* message)
	{
		Channel(controller).Send(MessageToString(message));
	}

	/// <summary>
	/// Waits up to waitMs for the next message; throws when the server has terminated.
	/// </summary>
	public static bool ReceiveRpcMessage(RpcController* controller, Message* message, int waitMs)
	{
		var xml = Channel(controller).Receive(waitMs);
		if (xml == null)
			return false;
		ParseMessage(message, xml);
		return true;
	}

	public static void SendRpcCancel(RpcController* controller)
	{
		Channel(controller).Send(RpcChannel.CancelMessage);
	}

	/// <summary>
	/// Asks the server to exit and waits up to waitExitSec, then kills it.
	/// </summary>
	public static void StopRpcServer(RpcController* controller, uint waitExitSec)
	{
		Channel(controller).Stop(waitExitSec);
	}

	public static void KillRpcServer(RpcController* controller)
	{
		Channel(controller).Kill();
	}
}
