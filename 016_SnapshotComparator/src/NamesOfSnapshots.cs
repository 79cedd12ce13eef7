/*
 * Holds snapshot file names as static, mutable strings; only WindowName and WorkAreaName start
 * with a backslash.
 */
namespace SnapshotComparator
{

    public struct NamesOfSnapshots
    {
        public static string WindowName = @"\Window.xml";
        public static string PopupName = "Popup.xml";
        public static string ActiveDialogName = "ActiveDialog.xml";
        public static string WorkAreaName = @"\WorkArea.bin";
    }
}
