/*
 * Lists context panel placements; Undefined is the zero default value.
 */
namespace GuiResources
{
    public enum ContextPanelCollectionEnum
    {
        Undefined,
        Top,
        Bottom,
        TopBottom
    }
}
