namespace GuiUtils.Test
{
    /// <summary>
    /// File names inside a case's report folder and snapshot folders.
    /// </summary>
    public static class NameResources
    {
        /// <summary>
        /// The test log that 016 writes comparison results to and the rules scripts read.
        /// </summary>
        public const string LogFileName = "log.txt";

        /// <summary>
        /// The work-area snapshot file; the same name as Properties.Internal.WorkAreaSnapshotName,
        /// without a leading separator so that Path.Combine keeps the folder.
        /// </summary>
        public const string WorkAreaSnapshotName = "WorkArea.bin";

        /// <summary>
        /// JSON with the human-readable description of every element named in the log.
        /// </summary>
        public const string UidDetailsFileName = "UidDetails.json";
    }
}
