namespace GuiUtils.Test
{
    /// <summary>
    /// Per-action playback flags attached to every recorded action.
    /// </summary>
    public class ActionInfo
    {
        /// <summary>
        /// Marks the action the slow-motion player will play next; TestableWindow looks it up to
        /// replace it.
        /// </summary>
        public bool IsPlayNext { get; set; }
    }
}
