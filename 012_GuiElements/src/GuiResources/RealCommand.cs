/*
 * Pairs a string id with a numeric command code and an availability flag.
 */
namespace GuiResources
{
    public class RealCommand
    {
        public string Id { get; set; }

        public uint Cmd { get; set; }

        public bool IsAvailable { get; set; }
    }
}
