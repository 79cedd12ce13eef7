namespace GuiElements.ApplicationModels
{
    public enum DataContextModeEnum
    {
        Undefined,
        StartPage,
        Document,
        Preview,
        UICustomizing
    }

    public enum DocumentModeStateIconEnum
    {
        Undef,
        SketchDefault,
        SketchDefined,
        SketchNotFullyDefined,
        /// <summary>
        /// Member name is used as written; renaming it changes any stored or compared name.
        /// </summary>
        SketchRedefned
    }
}
