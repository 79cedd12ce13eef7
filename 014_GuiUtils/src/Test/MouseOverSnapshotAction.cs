using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Threading;
using WinAPI = GuiUtils.Test.WinAPI;

namespace GuiUtils.Test
{
    /// <summary> Действие теста, создающее снапшот, при ожидании над элементом в течение 1,5с.
    /// </summary>
    public class MouseOverSnapshotAction : IAction
    {
        private string _uid;
        private string _snapshotPath;

        public MouseOverSnapshotAction(string uid, string snapshotPath)
        {
            _uid = uid;
            _snapshotPath = snapshotPath;
        }

        public ActionInfo Info { get; set; }

        public void AddToXml(System.Xml.XmlDocument doc)
        {
            System.Xml.XmlNode actionNode = doc.CreateNode(System.Xml.XmlNodeType.Element, this.GetType().Name, string.Empty);
            System.Xml.XmlAttribute uidAttr = doc.CreateAttribute("Uid");
            uidAttr.Value = _uid;
            actionNode.Attributes.Append(uidAttr);
            System.Xml.XmlAttribute pathUidAttr = doc.CreateAttribute("SnapshotPath");
            pathUidAttr.Value = _snapshotPath.ToString();
            actionNode.Attributes.Append(pathUidAttr);
            doc.DocumentElement.AppendChild(actionNode);
        }

        /// <summary>
        /// Keyboard input is disabled for the whole hover check. Every return path below must
        /// re-enable it, or the application stays locked.
        /// </summary>
        public bool Play()
        {
            TestUtil.DisableKeyboardInput();
            // варианты сообщений об ошибках
            var error = new ErrorMessage()
            {
                LogicalElement = "TestCase",
                ErrorType = "[NO_ELEMENT]"
            };
            // каталог записи в протокол
            string casePath = Path.Combine(Player.Instance.ReportDir, Player.Instance.Test.CaseName);
            var uidFail = new UidNotFound
            {
                Uid = _uid,
                Action = GetType().Name
            };
            try
            {
                // получаем искомый элемент по его uid в дереве визуальных элементов
                // происходит вызов ArgumentException, если такого uid нет
                UIElement testedElement = TestUtil.FindElementEverywhere(_uid);
                // наводим курсор на центр элемента и посылаем окну сообщение о перемещении мыши
                WinAPI.POINT center = testedElement.GetCenter();
                // The cursor position alone does not raise hover in WPF, so WM_MOUSEMOVE is also
                // sent to the element's window. This fails if the element is not hosted in an
                // HwndSource.
                var source = PresentationSource.FromVisual(testedElement) as HwndSource;
                WinAPI.SetCursorPos(center.X, center.Y);
                WinAPI.SendMessage(source.Handle, (uint)WinAPI.UML.WM_MOUSEMOVE, (IntPtr)0, WinAPI.MakeLParam(center.X, center.Y));
                // если под курсором ничего нет, записываем ошибку в протокол
                // и заканчиваем тест
                IInputElement controlUnderMouse = TestUtil.GetControlUnderMouse();
                if (controlUnderMouse == null)
                {
                    TestUtil.Screenshot(casePath, "outside_view_element.png");
                    uidFail.Hint = testedElement.GetHint();
                    TestUtil.WriteUidNotFoundInfo(uidFail, Path.Combine(casePath, "outside_view_element"));
                    error.ErrorSource = _uid;
                    error.ExpectedValue = "Элемент видим на экране";
                    error.ActualValue = "Элемент невидим на экране";
                    TestUtil.LogErrors("Ошибки сценария", error);
                    Player.Instance.Stop(false);
                    if (!Player.Instance.IsSlowMotion)
                        Player.Instance.Terminate();
                    TestUtil.EnableKeyboardInput();
                    return false;
                }
                UIElement element;
                // Hit testing over text returns a Run, which is not a UIElement. The walk climbs
                // its logical parents until the first UIElement parent.
                if (controlUnderMouse is Run)
                {
                    controlUnderMouse = VisualTreeHelper.GetParent<UIElement>(controlUnderMouse as Run);
                }
                // The named ancestor of the control under the cursor must be the tested element
                // itself. If it is anything else, some other element covers the target.
                element = (controlUnderMouse as UIElement).FindNamedParent() as UIElement;
                // если парент под курсором мыши не равен целевому UIElement в заданной области,
                // завершаем тестовый сценарий с записью в протокол ошибки
                if (testedElement != element)
                {
                    TestUtil.Screenshot(casePath, "outside_view_element.png");
                    uidFail.Hint = testedElement.GetHint();
                    TestUtil.WriteUidNotFoundInfo(uidFail, Path.Combine(casePath, "outside_view_element"));
                    error.ErrorSource = _uid;
                    error.ExpectedValue = "Элемент видим на экране";
                    error.ActualValue = "Элемент невидим на экране";
                    TestUtil.LogErrors("Ошибки сценария", error);
                    Player.Instance.Stop(false);
                    if (!Player.Instance.IsSlowMotion)
                        Player.Instance.Terminate();
                    TestUtil.EnableKeyboardInput();
                    return false;
                }
                // запускаем таймер, подсчитывающий время наведения курсора
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 1, 500);
                timer.Tick += new EventHandler((a, b) =>
                    {
                        // при его истечении (1,5 с) создаем снимок в заданной в сценарии области
                        // и останавливаем таймер
                        SnapshotAction saveSnapshotAction = new SnapshotAction (_snapshotPath, true, false);
                        saveSnapshotAction.Play();
                        Player.Instance.Resume();
                        // The timer is stopped inside the tick so the snapshot is taken once only.
                        timer.Stop();
                    });
                timer.Start();
                TestUtil.EnableKeyboardInput();
                return true;
            }
            // если uid не найден, выдаем ошибку и заканчиваем тест на этом месте
            catch (ArgumentException ex)
            {
                Console.WriteLine("Возникло исключение при поиске UIElement: " + ex.Message);
                TestUtil.Screenshot(casePath, "uid_not_found.png");
                TestUtil.WriteUidNotFoundInfo(uidFail, Path.Combine(casePath, "uid_not_found"));
                error.ErrorSource = "TestCase";
                error.ExpectedValue = ex.Message;
                error.ActualValue = "Empty";
                TestUtil.LogErrors("Ошибки сценария", error);
                Player.Instance.Stop(false);
                if (!Player.Instance.IsSlowMotion)
                    Player.Instance.Terminate();
                TestUtil.EnableKeyboardInput();
                return false;
            }
        }
    }
}
