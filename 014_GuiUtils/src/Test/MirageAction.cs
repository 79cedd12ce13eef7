using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace GuiUtils.Test
{
    /// <summary>
    /// Kept so that scenarios containing this element still load. It writes nothing and always
    /// succeeds.
    /// </summary>
    class MirageAction : IAction
    {
        public ActionInfo Info { get; set; }

        public void AddToXml(System.Xml.XmlDocument doc)
        {
            // экшн оставлен для обратной совместимости
            // действие выполняться не должно, т.к. реализация полностью исключена
        }

        public bool Play()
        {
            return true;
        }
    }
}
