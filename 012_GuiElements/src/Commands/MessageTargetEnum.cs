/*
 * Names message targets numbered 0 to 7, and adds alias names that reuse those values.
 */
namespace GuiElements.Commands
{
    public enum MessageTargetEnum
    {
        undefined          = 0,
        wpf                = 1,
        window             = 2,
        workView           = 3,
        process            = 4,
        properties         = 5,
        enumeratingObjects = 6,
        openapi_manager    = 7,

        // Names the main window (015) gives the same targets.
        Unk                = undefined,
        /// <summary>
        /// Message and Document are both 2, and Doc and VarInput are both 3, so ToString cannot
        /// tell which alias was meant.
        /// </summary>
        ControlChange      = wpf,
        Message            = window,
        Document           = window,
        Doc                = workView,
        VarInput           = workView,
        Parameter          = process,
        PropertiesShow     = properties
    };
}
