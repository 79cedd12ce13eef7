namespace GuiUtils.Test
{
    /// <summary>
    /// Key event kinds; the values are the KEYEVENTF flags SendInput takes.
    /// </summary>
    public enum KeyActionType
    {
        KeyDown = 0,
        KeyUp = 2
    }

    /// <summary>
    /// Mouse event kinds; the values are passed to SendInput as MOUSEEVENTF flags.
    /// </summary>
    public enum MouseActionType
    {
        MouseMove = 0x0001,
        LeftMouseDown = 0x0002,
        LeftMouseUp = 0x0004,
        RightMouseDown = 0x0008,
        RightMouseUp = 0x0010
    }

    /// <summary>
    /// Which option must allow a snapshot of an element registered in TestUtil.ElementsForSnapshots.
    /// </summary>
    public enum SnapshotType
    {
        Default,
        QuickPanel,
        TransparentTree,
        ModeButtons
    }

    /// <summary>
    /// The kind of step the recorder is about to write, announced through BeforeRecordEvent.
    /// </summary>
    public enum ActionCategory
    {
        Mouse,
        Keyboard,
        Snapshot,
        Resize,
        Drag,
        Files,
        WorkArea,
        Wait
    }
}
