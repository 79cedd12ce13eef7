/*
 * Holds the parameters of a message-style command: two numeric words, a long, a string and an
 * object payload, plus a target kind and a layout manager id. Instances are built empty, from
 * explicit values, by copying another instance, or from a CommandDescription whose app id picks
 * the message number. Equality compares the numeric fields, the target kind and SParam ordinally.
 */
using System;
using GuiResources;

namespace GuiElements.Commands
{
	[Serializable]
	public class CommandParams
	{
		public const string BraverioAppId = "Braverio";

		public uint Message;
		public uint WParam;
		public long LParam;
		public string SParam;
		public object OParam;

		public IntPtr BraverioEventHandler;
		public MessageTargetEnum MessageTargetType;

		private bool _frozen;
        private bool _deactivateCanExecute;
		public bool IsShortcut { get; set; }
		/// <summary>
		/// -1 means no layout manager id has been set yet.
		/// </summary>
		private int _layoutManagerId = -1;
		private bool _invisibleCanExecute = true;
 
		public int WindowLayoutManagerId { 
			get => _layoutManagerId;
			// While frozen, an assignment is ignored and the previous id stays; after
			// Freeze(true), setting 5 leaves -1 in place.
			set => 	_layoutManagerId  = _frozen? _layoutManagerId : value; }
        public bool DeactivateCanExecute
        {
            get => _deactivateCanExecute;
            set => _deactivateCanExecute = value;
        }
		public bool InvisibleCanExecute
		{
			get => _invisibleCanExecute;
			set => _invisibleCanExecute = value;
		}

		public static uint AppIdToUInt(string appId)
		{
			// Any value other than exactly "Braverio", null included, maps to 2.
			return BraverioAppId.Equals(appId) ? 1u : 2u;
		}

        public void Freeze(bool v)
		{
			_frozen = v;
		}

        public CommandParams()
		{
			Message = 0;
			WParam = 0;
			LParam = 0;
			SParam = string.Empty;
			MessageTargetType = MessageTargetEnum.undefined;
            BraverioEventHandler = IntPtr.Zero;
        }

        public CommandParams(uint message, uint wParam, long lParam, string sParam, MessageTargetEnum messageTargetType)
		{
			Message = message;
			WParam = wParam;
			LParam = lParam;
			SParam = sParam;
			MessageTargetType = messageTargetType;
            BraverioEventHandler = IntPtr.Zero;
        }

        public CommandParams(CommandParams commandParams)
        {
            Message = commandParams.Message;
			WParam = commandParams.WParam;
			LParam = commandParams.LParam;
			SParam = commandParams.SParam;
			MessageTargetType = commandParams.MessageTargetType;
		}

        public CommandParams(CommandDescription command)
        {
			// The Braverio app id gets the fixed message 273; any other app id gets APP_COMMAND,
			// with the app id kept in SParam.
			Message = command.AppId == BraverioAppId ? 273u : BraverioMessages.APP_COMMAND;
            WParam = command.RealCommandId;
			LParam = 0;
			SParam = command.AppId;
			MessageTargetType = MessageTargetEnum.window;
			BraverioEventHandler = IntPtr.Zero;
        }

        public static bool operator ==(CommandParams lhs, CommandParams rhs)
		{
			if (lhs is null && rhs is null)
			{
				return true;
			}

			if (lhs is null || rhs is null)
			{
				return false;
			}

			// Nulls are handled first so these field reads are never made on null; OParam, the
			// handler, the flags and the layout id take no part in equality.
			return lhs.Message == rhs.Message &&
				lhs.WParam == rhs.WParam &&
				lhs.LParam == rhs.LParam &&
				lhs.MessageTargetType == rhs.MessageTargetType &&
                string.CompareOrdinal(lhs.SParam, rhs.SParam) == 0;
        }

        public static bool operator !=(CommandParams a, CommandParams b) => !(a == b);

        public override bool Equals(object obj)
        {
            if (obj is null)
			{
				return false;
			}

			return obj is CommandParams && this == (CommandParams)obj;
        }

		public override int GetHashCode()
		{
			// Reads only fields that == also compares, so equal instances get equal hashes.
			return (int)(Message & WParam) | ~(int)LParam;
		}

        public override string ToString()
        {
            // Example: SParam "Braverio" and WParam 42 give "Braverio42"; a null SParam yields just
            // the number.
            return SParam + WParam;
        }

		/// <summary>
		/// Connection request carried in LParam by the on/off rows of the licence dialog.
		/// </summary>
		public enum ConnectType
		{
			Connect,
			Suspend,
			Disconnect
		}
	}
}
