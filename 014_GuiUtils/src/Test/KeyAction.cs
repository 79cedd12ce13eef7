using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// One key press or release sent through SendInput; a down followed by an up of the same key
    /// folds into a KeyPressAction.
    /// </summary>
    public class KeyAction : GuiUtils.Test.IAction, GuiUtils.Test.IFoldable
    {
        public KeyAction(KeyCode key, KeyActionType action)
        {
            _key = key;
            _action = action;
        }

        #region IAction Members
        public ActionInfo Info { get; set; }

        public void AddToXml(XmlDocument doc)
        {
            XmlNode keyActionNode = doc.CreateNode(XmlNodeType.Element, GetType().Name, string.Empty);
            XmlAttribute keyActAtrUid = doc.CreateAttribute("Key");
            keyActAtrUid.Value = _key.ToString();
            keyActionNode.Attributes.Append(keyActAtrUid);
            keyActAtrUid = doc.CreateAttribute("KeyActionType");
            keyActAtrUid.Value = _action.ToString(); 
            keyActionNode.Attributes.Append(keyActAtrUid);
            XmlElement actionsNode = doc.DocumentElement;
            actionsNode.AppendChild(keyActionNode);
        }

        public bool Play()
        {            
            WinAPI.INPUT Input = new WinAPI.INPUT();
            // Type 1 selects keyboard input for SendInput.
            Input.Type = 1;

            if (_action == KeyActionType.KeyDown)
            {
                // PressedKeys tracks held keys so the player can see which keys are still down.
                Player.Instance.PressedKeys.Add((ushort)_key);
            }
            else if (_action == KeyActionType.KeyUp)
            {
                Player.Instance.PressedKeys.Remove((ushort)_key);
            }
            Input.Data.Keyboard = new WinAPI.KEYBDINPUT((uint)_action, (ushort)_key);
            WinAPI.INPUT[] InputList = new WinAPI.INPUT[1] { Input };
            WinAPI.SendInput((uint)InputList.Length, InputList, System.Runtime.InteropServices.Marshal.SizeOf(Input));
            return true;
        }
        #endregion
                

        #region IFoldable Members
        /// <summary>
        /// Returns null unless the two actions form a KeyDown/KeyUp pair for the same key.
        /// </summary>
        public IAction FoldTwo(IAction action1, IAction action2)
        {            
            KeyAction ka1 = action1 as KeyAction;
            KeyAction ka2 = action2 as KeyAction;
            if (!IsDoppelGanger(ka1, ka2))
            {
                return null;
            }
            XmlDocument xmlDoc = new XmlDocument();            
            XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "KeyPressAction", string.Empty);
            XmlAttribute xmlAttr = xmlDoc.CreateAttribute("Uid");
            // The null-conditionals skip a missing Info or node, but a node without a Key
            // attribute throws.
            xmlAttr.Value = ka1.Info?.ActionNode?.Attributes["Key"].Value;
            xmlNode.Attributes.Append(xmlAttr);

            KeyPressAction kPressedAction = new KeyPressAction(ka1, ka2)
            {
                Info = new ActionInfo(xmlNode)
            };
            return kPressedAction;
        }
        #endregion

        private static bool IsDoppelGanger(KeyAction action1, KeyAction action2)
        {
            if (action1 == null || action2 == null)
            {
                return false;
            }
            if (action1._action == KeyActionType.KeyDown && action2._action == KeyActionType.KeyUp
                && action1._key == action2._key)
            {
                return true;                 
            }
            return false;
        }

        public override string ToString()
        {
            return string.Format("KeyAction, key={0}, action={1}", _key, _action);
        }

        private KeyCode _key;
        private KeyActionType _action;
    }        
}
