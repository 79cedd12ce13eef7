/*
 * Test support types. An attached string property marks WPF elements with an ignorable kind. A
 * result record holds status, source, expected and actual values. An action's Play sets the shared
 * player's rules file. An interface exposes a UI-part kind.
 */
using System.Xml;

namespace GuiUtils.Test
{
    public class Property : System.Windows.DependencyObject
    {
        #region IgnorableKind
        /// <summary>
        /// Registered as an attached property with an empty-string default. Inherits is false, so
        /// child elements do not take a parent's value.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IgnorableKindProperty = System.Windows.DependencyProperty.RegisterAttached("IgnorableKind",
          typeof(string), typeof(Property),
          new System.Windows.FrameworkPropertyMetadata(string.Empty) { Inherits = false });

        public static string GetIgnorableKind(System.Windows.DependencyObject element)
        {
            return (string)element.GetValue(IgnorableKindProperty);
        }

        public static void SetIgnorableKind(System.Windows.DependencyObject element, string value)
        {
            element.SetValue(IgnorableKindProperty, value);
        }
        #endregion
    }

    public class Result
    {
        public string Status { get; set; }

        public string Source { get; set; }

        public string ExpectedValue { get; set; }

        public string ActualValue { get; set; }
    }

    class RunWithRulesAction : IAction
    {
        private string _rulesFile;

        public ActionInfo Info { get; set; }

        /// <summary>
        /// Adds nothing to the given document.
        /// </summary>
        public void AddToXml(XmlDocument doc)
        {}

        /// <summary>
        /// Assigns the stored rules file to the options of the player singleton's current test and
        /// always returns true.
        /// </summary>
        public bool Play()
        {
            Player.Instance.Test.Options.RulesFile = _rulesFile;
            return true;
        }

        public RunWithRulesAction(string rulesFile)
        {
            _rulesFile = rulesFile;
        }
    }

    public interface IUIPart
    {
        string UIPartKind { get; }
    }

}
