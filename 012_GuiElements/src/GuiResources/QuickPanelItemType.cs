/*
 * Serializable quick panel item kinds; Separator is the zero value, so an unset field reads as
 * Separator.
 */
using System;

namespace GuiResources
{
    [Serializable]
    public enum QuickPanelItemType
    {
        Separator,
        Command,
        CommandsGroup,
        ModeButton,
        MenuButton,
        ComboSplitButton,
        OrientationButton,
        CoordinateBox,
        NumericComboBox,
        CoordinateSystem
    }
}
