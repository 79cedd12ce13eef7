/*
 * Hosts a floating parameter panel in a popup placed at an absolute screen point over a given
 * window, and routes the commands and state queries that its controls raise. Routed command events
 * from the content bubble up to handlers registered in OnInitialized. Those handlers resolve a
 * CommandParams or IStateAware model and pass it on through the public events, closing the popup
 * for most commands. On each opening, the popup finds the GroupHost inside its child, gives it
 * keyboard focus, ties its own IsOpen to the host's, and hooks the window procedure so that F1
 * raises HelpEvent. In test mode it also marks element Uids and reports the pointer position.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;

using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Panels;
using GuiElements.Panels.ParameterControls;
using GuiElements.UIControls;

using GuiUtils;
using GuiUtils.Test;

namespace GuiElements.LayoutManager
{
    internal class FloatingParamsPopup : PopupWithShadow
    {
        /// <summary>
        /// The id is written into each state model's command and is used to look up the layout
        /// manager after a window-targeted command runs.
        /// </summary>
        public FloatingParamsPopup(Window w, int layoutManagerId)
        {
            // Инициализуем родительское окно для корректной работы хоткеев
            _layoutManagerId = layoutManagerId;
            PlacementTarget = w;
            // Test mode skips the slide animation, so the popup is shown at once.
            PopupAnimation = GuiSettings.ProductInfo.IsTestMode ? PopupAnimation.None : PopupAnimation.Slide;
            // With StaysOpen false, WPF closes the popup when a click lands outside it.
            StaysOpen = false;
            // AbsolutePoint places the popup by HorizontalOffset and VerticalOffset measured from
            // the top-left corner of the screen, not from the window.
            Placement = PlacementMode.AbsolutePoint;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Removing before adding keeps a single subscription if initialization runs again, so
            // one opening does not focus or hook twice.
            Opened -= FloatingParamsPopup_Opened;
            Opened += FloatingParamsPopup_Opened;

            PreviewMouseMove -= FloatingParamsPopup_PreviewMouseMove;
            PreviewMouseMove += FloatingParamsPopup_PreviewMouseMove;
            
            // The delegates are kept in fields and attached with AddHandler, so command events
            // raised by any descendant control reach this popup as they bubble.
            _commandExecutedHandler = FloatingParamsPopup_CommandExecuted;
            AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            _commandCanExecute = FloatingParamsPopup_CommandCanExecute;
            AddHandler(Property.CommandCanExecuteEvent, _commandCanExecute);

 
        }

        /// <summary>
        /// Receives process-targeted commands from the panel's controls.
        /// </summary>
        public event Action<CommandParams> ParameterControlEvent;
        /// <summary>
        /// Receives each state model resolved for a can-execute query, followed by that model's
        /// child models.
        /// </summary>
        public event Action<IStateAware> CommandCanExecute;

        /// <summary>
        /// Receives window-targeted commands, raised after the popup has been closed.
        /// </summary>
        public event Action<CommandParams> CommandExecuted;
        /// <summary>
        /// Raised on F1 with no modifier keys, always with the same fixed id.
        /// </summary>
        public event Action<int> HelpEvent;

        private void FloatingParamsPopup_Opened(object sender, EventArgs e)
        {
            var popup = this;
            // GetChild can find nothing before the content's visual tree has been built, for
            // example on a first opening.
            var groupHost = popup.Child.GetChild<GroupHost>();

            if (groupHost == null)
            {
                (Child as FrameworkElement).ForceVisualTreeInDepth(2); // Заранее формируем визуальное дерево
                groupHost = popup.Child.GetChild<GroupHost>();
            }

            // Pinning MaxWidth to the current width keeps the panel from growing wider when its
            // content changes while it is open.
            groupHost.MaxWidth = groupHost.ActualWidth;

            //Перемещаем фокус на плавучую панель
            var source = PresentationSource.FromVisual(groupHost) as HwndSource;
            // Win32 focus is moved to the popup's own window first, so that Keyboard.Focus can
            // then place WPF keyboard focus on the group host inside it.
            GuiUtils.WinAPI.SetFocus(source.Handle);

            Keyboard.Focus(groupHost);

            // The binding is TwoWay. When the host's IsOpen changes, the popup opens or closes too.
            var isOpenBinding = new Binding(nameof(IsOpen))
            {
                Source = groupHost,
                Mode = BindingMode.TwoWay
            };

            // SetBinding replaces the binding set at an earlier opening, so only one binding stays
            // active.
            this.SetBinding(IsOpenProperty, isOpenBinding);

            // A hook is added on every open. The shared HwndSource is reused for repeated
            // openings, so any earlier WndProc hook is removed first.
            source.RemoveHook(WndProc);
            source.AddHook(WndProc);

            // In test mode, separators are added to element Uids: a trailing one on groups and a
            // leading one on buttons and controls, so that full Uid paths are marked. An element
            // that already carries its separator is left as it is.
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                // The recorder listens to mouse input on the popup window that TestUtil finds.
                var window = TestUtil.FindPopup(true);
                Recorder.Instance.MouseListen(window);

                foreach (GroupExpanding child in window.GetChildren<GroupExpanding>())
                {
                    // Example: a group Uid "Main" becomes "Main|", a null Uid becomes "|", and
                    // "Main|" stays as it is, so repeated openings add no second separator.
                    if (!(child.Uid ?? string.Empty).EndsWith("|"))
                        child.Uid += "|";
                }

                foreach (MultiButtonElement child in window.GetChildren<MultiButtonElement>())
                {
                    if (!(child.Uid ?? string.Empty).StartsWith("|"))
                        child.Uid = "|" + child.Uid;
                }

                foreach (ParamControl child in window.GetChildren<ParamControl>())
                {
                    if (!(child.Uid ?? string.Empty).StartsWith("|"))
                        child.Uid = "|" + child.Uid;
                }

                foreach (ParamLeverSwitch child in window.GetChildren<ParamLeverSwitch>())
                {
                    if (!(child.Uid ?? string.Empty).StartsWith("|"))
                        child.Uid = "|" + child.Uid;
                }
            }
        }

        private void FloatingParamsPopup_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                var element = TestUtil.FindNearNamedElementByMouse();
                string pathElementUid = string.Empty;
                if (element != null)
                {
                    pathElementUid = element.ConstructFullUid();
                }

                // The position is taken relative to the application's main window, not to the
                // popup.
                var point = e.GetPosition(Application.Current.MainWindow);

                // Example: a pointer near an element with full Uid "|Width" at (120, 45) reports
                // "|Width X:120  Y:45"; with no named element nearby, the path part is empty.
                TestUtil.ViewUidInfoCallback.Invoke($"{pathElementUid} X:{point.X}  Y:{point.Y}");
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // handled is never set and every message returns IntPtr.Zero, so default processing
            // still sees all messages, WM_HELP included.
            switch (msg)
            {
                // Срабатывает на F1
                case GuiUtils.WinAPI.WM_HELP:
                    // Volatile.Read takes one snapshot of the delegate, so the null check and the
                    // call both use the same handler list.
                    var help = Volatile.Read(ref HelpEvent);
                    if (help != null)
                    {
                        // F1 pressed with Shift, Ctrl or Alt held raises nothing.
                        if (Keyboard.Modifiers.Equals(ModifierKeys.None))
                        {
                            help(57670);
                        }
                    }
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        ///     Функция получения состояния объекта в таком варианте она работает для
        ///     элементов выпадающих меню
        /// </summary>
        private void FloatingParamsPopup_CommandCanExecute(object sender, RoutedEventArgs e)
        {
            // Marking the event handled stops ancestors from answering the same query again; a
            // null e means a direct call with the state model passed as sender.
            if (e != null)
            {
                e.Handled = true;
            }

            var handler = Volatile.Read(ref CommandCanExecute);
            if (handler != null)
            {
                IStateAware stateAware = null;
                if (e == null)
                {
                    stateAware = sender as IStateAware;
                }
                else
                {
                    // A source that is not a FrameworkElement yields no state model.
                    stateAware = (e.OriginalSource as FrameworkElement)?.DataContext as IStateAware;
                }

                if (stateAware != null)
                {
                    if (stateAware.Command != null)
                    {
                        // The command is stamped with this popup's layout manager id before any
                        // handler sees the model.
                        stateAware.Command.WindowLayoutManagerId = _layoutManagerId;
                    }

                    handler(stateAware);
                    // The parent model is reported first, then each model returned by
                    // GetChildStateAwareModels; this method itself goes no deeper.
                    foreach (var childStateModel in stateAware.GetChildStateAwareModels())
                    {
                        handler(childStateModel);
                    }
                }
            }
        }

        /// <summary>
        ///     Выполнение команды описанной в конкретном элементе памели
        /// </summary>
        private void FloatingParamsPopup_CommandExecuted(object sender, RoutedEventArgs e)
        {
            // The command comes from sender on a direct call with null e, otherwise from the
            // event's original source, either as the command object itself or through its attached
            // CommandProperty.
            CommandParams command = null;
            if (e == null)
            {
                command = sender as CommandParams;
            }
            else
            {
                e.Handled = true; // иначе вложенные панель может обрабатывать клик по нескольку раз 
                var dependencyObject = e.OriginalSource as DependencyObject;
                if (dependencyObject == null)
                {
                    command = e.OriginalSource as CommandParams;
                }
                else
                {
                    // The explicit cast requires the attached value to be a CommandParams or null;
                    // a null value leads to no action below.
                    command = (CommandParams)dependencyObject.GetValue(Property.CommandProperty);
                }
            }

            if (command != null)
            {
                var targetType = command.MessageTargetType;
                switch (targetType)
                {
                    case MessageTargetEnum.window:
                        // Because IsOpen is bound TwoWay to the group host, closing here also sets
                        // the host's IsOpen to false.
                        IsOpen = false;
                        var threadSafeHandler = Volatile.Read(ref CommandExecuted);
                        if (threadSafeHandler != null)
                        {
                            threadSafeHandler(command);
                        }
                        // If no layout manager matches the id, a null data context is passed on
                        // with the remembered command.
                        var managerInfo = LayoutManager.GetLayoutManager(_layoutManagerId);
                        GuiElements.ToolBarTray.Model.ToolBarSplitCommandModel.RememberLatestCommand(command, managerInfo?.CurrentDataContext);
                        break;
                    case MessageTargetEnum.process:
                        // Hover and keyboard-focus messages leave the popup open, so moving over
                        // list items or shifting focus does not dismiss it; every other process
                        // message closes it before the handler runs.
                        if (command.Message != ProcessMessages.LIST_ITEM_HOVER &&
                            command.Message != ProcessMessages.DEPRECATED_API_KEYBOARD_FOCUS)
                        {
                            IsOpen = false;
                        }

                        var threadHandler = Volatile.Read(ref ParameterControlEvent);


                        if (threadHandler != null)
                        {
                            threadHandler(command);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Set once by the constructor and read by both command handlers.
        /// </summary>
        private int _layoutManagerId;
        /// <summary>
        /// Hold the delegates that OnInitialized passes to AddHandler for the two routed command
        /// events.
        /// </summary>
        private RoutedEventHandler _commandExecutedHandler;
        private RoutedEventHandler _commandCanExecute;
    }
}
