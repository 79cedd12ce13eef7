/*
 * Describes a tool tip: a short text, an optional reason and command id, and timing values for the
 * simple and extended display. ToolTipDefinitionEx adds up to three descriptions, an image source
 * and an installation path. The public constructor sets the timing defaults, and the internal
 * constructor copies a prototype but attaches a different extended part. ToolTipWithShortcut looks
 * the command up in the global shortcut settings and adds its current shortcut to the text.
 */
using System;
using System.Windows;
using GuiElements.GuiSettings;

namespace GuiElements.Common
{
	/// <summary>
	/// Base of tool tip description and implementation.
	/// Contains a predefined short text.
	/// Implements propeties about the time display.
	/// </summary>
	public struct ToolTipDefinition
	{
		private string _toolTip;
		private string _reason;
		private ToolTipDefinitionEx _toolTipEx;
		private string _commandId;

		private TimeSpan _showDelay;
		private TimeSpan _showExtendedDelay;
		private TimeSpan _simpleDisplayInterval;
		private TimeSpan _extendedDisplayInterval;

		/// <summary>
		/// A default-constructed instance skips these defaults: its timings are all TimeSpan.Zero
		/// and its text is null.
		/// </summary>
		public ToolTipDefinition(string toolTip, string reason = null, string commandId = null)
		{
			_toolTip = toolTip;
			_reason = reason;
			// This extended part has a null first description, so its IsDefined is false until one
			// is assigned.
			_toolTipEx = new ToolTipDefinitionEx();
			_commandId = commandId;

			_showDelay = TimeSpan.FromMilliseconds(400);
			_showExtendedDelay = TimeSpan.FromSeconds(2);
			_simpleDisplayInterval = TimeSpan.FromSeconds(6);
			_extendedDisplayInterval = TimeSpan.FromSeconds(30);
		}

		/// <summary>
		/// Every value is copied from the prototype except the extended part, which is replaced by
		/// toolTipEx.
		/// </summary>
		internal ToolTipDefinition(ToolTipDefinition prototype, ToolTipDefinitionEx toolTipEx)
		{
			_toolTip = prototype.ToolTip;
			_reason = prototype.Reason;
			_toolTipEx = toolTipEx;
			_commandId = prototype._commandId;

			_showDelay = prototype.ShowDelay;
			_showExtendedDelay = prototype.ShowExtendedDelay;
			_simpleDisplayInterval = prototype.SimpleDisplayInterval;
			_extendedDisplayInterval = prototype.ExtendedDisplayInterval;
		}

		public bool IsDefined { get { return !string.IsNullOrEmpty(_toolTip);} }

		public string ToolTip { get { return _toolTip; } }

		public string Reason { get { return _reason; } }

		public ToolTipDefinitionEx ToolTipEx { get { return _toolTipEx; } set { _toolTipEx = value; } }

		/// <summary>
		/// Zero and positive delays are accepted. A negative value is silently ignored, and the old
		/// delay is kept.
		/// </summary>
		public TimeSpan ShowDelay { get { return _showDelay; } set { if (TimeSpan.Compare(TimeSpan.Zero, value) <= 0) _showDelay = value; } }
		/// <summary>
		/// This setter and the two interval setters below need a strictly positive value, so zero
		/// is ignored as well.
		/// </summary>
		public TimeSpan ShowExtendedDelay { get { return _showExtendedDelay; } set { if (TimeSpan.Compare(TimeSpan.Zero, value) < 0) _showExtendedDelay = value; } }
		
		public TimeSpan SimpleDisplayInterval { get { return _simpleDisplayInterval; } set { if (TimeSpan.Compare(TimeSpan.Zero, value) < 0) _simpleDisplayInterval = value; } }
		public TimeSpan ExtendedDisplayInterval { get { return _extendedDisplayInterval; } set { if (TimeSpan.Compare(TimeSpan.Zero, value) < 0) _extendedDisplayInterval = value; } }

		public string CommandId { get { return _commandId; } set { _commandId = value; } }

		public string ToolTipWithShortcut
		{
			get
			{
				string toolTip = ToolTip;

				if (!string.IsNullOrEmpty(_commandId))
				{
					// The id is first mapped through GetOriginalCommand, and the shortcut lookup
					// uses that mapped id, not _commandId itself.
					string commandId = GuiSettings.GuiSettings.Instance.Shortcuts.GetOriginalCommand(_commandId);
					Shortcuts.CommandShortcuts shortCuts = GuiSettings.GuiSettings.Instance.Shortcuts.GetCommandShortcuts(commandId);

					// If there is no shortcut entry or its current shortcut is empty, the plain
					// tool tip text is returned.
					if (shortCuts != null && !shortCuts.Current.IsEmpty)
					{
						// The format string gets the tool tip as argument 0 and the shortcut's
						// string form as argument 1.
						toolTip = string.Format(Properties.Internal.String_ToolTipWithShortcut, toolTip, shortCuts.Current.ToString());
					}
				}
				return toolTip;
			}
		}
	}

	// =========================================================================================================================================
	/// <summary>
	/// Base for a more complex or detailed tool tip. Beyond the short text it adds several
	/// more text types, an image and an path to the installed help application.
	/// </summary>
	public struct ToolTipDefinitionEx
	{
		private readonly string _description1;
		private readonly string _description2;
		private readonly string _description3;
		private readonly string _imageSource;
		private readonly string _appInstallationPath;

		/// <summary>
		/// Chaining to this() zeroes every field first, and then each parameter is assigned. The
		/// readonly fields make the value unchangeable after construction.
		/// </summary>
		public ToolTipDefinitionEx(string description1, string description2 = null, string description3 = null,
			string imageSource = null, string appInstallationPath = null) :
			this()
		{
			_description1 = description1;
			_description2 = description2;
			_description3 = description3;
			_imageSource = imageSource;
			_appInstallationPath = appInstallationPath;
		}

		/// <summary>
		/// Only Description1 decides this. Other descriptions, an image or a path without it still
		/// count as undefined.
		/// </summary>
		public bool IsDefined { get { return !string.IsNullOrEmpty(_description1); } }

		public string Description1 { get { return _description1; } }

		public string Description2 { get { return _description2; } }

		public string Description3 { get { return _description3; } }

		public string ImageSource { get { return _imageSource; } }

		public string AppInstallationPath { get { return _appInstallationPath;} }
	}
}
