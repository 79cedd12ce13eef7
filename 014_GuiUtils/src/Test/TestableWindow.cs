/*
 * A window base that, in test mode, watches preview mouse down and up. During slow-motion playback
 * with Pause held, it records the user's clicks into the slow-motion action list in place of the
 * next scheduled action. A press stores the uid and a pending MouseAction. The release builds a
 * ClickAction when the uid matches, or else the separate down and up actions, and
 * ReplaceNextAction splices them in.
 */
using GuiUtils.TestModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace GuiUtils.Test
{
    public class TestableWindow : Window
    {
        private string _downUid;
        private MouseAction _mouseDownAction;

        public TestableWindow()
        {
            if (TestModel.IsTestMode)
            {
                // Removing before adding keeps at most one subscription per event.
                PreviewMouseDown -= PreviewMouseHandler;
                PreviewMouseDown += PreviewMouseHandler;
                PreviewMouseUp -= PreviewMouseHandler;
                PreviewMouseUp += PreviewMouseHandler;
            }
        }

        private void PreviewMouseHandler(object sender, MouseButtonEventArgs e)
        {
            // The handler records only in slow motion and only while Pause is held down.
            if (!Player.Instance.IsSlowMotion || Keyboard.IsKeyUp(Key.Pause))
                return;
            var el = TestUtil.FindNearNamedElementByMouse();
            // Elements whose uid contains "Group_" or "Resizable_", or that UidResources lists,
            // are not recorded.
            if (el == null || el.Uid.Contains("Group_") || el.Uid.Contains("Resizable_") || UidResources.Contains(el.Uid))
                return;
            string uid = CompoundUid.ConstructFullUid(el);
            string hint = el.GetHint();
            var button = e.ChangedButton;
            switch (button)
            {
                case MouseButton.Left:
                    if (e.ButtonState == MouseButtonState.Pressed)
                    {
                        _downUid = uid;
                        _mouseDownAction = new MouseAction(uid, GuiUtils.Test.MouseActionType.LeftMouseDown, hint);
                    }
                    else
                    {
                        var mouseUpAction = new MouseAction(uid, GuiUtils.Test.MouseActionType.LeftMouseUp, hint);
                        var replacements = new List<IAction>();
                        // Down and up on "Btn" give one ClickAction; down on "A" and up on "B"
                        // give the two separate actions.
                        if (_downUid == uid)
                            replacements.Add(new ClickAction(_mouseDownAction, mouseUpAction));
                        else
                        {
                            replacements.Add(_mouseDownAction);
                            replacements.Add(mouseUpAction);
                        }
                        ReplaceNextAction(replacements);
                    }
                    break;
                case MouseButton.Right:
                    if (e.ButtonState == MouseButtonState.Pressed)
                    {
                        _downUid = uid;
                        _mouseDownAction = new MouseAction(uid, GuiUtils.Test.MouseActionType.RightMouseDown, hint);
                    }
                    else
                    {
                        var mouseUpAction = new MouseAction(uid, GuiUtils.Test.MouseActionType.RightMouseUp, hint);
                        var replacements = new List<IAction>();
                        if (_downUid == uid)
                            replacements.Add(new ClickAction(_mouseDownAction, mouseUpAction));
                        else
                        {
                            replacements.Add(_mouseDownAction);
                            replacements.Add(mouseUpAction);
                        }
                        ReplaceNextAction(replacements);
                    }
                    break;
            }
        }

        /// <summary>
        /// Replaces the first action flagged IsPlayNext. Every action checked needs a non-null
        /// Info. Key actions are left alone. The test is advanced once per removed action.
        /// </summary>
        private void ReplaceNextAction(List<IAction> newActions)
        {
            var next = Player.Instance.SlowMotionActions.FirstOrDefault(a => a.Info.IsPlayNext);

            if (next is KeyAction || next is KeyPressAction)
                return;
            var index = Player.Instance.SlowMotionActions.IndexOf(next);
            // IndexOf gives -1 when no action is flagged, and then the list is left unchanged.
            if (index >= 0)
            {
                Player.Instance.SlowMotionActions.RemoveAt(index);
                Player.Instance.Test.GetNext();
                // With [W, M1, M2, X] and M1 next, M1 and then M2 are removed, and the new click
                // is inserted at index 1, giving [W, Click, X].
                if (next is MouseAction && index < Player.Instance.SlowMotionActions.Count)
                {
                    Player.Instance.SlowMotionActions.RemoveAt(index);
                    Player.Instance.Test.GetNext();
                }

                foreach (var action in newActions)
                {
                    // Incrementing index keeps the new actions in their given order.
                    Player.Instance.SlowMotionActions.Insert(index++, action);
                }
                Player.Instance.IsScenarioEdited = true;
            }
        }
    }
}
