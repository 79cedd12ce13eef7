/*
 * Serializable tool bar item kinds; Undefined, value zero, is what an unset field holds.
 */
using System;

namespace GuiResources
{
    [Serializable]
    public enum ToolBarItemTypeEnum
    {
        Undefined,
        Command,
        CommandGroup,
        MenuButton,
        ModeButton,
        SpcScaleControl,
        SpcPageControl,
        NumericComboBox,
        TextBox,
        Separator
    }
}
