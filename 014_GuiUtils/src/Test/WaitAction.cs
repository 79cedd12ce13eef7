/*
 * Pauses for a number of milliseconds. Play starts a DispatcherTimer and returns at once, and the
 * first tick resumes the player. The delay round-trips as the Delay attribute.
 */
using System;
using System.Linq;
using System.Windows.Threading;

namespace GuiUtils.Test
{
    public class WaitAction : IAction
    {
        private int _delay;

        public WaitAction(string delay)
        {
            // Convert.ToInt32 turns null into 0 and throws on non-numeric text.
            _delay = Convert.ToInt32(delay);
        }

        public ActionInfo Info { get; set; }

        public void AddToXml(System.Xml.XmlDocument doc)
        {
            System.Xml.XmlNode actionNode = doc.CreateNode(System.Xml.XmlNodeType.Element, this.GetType().Name, string.Empty);
            System.Xml.XmlAttribute delayAttr = doc.CreateAttribute("Delay");
            delayAttr.Value = _delay.ToString();
            actionNode.Attributes.Append(delayAttr);
            doc.DocumentElement.AppendChild(actionNode);
        }

        public bool Play()
        {
            DispatcherTimer timer = new DispatcherTimer();
            // The value is read as milliseconds, so "1500" waits 1.5 s.
            timer.Interval = new TimeSpan(0, 0, 0, 0, _delay);
            timer.Tick += new EventHandler((a, b) =>
            {
                Player.Instance.Resume();
                // Stopping inside the tick makes the timer fire only once, so Resume is not called
                // again.
                timer.Stop();
            });
            timer.Start();
            return true;
        }

        public override string ToString()
        {
            return $"WaitAction, delay={_delay}";
        }
    }
}
