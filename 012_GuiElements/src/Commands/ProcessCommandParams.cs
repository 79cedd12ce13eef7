using System;

namespace GuiElements.Commands
{
    /// <summary>
    /// Параметры команды, адресованной процессу приложения.
    /// </summary>
    public class ProcessCommandParams : CommandParams
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="wParam">Message WParam</param>
        /// <param name="lParam">Message LParam</param>
        public ProcessCommandParams(uint message, uint wParam, long lParam = 0)
            : base(message, wParam, lParam, String.Empty, MessageTargetEnum.process)
        {
        }
    }
}
