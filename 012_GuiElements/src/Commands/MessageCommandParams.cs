using System;

namespace GuiElements.Commands
{
	/// <summary>
	/// Generic parameters for any message and target; use this when no dedicated subclass fits, and
	/// pass messageTarget to send elsewhere than the application window.
	/// </summary>
	public class MessageCommandParams : CommandParams
    {
        /// <summary>
        /// Constructor for targeting the specified messageTarget. By default targets the application window.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="wParam">Message WParam</param>
        /// <param name="lParam">Message LParam</param>
        /// <param name="messageTarget">MessageTargetEnum</param>
        public MessageCommandParams(uint message, uint wParam, long lParam, MessageTargetEnum messageTarget = MessageTargetEnum.window) :
            base(message, wParam, lParam, String.Empty, messageTarget)
        {
        }
    }
}
