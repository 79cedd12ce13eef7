using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// A press and a release of the same button on the same element, played as one step.
    /// Written to the scenario as its two MouseAction elements, which FoldPairs merges again on
    /// load.
    /// </summary>
    public class ClickAction : IAction
    {
        private readonly MouseAction _down;
        private readonly MouseAction _up;

        public ClickAction(MouseAction down, MouseAction up)
        {
            _down = down;
            _up = up;
            var doc = new XmlDocument();
            var node = doc.CreateElement(GetType().Name);
            node.SetAttribute("Uid", down.Uid);
            node.SetAttribute("MouseActionType", down.ActionType.ToString());
            Info = new ActionInfo(node);
        }

        public ActionInfo Info { get; set; }

        public bool IsLongDelayItem => _down.IsLongDelayItem;

        public string Uid => _down.Uid;

        public void AddToXml(XmlDocument doc)
        {
            _down.AddToXml(doc);
            _up.AddToXml(doc);
        }

        /// <summary>
        /// The release is sent only after the press was played.
        /// </summary>
        public bool Play()
        {
            return _down.Play() && _up.Play();
        }

        /// <summary>
        /// Two clicks are the same when they press the same button on the same element.
        /// </summary>
        public bool IsSame(ClickAction other)
        {
            return other != null && _down.Equals(other._down);
        }

        public override string ToString()
        {
            return $"ClickAction, Uid={_down.Uid}, button={_down.ActionType}";
        }
    }

    /// <summary>
    /// A KeyDown and KeyUp of the same key, played as one step; written as its two KeyAction
    /// elements.
    /// </summary>
    public class KeyPressAction : IAction
    {
        private readonly KeyAction _down;
        private readonly KeyAction _up;

        public KeyPressAction(KeyAction down, KeyAction up)
        {
            _down = down;
            _up = up;
        }

        public ActionInfo Info { get; set; }

        public void AddToXml(XmlDocument doc)
        {
            _down.AddToXml(doc);
            _up.AddToXml(doc);
        }

        public bool Play()
        {
            return _down.Play() && _up.Play();
        }

        public override string ToString()
        {
            return $"KeyPressAction, {_down}";
        }
    }

    /// <summary>
    /// Breakpoint of the scenario: playing it switches the player to step-by-step mode and shows
    /// the slow-motion window.
    /// </summary>
    public class SlowMotionAction : IAction
    {
        public ActionInfo Info { get; set; }

        public void AddToXml(XmlDocument doc)
        {
            doc.DocumentElement.AppendChild(doc.CreateElement(GetType().Name));
        }

        public bool Play()
        {
            if (!Player.Instance.IsSlowMotion)
            {
                Player.Instance.EnterSlowMotionMode();
                if (Player.Instance.SlowMotionWindow == null)
                    Player.Instance.SlowMotionWindow = new SlowMotionWindow { Owner = Player.Instance.MainWindow };
                Player.Instance.SlowMotionWindow.Show();
                Player.Instance.SlowMotionWindow.Visibility = System.Windows.Visibility.Visible;
            }
            return true;
        }

        public override string ToString()
        {
            return "SlowMotionAction";
        }
    }

    /// <summary>
    /// Sets the splitter of the finite tree with the given uid, through the host.
    /// </summary>
    public class SetFinSplitterAction : IAction
    {
        private readonly string _uid;

        public SetFinSplitterAction(string uid)
        {
            _uid = uid;
        }

        public ActionInfo Info { get; set; }

        public void AddToXml(XmlDocument doc)
        {
            var node = doc.CreateElement(GetType().Name);
            node.SetAttribute("Uid", _uid);
            doc.DocumentElement.AppendChild(node);
        }

        public bool Play()
        {
            Player.Instance.SetFinSplitter(_uid);
            return true;
        }

        public override string ToString()
        {
            return $"SetFinSplitterAction, Uid={_uid}";
        }
    }
}
