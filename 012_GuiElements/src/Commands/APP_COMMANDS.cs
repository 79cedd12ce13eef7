namespace GuiElements.Commands
{
    /// <summary>
    /// WM_COMMAND ids of the auxiliary tool bar's buttons (TEST_AuxModel). No id is given anywhere in
    /// the sources: the names follow in declaration order.
    /// </summary>
    public static class APP_COMMANDS
    {
        public static readonly uint SHOW_USERCONTROLS = 0;
        public static readonly uint SHOW_APPSETTINGS = 1;
        public static readonly uint SHOW_APPINFO = 2;
        public static readonly uint SHOW_HELP = 3;
        public static readonly uint CLOSE_APP = 4;
    }
}
