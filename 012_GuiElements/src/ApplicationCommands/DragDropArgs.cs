/*
 * Pairs a target window with a list of file names; only the two bool flags can be set after
 * construction, so any code holding the instance can write them.
 */
namespace GuiElements.ApplicationCommands
{
    public class DragDropArgs
    {
        public DragDropArgs(System.Windows.Window wnd, string[] files)
        {
            FileNames = files;
            TargetWindow = wnd;
        }

        public System.Windows.Window TargetWindow         { get; private set; } = null;
        public string[] FileNames                         { get; private set; } = null;
        public bool     CanDragDrop                       { get; set; }
        public bool     CanInsert                         { get; set; }
    }
}
