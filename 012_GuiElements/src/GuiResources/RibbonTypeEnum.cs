namespace GuiResources
{
    /// <summary>
    /// Multiline is zero and so the default layout.
    /// </summary>
    public enum RibbonTypeEnum
    {
        Multiline,
        Linear,
        // The tool-bar tray model names the default layout so.
        Standard = Multiline
    }
}
