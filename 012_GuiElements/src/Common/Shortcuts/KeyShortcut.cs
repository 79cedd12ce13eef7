/*
 * Represents a keyboard shortcut as a WPF key plus modifier flags, and converts it to and from
 * text such as "Ctrl+Shift+;". The string constructor runs Parse, which splits the text into
 * tokens and sets Modifiers and Key from them, while ToString writes the text back with its own
 * name table. Keys that neither table names go through the library key converters: the WinForms
 * KeysConverter on the virtual-key code for output, and the WPF KeyConverter for input. Equality
 * and hashing use only Key and Modifiers.
 */
using System.Windows.Forms;

namespace GuiElements.Common.Shortcuts
{
    public class KeyShortcut
    {
        /// <summary>
        /// Null or empty text leaves both Key and Modifiers at None, which gives an empty shortcut.
        /// </summary>
        public KeyShortcut(string s)
        {
            Parse(s);
        }
        public KeyShortcut()
        {
        }
        public KeyShortcut(System.Windows.Input.Key key, System.Windows.Input.ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }
        /// <summary>
        /// Modifiers always come out in the order Ctrl, Shift, Alt, whatever order they were parsed
        /// in. For example, Key.Oem1 with Control and Shift gives "Ctrl+Shift+;".
        /// </summary>
        public override string ToString()
        {
            // An empty shortcut prints as an empty string even if modifiers are set, so those
            // modifiers are dropped from the text.
            if (Key == System.Windows.Input.Key.None)
                return string.Empty;
            System.Text.StringBuilder str = new System.Text.StringBuilder();

            if ((Modifiers & System.Windows.Input.ModifierKeys.Control) != 0) str.Append("Ctrl+");
            if ((Modifiers & System.Windows.Input.ModifierKeys.Shift) != 0) str.Append("Shift+");
            if ((Modifiers & System.Windows.Input.ModifierKeys.Alt) != 0) str.Append("Alt+");

            string key = string.Empty;

            switch (Key)
            {
                case System.Windows.Input.Key.Add:
                    key = "NumPad+";
                    break;
                case System.Windows.Input.Key.Subtract:
                    key = "NumPad-";
                    break;
                case System.Windows.Input.Key.Multiply:
                    key = "NumPad*";
                    break;
                case System.Windows.Input.Key.Divide:
                    key = "NumPad/";
                    break;
                case System.Windows.Input.Key.Oem1:
                    key = @";";
                    break;
                case System.Windows.Input.Key.Oem3:
                    key = @"`";
                    break;
                case System.Windows.Input.Key.Oem5:
                    key = @"\";
                    break;
                case System.Windows.Input.Key.Oem6:
                    key = @"]";
                    break;
                case System.Windows.Input.Key.Oem4:
                    key = @"[";
                    break;
                case System.Windows.Input.Key.Oem7:
                    key = @"'";
                    break;
                case System.Windows.Input.Key.Oem2:
                    key = @"/";
                    break;
                // Oem102 is written as "\" too, but Parse reads "\" back as Oem5, so an Oem102
                // shortcut does not round-trip.
                case System.Windows.Input.Key.Oem102:
                    key = @"\";
                    break;
                case System.Windows.Input.Key.OemComma:
                    key = @",";
                    break;
                case System.Windows.Input.Key.OemPeriod:
                    key = @".";
                    break;
                case System.Windows.Input.Key.OemPlus:
                    key = @"=";
                    break;
                case System.Windows.Input.Key.OemMinus:
                    key = @"-";
                    break;
                case System.Windows.Input.Key.Back:
                    key = "Backspace";
                    break;
                case System.Windows.Input.Key.Capital:
                    key = "CapsLock";
                    break;
                case System.Windows.Input.Key.Return:
                    key = "Enter";
                    break;
                case System.Windows.Input.Key.Delete:
                    key = "Del";
                    break;
                // Other keys are named by the WinForms converter from the virtual-key code, not
                // from the WPF Key value.
                default:
                    KeysConverter objConverter = new KeysConverter();
                    key = objConverter.ConvertToString(VKey);
                    break;
            }

            str.Append(key);

            return str.ToString();
        }
        public System.Windows.Input.Key Key { get; set; }

        /// <summary>
        /// Has no storage of its own; it maps between Key and the Win32 virtual-key code through
        /// KeyInterop, and setting it replaces Key.
        /// </summary>
        public int VKey
        {
            get
            {
                return System.Windows.Input.KeyInterop.VirtualKeyFromKey(Key);
            }
            set
            {
                Key = System.Windows.Input.KeyInterop.KeyFromVirtualKey(value);
            }
        }
        public System.Windows.Input.ModifierKeys Modifiers { get; set; }

        /// <summary>
        /// Only Key is checked, so a shortcut with modifiers but no key still counts as empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (Key == System.Windows.Input.Key.None);
            }
        }

        /// <summary>
        /// Modifier tokens are OR-ed together, so they may come in any order and repeat harmlessly.
        /// Each key token overwrites Key, so the last one wins.
        /// </summary>
        private void Parse(string s)
        {
            if (string.IsNullOrEmpty(s))
                return;

            // The separator is "+", but the numpad names are also matched and, because they are in
            // a capture group, kept as tokens. For example, "Ctrl+NumPad+" yields "Ctrl", "",
            // "NumPad+", "", and the empty pieces are skipped below.
            string[] strings = System.Text.RegularExpressions.Regex.Split(s, @"\+|(NumPad[-,*,/,+])");

            foreach (string s1 in strings)
            {
                // Each token is tried on its own, so one unreadable token is logged and skipped
                // while the rest of the text still applies.
                try
                {
                    if (s1.Length == 0) continue;

                    switch (s1)
                    {
                        case "Ctrl":
                            Modifiers |= System.Windows.Input.ModifierKeys.Control;
                            break;
                        case "Alt":
                            Modifiers |= System.Windows.Input.ModifierKeys.Alt;
                            break;
                        case "Shift":
                            Modifiers |= System.Windows.Input.ModifierKeys.Shift;
                            break;
                        case "NumPad+":
                            Key = System.Windows.Input.Key.Add;
                            break;
                        case "NumPad-":
                            Key = System.Windows.Input.Key.Subtract;
                            break;
                        case "NumPad*":
                            Key = System.Windows.Input.Key.Multiply;
                            break;
                        case "NumPad/":
                            Key = System.Windows.Input.Key.Divide;
                            break;
                        case ";":
                            Key = System.Windows.Input.Key.Oem1;
                            break;
                        case "`":
                            Key = System.Windows.Input.Key.Oem3;
                            break;
                        case "]":
                            Key = System.Windows.Input.Key.Oem6;
                            break;
                        case "[":
                            Key = System.Windows.Input.Key.Oem4;
                            break;
                        case "'":
                            Key = System.Windows.Input.Key.Oem7;
                            break;
                        case "/":
                            Key = System.Windows.Input.Key.Oem2;
                            break;
                        case "\\":
                            Key = System.Windows.Input.Key.Oem5;
                            break;
                        case ",":
                            Key = System.Windows.Input.Key.OemComma;
                            break;
                        case ".":
                            Key = System.Windows.Input.Key.OemPeriod;
                            break;
                        case "=":
                            Key = System.Windows.Input.Key.OemPlus;
                            break;
                        case "-":
                            Key = System.Windows.Input.Key.OemMinus;
                            break;
                        case "Backspace":
                            Key = System.Windows.Input.Key.Back;
                            break;
                        case "CapsLock":
                            Key = System.Windows.Input.Key.Capital;
                            break;
                        // Text that none of the names above match goes to the WPF KeyConverter; if
                        // the conversion throws, Key keeps its earlier value.
                        default:
                            System.Windows.Input.KeyConverter kc = new System.Windows.Input.KeyConverter();
                            Key = (System.Windows.Input.Key)kc.ConvertFromString(s1);
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    GuiUtils.Debug.Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, string.Format("{0} Exception: {1}", Properties.Internal.Error_Shortcuts_ParseError, e.Message));
                }
            }
        }

        public override bool Equals(object obj)
        {
            // The comparison with null here uses the overloaded operator, which tests references
            // first, so it cannot recurse on a null argument.
            KeyShortcut sc = obj as KeyShortcut;
            if (sc == null) return false;

            return (Key == sc.Key) && (Modifiers == sc.Modifiers);
        }

        public bool Equals(KeyShortcut sc)
        {
            if (sc == null) return false;
            return (Key == sc.Key) && (Modifiers == sc.Modifiers);
        }

        /// <summary>
        /// Uses the same two values as Equals, so equal shortcuts hash alike. For example, a Key
        /// value of 10 with Control (2) gives 3970 ^ 2 = 3968.
        /// </summary>
        public override int GetHashCode()
        {
            return ((int)Key * 397) ^ (int)Modifiers;
        }

        /// <summary>
        /// Two null references count as equal, and a null compared with a non-null shortcut counts
        /// as unequal.
        /// </summary>
        public static bool operator ==(KeyShortcut a, KeyShortcut b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;

            return ((a.Key == b.Key) && (a.Modifiers == b.Modifiers));
        }
        public static bool operator !=(KeyShortcut a, KeyShortcut b)
        {
            return !(a == b);
        }
    }
}
