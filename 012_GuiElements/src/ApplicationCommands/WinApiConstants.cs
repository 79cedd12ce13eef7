namespace GuiElements.ApplicationCommands
{
    /// <summary>
    /// Window messages that the WPF hosts of native windows look at in their hooks.
    /// </summary>
    public static class WinApiConstants
    {
        /// <summary>Sent to an inactive window when the user presses a mouse button over it.</summary>
        public const int WM_MOUSEACTIVATE = 0x0021;
    }
}
