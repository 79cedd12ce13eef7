using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// One step of a recorded scenario: it writes itself into Test.xml and replays itself.
    /// </summary>
    public interface IAction
    {
        ActionInfo Info { get; set; }

        void AddToXml(XmlDocument doc);

        /// <summary>
        /// Returns false when the step could not be played; the player then retries it.
        /// </summary>
        bool Play();
    }

    /// <summary>
    /// A step that can merge with the step after it (a press and a release into one click).
    /// </summary>
    public interface IFoldable
    {
        /// <summary>
        /// Returns the merged step, or null when the two steps do not form a pair.
        /// </summary>
        IAction FoldTwo(IAction action1, IAction action2);
    }
}
