namespace GuiElements.Commands
{
    public enum MessageTargetEnum
    {
        /// <summary>
        /// Explicit values fix the numbering so it does not shift if members are reordered.
        /// </summary>
        undefined          = 0,
        wpf                = 1,
        window             = 2,
        workView           = 3,
        process            = 4,
        properties         = 5,
        enumeratingObjects = 6
    };
}
