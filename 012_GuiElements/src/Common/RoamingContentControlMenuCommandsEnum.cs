/*
 * Positions for roaming content; Undefined is zero and the others count up from one.
 */
namespace GuiElements.Common
{
    public enum RoamingContentControlMenuCommandsEnum
    {
        Undefined = 0,

        LeftTopPosition = 1,

        LeftBottomPosition,

        RightTopPosition,

        RightBottomPosition,

        BottomStratchedPosition,
    }
}
