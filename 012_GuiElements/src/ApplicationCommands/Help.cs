namespace GuiElements.ApplicationCommands
{
    /// <summary>
    /// Each base is 0x10000 apart, so an id added to a base stays in its range while it is below
    /// 0x10000, for example 0x010005 in the command range.
    /// </summary>
    public enum HelpCommandOffset
    {
        HID_BASE_COMMAND = 0x010000,
        HID_BASE_RESOURCE = 0x020000,
        HID_BASE_PROMPT = 0x030000,
        HID_BASE_NCAREAS = 0x040000,
        HID_BASE_CONTROL = 0x050000,
        HID_BASE_DISPATCH = 0x060000,
        /// <summary>
        /// Help of a dialog: its resource id on the resource base.
        /// </summary>
        USER_HELP_MASK = HID_BASE_RESOURCE
    };


    public enum HelpCommandParams : uint
    {
        /// <summary>
        /// Zero means no help request; the others follow in order from 1.
        /// </summary>
        undef = 0,
        help,
        whatNew,
        tutorial_3D,
        tutorial_2D
    };
}
