using System;

namespace GuiElements.Commands
{
    /// <summary>
    /// Параметры для вызова команды через WM_COMMAND
    /// </summary>
    [Serializable]
    public class WmCommandParams : CommandParams
    {
        /// <summary>
        /// Windows WM_COMMAND message code; the command id is passed as WParam.
        /// </summary>
        private const uint WmCommand = 0x0111;

        public WmCommandParams(uint id)
            : base(WmCommand, id, 0, "Braverio", MessageTargetEnum.window)
        {
        }
    }
}
