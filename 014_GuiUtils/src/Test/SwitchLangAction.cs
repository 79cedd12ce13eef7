/*
 * Switches the keyboard input language to the scenario's Language and checks that it took effect.
 * Switch applies the change and returns the current and target cultures. If they differ, Play logs
 * a [SWITCH_LANGUAGE] error with a screenshot, stops the player and returns false. The language
 * round-trips as the Lang attribute through its ToString.
 */
using System;
using System.IO;
using System.Linq;
using WinAPI = GuiUtils.Test.WinAPI;

namespace GuiUtils.Test
{
    class SwitchLangAction : IAction
    {
        /// <summary>
        /// The broadcast handle makes SendMessage deliver to every top-level window.
        /// </summary>
        private const int HWND_BROADCAST = 0xffff;
        // Посылается потоку, ответственному за определенное дочернее окно, когда пользователь
        // выбрал новый язык для ввода, или если программа вызывает функцию ActivateKeyboardLayout со
        // флагом KLF_SETFORPROCESS, для установки нового языка для ввода.
        private const int WM_INPUTLANGCHANGEREQUEST = 0x0050;
        private Language _lang;

        public SwitchLangAction(Language lang)
        {
            _lang = lang;
        }

        public ActionInfo Info { get; set; }

        public void AddToXml(System.Xml.XmlDocument doc)
        {
            System.Xml.XmlNode actionNode = doc.CreateNode(System.Xml.XmlNodeType.Element, this.GetType().Name, string.Empty);
            System.Xml.XmlAttribute langAttr = doc.CreateAttribute("Lang");
            langAttr.Value = _lang.ToString();
            actionNode.Attributes.Append(langAttr);
            doc.DocumentElement.AppendChild(actionNode);
        }

        public bool Play()
        {
            var (current, target) = Switch();
            // Only the cultures are compared, so the check passes whenever the current culture
            // equals the target's.
            if (!current.Equals(target))
            {
                WriteError(target.ToString(), current.ToString());
                // Unlike the uid-based actions, this failure stops the player without calling
                // Terminate.
                Player.Instance.Stop(false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Machines whose name starts with "TESTMQ", in any case because of ToUpper, get the
        /// broadcast. All others set CurrentInputLanguage directly.
        /// </summary>
        private (System.Globalization.CultureInfo current, System.Globalization.CultureInfo target) Switch()
        {
            // на тестовых машинах смена языка происходит ч/з посыл сообщения всем окнам
            if (Environment.MachineName.ToUpper().StartsWith("TESTMQ"))
                WinAPI.SendMessage((IntPtr)HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, _lang.ProvideInputLanguage().Handle);
            // на остальных машинах язык ввода устанавливается напрямую
            else
                System.Windows.Forms.InputLanguage.CurrentInputLanguage = _lang.ProvideInputLanguage();
            // The current language is read after the change, and the target culture comes from a
            // new ProvideInputLanguage call.
            return (System.Windows.Forms.InputLanguage.CurrentInputLanguage.Culture, _lang.ProvideInputLanguage().Culture);

        }

        /// <summary>
        /// The target comes first, then the actual language; Play passes them in that order.
        /// </summary>
        private void WriteError(string targetLang, string actualLang)
        {
            string casePath = Path.Combine(Player.Instance.ReportDir, Player.Instance.Test.CaseName);
            ErrorMessage error = new ErrorMessage()
            {
                ErrorSource = "TestCase",
                LogicalElement = "TestCase",
                ErrorType = "[SWITCH_LANGUAGE]",
                ExpectedValue = targetLang,
                ActualValue = actualLang
            };
            // UidNotFound is filled without a Uid; its Hint carries the target language for the
            // written info.
            var uidFail = new UidNotFound();
            uidFail.Action = this.GetType().Name;
            uidFail.Hint = targetLang;
            TestUtil.LogErrors("Ошибки сценария", error);
            TestUtil.Screenshot(casePath, "cannot_switch_language.png");
            TestUtil.WriteUidNotFoundInfo(uidFail, Path.Combine(casePath, "cannot_switch_language"));
        }

        public override string ToString()
        {
            return $"SwitchLangAction, language={_lang}";
        }
    }
}
