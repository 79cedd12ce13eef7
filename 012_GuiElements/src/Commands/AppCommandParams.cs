using GuiResources;
using System;

namespace GuiElements.Commands
{
    /// <summary>
    /// Параметры для вызова команды через WM_APP message
    /// </summary>
    [Serializable]
    public class AppCommandParams : CommandParams
    {
        /// <param name="id">Command id obtained from CommandDescription.ParamId</param>
        /// <param name="appID">String - application id obtained from CommandDescription.Param</param>
        public AppCommandParams(uint id, string appID)
            : base(BraverioMessages.APP_COMMAND, id, 0, appID, MessageTargetEnum.window)
        {
        }
    }
}
