/*
 * Holds an enum of data context modes with alias names and an enum of sketch state icons. Aliases
 * reuse values, so a single switch cannot have both Document and Drawings cases.
 */
namespace GuiElements.ApplicationModels
{
    public enum DataContextModeEnum
    {
        Undefined,
        StartPage,
        Document,
        Preview,
        UICustomizing,

        // Names the main window (015) gives the same modes.
        Designer = StartPage,
        MultiPurpose = Document,
        Documents = Document,
        Drawings = Document,
        PolygonalModels = Document,
        Normal = Document,
        Runtime = Preview,
        UiCustomizing = UICustomizing
    }

    public enum DocumentModeStateIconEnum
    {
        Undef,
        SketchDefault,
        SketchDefined,
        SketchNotFullyDefined,
        SketchRedefned
    }
}
