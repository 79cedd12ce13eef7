using System;
using System.Windows;
using System.Windows.Documents;
using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// One mouse button event or move on the element with the given Uid; a matching down/up pair
    /// can be folded into a ClickAction.
    /// </summary>
    public class MouseAction : GuiUtils.Test.IAction, GuiUtils.Test.IFoldable
    {
        public MouseAction(string uid, MouseActionType action, string hint = "")
        {
            _uid = uid;
            _action = action;
            _hint = hint;
            // The Hint attribute is only emitted when a hint is given, matching AddToXml.
            string hintAttr = string.IsNullOrEmpty(_hint) ? string.Empty : " Hint =\"" + System.Security.SecurityElement.Escape(_hint) + "\"";
            Info = new ActionInfo("<" + GetType().Name + " Uid=\"" + System.Security.SecurityElement.Escape(_uid) +  "\" MouseActionType=\"" + _action.ToString() + "\"" + hintAttr + " />");
        }

        #region IAction Members
        public ActionInfo Info { get; set; }

        public void AddToXml(XmlDocument doc)
        {
            XmlNode mouseActionNode = doc.CreateNode(XmlNodeType.Element, GetType().Name, string.Empty);
            XmlAttribute mouseActAtrUid = doc.CreateAttribute("Uid");
            mouseActAtrUid.Value = _uid;
            mouseActionNode.Attributes.Append(mouseActAtrUid);
            mouseActAtrUid = doc.CreateAttribute("MouseActionType");
            mouseActAtrUid.Value = _action.ToString();
            mouseActionNode.Attributes.Append(mouseActAtrUid);
            if (!string.IsNullOrEmpty(_hint))
            {
                mouseActAtrUid = doc.CreateAttribute("Hint");
                mouseActAtrUid.Value = _hint;
                mouseActionNode.Attributes.Append(mouseActAtrUid);
            }
            XmlElement actionsNode = doc.DocumentElement;
            actionsNode.AppendChild(mouseActionNode);
        }
        #endregion

        /// <summary>
        /// Elements whose Uid contains "LongDelayItem_" and right-button presses are treated as
        /// needing a longer delay.
        /// </summary>
        public bool IsLongDelayItem { get { return _uid.Contains("LongDelayItem_") || _action == MouseActionType.RightMouseDown; } }

        public MouseActionType ActionType { get { return _action; } }

        public string Uid { get { return _uid; } }

        public string Hint { get { return _hint; } }

        public bool Play()
        {
            // A registered foreign handler that returns true consumes the action before any retry
            // is counted.
            if (Player.Instance.PlayForeignMouseActionCallback != null && Player.Instance.PlayForeignMouseActionCallback(Uid, ActionType))
            {
                return true;
            }
            // Each call uses up one of three attempts; failures only stop the player when the
            // count reaches zero, so 3 calls give retries 2, 1, 0.
            _replayCount--;
            ErrorMessage errMes;
            errMes.LogicalElement = "TestCase";
            errMes.ErrorType = "[NO_ELEMENT]";
            UidNotFound uidErrorInfo = new UidNotFound
            {
                Uid = _uid,
                Action = _action.ToString(),
                Retry = _replayCount.ToString()
            };
            string screenshotSubDir = System.IO.Path.Combine(Player.Instance.ReportDir, Player.Instance.Test.CaseName);
            try
            {
                UIElement el = TestUtil.FindElementEverywhere(_uid);                
                // The cursor is moved to the element centre first so the hit test below reports
                // what is actually under it.
                WinAPI.POINT pos = UIElementExtentions.GetCenter(el);                
                WinAPI.SetCursorPos(pos.X, pos.Y);
                IInputElement e = TestUtil.GetControlUnderMouse();
                bool isNotFoundElementWarning = false;
                if (e == null)
                {
                    // MessageFeedControl elements are treated as optional: failing to reach them
                    // counts as success.
                    if (_uid.Contains("MessageFeedControl"))
                    {
                        return true;
                    }
                    isNotFoundElementWarning = true;
                }
                if (!isNotFoundElementWarning)
                {
                    // A Run is a text element, not a UIElement, so the walk climbs logical parents
                    // until the first UIElement.
                    if (e is Run)
                    {
                        e = VisualTreeHelper.GetParent<UIElement>(e as Run);
                    }
                    var namedParent = (e as UIElement).FindNamedParent();
                    // The click is only valid when the named parent of the hit element is the
                    // element found by Uid; otherwise it is covered or off-screen.
                    isNotFoundElementWarning = el != namedParent;
                }
                if (isNotFoundElementWarning)
                {
                    if (_uid.Contains("MessageFeedControl"))
                    {
                        return true;
                    }
                    TestUtil.Screenshot(screenshotSubDir, "outside_view_element_" + _replayCount + ".png");
                    uidErrorInfo.Hint = el.GetHint();
                    TestUtil.WriteUidNotFoundInfo(uidErrorInfo, System.IO.Path.Combine(screenshotSubDir, ("outside_view_element_" + _replayCount)));
                    if (_replayCount == 0)
                    {
                        errMes.ErrorSource = _uid;
                        errMes.ExpectedValue = "Элемент видим на экране";
                        errMes.ActualValue = "Элемент невидим на экране";
                        TestUtil.LogErrors("Ошибки сценария", errMes);                    
                        Player.Instance.Stop(false);
                        if (!Player.Instance.IsSlowMotion)
                        {
                            Player.Instance.Terminate();
                        }
                    }
                    return false;
                }

                if (ActionType != MouseActionType.MouseMove)
                {
                    WinAPI.INPUT Input = new WinAPI.INPUT();
                    Input.Type = 0;  // mouse input
                    // The action enum value is passed directly as the SendInput mouse flags, so
                    // its values must match those flags.
                    Input.Data.Mouse.Flags = (uint)_action;

                    WinAPI.INPUT[] InputList = new WinAPI.INPUT[1] { Input };
                    WinAPI.SendInput(
                        (uint)InputList.Length,
                        InputList,
                        System.Runtime.InteropServices.Marshal.SizeOf(Input));
                }
            }            
            catch (ArgumentException ex)
            {
                if (_uid.Contains("MessageFeedControl"))
                {
                    return true;
                }
                TestUtil.Screenshot(screenshotSubDir, "uid_not_found_" + _replayCount + ".png");
                TestUtil.WriteUidNotFoundInfo(uidErrorInfo, System.IO.Path.Combine(screenshotSubDir, ("uid_not_found_" + _replayCount)));
                if (_replayCount == 0)
                {
                    string hintOut = string.IsNullOrEmpty(_hint) ? string.Empty : " Hint=" + _hint;
                    errMes.ErrorSource = "TestCase";
                    errMes.ExpectedValue = ex.Message + hintOut;
                    errMes.ActualValue = "Empty";
                    TestUtil.LogErrors("Ошибки сценария", errMes);
                    Player.Instance.Stop(false);
                    if (!Player.Instance.IsSlowMotion)
                    {
                        Player.Instance.Terminate();
                    }
                }
                return false;
            }
            return true;
        }

        #region IFoldable Members

        /// <summary>
        /// Returns a ClickAction only for a down followed by an up of the same button on the same
        /// Uid, otherwise null.
        /// </summary>
        public IAction FoldTwo(IAction action1, IAction action2)
        {
            MouseAction ma1 = action1 as MouseAction;
            MouseAction ma2 = action2 as MouseAction;
            if (IsDoppelGanger(ma1, ma2))
            {                
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "ClickAction", string.Empty);
                XmlAttribute xmlAttr = xmlDoc.CreateAttribute("Uid");
                xmlAttr.Value = ma1.Info?.ActionNode?.Attributes["Uid"].Value;
                xmlNode.Attributes.Append(xmlAttr);
                return new ClickAction(ma1, ma2) { Info = new ActionInfo(xmlNode) };
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Only left and right presses start a pair; any other first action returns false.
        /// </summary>
        private static bool IsDoppelGanger(MouseAction action1, MouseAction action2)
        {
            if (action1 == null || action2 == null)
            {
                return false;
            }
            switch (action1._action)
            {
                case MouseActionType.LeftMouseDown:
                    {
                        return (action2._action == MouseActionType.LeftMouseUp && action1._uid == action2._uid);   
                    }                
                case MouseActionType.RightMouseDown:
                    {   
                        return (action2._action == MouseActionType.RightMouseUp && action1._uid == action2._uid);
                    }                
            }        
            return false;
        }

        /// <summary>
        /// Hides rather than overrides object.Equals, so it is used only when called through a
        /// MouseAction reference.
        /// </summary>
        public new bool Equals(object obj)
        {
            MouseAction ma = obj as MouseAction;
            return ma != null && (ma._action == _action && ma._uid == _uid);
        }

        /// <summary>
        /// Returns a copy with left down and left up swapped; other actions, including the retry
        /// count, are copied unchanged.
        /// </summary>
        public MouseAction GetAlterEgo()
        {
            MouseAction res = MemberwiseClone() as MouseAction;
            if (_action == MouseActionType.LeftMouseDown)
            {
                res._action = MouseActionType.LeftMouseUp;
            }
            else if (_action == MouseActionType.LeftMouseUp)
            {
                res._action = MouseActionType.LeftMouseDown;
            }
            return res;
        }

        public override string ToString()
        {
            return string.Format("MouseAction, Uid={0}, action={1}, hint='{2}', replayCount={3}", _uid, _action, _hint, _replayCount);
        }

        private string _uid;
        private MouseActionType _action;
        private string _hint;
        private int _replayCount = 3;
    }
}
