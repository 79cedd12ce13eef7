/*
 * Serializable kinds of context panel items; Undefined, the zero value, is what default yields.
 */
using System;

namespace GuiResources
{
    [Serializable]
    public enum ContextPanelItemTypeEnum
    {
        Undefined,
        Button,
        ComboStateButton,
        ComboBoxImage,
        ComboBoxStyle,
        Separator,
        ButtonList
    }
}
