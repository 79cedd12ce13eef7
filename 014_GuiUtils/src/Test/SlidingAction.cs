/*
 * Plays a sliding step. It finds the element by uid, puts the cursor on its centre and looks in
 * the element's tree for an ITestSlidingProvider, which then slides the element to the drop index.
 * DragUid and DropIndex round-trip through the scenario XML. If the uid is unknown, nothing is
 * under the cursor, or there is no provider, Play takes a screenshot, writes the uid info and a
 * scenario error, stops the player, terminates it unless slow motion is on, and returns false.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GuiUtils.Test
{
    class SlidingAction : IAction
    {
        private string _dragUid;
        private int _dropIndex;

        public SlidingAction(string dragUid, int dropIndex)
        {
            _dragUid = dragUid;
            _dropIndex = dropIndex;
        }

        public ActionInfo Info { get; set; }

        public void AddToXml(System.Xml.XmlDocument doc)
        {
            System.Xml.XmlNode actionNode = doc.CreateNode(System.Xml.XmlNodeType.Element, this.GetType().Name, string.Empty);
            System.Xml.XmlAttribute uidAttr = doc.CreateAttribute("DragUid");
            uidAttr.Value = _dragUid;
            actionNode.Attributes.Append(uidAttr);
            System.Xml.XmlAttribute indexAttr = doc.CreateAttribute("DropIndex");
            indexAttr.Value = _dropIndex.ToString();
            actionNode.Attributes.Append(indexAttr);

            doc.DocumentElement.AppendChild(actionNode);
        }

        public bool Play()
        {
            string casePath = Path.Combine(Player.Instance.ReportDir, Player.Instance.Test.CaseName);
            // The error starts with the fields both failure branches share; each branch fills in
            // source, expected and actual values.
            var error = new ErrorMessage()
            {
                LogicalElement = "TestCase",
                ErrorType = "[NO_ELEMENT]"
            };
            var uidFail = new UidNotFound
            {
                Uid = _dragUid,
                Action = GetType().Name
            };


            try
            {
                // получаем элемент с заданным uid
                UIElement testedElement = TestUtil.FindElementEverywhere(_dragUid);
                // получаем и наводим курсор на центр элемента
                WinAPI.POINT center = testedElement.GetCenter();
                // The cursor is moved before the under-mouse check, so that check looks at the
                // element's centre.
                WinAPI.SetCursorPos(center.X, center.Y);
                // если под курсором что-то есть, запускаем код скольжения вкладки,
                // иначе - исключение и завершаем тест
                IInputElement controlUnderMouse = TestUtil.GetControlUnderMouse();
                // The provider is searched from the tested element itself, not from the control
                // under the mouse.
                var adorner = VisualTreeHelper.FindWithCondition(testedElement, false, e => e is ITestSlidingProvider) as ITestSlidingProvider;
                // Both must be present. If either is missing, the step goes to the "element
                // invisible" failure path.
                if (controlUnderMouse != null && adorner != null)
                {
                    // Sliding is started for this element before the move to the index is
                    // requested.
                    adorner.StartTestSliding(testedElement);
                    // сдвигаем вкладку
                    adorner.SlidingMove(_dropIndex);
                }
                else
                {
                    TestUtil.Screenshot(casePath, "outside_view_element.png");
                    // A hint is available here because the element was found; the uid-not-found
                    // path has none.
                    uidFail.Hint = testedElement.GetHint();
                    TestUtil.WriteUidNotFoundInfo(uidFail, Path.Combine(casePath, "outside_view_element"));
                    error.ErrorSource = _dragUid;
                    error.ExpectedValue = "Элемент видим на экране";
                    error.ActualValue = "Элемент невидим на экране";
                    TestUtil.LogErrors("Ошибки сценария", error);
                    Player.Instance.Stop(false);
                    // In slow motion the player is only stopped, not terminated.
                    if (!Player.Instance.IsSlowMotion)
                        Player.Instance.Terminate();
                    return false;
                }
                return true;
            }
            catch (ArgumentException ex)
            {
                // An ArgumentException from the lookup is treated as an unknown uid. The error
                // source becomes TestCase and the exception message becomes the expected value.
                // Other exception types are not caught here.
                TestUtil.Screenshot(casePath, "uid_not_found.png");
                TestUtil.WriteUidNotFoundInfo(uidFail, Path.Combine(casePath, "uid_not_found"));
                error.ErrorSource = "TestCase";
                error.ExpectedValue = ex.Message;
                error.ActualValue = "Empty";
                TestUtil.LogErrors("Ошибки сценария", error);
                Player.Instance.Stop(false);
                if (!Player.Instance.IsSlowMotion)
                    Player.Instance.Terminate();
                return false;
            }
        }
    }
}
