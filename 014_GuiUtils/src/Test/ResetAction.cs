/*
 * A scenario step that asks the player to reset and then continues; nothing is written to the
 * scenario XML.
 */
namespace GuiUtils.Test
{
    class ResetAction : IAction
    {
        public ActionInfo Info { get; set; }

        public void AddToXml(System.Xml.XmlDocument doc)
        {
        }

        public bool Play()
        {
            Player.Instance.OnReset();
            return true;
        }
    }
}
